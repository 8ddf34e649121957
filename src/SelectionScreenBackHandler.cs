/*
 * Two seconds after the selection screen starts, shows or hides the ad banner according to
 * ShowBannerInThisScene. Pressing Escape loads BackSceneName, which defaults to MainMenu, and
 * requests an interstitial.
 */
using UnityEngine;

public class SelectionScreenBackHandler : MonoBehaviour
{

    public bool ShowBannerInThisScene;
    public string BackSceneName = "MainMenu";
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

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("selectionscene Back1 ");

            
            // Code after the load request still runs, so the interstitial is requested in this
            // same frame.
            Application.LoadLevel(BackSceneName);
            AdInitializer.ShowRandomIntertetial();

            
            Debug.Log("selectionscene Back 2");

        }

    }
}
