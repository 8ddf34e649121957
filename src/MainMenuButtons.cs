/*
 * Gives the main-menu UI buttons public click handlers, each forwarding to one static
 * AdInitializer call with no arguments or checks of its own.
 */
using UnityEngine;

public class MainMenuButtons : MonoBehaviour {

    public void MoreAppsButtonClick()
    {
        AdInitializer.MoreAppsButtonPress();
       
    }

    public void RateUsButtonClick()
    {
        AdInitializer.RateUsButtonPress();
    }

    public void MoreAppsCBButtonClick()
    {
        AdInitializer.ShowCBMoreApps();
    }

    public void FBButtonClick()
    {
        AdInitializer.FBButtonClick();
    }

    public void TwitterButtonClick()
    {
        AdInitializer.TwitterButtonClick();
    }

    public void GPlusButtonClick()
    {
        AdInitializer.GPlusButtonClick();
    }

    /// <summary>
    /// Empty; all work happens in the click handlers.
    /// </summary>
    void Update () {
	
	}
}
