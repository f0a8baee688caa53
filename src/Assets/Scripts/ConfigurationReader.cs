using UnityEngine;
using System.Collections;

// Fetches the remote configuration file and keeps it (SETTINGS.SaveNewRemoteConfig);
// ProductConfiguration processes it after the local one. One reader lives across scenes.
public class ConfigurationReader : MonoBehaviour {

	static string URL { get {
		return "https://config.example/" + ProductConfiguration.ApplicationName + "/config.txt";
	} }

	static ConfigurationReader instance;
	static bool updated = false;
	bool fetching = false;

	public static void Create() {
		if (!instance) {
			var go = new GameObject("ConfigurationReader.Create();");
			instance = go.AddComponent<ConfigurationReader>();
			DontDestroyOnLoad(go);
		}
		if (!instance.fetching) {
			instance.fetching = true;
			instance.StartCoroutine(instance.Fetch());
		}
	}

	// true once after a fetch changed the stored configuration
	public static bool CheckAndResetUpdated() {
		bool u = updated;
		updated = false;
		return u;
	}

	IEnumerator Fetch() {
		var url = URL;
		using (var www = new WWW(url))
		{
			yield return www;

			if (www.error != null)
			{
				Debug.Log(string.Format("Unable to read remote config file '{0}'\nError:{1}", url, www.error));
			}
			else if (www.text.Contains("<html>"))
			{
				Debug.Log("Got HTML for remote config, not using.");
			}
			else if (SETTINGS.SaveNewRemoteConfig(www.text))
			{
				Debug.Log(string.Format("Read in new remote config file:\n{0}", www.text));
				PlayerPrefs.Save();
				updated = true;
			}
		}
		fetching = false;
	}
}
