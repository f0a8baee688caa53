using System.Linq;
using UnityEngine;
using Xunit;

public class StartUpTests
{
	[Fact]
	public void DesktopGoesStraightToTheMainMenuListingTheEnabledGames()
	{
		Harness.Start("zeroscene");
		Harness.Run(5);
		Assert.Equal("mainmenu", Application.loadedLevelName);
		Assert.False(Harness.Said("scene: admobscene"));
		Assert.True(Harness.Shows(" Ski Run ") && Harness.Shows(" Monster Truk ") && Harness.Shows(" Pop Flies "));
		Assert.False(Harness.Shows("Lunar"));
	}

	[Fact]
	public void PhonesPassTheAdSceneAndShowLoadingFirst()
	{
		Harness.Start("zeroscene", RuntimePlatform.Android);
		Harness.Run(3);
		Assert.True(Harness.Shows("Loading..."));
		Harness.Run(2);
		var scenes = Harness.Lines.Where(l => l.StartsWith("scene: ")).ToArray();
		Assert.Equal(new[] { "scene: zeroscene", "scene: admobscene", "scene: mainmenu" }, scenes);
		Assert.True(Harness.Shows("PLAY!"));
	}
}
