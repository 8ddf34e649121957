/*
 * Plays the whole game from a recorded input script to the quit and checks the log for a marker
 * from each stage.
 */
using System;
using System.IO;
using Xunit;

public class StartTests : EngineTest
{
    [Fact]
    public void TheReadmePlayWalksFromTheSplashToTheQuit()
    {
        // Walks up from the test binary's folder until it finds example/play.txt, then feeds that
        // file to Program.Main as console input.
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "example", "play.txt"))) dir = Path.GetDirectoryName(dir);
        Console.SetIn(new StringReader(File.ReadAllText(Path.Combine(dir, "example", "play.txt"))));
        Program.Main();
        string log = Log();
        Assert.Contains("[AdsTestScene]", log);
        Assert.Contains("AdInitializer.GPlusButtonClick", log);
        Assert.Contains("text Objective2: Park in bay 2", log);
        Assert.Contains("text Coins: 1000", log);
        Assert.Contains("shown Wall2", log);
        Assert.Contains("camera ParkingCamera2", log);
        Assert.EndsWith("AdInitializer.ShowAdmobIntestetial\nmainmenu Back 2\n[MainMenu]\nThe game quit.", log.Trim());
    }
}
