using UnityEngine;

public class PELSALIAInGameLoading : MonoBehaviour {

	void Start () {
        // Opens the scene named by PELSALIAApplication.LoadLevel just before switching here.
        Application.LoadLevel(PlayerPrefs.GetString("PELSALIASceneToLoadName"));
    }

    // Update is called once per frame
    void Update () {
	
	}
}
