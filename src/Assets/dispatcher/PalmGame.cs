using System.Collections.Generic;
using UnityEngine;

// One game of the native games library: what it is, its help, resolutions, saved data, controls and cheats.
public class PalmGame {
	public string appsku = "";
	public string appname = "";
	public int gameno;
	public int whichResolution = 1;		// 1-based, as SETRESOLUTION takes it
	public int fps = 30;				// set by the game's "fps:" results
	public Color32[] current_palette = DefaultPalette();	// set by the game's "setpalette:" results
	public List<CheatKey> cheatKeys;	// null when the game has none
	public string preferred_control_scheme = "legacy";
	public int controls_required;		// ControlSchemes bits

	string helptext;
	List<Vector2> resolutions = new List<Vector2>();

	// info: the library's gameinfo(gameno), "sku:ski;scheme:lr1;controls:left+right+fire1;cheat:L,Extra lives"
	public PalmGame(int gameno, string info) {
		this.gameno = gameno;
		foreach (string s in info.Split(';')) {
			string v = dispatcher1.ReplyValue(s);
			if (s.StartsWith("sku:")) appsku = v;
			if (s.StartsWith("scheme:")) preferred_control_scheme = v;
			if (s.StartsWith("controls:")) controls_required = ControlSchemes.Parse(v);
			if (s.StartsWith("cheat:") && v.Length > 2) {
				if (cheatKeys == null) cheatKeys = new List<CheatKey>();
				cheatKeys.Add(new CheatKey(v[0], v.Substring(2)));
			}
		}
		dispatcher1.entrypoint(D1OP.SETGAMENO, gameno);
		appname = dispatcher1.ReplyValue(dispatcher1.entrypoint(D1OP.GETAPPNAME, 0));
		helptext = dispatcher1.entrypoint(D1OP.GETHELP, 0);
		foreach (string r in dispatcher1.entrypoint(D1OP.GETRESOLUTIONS, 0).Split('\t')) {
			string[] wh = dispatcher1.ReplyValue(r).Split(',');
			int w, h;
			if (wh.Length == 2 && int.TryParse(wh[0], out w) && int.TryParse(wh[1], out h)) resolutions.Add(new Vector2(w, h));
		}
	}

	// the chosen resolution in pixels
	public Vector2 resolution { get {
		int i = whichResolution - 1;
		return (i >= 0 && i < resolutions.Count) ? resolutions[i] : new Vector2(160, 160);
	} }

	string PrefsKey(string what) {
		return string.Format("PalmGame-{0}-{1}", appsku, what);
	}

	// the game's saved data as letter pairs (GETDATA), null when there is none
	public string datablock { get {
		string s = PlayerPrefs.GetString(PrefsKey("data"));
		return string.IsNullOrEmpty(s) ? null : s;
	} }

	public void SetDataBlock(string s) {
		PlayerPrefs.SetString(PrefsKey("data"), s ?? "");
	}

	public bool CheckAppUnlocked() {
		return SETTINGS.CheckAppUnlocked(appsku);
	}

	public string appdetailtext() {
		return helptext;
	}

	public string statistics1() {
		return string.Format("plays: {0}\nlaunches: {1}\nplayed: {2}",
			Statistics.GetNumPlays(appsku), Statistics.GetNumLaunches(appsku),
			STATE.TimeFormatter(Statistics.GetSecondsPlayed(appsku)));
	}

	// index into ControlSchemes.allschemes; wraps both ways; kept per game by name
	public int CurrentControlSchemeNo {
		get {
			int n = ControlSchemes.IndexOf(PlayerPrefs.GetString(PrefsKey("scheme")));
			if (n < 0) n = ControlSchemes.IndexOf(preferred_control_scheme);
			return n < 0 ? 0 : n;
		}
		set {
			int count = ControlSchemes.allschemes.Count;
			PlayerPrefs.SetString(PrefsKey("scheme"), ControlSchemes.allschemes[((value % count) + count) % count].name);
		}
	}

	public void ResetToPreferredControlScheme() {
		int n = ControlSchemes.IndexOf(preferred_control_scheme);
		CurrentControlSchemeNo = n < 0 ? 0 : n;
	}

	// until a game sends its own: 3 bits red, 3 green, 2 blue
	static Color32[] DefaultPalette() {
		Color32[] p = new Color32[256];
		for (int i = 0; i < 256; i++) {
			p[i] = new Color32((byte)((i >> 5) * 255 / 7), (byte)(((i >> 2) & 7) * 255 / 7), (byte)((i & 3) * 85), 255);
		}
		return p;
	}
}
