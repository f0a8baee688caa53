using System.Collections.Generic;
using UnityEngine;

// the cross-platform touch: this frame's touches, or the mouse (as finger 0) where there are none.
// position is in screen coordinates (y up), as Unity's touches.
public class MicroTouch {
	public Vector2 position;
	public TouchPhase phase;
	public int fingerId;

	static int gatheredFrame = -1;
	static MicroTouch[] gathered = new MicroTouch[0];
	static Vector2 lastMouse;

	static MicroTouch Make(Vector2 position, TouchPhase phase, int fingerId) {
		MicroTouch mt = new MicroTouch();
		mt.position = position;
		mt.phase = phase;
		mt.fingerId = fingerId;
		return mt;
	}

	public static MicroTouch[] GatherMicroTouches() {
		if (gatheredFrame == Time.frameCount) { return gathered; }
		gatheredFrame = Time.frameCount;

		List<MicroTouch> list = new List<MicroTouch>();
		foreach (Touch t in Input.touches) {
			list.Add(Make(t.position, t.phase, t.fingerId));
		}
		if (list.Count == 0) {
			Vector2 m = Input.mousePosition;
			if (Input.GetMouseButtonDown(0)) {
				list.Add(Make(m, TouchPhase.Began, 0));
			} else if (Input.GetMouseButton(0)) {
				list.Add(Make(m, (m == lastMouse) ? TouchPhase.Stationary : TouchPhase.Moved, 0));
			}
			if (Input.GetMouseButtonUp(0)) {
				list.Add(Make(m, TouchPhase.Ended, 0));
			}
			lastMouse = m;
		}
		gathered = list.ToArray();
		return gathered;
	}
}
