/*
 * Two seconds after the scene starts, shows or hides the ad banner according to
 * ShowBannerInThisScene. Pressing Escape requests an interstitial, then loads BackSceneName.
 */
using UnityEngine;

public class GamePlaySceneBackHandler : MonoBehaviour {

    public bool ShowBannerInThisScene;
    public string BackSceneName = "LevelSelection";

	// Use this for initialization
	void Start () {
        // Invoke finds the method by its name string, so renaming ShowingBannerStatus silently
        // breaks this call.
        this.Invoke("ShowingBannerStatus", 2f);
	}

    private void ShowingBannerStatus()
    {
        if (ShowBannerInThisScene)
        {
            AdInitializer.ShowBannerView();
        }
        else
        {
            AdInitializer.HideBannerView();
        }


    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("GamePlay Back");
            AdInitializer.ShowRandomIntertetial();
            Application.LoadLevel(BackSceneName);

            Debug.Log("GamePlay Back 2");
        }
    }
}
