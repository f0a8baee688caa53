using System.Collections.Generic;
using UnityEngine;

// textures loaded once, on first use, from Resources/Textures
public static class LAZY {
	static Dictionary<string, Texture2D> loaded = new Dictionary<string, Texture2D>();

	static Texture2D Load(string name) {
		Texture2D t;
		if (!loaded.TryGetValue(name, out t)) {
			t = Resources.Load<Texture2D>("Textures/" + name);
			if (t == null) { Debug.LogWarning("LAZY: missing texture " + name); }
			loaded[name] = t;
		}
		return t;
	}

	public static Texture2D t2d_white32x32 { get { return Load("t2d_white32x32"); } }
	public static Texture2D t2d_locked { get { return Load("t2d_locked"); } }
	public static Texture2D t2d_gamecenter { get { return Load("t2d_gamecenter"); } }
	public static Texture2D t2d_facebook { get { return Load("t2d_facebook"); } }
	public static Texture2D t2d_twitter { get { return Load("t2d_twitter"); } }
	public static Texture2D t2d_smiley { get { return Load("t2d_smiley"); } }
	public static Texture2D button_circular_1 { get { return Load("button_circular_1"); } }
	public static Texture2D t2d_pure_arrow_up { get { return Load("t2d_pure_arrow_up"); } }
	public static Texture2D t2d_rect_rounded25 { get { return Load("t2d_rect_rounded25"); } }
	public static Texture2D touchbar_4x1 { get { return Load("touchbar_4x1"); } }
	public static Texture2D t2d_horizontal_analog { get { return Load("t2d_horizontal_analog"); } }
	public static Texture2D t2d_vertical_analog { get { return Load("t2d_vertical_analog"); } }
}
