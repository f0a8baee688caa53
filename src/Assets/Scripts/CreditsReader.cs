using UnityEngine;

// The credits text (Resources/credits.txt) for the credits screen.
public static class CreditsReader {

	public static string Text { get; private set; }

	public static void Create() {
		if (Text != null) { return; }
		var asset = Resources.Load<TextAsset>("credits");
		Text = (asset != null) ? asset.text : string.Empty;
	}
}
