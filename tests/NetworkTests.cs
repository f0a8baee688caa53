using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Messages of the day, credits, remote configuration, promotions, analytics and leaderboards, and the
// rules they rest on.
public class NetworkTests
{
	const string ConfigFile = "config/kurtmaster2d/config.txt";
	const string PromoDir = "promos/promos/";	// https://promos.example/promos/ through LocalServer.Redirect

	static int Count(string part) { return Harness.Lines.Count(l => l.Contains(part)); }

	static bool Posted(LocalServer s, string part) { lock (s.Posts) return s.Posts.Any(p => p.Contains(part)); }

	// zeroscene with the project's hosts pointed at the server, time in coarse steps
	static void StartWith(LocalServer s, string scene, RuntimePlatform platform = RuntimePlatform.WindowsPlayer)
	{
		Harness.Start(scene, platform, () => { s.Redirect(); Engine.TimeStep = 0.25f; });
	}

	[Fact]
	public void MessagesOfTheDayTakeTurnsInTheMainMenuTitle()
	{
		using (var s = new LocalServer())
		{
			s.Files[ConfigFile] = "enable:ski\nmotd:Hello players\nmotd:Second message\n";
			StartWith(s, "zeroscene");
			// the changed configuration reloads the main menu once
			Harness.RunUntil(() => Count("scene: mainmenu") == 2 && Harness.Shows("ObvovioMaster2D!"), 100);
			float t0 = Time.time;
			Harness.RunUntil(() => Harness.Shows("Hello players"), 200);
			Assert.InRange(Time.time - t0, 7.5f, 9f);	// the title shows 8 s first
			Assert.False(Harness.Shows("ObvovioMaster2D!"));
			Harness.RunUntil(() => Harness.Shows("ObvovioMaster2D!"), 200);
			Harness.RunUntil(() => Harness.Shows("Second message"), 200);
			Harness.RunUntil(() => Harness.Shows("ObvovioMaster2D!"), 200);
			Harness.RunUntil(() => Harness.Shows("Hello players"), 200);	// round again
		}
	}

	[Fact]
	public void CreditsShowTheCreditsTextAndLeadBackToOptions()
	{
		Harness.Start("options", RuntimePlatform.IPhonePlayer);
		Harness.Run(2);
		Harness.Click("CREDITS");
		Harness.Run(1);
		Assert.Equal("credits", Application.loadedLevelName);
		Assert.True(Harness.Shows("Games by FENVOLIX."));
		Assert.Equal(ColorSchemes.GetBG(), Camera.main.backgroundColor);
		Harness.Click("BACK");
		Assert.Equal("options", Application.loadedLevelName);
		Harness.Press(KeyCode.C);
		Assert.Equal("credits", Application.loadedLevelName);
		Harness.Press(KeyCode.Escape);
		Assert.Equal("options", Application.loadedLevelName);
		Harness.Run(1);
		Harness.Click("BACK");
		Assert.Equal("mainmenu", Application.loadedLevelName);
	}

	[Fact]
	public void ChangedRemoteConfigurationReloadsTheMainMenuListOnce()
	{
		using (var s = new LocalServer())
		{
			s.Files[ConfigFile] = "enable:lander\ndisable:truk\n";
			StartWith(s, "zeroscene");
			Harness.Run(60);
			Assert.Equal("mainmenu", Application.loadedLevelName);
			Assert.True(Harness.Shows(" Lunar Lander ") && Harness.Shows(" Ski Run "));
			Assert.False(Harness.Shows(" Monster Truk "));
			Assert.Equal(2, Count("scene: mainmenu"));	// the same text fetched again changes nothing
			Assert.Equal("enable:lander\ndisable:truk\n", SETTINGS.GetStoredRemoteConfig());
		}
	}

	[Fact]
	public void HtmlOrAFailedFetchChangesNothing()
	{
		using (var s = new LocalServer())
		{
			s.Files[ConfigFile] = "<html>enable:lander</html>";
			StartWith(s, "ztestonly_configurationreader");
			Harness.Run(3);
			Assert.True(Harness.Said("Got HTML for remote config, not using."));
			Assert.Equal("", SETTINGS.GetStoredRemoteConfig());

			s.Files.Remove(ConfigFile);
			StartWith(s, "zeroscene");
			PlayerPrefs.SetString("RemoteConfig-20160222", "enable:lander");
			Harness.Run(20);
			Assert.True(Harness.Said("Unable to read remote config file 'https://config.example/kurtmaster2d/config.txt'"));
			Assert.Equal("enable:lander", SETTINGS.GetStoredRemoteConfig());
			Assert.Equal(1, Count("scene: mainmenu"));
			Assert.True(Harness.Shows(" Lunar Lander "));	// the stored one still counts

			s.Files[ConfigFile] = "motd:new";
			StartWith(s, "ztestonly_configurationreader");
			Harness.Run(3);
			Assert.Equal("motd:new", SETTINGS.GetStoredRemoteConfig());
			Assert.True(ConfigurationReader.CheckAndResetUpdated());
			Assert.False(ConfigurationReader.CheckAndResetUpdated());
		}
	}

	static bool Enabled(string remote, string sku)
	{
		PlayerPrefs.SetString("RemoteConfig-20160222", remote);
		return ProductConfiguration.CheckSKUEnabled(sku);
	}

	[Fact]
	public void ConfigurationLinesFollowTheirOrderAndEarlyOuts()
	{
		Harness.Start("ztestonly_configurationreader");	// no redirect: the fetch fails
		Assert.False(Enabled("disable:ski", "ski"));	// local first, then remote
		Assert.True(Enabled("", "ski"));
		Assert.True(Enabled("disable:lander\nenable:lander", "lander"));
		Assert.False(Enabled("enable:lander\ndisable:lander", "lander"));
		Assert.False(Enabled("minver:99991231-0000\nenable:lander", "lander"));
		Assert.True(Enabled("minver:99991231-0000\nenable:x\nrestart:\nenable:lander", "lander"));
		Assert.False(Enabled("minver:99991231-0000\nenable:lander\nrestart:\n", "lander"));
		Assert.True(Enabled("minver:20000101-0000\nenable:lander", "lander"));
		Assert.True(Enabled("minads:5\nenable:lander", "lander"));	// no ads on PC
		Assert.False(Enabled("enable:lander:x\nenable lander\n enable:lander\nmotd:x", "lander"));

		Engine.Platform = RuntimePlatform.Android;	// ads: 0 received so far
		Assert.False(Enabled("minads:5\nenable:lander", "lander"));
		Assert.True(Enabled("minads:5\nrestart:\nenable:lander", "lander"));
		Assert.True(Enabled("minads:0\nenable:lander", "lander"));

		ProductConfiguration.BypassUnlockAllApps = false;
		Enabled("unlock:pop\nrelock:ski\nunlock:truk\nrelock:truk", "pop");
		Assert.True(SETTINGS.CheckAppUnlocked("pop"));
		Assert.False(SETTINGS.CheckAppUnlocked("ski"));
		Assert.False(SETTINGS.CheckAppUnlocked("truk"));
		ProductConfiguration.BypassUnlockAllApps = true;
	}

	[Fact]
	public void APromoIsFetchedShownAcceptedAndNotShownAgain()
	{
		using (var s = new LocalServer())
		{
			s.Files[PromoDir + "promos.txt"] = "rate:2\npromo:p1.txt\n";
			s.Files[PromoDir + "p1.txt"] = "title:Try Lander\ntext:Land|softly\nyes:Sure\nno:Nope\n" +
				"url:http://generic.example/\nwindowsurl:http://windows.example/lander\nandroidurl:http://android.example/\n";
			StartWith(s, "ztestonly_promomodules");
			Harness.RunUntil(() => Harness.Shows("Try Lander"), 300);
			Assert.True(Harness.Shows("Land\nsoftly") && Harness.Shows("Nope"));
			Harness.RunUntil(() => Harness.Shows("Sure"), 100);
			Harness.Click("Sure");
			Harness.Run(3);
			Assert.True(Harness.Said("url: http://windows.example/lander"));
			Assert.Equal(1, Count("url: "));
			Assert.True(Harness.Said("log: Accept"));
			Assert.Equal(1, PlayerPrefs.GetInt("HaveSeen_p1.txt"));
			Assert.True(Posted(s, "appevent=PromoDisplayed:p1.txt"));
			Harness.RunUntil(() => Harness.Said("You have no unseen promos"), 300);
			Assert.Equal(1, Count("Promo is ready for display"));
		}
	}

	[Fact]
	public void PromoListRatesAreBoundedSeenPromosSkippedAndFailuresReported()
	{
		using (var s = new LocalServer())
		{
			s.Files[PromoDir + "promos.txt"] = "rate:99\nrate:1\npromo:seen.txt\npromo:missing.txt\npromo:p2.txt\n";
			s.Files[PromoDir + "p2.txt"] = "title:Second promo\nno:Later\n";
			StartWith(s, "ztestonly_promomodules", RuntimePlatform.Android);
			Harness.Run(2);	// the scene has cleared PlayerPrefs
			PlayerPrefs.SetInt("HaveSeen_seen.txt", 1);
			Harness.RunUntil(() => Harness.Said("Read in master promo file"), 300);
			Harness.Run(2);
			int i25 = Harness.Lines.FindIndex(l => l.Contains("SetPromoModuleShowRate(25);"));
			int i2 = Harness.Lines.FindIndex(l => l.Contains("SetPromoModuleShowRate(2);"));
			Assert.True(i25 >= 0 && i2 > i25);
			Assert.False(Harness.Said("adding 'seen.txt'"));
			Assert.True(Harness.Said("adding 'missing.txt'") && Harness.Said("adding 'p2.txt'"));
			Harness.RunUntil(() => Harness.Said("Failed to get promo file missing.txt"), 100);
			Harness.Run(1);	// the post completes before the next frame
			Assert.True(Posted(s, "appevent=PromoError:Failed to get promo file missing.txt"));
			Harness.RunUntil(() => Harness.Shows("Second promo"), 1000);
			Assert.True(Harness.Shows("Take me to\nthe website!"));	// defaults where the promo says nothing
			int before = Harness.Lines.Count;
			Harness.RunUntil(() => Harness.Find("Later", "button") != null, 100);
			Harness.Press(KeyCode.Escape, 3);
			Assert.Contains("log: Decline", Harness.Lines.Skip(before));
			Assert.False(Harness.Said("url: "));
			Assert.Equal(1, PlayerPrefs.GetInt("HaveSeen_p2.txt"));
		}
	}

	[Fact]
	public void AppEventsArePostedWithTheirFields()
	{
		using (var s = new LocalServer())
		{
			StartWith(s, "options");
			Harness.Run(2);
			Harness.Click("CREDITS");
			Harness.Run(2);
			string post;
			lock (s.Posts) post = s.Posts.FirstOrDefault(p => p.Contains("appevent=OptionsToCredits"));
			Assert.NotNull(post);
			var fields = post.Split('&').Select(f => f.Substring(0, f.IndexOf('='))).ToArray();
			Assert.Equal(new[] { "gameid", "platform", "builddate", "userid", "appevent" }, fields);
			Assert.Contains("gameid=kurtmaster2d&platform=WindowsPlayer(800x600)&builddate=" + BuildDate.s_BuildDate + "&userid=", post);
		}
	}

	[Fact]
	public void WithoutAServerEveryRequestFailsQuietlyAndTheGameGoesOn()
	{
		var s = new LocalServer();
		s.Dispose();	// its port now refuses
		Harness.Start("zeroscene", RuntimePlatform.Android, () => { s.Redirect(); Engine.TimeStep = 0.25f; });
		Harness.Run(10);
		Assert.Equal("mainmenu", Application.loadedLevelName);
		Harness.Press(KeyCode.O);
		Harness.Click("CREDITS");
		Harness.Press(KeyCode.Escape);
		Assert.Equal("options", Application.loadedLevelName);
		Assert.True(Harness.Said("Unable to read remote config file"));
		Assert.DoesNotContain(Harness.Lines, l => l.StartsWith("error: "));
	}

	[Fact]
	public void SignInIsRefusedSoTheLeaderboardAndScoresStayAway()
	{
		using (var s = new LocalServer())
		{
			StartWith(s, "zeroscene", RuntimePlatform.IPhonePlayer);
			Harness.Run(10);
			Assert.Equal(1, Count("social: sign-in refused"));
			var gc = Engine.LastFrame.First(i => i.TextureName == "t2d_gamecenter");
			Engine.Tap(new[] { gc.Rect.center });
			Harness.Run(3);
			Assert.Equal(2, Count("social: sign-in refused"));
			Assert.True(Posted(s, "appevent=GameCenterButtonPressed"));
			Assert.False(Harness.Said("social: no leaderboard") || Posted(s, "GameCenterAuthorized"));

			Harness.Start("mainmenu", RuntimePlatform.WindowsPlayer, () => { s.Redirect(); Engine.TimeStep = 0.25f; });
			Harness.Run(3);
			Harness.Press(KeyCode.DownArrow);
			Harness.Press(KeyCode.DownArrow);
			Harness.Press(KeyCode.Return, 5);
			Assert.Equal("test1", Application.loadedLevelName);
			Harness.Press(KeyCode.Return);	// Pop Flies: 60 s on the clock
			Assert.True(STATE.playing);
			// test1's own per-frame call, without drawing each frame
			for (int i = 0; i < 1000 && STATE.playing; i++) STATE.DispatchAndProcessResults(D1OP.ONEFRAME, 0);
			Harness.Run(2);
			Assert.True(Harness.Said("log: HighScoreSocial: not signed in, score 0 not reported."));
			Assert.False(Harness.Said("social: score"));
			Assert.True(Posted(s, "appevent=finishgame/sku:pop/score:0"));
		}
	}
}
