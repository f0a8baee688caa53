using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Main menu, attract mode, playing a game, the pause menu, test1rendercolor.
public class GamesTests
{
	static readonly Color32 SkiBG = new Color32(0xF4, 0xF8, 0xFF, 255), TrukBG = new Color32(0x2E, 0x7D, 0x32, 255);

	static void Menu(RuntimePlatform p = RuntimePlatform.WindowsPlayer)
	{
		Harness.Start("mainmenu", p);
		Harness.RunUntil(() => Harness.Shows("PLAY!"));
	}

	// gameoptions -> test1 with the game at this cursor position
	static void Play(int cursor, string prefs = null, Action before = null)
	{
		Harness.Start("gameoptions", RuntimePlatform.WindowsPlayer, () =>
		{
			if (prefs != null) Engine.PrefsFile = prefs;
			SETTINGS.MainmenuCursorPosition = cursor;
			if (before != null) before();
		});
		Harness.Run(3);
		Assert.Equal("test1", Application.loadedLevelName);
	}

	static void ClickItem(Func<DrawnItem, bool> which)
	{
		var item = Engine.LastFrame.First(which);
		Engine.Click(item.Rect.center.x, item.Rect.center.y);
		Harness.Run(2);
	}

	static void EnableAll()
	{
		typeof(ProductConfiguration).GetProperty("EnableAllApps").SetValue(null, true);
		dispatcher1.ReloadGameList();
	}

	[Fact]
	public void MainMenuMovesTheCursorTogglesDetailsOpensUrlsAndDoubleTapPlays()
	{
		Menu();
		Harness.Press(KeyCode.UpArrow);
		Assert.Equal(0, SETTINGS.MainmenuCursorPosition);
		Harness.Press(KeyCode.DownArrow);
		Assert.Equal(1, SETTINGS.MainmenuCursorPosition);
		Harness.Press(KeyCode.D);
		Assert.True(Harness.Shows("Drive the monster truk") && Harness.Shows("plays: 0\nlaunches: 0"));
		Harness.Click("Tap above for attract mode");
		Harness.Run();	// a button answers after its frame's drawing
		Assert.True(Harness.Shows("Tap above for game details"));
		Harness.Click("ObvovioMaster2D!");
		Assert.True(Harness.Said("url: http://www.studio.example/anthology"));
		ClickItem(i => i.TextureName == "t2d_twitter");
		Assert.True(Harness.Said("url: http://www.twitter.com/retrogamestudio"));
		Harness.Click(" Pop Flies ");
		Assert.Equal(2, SETTINGS.MainmenuCursorPosition);
		Assert.False(Harness.Said("scene: gameoptions"));
		Harness.Click(" Pop Flies ");
		Harness.Run(3);
		Assert.True(Harness.Said("scene: gameoptions"));
		Assert.Equal("test1", Application.loadedLevelName);
	}

	[Fact]
	public void MainMenuKeysAndButtonsLeaveForTheirScreens()
	{
		foreach (var (act, scene) in new (Action, string)[] {
			(() => Harness.Press(KeyCode.Return), "gameoptions"), (() => Harness.Click("PLAY!"), "gameoptions"),
			(() => Harness.Press(KeyCode.O), "options"), (() => Harness.Click("OPTIONS"), "options") })
		{
			Menu();
			act();
			Assert.True(Harness.Said("scene: " + scene), scene);
			Assert.False(AttractMode.running);
		}
		Menu();
		Harness.Press(KeyCode.Escape);
		Assert.True(Engine.QuitRequested);
		Menu(RuntimePlatform.IPhonePlayer);
		ClickItem(i => i.TextureName == "t2d_gamecenter");
		Assert.True(Harness.Said("social: "));
	}

	[Fact]
	public void AttractModePlaysTheSelectedGameSilentlyAndFollowsTheCursor()
	{
		Menu();
		Harness.RunUntil(() => STATE.playing, 600);
		Assert.Equal(SkiBG, AttractMode.ps.t2d.GetPixels32()[0]);
		var before = AttractMode.ps.t2d.GetPixels32();
		Harness.Run(10);
		Assert.NotEqual(before, AttractMode.ps.t2d.GetPixels32());
		Assert.False(Harness.Said("sound: game_start"));
		Harness.Press(KeyCode.DownArrow);
		Harness.RunUntil(() => AttractMode.ps.t2d.GetPixels32()[0].Equals(TrukBG), 30);
		Harness.Press(KeyCode.D);
		before = AttractMode.ps.t2d.GetPixels32();
		Harness.Run(30);
		Assert.Equal(before, AttractMode.ps.t2d.GetPixels32());
		Harness.Press(KeyCode.D);
		Harness.Press(KeyCode.DownArrow);   // Pop Flies, whose demo is started with a typed Return
		Harness.Press(KeyCode.Return, 30);
		Assert.True(Application.loadedLevelName == "test1" && !STATE.playing);   // the game waits at its title
	}

	[Fact]
	public void PlayingTakesKeysTextAndTouchesTalliesAndKeepsTheDataAcrossRuns()
	{
		string prefs = Path.GetTempFileName();
		try
		{
			Play(1, prefs);
			Assert.Equal(TrukBG, dispatcher1.currentgame.current_palette[0]);
			Engine.TypeText("?");
			Harness.Run(4);
			Assert.True(Harness.Said("url: http://www.studio.example/anthology/truk"));
			Harness.Lines.Clear();
			var surface = Engine.LastFrame.First(i => i.Kind == "mesh").Rect;
			Engine.Touch(new Vector2(surface.center.x, surface.y + surface.height - 4));	// "? OR TAP HERE" at the bottom
			Harness.Run(4);
			Engine.ReleaseTouches();
			Harness.Run(2);
			Assert.True(Harness.Said("url: http://www.studio.example/anthology/truk"));
			Assert.False(STATE.playing);
			Harness.Press(KeyCode.Return, 4);
			Assert.True(STATE.playing && Harness.Said("sound: game_start"));
			Engine.Focus(true);	// back to the window: the game goes on
			Harness.Run(2);
			Assert.True(STATE.playing && Application.loadedLevelName == "test1");
			Engine.HoldKey(KeyCode.LeftArrow);	// into the left lane, where the traffic comes
			Harness.RunUntil(() => !STATE.playing);
			Engine.ReleaseKey(KeyCode.LeftArrow);
			Assert.True(Harness.Said("sound: truk_crash"));
			Harness.Run(2);
			Assert.Equal(1, Statistics.GetNumPlays("truk"));
			Assert.Equal(1, Statistics.GetNumLaunches("truk"));
			Assert.InRange(Statistics.GetSecondsPlayed("truk"), 1f, 60f);
			Assert.Equal(600f - Statistics.GetSecondsPlayed("truk"), Unlocks.GetTimeUntilNextUnlock(), 2);
			Harness.Press(KeyCode.Escape);
			Harness.Click("SUSPEND");
			Assert.Equal("mainmenu", Application.loadedLevelName);
			string saved = dispatcher1.AllEnabledGames[1].datablock;
			Assert.True(saved != null && saved != "AaAaAaAaFk", saved);	// a high score was kept

			Play(1, prefs);	// a second run of the program
			Assert.Equal(2, Statistics.GetNumLaunches("truk"));
			Assert.Equal(saved, dispatcher1.entrypoint(D1OP.GETDATA, 0));
			Engine.Focus(false);	// the window loses focus: suspended to the game list
			Harness.Run(2);
			Assert.Equal("mainmenu", Application.loadedLevelName);
		}
		finally { File.Delete(prefs); }
	}

	[Fact]
	public void PauseMenuResumesSetsAudioCheatsResetsAndSuspends()
	{
		Play(0);
		Harness.Press(KeyCode.Return, 4);
		Assert.True(STATE.playing);
		Harness.Press(KeyCode.Escape);
		Assert.True(Harness.Shows("GAME PAUSED") && Harness.Shows("Ski Run (ski)"));
		Assert.False(STATE.running);
		Harness.Click("RESUME");
		Harness.Run();
		Assert.True(STATE.running && !Harness.Shows("GAME PAUSED"));
		Harness.Seconds(0.6f);
		Harness.Press(KeyCode.Escape);
		Assert.Equal(AudioVolumeLevel.HIGH, SETTINGS.VolumeLevel);
		Harness.Click("AUDIO:");
		Harness.Run();
		Assert.True(SETTINGS.VolumeLevel == AudioVolumeLevel.OFF && Harness.Shows("AUDIO:\nOFF"));
		Harness.Click("CHEATS");
		Harness.Run(2);
		Harness.Click("Slow motion");
		Assert.True(Harness.Said("cheat S used") && dispatcher1.currentgame.fps == 15);
		Harness.Click("DONE");
		Harness.Run();
		Assert.True(Harness.Shows("RESET") && !STATE.running);
		Harness.Click("RESET");
		Harness.Run();
		Assert.True(Harness.Shows("CONFIRM\nRESET?"));
		Engine.Click(300, 560);	// elsewhere: no longer confirming
		Harness.Run(3);
		Assert.False(Harness.Shows("CONFIRM"));
		Harness.Click("RESET");
		Harness.Run();
		Harness.Lines.Clear();
		Harness.Click("CONFIRM");
		Harness.Run();
		Assert.True(STATE.running && !Harness.Shows("GAME PAUSED"));
		Harness.Seconds(0.6f);
		Assert.True(Harness.Said("sound: game_start") && dispatcher1.currentgame.fps == 30);   // the restarted game's own results
		Harness.Press(KeyCode.Escape);
		Harness.Click("SUSPEND");
		Assert.Equal("mainmenu", Application.loadedLevelName);
	}

	[Fact]
	public void Test1RenderColorDrawsTheGameIntoItsPlanesTexture()
	{
		Harness.Start("credits");
		dispatcher1.entrypoint(D1OP.SETGAMENO, 1);
		dispatcher1.entrypoint(D1OP.SETRESOLUTION, 1);
		var plane = GameObject.CreatePrimitive(PrimitiveType.Plane);
		plane.AddComponent<test1rendercolor>();
		Harness.Run(2);
		var t2d = (Texture2D)plane.GetComponent<Renderer>().material.mainTexture;
		var px = t2d.GetPixels32();
		Assert.Equal(512 * 512, px.Length);
		Assert.Equal(TrukBG, px[0]);
		Assert.Equal(TrukBG, px[512 * 159]);	// the last of the game's 160 rows, 512 pixels apart
		Assert.Equal(0, px[160].a);	// beyond the game's width and height: untouched
		Assert.Equal(0, px[512 * 160].a);
	}

	[Fact]
	public void ResultStringsAreParsedAndBadOnesReported()
	{
		var m = typeof(STATE).GetMethod("process_oneframe_results", BindingFlags.NonPublic | BindingFlags.Static);
		Action<string> results = s => m.Invoke(null, new object[] { s });
		Harness.Start("credits", RuntimePlatform.WindowsPlayer, () => SETTINGS.MainmenuCursorPosition = 0);
		var ski = dispatcher1.currentgame;
		results("keylabel:9,x;keylabel:5;motion8:123;setpalette:ABC;fps:x;err:bad;log:note;url:http://u.example/;playing:1;snd:game_over");
		Assert.True(Harness.Said("error: Failed parsing keylabel"));
		Assert.True(Harness.Said("warning: motion8: did not receive 8"));
		Assert.True(Harness.Said("setpalette: call returned 0 colors"));
		Assert.True(Harness.Said("error: err:bad") && Harness.Said("warning: log:note"));
		Assert.True(Harness.Said("url: http://u.example/") && Harness.Said("sound: game_over"));
		Assert.True(STATE.playing);
		Assert.Equal(30, ski.fps);
		Assert.Null(UIButtonFactory.Motion8characters);
		results("motion8:12345678;fps:12;setpalette:" + string.Concat(Enumerable.Repeat("0A0B0C", 256)) + ";playing:0");
		Assert.Equal("12345678", UIButtonFactory.Motion8characters);
		Assert.Equal(12, ski.fps);
		Assert.Equal(new Color32(10, 11, 12, 255), ski.current_palette[255]);
		Assert.False(STATE.playing);
		results("motion8:;appevent:finishgame/sku:ski/score:5");
		Assert.Null(UIButtonFactory.Motion8characters);
		Assert.Equal(1, Statistics.GetNumPlays("ski"));
	}

	[Fact]
	public void DataBlockLetterPairsAreWrittenBackAndDamageIsReported()
	{
		// high score 1: bytes 0,0,0,1 and the check byte 0x5A+1, each as two letters
		Play(0, null, () => dispatcher1.currentgame.SetDataBlock("AaAaAaAbFl"));
		Assert.Equal("AaAaAaAbFl", dispatcher1.entrypoint(D1OP.GETDATA, 0));
		Assert.False(Harness.Said("damaged"));
		Play(0, null, () => dispatcher1.currentgame.SetDataBlock("AaAaAaAbFk"));
		Assert.True(Harness.Said("error: err:ski: saved data is damaged"));
		Assert.Equal("AaAaAaAaFk", dispatcher1.entrypoint(D1OP.GETDATA, 0));
	}

	[Fact]
	public void ControlSchemesWrapBothWaysAreKeptPerGameAndCoverTheGamesNeeds()
	{
		Harness.Start("credits");
		EnableAll();
		var games = dispatcher1.AllEnabledGames;
		var all = ControlSchemes.allschemes;
		foreach (var g in games)
		{
			Assert.Equal(g.preferred_control_scheme, all[g.CurrentControlSchemeNo].name);
			Assert.True(all[g.CurrentControlSchemeNo].FullySupports(g.controls_required), g.appsku);
		}
		Assert.False(all[ControlSchemes.IndexOf("lr1")].FullySupports(games[2].controls_required));	// pop needs up and down
		Assert.False(all[ControlSchemes.IndexOf("dpad4+2")].FullySupports(games[3].controls_required));	// lander: analog
		games[0].CurrentControlSchemeNo = -1;
		Assert.Equal(all.Count - 1, games[0].CurrentControlSchemeNo);
		games[0].CurrentControlSchemeNo = all.Count;
		Assert.Equal(0, games[0].CurrentControlSchemeNo);
		Assert.Equal("dpad2+1", all[games[1].CurrentControlSchemeNo].name);
		dispatcher1.ReloadGameList();
		Assert.Equal(0, dispatcher1.AllEnabledGames[0].CurrentControlSchemeNo);	// kept in the prefs
		dispatcher1.AllEnabledGames[0].ResetToPreferredControlScheme();
		Assert.Equal("lr1", all[dispatcher1.AllEnabledGames[0].CurrentControlSchemeNo].name);
	}

	[Fact]
	public void GameListKeepsTheConfiguredSkusUntilEnableAllAndAReload()
	{
		Menu();
		Assert.Equal(new[] { "ski", "truk", "pop" }, dispatcher1.AllEnabledGames.Select(g => g.appsku));
		Assert.False(ProductConfiguration.CheckSKUEnabled("lander"));
		typeof(ProductConfiguration).GetProperty("EnableAllApps").SetValue(null, true);
		Assert.Equal(3, dispatcher1.MaxGames);
		dispatcher1.entrypoint(D1OP.SETGAMENO, 1);
		dispatcher1.ReloadGameList();
		Assert.Equal("lander", dispatcher1.AllEnabledGames[3].appsku);
		Assert.Equal("appname:Monster Truk", dispatcher1.entrypoint(D1OP.GETAPPNAME, 0));	// the library's game kept
		Engine.LoadScene("mainmenu");
		Harness.RunUntil(() => Harness.Shows(" Lunar Lander "));
	}
}
