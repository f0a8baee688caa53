using System;
using System.Collections.Generic;

// The on-screen control layouts that UIButtonFactory.MakeControlSchemeNo lays out, in its order,
// and the inputs each gives: HARDKEY bits, a touch position (STATE.otherTouchInput), analog channels.
public static class ControlSchemes {
	public const int TOUCH = 256;
	public const int ANALOG0 = 512;		// horizontal analog, channel 0
	public const int ANALOG1 = 1024;	// vertical analog, channel 1

	const int U = (int)HARDKEY.UP, D = (int)HARDKEY.DOWN, L = (int)HARDKEY.LEFT, R = (int)HARDKEY.RIGHT;
	const int F1 = (int)HARDKEY.FIRE1, F2 = (int)HARDKEY.FIRE2;
	const int LR = L | R, UDLR = U | D | L | R;

	public class Scheme {
		public readonly string name;
		public readonly int gives;
		public Scheme(string name, int gives) {
			this.name = name;
			this.gives = gives;
		}
		// does this layout give every input the game needs?
		public bool FullySupports(int controls_required) {
			return (controls_required & ~gives) == 0;
		}
	}

	public static readonly List<Scheme> allschemes = new List<Scheme> {
		new Scheme("legacy", UDLR | F1 | F2),
		new Scheme("lr21", LR | F1 | F2),
		new Scheme("lr12", LR | F1 | F2),
		new Scheme("lr1", LR | F1),
		new Scheme("lr", LR),
		new Scheme("dpad2+2", LR | F1 | F2),
		new Scheme("dpad2+1", LR | F1),
		new Scheme("dpad2", LR),
		new Scheme("dpad4+2", UDLR | F1 | F2),
		new Scheme("dpad4+1", UDLR | F1),
		new Scheme("dpad4", UDLR),
		new Scheme("edge2", LR),
		new Scheme("edge2+ud", UDLR),
		new Scheme("edge2+du", UDLR),
		new Scheme("udonly", U | D),
		new Scheme("horizud", U | D),
		new Scheme("absfull", F1 | TOUCH),
		new Scheme("abshalf", F1 | TOUCH),
		new Scheme("arcfull", F1 | TOUCH),
		new Scheme("archalf", F1 | TOUCH),
		new Scheme("versus3", LR | F1),
		new Scheme("dpad8big+2", UDLR | F1 | F2),
		new Scheme("dpad8+2", UDLR | F1 | F2),
		new Scheme("dpad8+1", UDLR | F1),
		new Scheme("dpad8", UDLR),
		new Scheme("keypadbig+2", UDLR | F1 | F2),
		new Scheme("keypad+2", UDLR | F1 | F2),
		new Scheme("keypad+1", UDLR | F1),
		new Scheme("keypad", UDLR),
		new Scheme("vab8fullwidth", UDLR),
		new Scheme("vab8+2", UDLR | F1 | F2),
		new Scheme("vab8+1", UDLR | F1),
		new Scheme("strk-lr", TOUCH),
		new Scheme("strk-lr+1", TOUCH | F1),
		new Scheme("strk-lr+2", TOUCH | F1 | F2),
		new Scheme("lunar1", UDLR | F2 | ANALOG1),
		new Scheme("lunar2", ANALOG0 | F2 | ANALOG1),
		new Scheme("none", 0),
	};

	public static int IndexOf(string name) {
		return allschemes.FindIndex(s => s.name == name);
	}

	// "left+right+fire1" (HARDKEY names, touch, analog0, analog1) as bits
	public static int Parse(string controls) {
		int bits = 0;
		foreach (string c in controls.Split('+')) {
			HARDKEY h;
			if (c == "touch") bits |= TOUCH;
			else if (c == "analog0") bits |= ANALOG0;
			else if (c == "analog1") bits |= ANALOG1;
			else if (Enum.TryParse(c, true, out h)) bits |= (int)h;
		}
		return bits;
	}
}
