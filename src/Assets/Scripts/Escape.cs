using UnityEngine;

// attach to a screen to make the Escape key, its BACK button (or DoEscape) go back to 'destination'.
// attaching resets it to the main menu; a screen that wants another sets it after attaching.
public class Escape : MonoBehaviour {
	public static string destination = "mainmenu";

	void Awake() {
		destination = "mainmenu";
	}

	public void DoEscape() {
		AUDIO.PlayAccept();
		Application.LoadLevel(destination);
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			DoEscape();
		}
	}

	void OnGUI() {
		mainmenu.OnGUI_Back(DoEscape);
	}
}
