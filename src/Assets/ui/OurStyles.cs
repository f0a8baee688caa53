using UnityEngine;

// GUIStyle makers; sizes are given for a nominal 480 pixel high screen.
public static class OurStyles {
	const float NominalHeight = 480f;

	static GUIStyle Make(GUIStyle basis, TextAnchor anchor, int size) {
		GUIStyle s = new GUIStyle(basis);
		s.alignment = anchor;
		s.fontSize = Mathf.Max(1, Mathf.RoundToInt(size * Screen.height / NominalHeight));
		s.wordWrap = true;	// details, notices and two-line legends
		return s;
	}

	public static GUIStyle LABELCJ(int size) { return Make(GUI.skin.label, TextAnchor.MiddleCenter, size); }
	public static GUIStyle LABELLJ(int size) { return Make(GUI.skin.label, TextAnchor.MiddleLeft, size); }
	public static GUIStyle LABELRJ(int size) { return Make(GUI.skin.label, TextAnchor.MiddleRight, size); }
	public static GUIStyle LABELULX(int size) { return Make(GUI.skin.label, TextAnchor.UpperLeft, size); }
	public static GUIStyle LABELURX(int size) { return Make(GUI.skin.label, TextAnchor.UpperRight, size); }
	public static GUIStyle BUTTONBASE(int size) { return Make(GUI.skin.button, TextAnchor.MiddleCenter, size); }
}
