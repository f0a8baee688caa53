// Stand-in for the ad scene (AdMob interstitial): a plain stand-in that shows no ad and goes on to "mainmenu".
using UnityEngine;

public class admobscene : MonoBehaviour {
	void Start() {
		Application.LoadLevel("mainmenu");
	}
}
