using UnityEngine;

// "relative movement" touch area: a finger that goes down inside r_downable steers
// by how far it has dragged from where it went down; as hard keys, or (analog)
// as the other-touch input, 0.5 +/- the drag.
public class VAButton : MonoBehaviour {
	public Rect r_downable;	// GUI coordinates
	public string label;
	public bool constrainX;	// no left/right
	public bool constrainY;	// no up/down
	public bool analog;

	private const int FingerIDNone = -11111;
	private int fingerIdDown = FingerIDNone;
	private Vector2 downAt;

	void Update() {
		foreach (MicroTouch mt in MicroTouch.GatherMicroTouches()) {
			Vector2 pos = mt.position;
			pos.y = Screen.height - pos.y;

			if (fingerIdDown == FingerIDNone) {
				if (mt.phase == TouchPhase.Began && r_downable.Contains(pos)) {
					fingerIdDown = mt.fingerId;
					downAt = pos;
				}
			} else if (mt.fingerId == fingerIdDown) {
				if (mt.phase == TouchPhase.Ended || mt.phase == TouchPhase.Canceled) {
					fingerIdDown = FingerIDNone;
				} else if (STATE.running) {
					Steer(pos - downAt);
				}
			}
		}
	}

	void Steer(Vector2 drag) {
		if (constrainX) { drag.x = 0; }
		if (constrainY) { drag.y = 0; }

		if (analog) {
			// a quarter of the area's width is full deflection
			float full = r_downable.width * 0.25f;
			STATE.otherTouchInputAvailable = true;
			STATE.otherTouchInputXY = new Vector2(
				Mathf.Clamp01(0.5f + 0.5f * drag.x / full),
				Mathf.Clamp01(0.5f + 0.5f * drag.y / full));
			return;
		}

		float dead = r_downable.width * 0.05f;
		if (drag.x < -dead) { STATE.hardkeys |= (int)HARDKEY.LEFT; }
		if (drag.x > dead) { STATE.hardkeys |= (int)HARDKEY.RIGHT; }
		if (drag.y < -dead) { STATE.hardkeys |= (int)HARDKEY.UP; }
		if (drag.y > dead) { STATE.hardkeys |= (int)HARDKEY.DOWN; }
	}

	void OnGUI() {
		GUI.depth = (int)GUIDepth.GAME_CONTROLS;
		GUI.color = new Color(1f, 1f, 1f, 0.25f);
		GUI.DrawTexture(r_downable, LAZY.t2d_rect_rounded25);
		GUI.color = Color.gray;
		GUI.Label(r_downable, label, OurStyles.LABELCJ(12));
		GUI.color = Color.white;
	}
}
