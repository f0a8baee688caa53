// Plain stand-in for the Unity engine: Input (keys, typed text, mouse, touches), fed by the host through Engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal sealed class Finger { public int id; public Vector2 pos, prev; public TouchPhase phase; public bool endNext; }

        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly List<KeyCode> releaseNext = new List<KeyCode>();
        internal static readonly List<Action> pending = new List<Action>();   // applied at the start of the next frame
        internal static readonly Queue<char> typed = new Queue<char>();
        internal static readonly List<Finger> fingers = new List<Finger>();
        static Vector2 mouse;
        static bool mouseHeld, mouseDown, mouseUp, mouseReleaseNext;

        public static string inputString { get; private set; } = "";
        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static bool GetKey(KeyCode key) => key == KeyCode.Mouse0 ? mouseHeld : held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Mouse0 ? mouseDown : down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => key == KeyCode.Mouse0 ? mouseUp : up.Contains(key);
        public static Touch[] touches => fingers.Select(f => new Touch { fingerId = f.id, position = f.pos, phase = f.phase }).ToArray();
        public static int touchCount => fingers.Count;

        internal static void Clear()
        {
            held.Clear(); down.Clear(); up.Clear(); releaseNext.Clear(); pending.Clear(); typed.Clear(); fingers.Clear();
            mouse = Vector2.zero; mouseHeld = mouseDown = mouseUp = mouseReleaseNext = false; inputString = "";
        }

        // host side: a GUI point (y down) to screen coordinates (y up)
        internal static Vector2 ToScreen(Vector2 gui) => new Vector2(gui.x, Screen.height - gui.y);

        internal static void KeyDown(KeyCode k, bool autoRelease)
        {
            if (held.Add(k)) { down.Add(k); char? c = CharOf(k); if (c != null) inputString += c; }
            if (autoRelease) releaseNext.Add(k);
        }
        internal static void KeyUp(KeyCode k) { if (held.Remove(k)) up.Add(k); }
        internal static void MouseClick(Vector2 screen) { mouse = screen; if (!mouseHeld) mouseHeld = mouseDown = true; mouseReleaseNext = true; }
        internal static void MouseMove(Vector2 screen) => mouse = screen;
        internal static void AddFinger(Vector2 screen, bool endNext)
        {
            int id = 0;
            while (fingers.Any(f => f.id == id)) id++;
            fingers.Add(new Finger { id = id, pos = screen, prev = screen, phase = TouchPhase.Began, endNext = endNext });
        }

        static char? CharOf(KeyCode k)
        {
            int v = (int)k;
            if (k >= KeyCode.A && k <= KeyCode.Z && (held.Contains(KeyCode.LeftShift) || held.Contains(KeyCode.RightShift))) return (char)(v - 32);
            if (v >= 32 && v < 127) return (char)v;
            if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9) return (char)('0' + v - (int)KeyCode.Keypad0);
            return k == KeyCode.Return || k == KeyCode.KeypadEnter ? '\r' : k == KeyCode.Backspace ? '\b' : k == KeyCode.Tab ? '\t' : (char?)null;
        }

        // Start of a frame: last frame's presses and taps come up, then what the host queued is applied.
        internal static void BeginFrame()
        {
            down.Clear(); up.Clear(); inputString = "";
            foreach (var k in releaseNext) KeyUp(k);
            releaseNext.Clear();
            mouseDown = mouseUp = false;
            if (mouseReleaseNext) { mouseUp = mouseHeld; mouseHeld = mouseReleaseNext = false; }
            fingers.RemoveAll(f => f.phase == TouchPhase.Ended);
            foreach (var f in fingers) { f.prev = f.pos; f.phase = f.endNext ? TouchPhase.Ended : TouchPhase.Stationary; }
            foreach (var a in pending) a();
            pending.Clear();
            foreach (var f in fingers) if (f.phase == TouchPhase.Stationary && f.pos != f.prev) f.phase = TouchPhase.Moved;
            if (typed.Count > 0) inputString += typed.Dequeue();
            if (fingers.Count > 0)
            {   // finger 0 drives the mouse, as Unity's simulateMouseWithTouches
                var f = fingers[0];
                mouse = f.pos;
                mouseDown = f.phase == TouchPhase.Began;
                mouseUp = f.phase == TouchPhase.Ended;
                mouseHeld = !mouseUp;
            }
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27,
        Space = 32, Exclaim, DoubleQuote, Hash, Dollar, Ampersand = 38, Quote, LeftParen, RightParen, Asterisk, Plus, Comma, Minus, Period, Slash,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon, Less, Equals, Greater, Question, At,
        LeftBracket = 91, Backslash, RightBracket, Caret, Underscore, BackQuote,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows, AltGr,
        Help = 315, Print, SysReq, Break, Menu,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }
}
