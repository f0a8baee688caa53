using UnityEngine;

// the layout area ("master rect") that the screens lay themselves out in:
// the whole screen on phones; on wide screens a centred portrait column (3:4),
// on very tall screens a centred 9:16 band.
public static class MR {
	public static float W { get { return Mathf.Min(Screen.width, Screen.height * 3f / 4f); } }
	public static float H { get { return Mathf.Min(Screen.height, Screen.width * 16f / 9f); } }
	public static float X { get { return (Screen.width - W) / 2f; } }
	public static float Y { get { return (Screen.height - H) / 2f; } }

	// vertical offset (pixels) of the area's top from the screen's top
	public static float YS { get { return Y; } }

	// a rect in fractions of the area
	public static Rect SR(float x, float y, float w, float h) {
		return new Rect(X + x * W, Y + y * H, w * W, h * H);
	}

	// a rect in fractions of the whole screen
	public static Rect SRS(float x, float y, float w, float h) {
		return new Rect(x * Screen.width, y * Screen.height, w * Screen.width, h * Screen.height);
	}
}
