// Stand-in for the Unity engine's WWW: file:// reads the file, http:// and https:// go through
// .NET's HttpClient (which honours http_proxy); the escape helpers are form-URL encoding.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable, IYieldWait
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task<byte[]> request;
        private bool disposed;
        private static int pending;
        private static long lastDone = long.MinValue / 2;

        /// <summary>For the host: whether a web request is open or ended less than half a second
        /// ago (frames then keep real time, so work that follows an answer has time to run).</summary>
        public static bool AnyPending { get { return pending > 0 || Environment.TickCount64 - Interlocked.Read(ref lastDone) < 500; } }

        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                request = Task.Run(() => File.ReadAllBytes(path));
            }
            else
            {
                request = client.GetByteArrayAsync(url);
                Interlocked.Increment(ref pending);
                request.ContinueWith(t => { Interlocked.Exchange(ref lastDone, Environment.TickCount64); Interlocked.Decrement(ref pending); });
            }
        }

        public bool isDone { get { return disposed || request.IsCompleted; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        bool IYieldWait.keepWaiting { get { return !isDone; } }

        /// <summary>Null on success; the failure's message otherwise.</summary>
        public string error
        {
            get
            {
                if (disposed) return "disposed";
                if (!request.IsCompleted) return null;
                if (request.IsFaulted) { Exception e = request.Exception.GetBaseException(); return e.Message; }
                return request.IsCanceled ? "canceled" : null;
            }
        }

        public byte[] bytes { get { return isDone && error == null ? request.Result : new byte[0]; } }
        public int size { get { return bytes.Length; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return Texture2D.FromBytes(bytes); } }
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
        public void Dispose() { disposed = true; }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
        public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
    }
}
