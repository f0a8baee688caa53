// Plain stand-in for the Unity engine: the host-facing driver, used by the host (stubs/Player) and by the tests.
//
// Settings (Reset() puts back these defaults):
//   Platform = WindowsPlayer; IsEditor = false; ScreenWidth, ScreenHeight = 0 (by platform: 480x800 on IPhonePlayer and
//   Android, 800x600 elsewhere); PrefsFile = null (PlayerPrefs in memory only); Redirects: (URL prefix, replacement) pairs
//   for WWW; TimeStep = 1/60 s a frame; Seed = 0 (seeds UnityEngine.Random); WWWTimeout = 5 s; SyncWWW = true (each frame
//   first waits for the requests made before it, so runs repeat); ResourcesFolder = Resources beside the assemblies;
//   Output = Console.WriteLine (every printed line: "log: ", "warning: ", "error: ", "scene: ", "sound: ", "url: ",
//   "social: ", "screenshot: ", "quit").
// Scenes: name -> setup (creates the scene's objects). LoadScene(name) loads at once: every object not kept by
//   DontDestroyOnLoad is destroyed (OnDestroy), "scene: name" is printed, the setup runs. Application.LoadLevel loads
//   at the end of the frame.
// Frame(): input, Start (for behaviours not started yet; an IEnumerator Start runs as a coroutine), Update, coroutines,
//   destroys (Object.Destroy takes effect here, before OnGUI, as in Unity), OnGUI, destroys, screenshots, then quit or
//   scene load; changed PlayerPrefs are saved. Frames(n) runs n frames, fewer if the game quits.
// LastFrame: the last frame's DrawnItems: what the main camera sees of enabled renderers ("mesh"), then the GUI's labels,
//   buttons and textures in call order, then UI texts. Describe(): all that as text (the host's `draw`).
// Input, seen from the next frame on: PressKey(k) (down one frame, up the next), HoldKey(k), ReleaseKey(k),
//   TypeText(s) (one character of Input.inputString a frame), Click(x, y) (GUI point, y down: mouse down one frame, up
//   the next, when GUI.Button takes it), MoveMouse(x, y), Tap(points) (fingers down one frame, up the next), Touch(points)
//   (fingers held), MoveTouches(points) (held fingers, in order), ReleaseTouches(), Focus(b) (the window gains or loses
//   focus: OnApplicationFocus(b)). Finger 0 also drives the mouse.
// QuitRequested: Application.Quit was called (that frame ends with Shutdown()). Shutdown(): OnApplicationQuit, every
//   object destroyed (OnDestroy), PlayerPrefs saved. Reset(): for tests: forget everything at once (no callbacks; old
//   objects compare as destroyed), settings back to the defaults; Scenes stay registered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Engine
    {
        public static RuntimePlatform Platform;
        public static bool IsEditor;
        public static int ScreenWidth, ScreenHeight;
        public static readonly List<(string Prefix, string Replacement)> Redirects = new List<(string, string)>();
        public static float TimeStep;
        public static float WWWTimeout;
        public static bool SyncWWW;
        public static string ResourcesFolder;
        public static Action<string> Output;
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static IReadOnlyList<DrawnItem> LastFrame { get; private set; }
        public static bool QuitRequested { get; internal set; }

        static string prefsFile;
        public static string PrefsFile { get => prefsFile; set { prefsFile = value; PlayerPrefs.Forget(); } }
        static int seed;
        public static int Seed { get => seed; set { seed = value; Random.rng = new System.Random(value); } }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<string> screenshots = new List<string>();
        static readonly List<Object> toDestroy = new List<Object>();
        internal static string pendingScene;
        internal static bool shutDown;

        static Engine() { Defaults(); }

        static void Defaults()
        {
            Platform = RuntimePlatform.WindowsPlayer; IsEditor = false; ScreenWidth = ScreenHeight = 0; PrefsFile = null;
            Redirects.Clear(); TimeStep = 1 / 60f; Seed = 0; WWWTimeout = 5; SyncWWW = true;
            ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources"); Output = Console.WriteLine;
            LastFrame = new List<DrawnItem>();
        }

        public static void Reset()
        {
            foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); toDestroy.Clear(); screenshots.Clear(); WWW.pending.Clear();
            pendingScene = null; shutDown = false; QuitRequested = false;
            Input.Clear(); Time.Reset(); Resources.cache.Clear();
            Application.loadedLevelName = ""; RenderSettings.ambientLight = default; GUI.BeginBehaviour();
            Defaults();
        }

        public static void Print(string line) => Output?.Invoke(line);

        public static void LoadScene(string name)
        {
            if (!Scenes.TryGetValue(name, out var setup)) { Print("error: scene '" + name + "' is not in the scene table"); return; }
            ProcessDestroys();
            foreach (var go in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToArray()) DestroyNow(go);
            ProcessDestroys();
            Application.loadedLevelName = name;
            Print("scene: " + name);
            setup();
        }

        public static void Frames(int n) { for (int i = 0; i < n && !shutDown; i++) Frame(); }

        public static void Frame()
        {
            if (shutDown) return;
            if (SyncWWW) WWW.WaitAll();
            Time.Advance(TimeStep);
            Input.BeginFrame();
            for (int i = 0; i < behaviours.Count; i++)
            {
                var b = behaviours[i];
                if (b.started || !b.enabled) continue;
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine) StartCoroutine(b, routine);
            }
            foreach (var b in Running()) Call(b, "Update");
            foreach (var c in coroutines.ToArray()) if (!c.done && Ready(c)) Step(c);
            coroutines.RemoveAll(c => c.done);
            ProcessDestroys();
            GUI.BeginFrame();
            foreach (var b in Running()) { GUI.BeginBehaviour(); Call(b, "OnGUI"); }
            var drawn = Rendered();
            drawn.AddRange(GUI.EndFrame());
            drawn.AddRange(Live<UI.Text>().Select(t => new DrawnItem { Kind = "uitext", Text = t.text, Color = Color.white }));
            LastFrame = drawn;
            ProcessDestroys();
            foreach (var path in screenshots)
            {
                try { File.WriteAllText(path, Describe()); Print("screenshot: " + path); }
                catch (Exception e) { Print("error: screenshot " + path + ": " + e.Message); }
            }
            screenshots.Clear();
            if (QuitRequested) Shutdown();
            else if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadScene(s); }
            if (PlayerPrefs.dirty) PlayerPrefs.Save();
        }

        // what the main camera sees: each enabled renderer's mesh bounds (a primitive's unit square) on the screen, with its texture
        static List<DrawnItem> Rendered()
        {
            var items = new List<DrawnItem>();
            var cam = Camera.main;
            if (!cam) return items;
            foreach (var r in Live<Renderer>().Where(r => r.enabled))
            {
                var v = r.GetComponent<MeshFilter>()?.mesh.vertices;
                if (v == null || v.Length == 0) v = new[] { new Vector3(-0.5f, -0.5f), new Vector3(0.5f, 0.5f) };
                var p = v.Select(k => cam.WorldToScreenPoint(r.transform.position + Vector3.Scale(r.transform.lossyScale, k))).ToArray();
                float x0 = p.Min(k => k.x), y1 = p.Max(k => k.y);
                var rect = new Rect(x0, Screen.height - y1, p.Max(k => k.x) - x0, y1 - p.Min(k => k.y));
                items.Add(new DrawnItem { Kind = "mesh", Rect = rect, Color = Color.white }.With(r.material.mainTexture));
            }
            return items;
        }

        public static void Shutdown()
        {
            if (shutDown) return;
            shutDown = true;
            foreach (var b in behaviours.ToArray()) Call(b, "OnApplicationQuit");
            foreach (var go in objects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
            ProcessDestroys();
            PlayerPrefs.Save();
        }

        public static string Describe()
        {
            var cam = Camera.main;
            var sb = new StringBuilder();
            sb.AppendFormat("frame {0}: scene {1}, screen {2}x{3}", Time.frameCount, Application.loadedLevelName, Screen.width, Screen.height);
            if (cam) sb.Append(", background ").Append(DrawnItem.Hex(cam.backgroundColor));
            sb.Append('\n');
            foreach (var item in LastFrame) sb.Append("  ").Append(item).Append('\n');
            return sb.ToString();
        }

        // input for the next frame (points are GUI points: x right, y down from the top left)
        public static void PressKey(KeyCode key) => Input.pending.Add(() => Input.KeyDown(key, true));
        public static void HoldKey(KeyCode key) => Input.pending.Add(() => Input.KeyDown(key, false));
        public static void ReleaseKey(KeyCode key) => Input.pending.Add(() => Input.KeyUp(key));
        public static void TypeText(string text) { foreach (char c in text) Input.typed.Enqueue(c); }
        public static void Click(float x, float y) => Input.pending.Add(() => Input.MouseClick(Input.ToScreen(new Vector2(x, y))));
        public static void MoveMouse(float x, float y) => Input.pending.Add(() => Input.MouseMove(Input.ToScreen(new Vector2(x, y))));
        public static void Tap(params Vector2[] points) => Input.pending.Add(() => { foreach (var p in points) Input.AddFinger(Input.ToScreen(p), true); });
        public static void Touch(params Vector2[] points) => Input.pending.Add(() => { foreach (var p in points) Input.AddFinger(Input.ToScreen(p), false); });
        public static void MoveTouches(params Vector2[] points) => Input.pending.Add(() =>
        {
            var held = Input.fingers.Where(f => f.phase != TouchPhase.Ended).ToList();
            for (int i = 0; i < points.Length && i < held.Count; i++) held[i].pos = Input.ToScreen(points[i]);
        });
        public static void Focus(bool hasFocus) => Input.pending.Add(() => { foreach (var b in Running()) Call(b, "OnApplicationFocus", hasFocus); });
        public static void ReleaseTouches() => Input.pending.Add(() => { foreach (var f in Input.fingers) f.phase = TouchPhase.Ended; });

        internal static string Redirect(string url)
        {
            foreach (var (prefix, replacement) in Redirects)
                if (url.StartsWith(prefix, StringComparison.Ordinal)) return replacement + url.Substring(prefix.Length);
            return url;
        }

        internal static IEnumerable<T> Live<T>() => objects.SelectMany(o => o.components).OfType<T>().ToArray();
        static MonoBehaviour[] Running() => behaviours.Where(b => b.started && b.enabled).ToArray();

        // behaviours
        internal static void Added(MonoBehaviour b) { behaviours.Add(b); Call(b, "Awake"); }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static object Call(MonoBehaviour b, string message, params object[] args)
        {
            var type = b.GetType();
            if (!messages.TryGetValue((type, message), out var m))
            {
                for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args.Select(a => a.GetType()).ToArray(), null);
                messages[(type, message)] = m;
            }
            if (m == null || b.destroyed) return null;
            try { return m.Invoke(b, args); }
            catch (TargetInvocationException e) { Report(e.InnerException, type.Name + "." + message); return null; }
        }

        static void Report(Exception e, string where)
        {
            string at = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim() ?? "";
            Print("error: " + e.GetType().Name + ": " + e.Message + " (in " + where + ") " + at);
        }

        // coroutines: null waits a frame, WaitForSeconds game time, WWW until done, an IEnumerator or Coroutine until it ends
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static bool Ready(Coroutine c) => Time.frameCount >= c.readyFrame && (c.waitFor switch
        {
            WaitForSeconds _ => Time.time >= c.readyTime,
            WWW w => w.isDone,
            Coroutine k => k.done,
            _ => true,
        });

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Report(e, c.owner.GetType().Name + " coroutine"); more = false; }
            if (!more) { c.done = true; return; }
            object y = c.routine.Current;
            if (y is IEnumerator nested) y = StartCoroutine(c.owner, nested);
            c.waitFor = y;
            c.readyFrame = Time.frameCount + 1;
            if (y is WaitForSeconds w) c.readyTime = Time.time + w.seconds;
        }

        // destroying
        internal static void Destroy(Object o) { if (!o.pendingDestroy) { o.pendingDestroy = true; toDestroy.Add(o); } }

        static void ProcessDestroys()
        {
            while (toDestroy.Count > 0) { var o = toDestroy[0]; toDestroy.RemoveAt(0); DestroyNow(o); }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            switch (o)
            {
                case GameObject go:
                    foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                    foreach (var c in go.components.ToArray()) DestroyNow(c);
                    go.transform.parent?.children.Remove(go.transform);
                    objects.Remove(go);
                    go.destroyed = go.transform.destroyed = true;
                    break;
                case Transform _:
                    break;
                case Component c:
                    if (c is MonoBehaviour b)
                    {
                        Call(b, "OnDestroy");
                        behaviours.Remove(b);
                        foreach (var k in coroutines) if (k.owner == b) k.done = true;
                    }
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }
    }
}
