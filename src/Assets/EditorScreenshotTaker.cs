using UnityEngine;

// In the editor only: F12 saves a numbered screenshot "<prefix>-<n>.png" in the project folder.
public class EditorScreenshotTaker : MonoBehaviour {

	static EditorScreenshotTaker instance;
	string prefix;
	int n = 0;

	public static void PossiblyAttach(string prefix) {
		if (!Application.isEditor || instance) { return; }
		var go = new GameObject("EditorScreenshotTaker");
		instance = go.AddComponent<EditorScreenshotTaker>();
		instance.prefix = prefix;
		DontDestroyOnLoad(go);
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.F12))
		{
			string path;
			do {
				n++;
				path = string.Format("{0}-{1}.png", prefix, n);
			} while (System.IO.File.Exists(path));	// keep earlier runs' shots
			Application.CaptureScreenshot(path);
			Debug.Log("Screenshot: " + path);
		}
	}
}
