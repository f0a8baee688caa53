using UnityEngine;

// the "gameoptions" scene: goes straight on to the game itself
public class gameoptions : MonoBehaviour {
	void Start() {
		Application.LoadLevel("test1");
	}

	// the current game's name and SKU, e.g. under "GAME PAUSED"
	public static void OnGUI_DisplayGameInfo(Rect r) {
		PalmGame pg = dispatcher1.currentgame;
		if (pg == null) { return; }
		GUI.Label(r, string.Format("{0} ({1})", pg.appname, pg.appsku), OurStyles.LABELCJ(12));
	}
}
