// Plain stand-in for the Unity engine: Application, Screen, Time, Debug, PlayerPrefs (kept in a line-based file).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, tvOS = 31,
    }

    public static class Application
    {
        public static RuntimePlatform platform => Engine.Platform;
        public static bool isEditor => Engine.IsEditor;
        public static string loadedLevelName { get; internal set; } = "";
        // takes effect at the end of the frame
        public static void LoadLevel(string name) { if (!Engine.shutDown) Engine.pendingScene = name; }
        public static void Quit() { if (!Engine.QuitRequested) Engine.Print("quit"); Engine.QuitRequested = true; }
        public static void OpenURL(string url) => Engine.Print("url: " + url);
        // at the end of the frame, writes that frame's drawing record (Engine.Describe) to the file
        public static void CaptureScreenshot(string filename) => Engine.screenshots.Add(filename);
    }

    public static class Screen
    {
        static bool Phone => Engine.Platform == RuntimePlatform.IPhonePlayer || Engine.Platform == RuntimePlatform.Android;
        public static int width => Engine.ScreenWidth > 0 ? Engine.ScreenWidth : Phone ? 480 : 800;
        public static int height => Engine.ScreenHeight > 0 ? Engine.ScreenHeight : Phone ? 800 : 600;
    }

    // Each frame advances time by Engine.TimeStep.
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }
        internal static void Advance(float step) { frameCount++; unscaledTime += step; deltaTime = step * timeScale; time += deltaTime; }
        internal static void Reset() { time = deltaTime = unscaledTime = 0; timeScale = 1; frameCount = 0; }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print("log: " + Text(message));
        public static void LogWarning(object message) => Engine.Print("warning: " + Text(message));
        public static void LogError(object message) => Engine.Print("error: " + Text(message));
        static string Text(object m) => (m?.ToString() ?? "Null").Replace("\n", "\n  ");
    }

    // Kept in Engine.PrefsFile (none: memory only), one "type<TAB>key<TAB>value" line each (i, f or s; \t \n \r \\ escaped).
    // The engine saves at the end of any frame that changed them, on Save() and at shutdown.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        internal static bool dirty;
        static Dictionary<string, object> D => data ??= Load();

        public static int GetInt(string key, int defaultValue = 0) => D.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => D.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => D.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static bool HasKey(string key) => D.ContainsKey(key);
        public static void DeleteKey(string key) { dirty |= D.Remove(key); }
        public static void DeleteAll() { D.Clear(); dirty = true; }
        static void Set(string key, object value) { D[key] = value; dirty = true; }

        public static void Save()
        {
            dirty = false;
            if (Engine.PrefsFile == null || data == null) return;
            var sb = new StringBuilder();
            foreach (var kv in data)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Esc(kv.Key)).Append('\t').Append(Esc(value)).Append('\n');
            }
            try { File.WriteAllText(Engine.PrefsFile + ".tmp", sb.ToString()); File.Move(Engine.PrefsFile + ".tmp", Engine.PrefsFile, true); }
            catch (Exception e) { Engine.Print("error: PlayerPrefs not saved: " + e.Message); }
        }

        internal static void Forget() { data = null; dirty = false; }

        static Dictionary<string, object> Load()
        {
            var d = new Dictionary<string, object>();
            if (Engine.PrefsFile == null || !File.Exists(Engine.PrefsFile)) return d;
            foreach (var line in File.ReadAllLines(Engine.PrefsFile))
            {
                var p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Unesc(p[1]), v = Unesc(p[2]);
                var inv = CultureInfo.InvariantCulture;
                if (p[0] == "i" && int.TryParse(v, NumberStyles.Integer, inv, out int i)) d[key] = i;
                else if (p[0] == "f" && float.TryParse(v, NumberStyles.Float, inv, out float f)) d[key] = f;
                else if (p[0] == "s") d[key] = v;
            }
            return d;
        }
        static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unesc(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }
}
