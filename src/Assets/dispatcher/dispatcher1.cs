using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

// The way to the native games library (libtest1): its D1OP entry point, the list of games, input and pixels.
public static class dispatcher1 {
	[DllImport("libtest1", EntryPoint = "entrypoint")]
	static extern IntPtr native_entrypoint(int op, int arg);
	[DllImport("libtest1")]
	static extern IntPtr gameinfo(int gameno);		// "sku:..;scheme:..;controls:..;cheat:K,text"
	[DllImport("libtest1")]
	static extern void setanalog(int channel, float value);
	[DllImport("libtest1")]
	static extern void settouch(int x, int y, int down);
	[DllImport("libtest1")]
	static extern void rendercolor(IntPtr rgba, int span, int rows);

	static int nativeGameNo = -1;		// the game the library has selected
	static Queue<float> frameTimes = new Queue<float>();
	static List<PalmGame> _AllEnabledGames;
	static string _libtest1_version;

	public static string entrypoint(D1OP op, int arg) {
		if (op == D1OP.SETGAMENO) nativeGameNo = arg;
		if (op == D1OP.ONEFRAME) {
			frameTimes.Enqueue(Time.time);
			DropOldFrameTimes();
		}
		return Marshal.PtrToStringAnsi(native_entrypoint((int)op, arg)) ?? "";
	}

	// the value of a "label:value" reply
	internal static string ReplyValue(string reply) {
		int i = reply.IndexOf(':');
		return i < 0 ? reply : reply.Substring(i + 1);
	}

	public static List<PalmGame> AllEnabledGames { get {
		if (_AllEnabledGames == null) {
			_AllEnabledGames = new List<PalmGame>();
			int keep = nativeGameNo;
			int max;
			int.TryParse(ReplyValue(entrypoint(D1OP.GETMAXGAMES, 0)), out max);
			for (int n = 0; n < max; n++) {
				PalmGame pg = new PalmGame(n, Marshal.PtrToStringAnsi(gameinfo(n)) ?? "");
				if (ProductConfiguration.CheckSKUEnabled(pg.appsku)) _AllEnabledGames.Add(pg);
			}
			if (keep >= 0) entrypoint(D1OP.SETGAMENO, keep);
		}
		return _AllEnabledGames;
	} }

	public static int MaxGames { get { return AllEnabledGames.Count; } }

	public static void ReloadGameList() {
		_AllEnabledGames = null;
	}

	public static PalmGame currentgame { get { return AllEnabledGames[SETTINGS.MainmenuCursorPosition]; } }
	public static string currentgamesku { get { return currentgame.appsku; } }
	public static Vector2 currentgameresolution { get { return currentgame.resolution; } }
	public static int currentframerate { get { return currentgame.fps; } }

	static void DropOldFrameTimes() {
		// a second back, less a little for the rounding of Time.time
		while (frameTimes.Count > 0 && frameTimes.Peek() <= Time.time - 0.9995f) frameTimes.Dequeue();
	}

	// frames the game ran in the last second
	public static int apparentFrameRate { get {
		DropOldFrameTimes();
		return frameTimes.Count;
	} }

	public static string libtest1_version { get {
		if (_libtest1_version == null) _libtest1_version = ReplyValue(entrypoint(D1OP.GETVERSION, 64));
		return _libtest1_version;
	} }

	public static void SendKeystrokeAndPumpOneFrame(char c) {
		entrypoint(D1OP.UNICODE, c);
		STATE.DispatchAndProcessResults(D1OP.ONEFRAME, 0);
	}

	public static void SendAnalogChannel(int channel, float value) {
		setanalog(channel, value);
	}

	// in pixels of the game's resolution, top left origin
	public static void SetScreenTouchPosition(Vector2 pos) {
		settouch((int)pos.x, (int)pos.y, 1);
	}

	public static void ResetScreenTouchPosition() {
		settouch(0, 0, 0);
	}

	public static void PinTextureAndCallNativeRenderColor(PresentationSurface2 ps) {
		PinTextureAndCallNativeRenderColor(ps.t2d, ps.t2d.width);
	}

	// the library draws the current game into the pixels: top row first, rows span pixels apart
	public static void PinTextureAndCallNativeRenderColor(Texture2D t2d, int span) {
		Color32[] pixels = t2d.GetPixels32();
		GCHandle pin = GCHandle.Alloc(pixels, GCHandleType.Pinned);
		try {
			rendercolor(pin.AddrOfPinnedObject(), span, pixels.Length / span);
		} finally {
			pin.Free();
		}
		t2d.SetPixels32(pixels);
		t2d.Apply();
	}
}
