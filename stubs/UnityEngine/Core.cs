// Stand-in for the Unity engine's services: Time, Debug, Screen, Input (fed by the host),
// Application, PlayerPrefs (a file under persistentDataPath), Resources (the game's Resources
// folder beside the program), TextAsset, AsyncOperation and the attributes the game uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Engine services for a run with no window, kept in memory and on disk. Unlike Unity, time
    /// moves a fixed 1/60 second each frame, realtimeSinceStartup included, and isEditor is always
    /// false. Screen size is a settable 1024 by 768. persistentDataPath is the PERSISTENT_DATA_PATH
    /// environment variable or a persistent folder under the working directory, created whenever it
    /// is read. OpenURL and Quit only print.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }

    public static class Time
    {
        /// <summary>The fixed step of every frame.</summary>
        public const float FrameStep = 1f / 60f;
        public static float time { get; private set; }
        public static float deltaTime { get { return FrameStep; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float realtimeSinceStartup { get; private set; }
        internal static void Advance()
        {
            time += deltaTime;
            realtimeSinceStartup += FrameStep;
        }
        internal static void Reset() { time = 0f; realtimeSinceStartup = 0f; }
    }

    public static class Debug
    {
        /// <summary>Every line logged, for the host and tests to watch.</summary>
        public static event Action<string, string> OnLog;
        private static void Write(string level, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(level == "Log" ? text : level + ": " + text);
            if (OnLog != null) OnLog(level, text);
        }
        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogException(Exception e) { Write("Exception", e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
    }

    /// <summary>Editor scene-view drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string unityVersion { get { return "4.6.9f1"; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName { get; internal set; } = "";
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static void LoadLevel(string name) { Engine.RequestLoad(name, null); }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.RequestLoad(name, op);
            return op;
        }
        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }
        public static void Quit()
        {
            Console.Out.WriteLine("Application.Quit");
            Engine.quitRequested = true;
        }
    }

    public class AsyncOperation : YieldInstruction, IYieldWait
    {
        public bool isDone { get; private set; }
        bool IYieldWait.keepWaiting { get { return !isDone; } }
        internal void Complete() { isDone = true; }
    }

    /// <summary>Kept in a plain key=value file under persistentDataPath, written at every change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    values = new Dictionary<string, string>();
                    loadedFrom = path;
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path))
                        {
                            int eq = line.IndexOf('=');
                            if (eq > 0) values[Uri.UnescapeDataString(line.Substring(0, eq))] = Uri.UnescapeDataString(line.Substring(eq + 1));
                        }
                    }
                }
                return values;
            }
        }

        private static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in Values) sb.Append(Uri.EscapeDataString(kv.Key)).Append('=').Append(Uri.EscapeDataString(kv.Value)).Append('\n');
            File.WriteAllText(FilePath, sb.ToString());
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void SetString(string key, string value) { Values[key] = "s:" + value; Save(); }
        public static void SetInt(string key, int value) { Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); Save(); }
        public static void SetFloat(string key, float value) { Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture); Save(); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            string v;
            return Values.TryGetValue(key, out v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
        }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            string v;
            return Values.TryGetValue(key, out v) && v.StartsWith("i:") ? int.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue)
        {
            string v;
            return Values.TryGetValue(key, out v) && v.StartsWith("f:") ? float.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;
        public TextAsset(byte[] data) { this.data = data; }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
    }

    /// <summary>Loads from the Resources folder that the build copies beside the program (or the
    /// folder that <see cref="root"/> names): .txt and .bytes as TextAsset, .png as Texture2D, .wav as
    /// AudioClip.</summary>
    public static class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// The first file named path plus any extension wins. A .png or .jpg gives a Texture2D, a
        /// .wav an AudioClip, and anything else a TextAsset, where Unity picks by the imported
        /// asset's type.
        /// </summary>
        public static Object Load(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(root, path));
            string file = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            foreach (string candidate in Directory.GetFiles(dir, file + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(candidate) != file) continue;
                string ext = Path.GetExtension(candidate).ToLowerInvariant();
                Object loaded = ext == ".png" || ext == ".jpg" ? Texture2D.FromBytes(File.ReadAllBytes(candidate))
                    : ext == ".wav" ? AudioClip.FromWav(File.ReadAllBytes(candidate)) : (Object)new TextAsset(File.ReadAllBytes(candidate));
                loaded.name = file;
                return loaded;
            }
            return null;
        }
    }
}
