/*
 * Two seconds after the main menu starts, shows or hides the ad banner according to
 * ShowBannerInThisScene. Pressing Escape requests an interstitial, then quits the application.
 */
using UnityEngine;

public class MainMenuBackHandler : MonoBehaviour
{

    public bool ShowBannerInThisScene;
    // Use this for initialization
    void Start()
    {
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
            Debug.Log("mainmenu Back");
            AdInitializer.ShowAdmobIntestetial();
            // Quit is ignored in the Unity editor, so there Escape only logs and requests the ad.
            Application.Quit();
            Debug.Log("mainmenu Back 2");
        }
    }
}
