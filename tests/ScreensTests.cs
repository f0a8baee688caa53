using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Screens around the games: unlock, pause-menu controls and the on-screen controls, options, keyboard
// remapping, quit, store, the test scenes and editor screenshots; and the rules under them.
public class ScreensTests
{
	static void Tap(float x, float y) { Engine.Click(x, y); Harness.Run(2); }
	static void Touch(float x, float y) { Engine.Touch(new Vector2(x, y)); Harness.Run(1); }
	static void Move(float x, float y) { Engine.MoveTouches(new Vector2(x, y)); Harness.Run(1); }
	static void Untouch() { Engine.ReleaseTouches(); Harness.Run(2); STATE.hardkeys = 0; }
	static void Click(string text) { Harness.Click(text); Harness.Run(1); }   // and a frame to draw what it did
	static string Native(D1OP op, int arg) { return dispatcher1.entrypoint(op, arg); }

	// Ski Run on a phone, its game started with FIRE (it then says playing:1)
	static void PlaySkiOnAPhone()
	{
		Harness.Start("test1", RuntimePlatform.Android);
		Harness.Run(3);
		Harness.Press(KeyCode.LeftControl, 3);
		Harness.RunUntil(() => STATE.playing, 30);
		Harness.Run(10);
	}

	static void UseScheme(string name)
	{
		dispatcher1.currentgame.CurrentControlSchemeNo = ControlSchemes.IndexOf(name);
		UIButtonFactory.MakeAppropriateControls();
		Harness.Run(2);
	}

	[Fact]
	public void UnlockScreenSpendsAnEarnedUnlockOrSaysHowLongUntilTheNext()
	{
		Harness.Start("mainmenu", before: () => ProductConfiguration.BypassUnlockAllApps = false);
		Harness.Run(5);
		Harness.Press(KeyCode.Return, 3);
		Assert.Equal("unlockgame", Application.loadedLevelName);
		Assert.True(Harness.Shows("You have 2 unlocks available."));
		Click("UNLOCK!");
		Harness.Run(2);
		Assert.Equal("test1", Application.loadedLevelName);
		Assert.True(SETTINGS.CheckAppUnlocked("ski") && !SETTINGS.CheckAppUnlocked("truk"));
		Assert.Equal(1, Unlocks.GetAvailableUnlocks());

		Harness.Start("unlockgame", before: () =>
		{
			ProductConfiguration.BypassUnlockAllApps = false;
			PlayerPrefs.SetInt("UnlocksAvailable", 0);
			Unlocks.TallyTimeTowardsUnlocks(150);   // 450 s of the first 600 to go
		});
		Harness.Run(2);
		Assert.True(Harness.Shows("no more\nunlocks") && Harness.Shows("approximately\n8 minutes"));
		Assert.False(Harness.Shows("UNLOCK!"));
		Click("Play some");
		Assert.Equal("mainmenu", Application.loadedLevelName);
	}

	[Fact]
	public void PauseMenuControlsCycleRestoreAcceptAndEscapeRevertsOnPhonesOnly()
	{
		Harness.Start("test1");
		Harness.Run(3);
		Harness.Press(KeyCode.Escape);
		Assert.True(Harness.Shows("RESUME") && !Harness.Shows("CONTROLS"));

		Harness.Start("test1", RuntimePlatform.Android);
		Harness.Run(3);
		Engine.Tap(new Vector2(100, 200), new Vector2(240, 200), new Vector2(400, 200));   // the first finger where CONTROLS comes
		Harness.Run(3);
		Assert.True(Harness.Shows("RESUME"));   // the pause menu, not the controls its button opens
		var game = dispatcher1.currentgame;
		int pref = game.CurrentControlSchemeNo;
		Assert.Equal("lr1", ControlSchemes.allschemes[pref].name);
		Click("CONTROLS");
		Assert.True(Harness.Shows("preferred (default)"));
		Click("Next");
		Harness.Run(1);
		Assert.Equal(pref + 1, game.CurrentControlSchemeNo);
		Assert.True(Harness.Shows("may not fully"));   // "lr" has no FIRE1
		Click("Prev");
		Click("Prev");
		Assert.Equal(pref - 1, game.CurrentControlSchemeNo);
		Click("Restore");
		Assert.Equal(pref, game.CurrentControlSchemeNo);
		Click("Next");
		Click("ACCEPT");
		Assert.True(Harness.Shows("CONTROLS"));   // back to the pause menu, the scheme kept and laid out
		Assert.Equal(pref + 1, game.CurrentControlSchemeNo);
		Assert.Equal(new[] { HARDKEY.LEFT, HARDKEY.RIGHT },
			STATE.CurrentUIButtons.GetComponents<uiButton>().Where(b => !b.ReverseSensePlayingFlag).Select(b => b.bit).ToArray());

		Harness.Press(KeyCode.Escape);   // resume, then pause again
		Harness.Seconds(0.6f);
		Assert.False(STATE.playing);   // the game at its title wins over the controls preview
		Harness.Press(KeyCode.Escape);
		Click("CONTROLS");
		Click("Next");
		Harness.Press(KeyCode.Escape);
		Assert.Equal(pref + 1, game.CurrentControlSchemeNo);
		Assert.True(Harness.Shows("CONTROLS") && STATE.currentTest1Paused);
	}

	[Fact]
	public void EachControlSchemeSendsItsKeysTouchOrAnalogInputToTheGame()
	{
		PlaySkiOnAPhone();   // 480x800
		UseScheme("lr1");
		Touch(60, 740); Assert.Equal((int)HARDKEY.LEFT, STATE.hardkeys); Untouch();
		Touch(420, 740); Assert.Equal((int)HARDKEY.FIRE1, STATE.hardkeys); Untouch();
		UseScheme("dpad4+2");   // the 4-way pad, 202 px square at the bottom left
		Touch(100, 620); Assert.Equal((int)HARDKEY.UP, STATE.hardkeys); Untouch();
		Touch(180, 700); Assert.Equal((int)HARDKEY.RIGHT, STATE.hardkeys); Untouch();
		Touch(100, 700); Assert.Equal(0, STATE.hardkeys); Untouch();   // dead zone
		UseScheme("vab8+2");
		Touch(100, 700); Move(160, 700); Assert.Equal((int)HARDKEY.RIGHT, STATE.hardkeys); Untouch();
		UseScheme("abshalf");
		Touch(120, 740);
		Assert.Equal((int)HARDKEY.FIRE1, STATE.hardkeys);
		Assert.Equal(new Vector2(0.5f, 0.9f), STATE.otherTouchInputXY);
		Harness.Run(2);
		Assert.Equal("touch:80,144", Native(D1OP.TOUCHINFO, 0));
		Untouch();
		UseScheme("strk-lr");
		Touch(200, 700); Move(260, 700); Harness.Run(2);
		Assert.StartsWith("touch:9", Native(D1OP.TOUCHINFO, 0));   // right of the middle (80)
		Untouch();
		UseScheme("lunar2");   // horizontal slider 240x120 at the bottom left, vertical 120x240 at the right
		Touch(60, 740); Engine.Touch(new Vector2(420, 620)); Harness.Run(4);
		Assert.Equal("analog:0.250", Native(D1OP.ANALOG, 0));
		Assert.Equal("analog:0.750", Native(D1OP.ANALOG, 1));   // 60 px below its top
		Untouch();
	}

	[Fact]
	public void VAButtonSteersByTheDragFromWhereItsFingerWentDown()
	{
		PlaySkiOnAPhone();
		UseScheme("none");
		var v = STATE.CurrentUIButtons.AddComponent<VAButton>();
		v.r_downable = new Rect(0, 600, 400, 200);   // dead zone 20 px
		Touch(450, 700); Move(300, 700); Assert.Equal(0, STATE.hardkeys); Untouch();   // went down outside
		Touch(200, 700); Move(215, 690); Assert.Equal(0, STATE.hardkeys);
		Move(150, 650); Assert.Equal((int)(HARDKEY.LEFT | HARDKEY.UP), STATE.hardkeys); Untouch();
		v.constrainY = true;
		Touch(200, 700); Move(260, 780); Assert.Equal((int)HARDKEY.RIGHT, STATE.hardkeys); Untouch();
		v.constrainY = false;
		v.analog = true;
		Touch(200, 700); Move(250, 650);
		Assert.True(STATE.otherTouchInputAvailable);
		Assert.Equal(new Vector2(0.75f, 0.25f), STATE.otherTouchInputXY);
		Assert.Equal(0, STATE.hardkeys);
		Untouch();
	}

	[Fact]
	public void MicroTouchGivesTheMouseAsFingerZeroAndTouchesWinOverIt()
	{
		Harness.Start("storeios");
		Engine.Click(10, 590);
		Harness.Run(1);
		var mt = MicroTouch.GatherMicroTouches().Single();
		Assert.Equal((TouchPhase.Began, 0, new Vector2(10, 10)), (mt.phase, mt.fingerId, mt.position));
		Harness.Run(1);
		Assert.Equal(TouchPhase.Ended, MicroTouch.GatherMicroTouches().Single().phase);
		Harness.Run(1);
		Assert.Empty(MicroTouch.GatherMicroTouches());
		Engine.Touch(new Vector2(100, 100), new Vector2(200, 300));
		Harness.Run(1);
		Assert.Equal(new[] { TouchPhase.Began, TouchPhase.Began }, MicroTouch.GatherMicroTouches().Select(t => t.phase));
		Harness.Run(1);
		Engine.MoveTouches(new Vector2(100, 120));
		Harness.Run(1);
		var two = MicroTouch.GatherMicroTouches();
		Assert.Equal(new[] { (TouchPhase.Moved, 0), (TouchPhase.Stationary, 1) }, two.Select(t => (t.phase, t.fingerId)));
		Assert.Equal(new Vector2(100, 480), two[0].position);
	}

	[Fact]
	public void OptionsScreenButtonsAndEscape()
	{
		Harness.Start("options");
		Harness.Run(2);
		Assert.False(Harness.Shows("TEST P.S."));
		Click("AUDIO: HIGH");
		Harness.Run(1);
		Assert.True(Harness.Shows("AUDIO: OFF"));
		int bg = SETTINGS.BGColorNo;
		Color before = Camera.main.backgroundColor;
		Click("BG COLOR");
		Assert.Equal(bg + 1, SETTINGS.BGColorNo);
		Assert.NotEqual(before, Camera.main.backgroundColor);
		Click("CREDITS");
		Assert.Equal("credits", Application.loadedLevelName);

		Harness.Start("options");
		Harness.Run(2);
		Click("KEYBOARD");
		Assert.Equal("keycodemapping", Application.loadedLevelName);
		Assert.Equal("options", Escape.destination);

		Harness.Start("options", RuntimePlatform.Android, () => ProductConfiguration.ShowDebugging = true);
		Harness.Run(2);
		Assert.False(Harness.Shows("KEYBOARD"));
		Click("TEST P.S.2");
		Assert.Equal("ztestonly_presentation_surface2", Application.loadedLevelName);
		Harness.Run(2);
		Harness.Press(KeyCode.Escape);   // the test screen sets its way back after attaching Escape
		Assert.Equal("options", Application.loadedLevelName);
		Harness.Press(KeyCode.Escape);
		Assert.Equal("mainmenu", Application.loadedLevelName);
	}

	[Fact]
	public void HoldingUOrThreeTouchesTogglesDebugAfter2sAndUnlockAllAfter10sThenLeaves()
	{
		Harness.Start("options");
		Harness.Run(2);
		Engine.HoldKey(KeyCode.U);
		Harness.Seconds(1.9f);
		Assert.False(STATE.DebugModeEnabled);
		Harness.Seconds(0.2f);
		Assert.True(STATE.DebugModeEnabled && Harness.Said("sound: 20140901_yeah"));
		Assert.True(Harness.Shows("Debug Mode Enabled"));
		Engine.ReleaseKey(KeyCode.U);
		Harness.Run(1);
		Engine.Touch(new Vector2(600, 400), new Vector2(620, 420), new Vector2(640, 440));   // away from BACK
		Harness.Seconds(2.1f);
		Assert.False(STATE.DebugModeEnabled);   // toggled back
		Engine.ReleaseTouches();
		Harness.Run(2);

		Engine.HoldKey(KeyCode.U);
		Harness.Seconds(10.1f);
		Assert.True(ProductConfiguration.EnableAllApps && STATE.DebugModeEnabled);
		Assert.Equal("mainmenu", Application.loadedLevelName);
		Engine.ReleaseKey(KeyCode.U);
		Harness.Run(5);
		Assert.True(Harness.Shows("Lunar Lander"));

		Harness.Press(KeyCode.O, 3);   // the second time off again: every game locked but bought ones
		Engine.HoldKey(KeyCode.U);
		Harness.Seconds(10.1f);
		Assert.False(ProductConfiguration.EnableAllApps || ProductConfiguration.BypassUnlockAllApps || STATE.DebugModeEnabled);
		Harness.Run(5);
		Assert.True(Harness.Shows("UNLOCK") && !Harness.Shows("Lunar Lander"));
	}

	static void ClickButton(string exact)
	{
		var b = Engine.LastFrame.First(i => i.Kind == "button" && i.Text == exact);
		Tap(b.Rect.center.x, b.Rect.center.y);
		Harness.Run(1);
	}

	[Fact]
	public void KeyboardRemappingPresetsRemapSaveForTheNextGameOrCancel()
	{
		Harness.Start("keycodemapping");
		Harness.Run(2);
		Assert.True(Harness.Shows("LeftArrow"));
		Click("CYCLE");
		Click("CYCLE");
		Assert.True(Harness.Shows("LeftShift") && keycodemapping.kcLeft == KeyCode.A);
		ClickButton("A");
		Assert.True(Harness.Shows("Tap a new key") && !Harness.Shows("SAVE"));
		Harness.Press(KeyCode.Escape);   // stop remapping, stay
		Assert.Equal(KeyCode.A, keycodemapping.kcLeft);
		ClickButton("A");
		Harness.Press(KeyCode.Z);
		Assert.True(Harness.Shows("Click a button below"));
		Assert.Equal(KeyCode.Z, keycodemapping.kcLeft);
		Click("SAVE");
		Assert.Equal("mainmenu", Application.loadedLevelName);
		Assert.Equal((int)KeyCode.Z, PlayerPrefs.GetInt("kcLeft"));
		keycodemapping.kcLeft = KeyCode.None;
		Engine.LoadScene("gameoptions");
		Harness.Run(3);
		Assert.Equal(KeyCode.Z, keycodemapping.kcLeft);   // test1 loaded the saved keys

		Harness.Start("keycodemapping");
		Harness.Run(2);
		ClickButton("LeftArrow");
		Harness.Press(KeyCode.Q);
		ClickButton("Q");
		Click("CANCEL");   // the first only stops remapping
		Assert.Equal("keycodemapping", Application.loadedLevelName);
		Click("CANCEL");
		Assert.Equal("mainmenu", Application.loadedLevelName);
		Assert.False(PlayerPrefs.HasKey("kcLeft"));
	}

	[Fact]
	public void QuitAppQuitsAFrameAfterSavingAndStoreGoesBack()
	{
		Harness.Start("quitapp");
		Harness.Run(1);
		Assert.False(Engine.QuitRequested);
		Harness.Run(1);
		Assert.True(Engine.QuitRequested && Harness.Said("quit"));

		Harness.Start("storeios", RuntimePlatform.IPhonePlayer);
		Harness.Run(2);
		Assert.True(Harness.Shows("STORE"));
		Click("BACK");
		Assert.Equal("mainmenu", Application.loadedLevelName);
	}

	[Fact]
	public void EscapeGoesToTheMainMenuUnlessTheScreenSetsAnotherAfterAttaching()
	{
		Harness.Start("unlockgame", RuntimePlatform.IPhonePlayer, () => Escape.destination = "credits");
		Harness.Run(2);
		Click("BACK");   // Escape's own button, for phones without an Escape key
		Assert.Equal("mainmenu", Application.loadedLevelName);
	}

	[Fact]
	public void LayoutAreaIsTheWholePhoneScreenAndACentredColumnOnWideOrTallScreens()
	{
		foreach (var (w, h, x, y, width) in new[] { (480, 800, 96f, 8f, 288f), (800, 600, 265f, 6f, 270f), (480, 1000, 96f, 81.9f, 288f) })
		{
			Harness.Start("options", RuntimePlatform.Android, () => { Engine.ScreenWidth = w; Engine.ScreenHeight = h; });
			Harness.Run(2);
			var r = Harness.Find("OPTIONS").Rect;
			Assert.Equal((x, y, width), (r.x, (float)Math.Round(r.y, 1), r.width));
		}
	}

	[Fact]
	public void PresentationSurfaceTestsChangeSizeOnTheLeftAndUpdateTypeOnTheRight()
	{
		foreach (var scene in new[] { "ztestonly_presentation_surface", "ztestonly_presentation_surface2" })
		{
			Harness.Start(scene);
			Harness.Run(2);
			Assert.True(Harness.Shows("512 x 256") && Engine.LastFrame.Any(i => i.Kind == "mesh"));
			Tap(100, 300);
			Assert.True(Harness.Shows("160 x 160"));
			var script = Camera.main.GetComponent<ztestonly_newPresentationSurface>();
			var type = typeof(ztestonly_newPresentationSurface).GetField("updateType", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			Tap(700, 300);
			Tap(700, 300);
			Assert.Equal("DIAGONALS", type.GetValue(script).ToString());
			Assert.True(Harness.Shows("160 x 160"));
			Assert.DoesNotContain(Harness.Lines, l => l.StartsWith("error"));
		}
	}

	[Fact]
	public void InteropAndTextModeTestScenes()
	{
		Harness.Start("ztestonly_interop");
		Harness.RunUntil(() => Harness.Shows("d1.ag.count=3"), 20);
		string log = Harness.Find("Output Log").Text;
		Assert.Contains("-> parsed as 4", log);
		Assert.Contains("Lunar Lander", log);
		Tap(100, 50);
		Assert.Contains("tap:(100,550);", Harness.Find("Output Log").Text);

		Harness.Start("ztestonly_text_mode_surface");
		Harness.Run(3);
		Assert.Contains(Engine.LastFrame, i => i.Kind == "mesh");
		Assert.DoesNotContain(Harness.Lines, l => l.StartsWith("error"));
	}

	[Fact]
	public void EditorScreenshotsOnlyInTheEditorNumberedAndKeepingEarlierOnes()
	{
		string dir = Path.Combine(Path.GetTempPath(), "t2shots-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		string cwd = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(dir);
		try
		{
			Harness.Start("zeroscene");
			Harness.Run(3);
			Harness.Press(KeyCode.F12);
			Assert.Empty(Directory.GetFiles(dir));

			File.WriteAllText("plbm1-1.png", "earlier");
			Harness.Start("zeroscene", before: () => Engine.IsEditor = true);
			Harness.Run(3);
			Harness.Press(KeyCode.F12);
			Harness.Press(KeyCode.F12);
			Assert.Equal(new[] { "plbm1-1.png", "plbm1-2.png", "plbm1-3.png" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f));
			Assert.Equal("earlier", File.ReadAllText("plbm1-1.png"));
			Assert.Equal("mainmenu", Application.loadedLevelName);   // kept across the scene load
		}
		finally
		{
			Directory.SetCurrentDirectory(cwd);
			Directory.Delete(dir, true);
		}
	}
}
