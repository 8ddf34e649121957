/*
 * Checks the game play scripts through the engine host: level loading from saved level IDs, coin
 * pickup, the parking camera trigger and the canvas flow from objective pause through seat belt,
 * engine start, driving and engine off. Helpers build the same object shapes a scene would wire
 * up, and triggers fire through Host.Enter with the tagged player from EngineTest. Canvas stores
 * the UI handler and the car in fields, so each test that calls it shares that setup.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GamePlayTests : EngineTest
{
    static LevelLoader Loader(VehicleType vehicleType)
    {
        LevelLoader loader = Add<LevelLoader>("LevelLoader");
        loader.vehicleType = vehicleType;
        // Five levels and five objectives start inactive, so any object that is active after the
        // first frame was switched on by the loader.
        loader.Levels = Enumerable.Range(0, 5).Select(i => new GameObject("Level" + i)).ToArray();
        loader.Objectives = Enumerable.Range(0, 5).Select(i => new GameObject("Objective" + i)).ToArray();
        foreach (GameObject o in loader.Levels.Concat(loader.Objectives)) o.SetActive(false);
        return loader;
    }

    [Fact]
    public void CarLevelKeepsOnlyTheChosenLevelAndObjective()
    {
        PlayerPrefs.SetInt("CarLevelID", 2);
        LevelLoader loader = Loader(VehicleType.Car);
        Host.Frame(0.02f);
        // Converting to bool tells whether an object still exists. For a car, every level and
        // objective except ID 2 is destroyed.
        Assert.Equal(new[] { false, false, true, false, false }, loader.Levels.Select(l => (bool)l));
        Assert.Equal(new[] { false, false, true, false, false }, loader.Objectives.Select(o => (bool)o));
        Assert.True(loader.Levels[2].activeSelf && loader.Objectives[2].activeSelf);
    }

    [Theory]
    [InlineData(VehicleType.Bus, "BusLevelID", 3, 3)]
    [InlineData(VehicleType.Truck, "TruckLevelID", 1, 1)]
    [InlineData(VehicleType.Car, "CarLevelID", 6, 4)]
    public void BusTruckAndHighLevelsOnlyActivateTheirLevel(VehicleType vehicleType, string key, int id, int shown)
    {
        PlayerPrefs.SetInt(key, id);
        LevelLoader loader = Loader(vehicleType);
        Host.Frame(0.02f);
        // An ID of 6, past the last index 4, is expected to show level 4. Here nothing is
        // destroyed, and only that one level is active.
        Assert.Equal(Enumerable.Range(0, 5).Select(i => i == shown), loader.Levels.Select(l => l.activeSelf));
        Assert.All(loader.Levels.Concat(loader.Objectives), o => Assert.True(o));
    }

    // A coin trigger with its sound, its visual child and the coins text it adds to.
    static OnTriggerCoinsOffering Coin()
    {
        ReadTotalCoins total = Add<ReadTotalCoins>("Total");
        total.coinsTXT = Add<Text>("CoinsText");
        OnTriggerCoinsOffering coin = Add<OnTriggerCoinsOffering>("Coin");
        coin.ReadTotalCoinsScript = total;
        // The sound starts disabled, so the assertions can tell whether the pickup switched it on.
        coin.gameObject.AddComponent<AudioSource>().enabled = false;
        // The Collider child is the coin's visible model, which the pickup hides at once.
        AddChild<Collider>("Model", coin);
        return coin;
    }

    [Fact]
    public void PlayerCollectsACoin()
    {
        PlayerPrefs.SetInt("Coins", 500);
        OnTriggerCoinsOffering coin = Coin();
        ReadTotalCoins total = coin.ReadTotalCoinsScript;
        GameObject model = coin.transform.GetChild(0).gameObject;
        Host.Frame(0.02f);
        // The coins text carries a leading space.
        Assert.Equal(" 500", total.coinsTXT.text);

        Host.Enter(coin.gameObject, Player());
        // Each pickup adds 1000, taking 500 to 1500 in both the text and the saved prefs.
        Assert.Equal(" 1500", total.coinsTXT.text);
        Assert.Equal(1500, PlayerPrefs.GetInt("Coins"));
        Assert.True(coin.GetComponent<AudioSource>().enabled);
        Assert.False(model.activeSelf);
        // After 0.7 seconds the coin still exists, and by 0.9 seconds it and its model are
        // destroyed.
        Host.Run(0.7f);
        Assert.True(coin);
        Host.Run(0.2f);
        Assert.False(coin);
        Assert.False(model);
    }

    // A parking trigger whose CameraManager has three cameras, the first one on.
    static ParkingCam Parking()
    {
        CameraManager manager = Add<CameraManager>("Cameras");
        manager.Cameras = new[] { Add<Camera>("Camera0"), Add<Camera>("Camera1"), Add<Camera>("Camera2") };
        manager.Cameras[1].enabled = manager.Cameras[2].enabled = false;
        ParkingCam parking = Add<ParkingCam>("Parking");
        parking.CameraManagerScript = manager;
        return parking;
    }

    [Fact]
    public void ParkingTriggerMovesTheViewTwoCamerasOn()
    {
        ParkingCam parking = Parking();
        CameraManager manager = parking.CameraManagerScript;

        Host.Enter(parking.gameObject, Player());
        Host.Frame(0.02f);
        // Entering the trigger moves the view from camera 0 straight to camera 2, and the trigger
        // object destroys itself.
        Assert.Equal(new[] { false, false, true }, manager.Cameras.Select(c => c.enabled));
        Assert.False(parking);
        // NextCam wraps from the last camera back to the first.
        manager.NextCam();
        Assert.Equal(new[] { true, false, false }, manager.Cameras.Select(c => c.enabled));
    }

    [Fact]
    public void OtherCollidersChangeNothing()
    {
        OnTriggerCoinsOffering coin = Coin();
        ParkingCam parking = Parking();
        CameraManager manager = parking.CameraManagerScript;
        // This collider has no Player tag, so neither trigger should react to it.
        GameObject other = Add<Collider>("Other").gameObject;

        Host.Enter(coin.gameObject, other);
        Host.Enter(parking.gameObject, other);
        Host.Run(1f);
        // Host.Reset in the constructor clears the prefs, so the coin count stays at 0 unless a
        // pickup happens.
        Assert.Equal(0, PlayerPrefs.GetInt("Coins"));
        Assert.False(coin.GetComponent<AudioSource>().enabled);
        Assert.True(coin && parking && coin.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(manager.Cameras[0].enabled);
    }

    /// <summary>
    /// Set by Canvas and read by the tests that call it.
    /// </summary>
    UI_Handler ui;
    GameObject car;

    // The game play canvas and the car, as a scene joins them, run to the objective's pause.
    void Canvas()
    {
        AudioSource startSound = Add<AudioSource>("Canvas");
        startSound.enabled = false;
        ui = startSound.gameObject.AddComponent<UI_Handler>();
        ui.ObjectiveDialogue = AddChild<Text>("Objective", ui).gameObject;
        ui.DoneButton = AddChild<Button>("Done", ui);
        ui.SeatBelltButton = AddChild<Button>("SeatBelt", ui);
        ui.EnginStartButton = AddChild<Button>("EngineStart", ui);
        ui.EnginStopButton = AddChild<Button>("EngineStop", ui);
        ui.EnginStartHelpingText = AddChild<Text>("Help", ui).gameObject;
        ui.EnginStartButton.gameObject.SetActive(false);
        ui.EnginStopButton.gameObject.SetActive(false);
        ui.EnginStartHelpingText.SetActive(false);
        car = Player();
        car.AddComponent<CarController>();
        car.AddComponent<AudioSource>();
        // Full throttle is held from the start, yet the car stays at z 0 until the engine is
        // started.
        Host.SetAxis("Vertical", 1f);
        Host.Frame(0.02f);
        Assert.True(ui.ObjectiveDialogue.activeSelf);
        Assert.False(ui.DoneButton.interactable);
        // About 1.3 seconds in, the objective pauses the game by setting timeScale to 0, and only
        // then does the done button accept clicks.
        Host.Run(1.32f);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(ui.DoneButton.interactable);
        ui.DoneButtonOnClick();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(ui.ObjectiveDialogue.activeSelf);
        ui.SeatBelltButtonOnClick();
    }

    [Fact]
    public void SeatBeltEngineStartDrivingAndEngineOff()
    {
        // SeatBelletSet is static and outlives the handler, so this test sets it first.
        UI_Handler.SeatBelletSet = false;
        Canvas();
        Assert.True(ui.EnginStartButton.gameObject.activeSelf && ui.EnginStartHelpingText.activeSelf);
        Assert.False(ui.SeatBelltButton.gameObject.activeSelf);
        Assert.True(UI_Handler.SeatBelletSet);
        Assert.Equal(0f, car.transform.position.z);

        ui.EnginStartButtonOnClick();
        Assert.True(ui.EnginStopButton.gameObject.activeSelf);
        Assert.False(ui.EnginStartButton.gameObject.activeSelf || ui.EnginStartHelpingText.activeSelf);
        Assert.True(ui.GetComponent<AudioSource>().enabled);
        Host.Run(1.7f);
        // About 1.7 seconds after engine start the car is near z 17, which is roughly 10 units a
        // second.
        Assert.InRange(car.transform.position.z, 16.9f, 17.1f);
        // The car's running sound starts between 1.7 and 1.9 seconds after engine start.
        Assert.False(car.GetComponent<AudioSource>().isPlaying);
        Host.Run(0.2f);
        Assert.True(car.GetComponent<AudioSource>().isPlaying);

        ui.EnginOffButtonOnClick();
        Vector3 parked = car.transform.position;
        Host.Run(0.5f);
        // After engine off the car stays where it stopped, even though the axis is still held.
        Assert.Equal(parked, car.transform.position);
        Assert.True(ui.EnginStartButton.gameObject.activeSelf);
        Assert.False(ui.EnginStopButton.gameObject.activeSelf || ui.GetComponent<AudioSource>().enabled);
        Assert.False(car.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void EngineOffBeforeTheRunningSoundKeepsItSilent()
    {
        Canvas();
        ui.EnginStartButtonOnClick();
        Host.Run(1f);
        // Turning the engine off at 1 second, before the running sound's start, is expected to
        // keep that sound from starting later.
        ui.EnginOffButtonOnClick();
        Host.Run(1f);
        Assert.False(car.GetComponent<AudioSource>().isPlaying);
    }
}
