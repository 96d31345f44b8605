// Stand-in for the Unity engine's cameras and rendering objects. Nothing is drawn: cameras do the
// real projection math, renderers, materials, textures and meshes keep their state, and
// Texture2D.LoadImage reads the size from the PNG header.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float depth;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);

        public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
        public int pixelWidth { get { return Mathf.RoundToInt(Screen.width * rect.width); } }
        public int pixelHeight { get { return Mathf.RoundToInt(Screen.height * rect.height); } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras) if (c.tag == "MainCamera") return c;
                return null;
            }
        }
        public static Camera mainCamera { get { return main; } }
        /// <summary>Enabled cameras on active objects.</summary>
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.enabled) list.Add(c);
                return list.ToArray();
            }
        }

        // Half the view's size at a distance along the view direction.
        private Vector2 HalfExtents(float distance)
        {
            float h = orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            Vector2 half = HalfExtents(local.z);
            return new Vector3((local.x / half.x + 1f) * 0.5f, (local.y / half.y + 1f) * 0.5f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            Vector2 half = HalfExtents(viewport.z);
            Vector3 local = new Vector3((viewport.x * 2f - 1f) * half.x, (viewport.y * 2f - 1f) * half.y, viewport.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 ScreenToViewportPoint(Vector3 screen)
        {
            return new Vector3((screen.x - rect.x * Screen.width) / pixelWidth, (screen.y - rect.y * Screen.height) / pixelHeight, screen.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 viewport)
        {
            return new Vector3(viewport.x * pixelWidth + rect.x * Screen.width, viewport.y * pixelHeight + rect.y * Screen.height, viewport.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 world) { return ViewportToScreenPoint(WorldToViewportPoint(world)); }
        public Vector3 ScreenToWorldPoint(Vector3 screen) { return ViewportToWorldPoint(ScreenToViewportPoint(screen)); }
        public Ray ViewportPointToRay(Vector3 viewport)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : near - transform.position;
            return new Ray(near, dir);
        }
        public Ray ScreenPointToRay(Vector3 screen) { return ViewportPointToRay(ScreenToViewportPoint(screen)); }

        /// <summary>Whether a world box lies (partly) inside this camera's view.</summary>
        public bool Sees(Bounds b)
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue, maxZ = float.MinValue;
            for (int i = 0; i < 8; i++)
            {
                Vector3 v = WorldToViewportPoint(b.Corner(i));
                if (v.z <= 0f && !orthographic) continue;
                minX = Mathf.Min(minX, v.x); maxX = Mathf.Max(maxX, v.x);
                minY = Mathf.Min(minY, v.y); maxY = Mathf.Max(maxY, v.y);
                maxZ = Mathf.Max(maxZ, v.z);
            }
            return maxZ >= nearClipPlane && maxX >= 0f && minX <= 1f && maxY >= 0f && minY <= 1f;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader carrying that name, even a name that matches no shader;
        /// Unity's Shader.Find returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false) { }
        /// <summary>
        /// The format and mipmap arguments are ignored here and only the size is kept, whereas
        /// Unity allocates the texture in the given format, with mipmaps when asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
        }
        /// <summary>Reads the size from a PNG header (a JPEG keeps the current size).</summary>
        public bool LoadImage(byte[] data)
        {
            // Only the first two bytes are checked before the size is read from the header, and no
            // pixels are decoded; for non-PNG data this returns false, unlike Unity, which decodes
            // JPEG data and returns true for it.
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
        /// <summary>
        /// Both Apply overloads are empty here, where Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        /// <summary>Nothing is drawn, so what is read from the screen is blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>A valid PNG of this size, all black: what the blank pixels encode to.</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            PutInt(header, 0, width);
            PutInt(header, 4, height);
            header[8] = 8; // bit depth; colour type 0 (grey), no interlace
            PngChunk(png, "IHDR", header);
            MemoryStream pixels = new MemoryStream();
            using (System.IO.Compression.ZLibStream z = new System.IO.Compression.ZLibStream(pixels, System.IO.Compression.CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[width + 1]; // filter byte, then one byte a pixel
                for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
            }
            PngChunk(png, "IDAT", pixels.ToArray());
            PngChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        private static void PutInt(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        private static void PngChunk(Stream png, string type, byte[] data)
        {
            byte[] b = new byte[data.Length + 12];
            PutInt(b, 0, data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < b.Length - 4; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            PutInt(b, b.Length - 4, (int)~crc);
            png.Write(b, 0, b.Length);
        }
        /// <summary>A texture made for image data, as the engine does: 2 x 2, then the data loaded.</summary>
        internal static Texture2D FromBytes(byte[] data)
        {
            Texture2D t = new Texture2D(2, 2);
            t.LoadImage(data);
            return t;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        /// <summary>
        /// The shader argument is ignored and not stored, so the material starts from the default
        /// colour and texture scale, whereas Unity builds the material from this shader.
        /// </summary>
        public Material(Shader shader) { }
        public Material(Material source)
        {
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
            name = source.name;
            foreach (KeyValuePair<string, float> kv in source.floats) floats[kv.Key] = kv.Value;
        }
        public void SetFloat(string property, float value) { floats[property] = value; }
        internal override Object CloneAsset() { return new Material(this); }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public void MarkDynamic() { }
        public Bounds bounds
        {
            get
            {
                if (vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                Bounds b = new Bounds(vertices[0], Vector3.zero);
                foreach (Vector3 v in vertices) b.Encapsulate(v);
                return b;
            }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        private bool ownMaterial;
        /// <summary>As in Unity, the first read gives this renderer its own copy.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }
        /// <summary>Local extent of what is drawn; a unit box without a mesh.</summary>
        protected virtual Bounds LocalBounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                return f != null && f.sharedMesh != null && f.sharedMesh.vertices.Length > 0 ? f.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
            }
        }
        public Bounds bounds { get { return Physics.TransformBounds(transform.localToWorldMatrix, LocalBounds); } }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>Draws its particle system: a unit box while the system plays or particles live, else nothing.</summary>
    public class ParticleSystemRenderer : Renderer
    {
        protected override Bounds LocalBounds
        {
            get
            {
                ParticleSystem p = GetComponent<ParticleSystem>();
                return p != null && (p.isPlaying || p.particleCount > 0) ? base.LocalBounds : new Bounds(Vector3.zero, Vector3.zero);
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        protected override Bounds LocalBounds
        {
            get { return sharedMesh != null && sharedMesh.vertices.Length > 0 ? sharedMesh.bounds : base.LocalBounds; }
        }
    }

    public class Font : Object
    {
        public Material material;
        public delegate void FontTextureRebuildCallback();
        public FontTextureRebuildCallback textureRebuildCallback;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }
}

namespace UnityEngine
{
    /// <summary>What the host's "look" prints for a renderer's object (a sprite's name, say).</summary>
    public interface ILookContent
    {
        string LookContent { get; }
    }
}
