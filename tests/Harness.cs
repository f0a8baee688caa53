using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game in the Unity stand-in the way the host does: the host's scene table, frames, typed input.
public static class Harness
{
	public static readonly List<string> Lines = new List<string>();
	public static readonly string[] Hosts = { "https://config.example/", "https://promos.example/", "https://app-events.example/" };

	static Harness() { Scenes.Register(); }

	// a fresh engine and fresh game statics, then the scene
	public static void Start(string scene, RuntimePlatform platform = RuntimePlatform.WindowsPlayer, Action before = null)
	{
		Engine.Reset();
		Lines.Clear();
		Engine.Output = Lines.Add;
		Engine.Platform = platform;
		ResetGameStatics();
		// the project's hosts refuse at once (no name lookups); LocalServer.Redirect() puts itself first
		foreach (var h in Hosts) Engine.Redirects.Add((h, "http://127.0.0.1:1/"));
		if (before != null) before();
		Engine.LoadScene(scene);
	}

	static void ResetGameStatics()
	{
		AttractMode.Terminate();
		dispatcher1.ReloadGameList();
		typeof(SETTINGS).GetField("_MainmenuCursorPosition", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, -1);
		SETTINGS._DetailsType = DetailsType.ATTRACT;
		typeof(ProductConfiguration).GetProperty("EnableAllApps").SetValue(null, false);
		ProductConfiguration.BypassUnlockAllApps = true;
		ProductConfiguration.ShowDebugging = false;
		STATE.running = STATE.playing = STATE.DebugModeEnabled = STATE.otherTouchInputAvailable = false;
		STATE.hardkeys = 0;
		STATE.currentTest1 = null;
		STATE.currentTest1Paused = null;
		STATE.CurrentUIButtons = null;
		AUDIO.sources = null;
		UIButtonFactory.Motion8characters = null;
		test1.temporarilyDeactivateTouches = 0;
		keycodemapping.ActiveButton = 0;
		keycodemapping.PresetNo = 0;
		Escape.destination = "mainmenu";
		ConfigurationReader.CheckAndResetUpdated();
	}

	public static void Run(int frames = 1) { Engine.Frames(frames); }
	public static void Seconds(float s) { Engine.Frames((int)(s / Engine.TimeStep) + 1); }

	public static void Press(KeyCode k, int frames = 2) { Engine.PressKey(k); Run(frames); }

	public static DrawnItem Find(string text, string kind = null)
	{
		return Engine.LastFrame.FirstOrDefault(i => i.Text != null && i.Text.Contains(text) && (kind == null || i.Kind == kind));
	}

	public static bool Shows(string text) { return Find(text) != null; }

	// clicks the middle of the button with this text (or the button under the label with this text)
	public static void Click(string text)
	{
		var item = Find(text, "button") ?? Find(text);
		Assert.True(item != null, "nothing drawn says '" + text + "':\n" + Engine.Describe());
		Engine.Click(item.Rect.center.x, item.Rect.center.y);
		Run(2);
	}

	public static bool Said(string part) { return Lines.Any(l => l.Contains(part)); }

	public static void RunUntil(Func<bool> done, int maxFrames = 3000)
	{
		for (int i = 0; i < maxFrames && !done(); i++) Engine.Frame();
		Assert.True(done(), "not reached in " + maxFrames + " frames; last frame:\n" + Engine.Describe());
	}
}

// A local HTTP server on 127.0.0.1 that the WWW redirect setting points the game's URLs at.
public sealed class LocalServer : IDisposable
{
	readonly HttpListener listener;
	public readonly Dictionary<string, string> Files = new Dictionary<string, string>();
	public readonly List<string> Posts = new List<string>();
	public readonly string Prefix;

	public LocalServer()
	{
		for (int port = 18080 + Environment.ProcessId % 1000; ; port++)
		{
			try
			{
				Prefix = "http://127.0.0.1:" + port + "/";
				listener = new HttpListener();
				listener.Prefixes.Add(Prefix);
				listener.Start();
				break;
			}
			catch (HttpListenerException) { }
		}
		new Thread(Serve) { IsBackground = true }.Start();
	}

	// points the project's hosts at this server
	public void Redirect()
	{
		foreach (var h in Harness.Hosts) Engine.Redirects.Insert(0, (h, Prefix + h.Substring(8).Split('.')[0] + "/"));
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext c;
			try { c = listener.GetContext(); } catch (Exception) { return; }
			string path = c.Request.Url.AbsolutePath.TrimStart('/');
			if (c.Request.HttpMethod == "POST")
			{
				using (var r = new System.IO.StreamReader(c.Request.InputStream)) lock (Posts) Posts.Add(WebUtility.UrlDecode(r.ReadToEnd()));
			}
			string body;
			lock (Files) Files.TryGetValue(path, out body);
			c.Response.StatusCode = body == null && c.Request.HttpMethod != "POST" ? 404 : 200;
			var bytes = Encoding.UTF8.GetBytes(body ?? "ok");
			c.Response.OutputStream.Write(bytes, 0, bytes.Length);
			c.Response.Close();
		}
	}

	public void Dispose() { listener.Close(); }
}
