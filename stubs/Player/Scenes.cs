// Plain stand-in for the host program (Unity's scenes): the scene table, each scene a "Main Camera" with the scene's script.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    // Registers every scene into Engine.Scenes.
    public static void Register()
    {
        Add("zeroscene", go => go.AddComponent<zeroscene>());
        Add("admobscene", go => go.AddComponent<admobscene>());
        Add("mainmenu", go => go.AddComponent<mainmenuLoading>());
        Add("gameoptions", go => go.AddComponent<gameoptions>());
        Add("unlockgame", go => go.AddComponent<unlockgame>());
        Add("test1", go => go.AddComponent<test1>());
        Add("options", go => go.AddComponent<options>());
        Add("keycodemapping", go => go.AddComponent<keycodemapping>());
        Add("credits", go => go.AddComponent<credits>());
        Add("quitapp", go => go.AddComponent<quitapp>());
        Add("storeios", go => go.AddComponent<storeios>());
        Add("ztestonly_presentation_surface", go => go.AddComponent<ztestonly_newPresentationSurface>().UsePS2 = false);
        Add("ztestonly_presentation_surface2", go => go.AddComponent<ztestonly_newPresentationSurface>().UsePS2 = true);
        Add("ztestonly_interop", go => go.AddComponent<ztestonly_interop>().TextOutput = UIText());
        Add("ztestonly_promomodules", go => go.AddComponent<ztestonly_promomodules>().TextStatus = UIText());
        Add("ztestonly_configurationreader", go => go.AddComponent<ztestonly_configurationreader>());
        Add("ztestonly_text_mode_surface", go => go.AddComponent<ztestonly_text_mode_surface>());
    }

    static void Add(string name, Action<GameObject> script) => Engine.Scenes[name] = () =>
    {
        var go = new GameObject("Main Camera");
        go.transform.position = new Vector3(0, 0, -10);
        go.AddComponent<Camera>();
        script(go);
    };

    static Text UIText() => new GameObject("Text").AddComponent<Text>();
}
