// Plain stand-in for the host program (Unity's player): starts a scene, runs frames, takes typed commands from stdin.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    const string Usage = @"usage: dotnet run --project stubs/Player -- [options] [scene]     (scene: zeroscene unless named)
options:
  --platform NAME        Application.platform (a RuntimePlatform name; default WindowsPlayer)
  --editor               Application.isEditor true
  --screen WxH           screen size (default 800x600; 480x800 on IPhonePlayer and Android)
  --prefs FILE           PlayerPrefs file (default playerprefs.txt in the current folder)
  --redirect P=R         WWW: URLs starting with P go to R + the rest (repeatable)
  --seed N               seed of UnityEngine.Random (default 0)
  --fps N                frames per second of game time (default 60)
commands (one a line; points are GUI points: x right, y down from the top left; end of input quits):
  run [N]                run N frames (default 1)
  press KEY              KEY down in one frame, up in the next (runs 2 frames); KEY: a KeyCode name, any case, or 0-9;
                         a printable key also types its character (Return types \r, as on Windows)
  hold KEY | release KEY KEY down (or up) from the next frame on (runs 1 frame)
  type TEXT              Input.inputString gets TEXT a character a frame, no key presses (runs a frame a character)
  click X Y              mouse down at X Y in one frame, up in the next: GUI.Button sees the click (runs 2 frames)
  tap X Y [X Y ...]      fingers down in one frame, up in the next; the first also clicks (runs 2 frames)
  touch X Y [X Y ...]    fingers down and held (runs 1 frame)
  move X Y [X Y ...]     held fingers move there, in order (the mouse if no finger is held) (runs 1 frame)
  untouch                held fingers come up (runs 1 frame)
  focus on|off           the window gains or loses focus: OnApplicationFocus (runs 1 frame)
  draw                   print what the last frame drew: renderers the camera sees (mesh), GUI labels, buttons and
                         textures with their rects (x,y wxh), UI texts
  help | quit
printed as it happens: log:, warning:, error:, scene:, sound:, url:, social:, screenshot:, quit";

    public static int Main(string[] args)
    {
        string scene = "zeroscene";
        Engine.PrefsFile = "playerprefs.txt";
        try
        {
            Options(args, ref scene);
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is NullReferenceException || e is IndexOutOfRangeException)
        {
            Console.Error.WriteLine("bad options: " + e.Message + "\n" + Usage);
            return 2;
        }
        if (scene == null) return 0;
        Scenes.Register();
        Engine.LoadScene(scene);
        if (!Console.IsInputRedirected) Console.Error.WriteLine("type help for the commands");
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try { if (!Command(line.Trim())) break; }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) { Engine.Print("error: " + e.Message); }
        }
        Engine.Shutdown();
        return 0;
    }

    static void Options(string[] args, ref string scene)
    {
        for (int i = 0; i < args.Length; i++)
        {
            string a = args[i], v = i + 1 < args.Length ? args[i + 1] : null;
            switch (a)
            {
                case "--help": case "-h": Console.WriteLine(Usage); scene = null; return;
                case "--editor": Engine.IsEditor = true; continue;
                case "--platform": Engine.Platform = Enum.Parse<RuntimePlatform>(v, true); break;
                case "--screen": var wh = v.Split('x'); Engine.ScreenWidth = int.Parse(wh[0]); Engine.ScreenHeight = int.Parse(wh[1]); break;
                case "--prefs": Engine.PrefsFile = v; break;
                case "--redirect": int eq = v.IndexOf('='); Engine.Redirects.Add((v.Substring(0, eq), v.Substring(eq + 1))); break;
                case "--seed": Engine.Seed = int.Parse(v); break;
                case "--fps": Engine.TimeStep = 1f / float.Parse(v, CultureInfo.InvariantCulture); break;
                default:
                    if (a.StartsWith("-")) throw new ArgumentException("unknown option " + a);
                    scene = a; continue;
            }
            i++;
        }
    }

    static bool Command(string line)
    {
        int sp = line.IndexOf(' ');
        string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant(), rest = sp < 0 ? "" : line.Substring(sp + 1);
        float[] N() => rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        switch (cmd)
        {
            case "": break;
            case "run": Engine.Frames(rest == "" ? 1 : (int)N()[0]); break;
            case "press": Engine.PressKey(Key(rest)); Engine.Frames(2); break;
            case "hold": Engine.HoldKey(Key(rest)); Engine.Frame(); break;
            case "release": Engine.ReleaseKey(Key(rest)); Engine.Frame(); break;
            case "type": Engine.TypeText(rest); Engine.Frames(rest.Length); break;
            case "click": var c = Points(N())[0]; Engine.Click(c.x, c.y); Engine.Frames(2); break;
            case "tap": Engine.Tap(Points(N())); Engine.Frames(2); break;
            case "touch": Engine.Touch(Points(N())); Engine.Frame(); break;
            case "move":
                if (Input.touches.Any(t => t.phase != TouchPhase.Ended)) Engine.MoveTouches(Points(N())); else { var m = Points(N())[0]; Engine.MoveMouse(m.x, m.y); }
                Engine.Frame();
                break;
            case "untouch": Engine.ReleaseTouches(); Engine.Frame(); break;
            case "focus": Engine.Focus(rest.Trim().ToLowerInvariant() == "on"); Engine.Frame(); break;
            case "draw": Engine.Print(Engine.Describe().TrimEnd('\n')); break;
            case "help": Console.WriteLine(Usage); break;
            case "quit": return false;
            default: Engine.Print("error: unknown command '" + cmd + "' (help lists them)"); break;
        }
        return true;
    }

    static KeyCode Key(string name)
    {
        name = name.Trim();
        if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
        if (Enum.TryParse(name, true, out KeyCode k) && !char.IsDigit(name[0])) return k;
        throw new ArgumentException("unknown key '" + name + "'");
    }

    static Vector2[] Points(float[] n)
    {
        if (n.Length == 0 || n.Length % 2 != 0) throw new FormatException("expected X Y pairs");
        return Enumerable.Range(0, n.Length / 2).Select(i => new Vector2(n[2 * i], n[2 * i + 1])).ToArray();
    }
}
