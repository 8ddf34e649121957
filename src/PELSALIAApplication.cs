/*
 * Routes scene loads through the loading scene, which reads the saved target name back from
 * PlayerPrefs.
 */
using UnityEngine;

public class PELSALIAApplication {

    public static int MainMenuDisplayCount = 0;
    public static void LoadLevel(string name)
    {
        PlayerPrefs.SetString("PELSALIASceneToLoadName", name);
        Application.LoadLevel("PELSALIAInGameLoading");
    }
}
