using UnityEngine;
using System;

// Leaderboards through UnityEngine.Social (Game Center on iOS): sign in, show, report scores.
public static class HighScoreSocial {

	static string LeaderboardID(string sku) {
		return "obvoviomaster2d." + sku;
	}

	static void Authenticate(Action<bool> then) {
		if (Social.localUser.authenticated)
		{
			if (then != null) { then(true); }
			return;
		}
		Social.localUser.Authenticate(success => {
			if (success) { AppEventHelper.GameCenterAuthorized(); }
			if (then != null) { then(success); }
		});
	}

	public static void AuthenticateOnly() {
		Authenticate(null);
	}

	public static void AuthenticateAndShowLeaderboardUIForSKU(string sku) {
		AppEventHelper.GameCenterButtonPressed();
		Authenticate(success => {
			if (success)
			{
				Debug.Log("HighScoreSocial: leaderboard " + LeaderboardID(sku));
				Social.ShowLeaderboardUI();
			}
		});
	}

	// sv is what follows "appevent:", e.g. "finishgame/sku:ski/score:123"
	public static void ReportNativeFinishgameEvent(string sv) {
		int i = sv.IndexOf("score:");
		if (i < 0) { return; }
		i += 6;
		int j = i;
		while (j < sv.Length && char.IsDigit(sv[j])) { j++; }
		long score;
		if (!long.TryParse(sv.Substring(i, j - i), out score)) { return; }

		if (!Social.localUser.authenticated)
		{
			Debug.Log(string.Format("HighScoreSocial: not signed in, score {0} not reported.", score));
			return;
		}
		var board = LeaderboardID(dispatcher1.currentgamesku);
		Social.ReportScore(score, board, success => {
			Debug.Log(string.Format("HighScoreSocial: score {0} to {1}: {2}", score, board, success ? "reported" : "failed"));
		});
	}
}
