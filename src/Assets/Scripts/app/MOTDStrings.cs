using UnityEngine;
using System.Collections.Generic;

// Messages of the day: "motd:TEXT" lines of the stored remote configuration,
// shown one at a time in the main menu's title bar.
public class MOTDStrings {

	const float ShowSeconds = 4f;

	public bool messageChanged = false;

	List<string> messages = new List<string>();
	int index = 0;
	string shown;
	float startTimer = -1;

	public static MOTDStrings Create() {
		return new MOTDStrings();
	}

	public bool ReadyForDisplay() {
		messages.Clear();
		var config = SETTINGS.GetStoredRemoteConfig();
		if (config != null)
		{
			foreach (var line in config.Split('\n'))
			{
				if (line.StartsWith("motd:"))
				{
					var text = line.Substring(5).Trim();
					if (text.Length > 0) { messages.Add(text); }
				}
			}
		}
		return messages.Count > 0;
	}

	// timer only grows while shown, so time is measured from the first value seen for a message
	public void OnGUI_Manual(float timer, Rect r) {
		if (messages.Count == 0) { messageChanged = true; return; }

		if (!messageChanged)
		{
			if (startTimer < 0)
			{
				startTimer = timer;
				shown = messages[index % messages.Count];
			}
			if (timer - startTimer >= ShowSeconds)
			{
				index = (index + 1) % messages.Count;
				startTimer = -1;
				messageChanged = true;
			}
		}

		var style = new GUIStyle(OurStyles.LABELCJ(20));
		style.wordWrap = true;
		GUI.Label(r, shown, style);
	}
}
