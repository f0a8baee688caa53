// Plain stand-in for the Unity engine: camera, raycasts, renderers, meshes, materials, textures, audio, Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    // An orthographic camera looking down +z: the screen is 2*orthographicSize world units high,
    // centred on the camera's position (a perspective camera is treated the same way).
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5;
        public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0);

        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.name == "Main Camera");

        float PixelsPerUnit => Screen.height / (2 * orthographicSize);
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(Screen.width / 2f + (p.x - c.x) * PixelsPerUnit, Screen.height / 2f + (p.y - c.y) * PixelsPerUnit, p.z - c.z);
        }
        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 c = transform.position;
            return new Ray(new Vector3(c.x + (s.x - Screen.width / 2f) / PixelsPerUnit, c.y + (s.y - Screen.height / 2f) / PixelsPerUnit, c.z), Vector3.forward);
        }
    }

    public static class Physics
    {
        // Colliders are rectangles in their world z plane: the unit square scaled by the world scale, centred on the world position.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            bool hit = false;
            foreach (var col in Engine.Live<Collider>())
            {
                Vector3 c = col.transform.position, s = col.transform.lossyScale;
                if (!col.enabled || ray.direction.z == 0) continue;
                float t = (c.z - ray.origin.z) / ray.direction.z;
                Vector3 p = ray.origin + ray.direction * t;
                if (t < 0 || Math.Abs(p.x - c.x) > Math.Abs(s.x) / 2 || Math.Abs(p.y - c.y) > Math.Abs(s.y) / 2) continue;
                if (hit && t >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { collider = col, point = p, distance = t };
                hit = true;
            }
            return hit;
        }
    }

    public class Collider : Component { public bool enabled = true; }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material _material;
        public Material material { get => _material ??= new Material((Material)null) { name = "Default-Material" }; set => _material = value; }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        Mesh _mesh;
        public Mesh mesh { get => _mesh ??= new Mesh(); set => _mesh = value; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public void RecalculateNormals() { }
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Vector2 mainTextureScale = Vector2.one;
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name; mainTexture = source.mainTexture; mainTextureScale = source.mainTextureScale;
        }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode;
    }

    // Pixels are kept (GetPixels32 gives a copy); what a frame draws carries a hash of the applied pixels.
    public sealed class Texture2D : Texture
    {
        Color32[] pixels;
        byte[] fileBytes;
        uint? hash;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
        internal static Texture2D FromImageBytes(byte[] b)
        {
            bool png = b != null && b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
            if (!png) return null;
            int BE(int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
            return new Texture2D(BE(16), BE(20)) { fileBytes = b };
        }

        public Color32[] GetPixels32() => (Color32[])(pixels ??= new Color32[width * height]).Clone();
        public void SetPixels32(Color32[] colors)
        {
            pixels ??= new Color32[width * height];
            Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        }
        public void Apply() { hash = null; fileBytes = null; }

        internal string Hash
        {
            get
            {
                if (hash == null)
                {
                    uint h = 2166136261;   // FNV-1a over the pixels' 32-bit words (or the image file's bytes)
                    if (pixels != null) foreach (uint v in MemoryMarshal.Cast<Color32, uint>(pixels)) h = (h ^ v) * 16777619;
                    else if (fileBytes != null) foreach (byte v in fileBytes) h = (h ^ v) * 16777619;
                    hash = h;
                }
                return hash.Value.ToString("x8");
            }
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text => System.Text.Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
    }

    public sealed class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        bool playing;
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool isPlaying => playing && loop;   // clips have no length here; a looping one plays on
        public void Play() { playing = true; Engine.Print("sound: " + (clip != null ? clip.name : "(none)")); }
    }

    public static class RenderSettings
    {
        public static Color ambientLight;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "stand-in-device-0001";
    }

    // Finds a file under the Resources folder (Engine.ResourcesFolder) whose path without extension is `path`.
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Load(path) as T;
        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out var o)) return o;
            string dir = Path.Combine(Engine.ResourcesFolder, Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f =>
                string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase) && !f.EndsWith(".meta")) : null;
            if (file != null)
            {
                switch (Path.GetExtension(file).ToLowerInvariant())
                {
                    case ".png": o = Texture2D.FromImageBytes(File.ReadAllBytes(file)); break;
                    case ".wav": case ".ogg": o = new AudioClip(); break;
                    case ".mat": o = new Material((Material)null); break;
                    case ".txt": case ".bytes": case ".json": o = new TextAsset { bytes = File.ReadAllBytes(file) }; break;
                }
                if (o != null) o.name = Path.GetFileNameWithoutExtension(file);
            }
            return cache[path] = o;
        }
    }
}
