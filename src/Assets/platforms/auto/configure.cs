using UnityEngine;

// what kind of machine we run on
public static class configure {
	// build switch: start straight in the game scene (for quick desktop testing)
	public const bool FASTPC = false;

	public static bool PC {
		get {
			switch (Application.platform) {
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.LinuxPlayer:
				return true;
			}
			return false;
		}
	}

	// no TV platform is built for
	public static bool TV { get { return false; } }

	public static bool hasTouch {
		get {
			return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
		}
	}
}
