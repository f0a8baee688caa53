/*
 * Decides which app SKUs are enabled. GetEnabledApps rebuilds the list on every call by running a
 * platform-specific local config resource and then the stored remote config through
 * ProcessConfigFile, so a remote disable can remove a SKU the local file enabled. The count and
 * check methods all call it afresh, which also reapplies any unlock and relock lines each time.
 * EnableAllApps, set only through SetEnableAndUnlockAllApps, makes CheckSKUEnabled accept every
 * SKU without reading the files.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ProductConfiguration {
	public static bool ShowDebugging = false;
	public static int InitialUnlocksToGive = 2;
	public static bool BypassUnlockAllApps = true;
	public static bool EnableAllApps { get; private set; }
	
	// These singleton-sku builds SKIP all remote- and local- configuration files!
	// Be careful!
	public static string SingleSKUBuild { get { 
		return null;
	} }
	public static string ApplicationName { get { 
		if (SingleSKUBuild == null) return "kurtmaster2d";
		return "kurtmaster2d/" + SingleSKUBuild; 
	} }
	
	public static bool CheatModeAccessible { get {
		switch (Application.platform) {
			case RuntimePlatform.Android:
			case RuntimePlatform.IPhonePlayer:
			return true;
			default:
			return true;
		}
	} }
	
	public static void SetEnableAndUnlockAllApps(bool onoff) {
		EnableAllApps = onoff;
		BypassUnlockAllApps = onoff;
		dispatcher1.ReloadGameList();
	}
	
	// WARNING:
	// These values MUST be ASCII!
	// /[a-zA-Z0-9./:]*/
	static void ProcessConfigFile(string input, List<string> skus) {
		// Each line is label:value, and lines without exactly one colon are ignored. enable and
		// disable edit skus without creating duplicates, while unlock and relock go straight to
		// SETTINGS. A failed minads or minver check sets ok false, and lines are then skipped
		// until a restart line, so the settings between apply only to installs that pass.
		if (input == null) return;
		bool ok = true;
		string[] lines = input.Split('\n');
		foreach (string line in lines) {
			string[] tokens = line.Split(':');
			if (tokens.Length == 2) {
				string restLabel = tokens[0];
				string restValue = tokens[1];
				// While ok==false, look for "restart"
				if (ok) {
					switch (restLabel) {
						case "enable":
							if (!skus.Contains(restValue))
								skus.Add(restValue);
							break;
						case "disable":
							if (skus.Contains(restValue)) 
								skus.Remove(restValue);
							break;
						case "unlock":
							SETTINGS.SetAppUnlocked(restValue);
							break;
						case "relock":
							SETTINGS.SetAppUnlocked(restValue,false);
							break;
						case "minads":
							int minAds = -1;
							// A value that is not an integer is ignored, and the gate applies only
							// while advertising is enabled.
							if (int.TryParse(tokens[1],out minAds)) {
								if (SETTINGS.AdvertisingEnabled() && SETTINGS.OnReceiveAdLifetime < minAds) {
									Debug.Log(string.Format("ProcessConfigFile: early out: minAds:{0}, you have {1}",minAds,SETTINGS.OnReceiveAdLifetime));
									ok = false;
								}
							}
							break;
						case "minver":
							string wantDate = tokens[1];
							string buildDate = BuildDate.s_BuildDate;
							// Compares the build stamp and the wanted value as strings, so both
							// need the same fixed-width format to order correctly.
							bool wantsNewerVersion = buildDate.CompareTo(wantDate) < 0;
							if (wantsNewerVersion) {
								Debug.Log (string.Format("ProcessConfigFile: early out: minVer:{0} above us at {1}",wantDate,buildDate));
								ok = false;
							}
							break;
					}
				} else {
					switch (restLabel) {
						case "restart":
							ok = true;
							break;
					}
					
				}
			}
		}
	}
	
	
	static Dictionary<string,int> ax;
	static Dictionary<string,int> ay;
	
	static List<string> GetEnabledApps() {
		
		if (SingleSKUBuild != null) {
			// A single-SKU build skips both config files entirely.
			return new List<string>(new string[] {SingleSKUBuild});
		}
		
		List<string> skus = new List<string>();
		
		// 1) Which local configruation file do we want for this platform?
		string configFileForThisPlatform = null;
		// Platforms not listed get no local file and rely only on the remote config.
		switch (Application.platform) {
			case RuntimePlatform.IPhonePlayer:
			configFileForThisPlatform = "config_local_ios";
			break;
			case RuntimePlatform.Android:
			configFileForThisPlatform = "config_local_android";
			break;
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsEditor:
			configFileForThisPlatform = "config_local_pc";
			break;
		}
		
		// 2) Load and process that local config file
		if (configFileForThisPlatform != null) {
			var asset = Resources.Load<TextAsset>(configFileForThisPlatform);
			if (asset != null) {
				ProcessConfigFile(asset.text,skus);
			}
		}
		
		// 3) Process whatever remote update we might have cached
		ProcessConfigFile(SETTINGS.GetStoredRemoteConfig(),skus);
	
		return skus;		
	}
	
	public static int CountEnabledApps() {
		return GetEnabledApps().Count;
	}
	/// <summary>
	/// Counts the enabled SKUs that SETTINGS reports as unlocked.
	/// </summary>
	public static int CountUnlockedApps() {
		int sum = 0;
		var all = GetEnabledApps();
		for (int i = 0; i < all.Count; i++) {
			if (SETTINGS.CheckAppUnlocked(all[i])) ++sum;
		}
		return sum;
	}
	
	public static bool CheckSKUEnabled(string appsku) {
		if (EnableAllApps) return true;
		var cached = GetEnabledApps();
		foreach (string sku2 in cached) {
			if (sku2 == appsku) return true;
		}
		return false;
	}
}
