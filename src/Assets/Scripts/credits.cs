using UnityEngine;

// the credits scene: shows the credits text, BACK or Escape return to options
public class credits : MonoBehaviour
{
	void Start()
	{
		gameObject.AddComponent<Escape>();
		Escape.destination = "options";
		ColorSchemes.SetCameraBackground(SETTINGS.BGColorNo);
		CreditsReader.Create();
	}

	void OnGUI()
	{
		Rect r = MR.SR(0.2f, 0.01f, 0.6f, 0.1f);
		GUI.Label(r, "CREDITS", OurStyles.LABELCJ(32));

		r = MR.SR(0.05f, 0.12f, 0.9f, 0.86f);
		GUI.Label(r, CreditsReader.Text, OurStyles.LABELULX(16));
	}
}
