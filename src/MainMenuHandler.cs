using UnityEngine;

public class MainMenuHandler : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        
    }

    // On Ads Test Button Click
    public void LoadAdsTestSceneWithLoadingScreen()
    {
        // Routed through the loading scene rather than opened directly.
        PELSALIAApplication.LoadLevel("AdsTestScene");
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
