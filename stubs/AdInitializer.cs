// A stand-in for the ad and promotion plugin, which can't be had here: no ad, store page or
// social page opens; each call only logs that it was made.
using UnityEngine;

public static class AdInitializer
{
    public static void ShowBannerView() { Debug.Log("AdInitializer.ShowBannerView"); }
    public static void HideBannerView() { Debug.Log("AdInitializer.HideBannerView"); }
    public static void ShowRandomIntertetial() { Debug.Log("AdInitializer.ShowRandomIntertetial"); }
    public static void ShowAdmobIntestetial() { Debug.Log("AdInitializer.ShowAdmobIntestetial"); }
    public static void MoreAppsButtonPress() { Debug.Log("AdInitializer.MoreAppsButtonPress"); }
    public static void RateUsButtonPress() { Debug.Log("AdInitializer.RateUsButtonPress"); }
    public static void ShowCBMoreApps() { Debug.Log("AdInitializer.ShowCBMoreApps"); }
    public static void FBButtonClick() { Debug.Log("AdInitializer.FBButtonClick"); }
    public static void TwitterButtonClick() { Debug.Log("AdInitializer.TwitterButtonClick"); }
    public static void GPlusButtonClick() { Debug.Log("AdInitializer.GPlusButtonClick"); }
}
