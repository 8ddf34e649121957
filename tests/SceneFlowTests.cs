/*
 * Checks scene changes and ad plugin calls. Host.Scenes maps a scene name to a builder for its
 * objects, and Application.LoadLevel with a frame opens it. Scene changes are read from
 * loadedLevelName. Ad calls are read from the console log in the order they were made, and a quit
 * shows in Host.QuitRequested.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneFlowTests : EngineTest
{
    static T Find<T>() where T : Component
    {
        // Takes the first object whose component exists, using Unity's bool conversion, and throws
        // if there is none.
        return Host.Objects.Select(o => o.GetComponent<T>()).First(c => c);
    }

    static void Open(string scene)
    {
        // The load takes effect in the frame after the request, so Open runs one frame.
        Application.LoadLevel(scene);
        Host.Frame(0.02f);
    }

    // The loading scene opens in the next frame, and its Start opens the scene asked for.
    static void OpensThroughTheLoadingScene(string scene)
    {
        Host.Frame(0.02f);
        Assert.Equal("PELSALIAInGameLoading", Application.loadedLevelName);
        Host.Frame(0.02f);
        Assert.Equal(scene, Application.loadedLevelName);
    }

    [Fact]
    public void SplashOpensItsSceneAfterTheAnimationAndNotBefore()
    {
        Host.Scenes["Splash"] = () => Add<PELSALIAStartLoading>("Splash").AnimationTime = 2f;
        Open("Splash");
        // With an animation time of 2, the splash is still up at 2.1 seconds and has moved to the
        // main menu by 2.3 seconds.
        Host.Run(2.1f);
        Assert.Equal("Splash", Application.loadedLevelName);
        Host.Run(0.2f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void LoadLevelGoesThroughTheLoadingScene()
    {
        Host.Scenes["PELSALIAInGameLoading"] = () => Add<PELSALIAInGameLoading>("Loading");
        PELSALIAApplication.LoadLevel("LevelSelection");
        OpensThroughTheLoadingScene("LevelSelection");
    }

    [Fact]
    public void AdsTestSceneIsReachedAndLeftThroughTheLoadingScene()
    {
        Host.Scenes["PELSALIAInGameLoading"] = () => Add<PELSALIAInGameLoading>("Loading");
        Host.Scenes["MainMenu"] = () => Add<MainMenuHandler>("Menu");
        Host.Scenes["AdsTestScene"] = () => Add<AdsTestSceneHandler>("AdsTest");
        Open("MainMenu");

        Find<MainMenuHandler>().LoadAdsTestSceneWithLoadingScreen();
        OpensThroughTheLoadingScene("AdsTestScene");

        Find<AdsTestSceneHandler>().BackButtonPressed();
        OpensThroughTheLoadingScene("MainMenu");
    }

    [Fact]
    public void EachMainMenuButtonReachesItsAdCall()
    {
        MainMenuButtons buttons = Add<MainMenuButtons>("Menu");
        buttons.MoreAppsButtonClick();
        buttons.RateUsButtonClick();
        buttons.MoreAppsCBButtonClick();
        buttons.FBButtonClick();
        buttons.TwitterButtonClick();
        buttons.GPlusButtonClick();
        // Each button makes exactly one ad call, logged in the order the buttons were clicked.
        Assert.Equal(new[] { "MoreAppsButtonPress", "RateUsButtonPress", "ShowCBMoreApps", "FBButtonClick", "TwitterButtonClick", "GPlusButtonClick" }, AdCalls());
    }

    // Two seconds after start, and not before, the banner is shown or hidden; then Escape.
    string[] BannerThenBack()
    {
        Host.Run(1.9f);
        Assert.Empty(AdCalls());
        Host.Run(0.2f);
        Host.Press(KeyCode.Escape);
        Host.Frame(0.02f);
        return AdCalls();
    }

    [Fact]
    public void MainMenuBackAsksForTheAdmobInterstitialAndQuits()
    {
        Add<MainMenuBackHandler>("Back").ShowBannerInThisScene = true;
        Assert.Equal(new[] { "ShowBannerView", "ShowAdmobIntestetial" }, BannerThenBack());
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void SelectionBackOpensItsSceneAndAsksForAnInterstitial()
    {
        Add<SelectionScreenBackHandler>("Back");
        // ShowBannerInThisScene is left at its default here, so the banner is hidden instead of
        // shown.
        Assert.Equal(new[] { "HideBannerView", "ShowRandomIntertetial" }, BannerThenBack());
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void GamePlayBackAsksForAnInterstitialAndOpensItsScene()
    {
        Add<GamePlaySceneBackHandler>("Back").ShowBannerInThisScene = true;
        Assert.Equal(new[] { "ShowBannerView", "ShowRandomIntertetial" }, BannerThenBack());
        Assert.Equal("LevelSelection", Application.loadedLevelName);
        // Unlike the main menu's back handler, this one opens a scene and does not quit.
        Assert.False(Host.QuitRequested);
    }
}
