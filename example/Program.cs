// The start: it does the engine's part. It builds each scene that the game opens from the game's
// own classes, then passes on the player's actions, one a line, from standard input, and after
// each prints what the player would see.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        // Builders are only registered here. Application.LoadLevel just records a name, and Host
        // runs the matching builder at the end of the next Frame, after that frame's Starts and
        // Updates.
        Host.Scenes["Splash"] = () => new GameObject("Splash").AddComponent<PELSALIAStartLoading>();
        Host.Scenes["PELSALIAInGameLoading"] = () => new GameObject("Loading").AddComponent<PELSALIAInGameLoading>();
        Host.Scenes["MainMenu"] = MainMenu;
        Host.Scenes["AdsTestScene"] = () => new GameObject("AdsTest").AddComponent<AdsTestSceneHandler>();
        Host.Scenes["LevelSelection"] = () => new GameObject("LevelSelection").AddComponent<SelectionScreenBackHandler>().ShowBannerInThisScene = true;
        Host.Scenes["CarGamePlay"] = () => GamePlay(VehicleType.Car);
        Host.Scenes["BusGamePlay"] = () => GamePlay(VehicleType.Bus);
        Host.Scenes["TruckGamePlay"] = () => GamePlay(VehicleType.Truck);

        Application.LoadLevel("Splash");
        // This is a zero-length frame, so Time.time stays 0 and nothing exists yet to start. The
        // splash scene is built at the frame's end, so its Start first runs in the frame after the
        // first action.
        Host.Frame(0f);
        Show();
        string line;
        // QuitRequested is tested before each read, so a quit set off by one action ends the loop
        // without waiting for more input.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Only spaces separate words, and runs of them collapse: "wait   1.5" gives "wait" and
            // "1.5". Blank lines, and lines whose first word starts with #, are neither echoed nor
            // followed by Show.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            // A failure is printed and the loop goes on, even one thrown inside a game method that
            // Click calls. Show still runs, though no frame runs if Act threw before its Frame.
            try
            {
                Act(words);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + e.Message);
            }
            Show();
        }
        Console.WriteLine(Host.QuitRequested ? "The game quit." : "The input ended.");
    }

    static void Act(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                // "wait 1" runs Round(1 / 0.02) = 50 frames, while "wait 0.01" runs none, since
                // Round(0.5) rounds to the even 0. The invariant culture reads "1.5" alike
                // everywhere. The method returns early because Run has already run its frames.
                Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                return;
            case "key":
                // Names match KeyCode's members by case, as in "key Escape". Press makes
                // GetKeyDown true during the one frame run at the end of Act, and in no other.
                Host.Press(Enum.Parse<KeyCode>(words[1]));
                break;
            case "click":
                Click(words[1]);
                break;
            case "enter":
                // This takes the first object of that name in creation order, active or not. If no
                // active object is tagged Player, Enter is handed null and throws, and Main prints
                // the error.
                GameObject trigger = Host.Objects.FirstOrDefault(o => o.name == words[1]) ?? throw new ArgumentException("nothing here is named " + words[1]);
                Host.Enter(trigger, GameObject.FindGameObjectWithTag("Player"));
                break;
            case "axis":
                // The value stays until it is set again. So "axis Vertical 1" moves a controllable
                // car 10 × 1 × 0.02 = 0.2 units along z each frame, which is 10 units over "wait
                // 1".
                Host.SetAxis(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
                break;
            case "load":
                // The old scene stays through the frame below and is replaced at its end. The Show
                // that follows then lists new objects whose Start has not yet run.
                Application.LoadLevel(words[1]);
                break;
            case "pref":
                PlayerPrefs.SetInt(words[1], int.Parse(words[2]));
                break;
            default:
                throw new ArgumentException("no such action: " + words[0]);
        }
        // One frame, so that what the action set off shows.
        Host.Frame(0.02f);
    }

    // As a button would: the public method of that name on a behaviour of the loaded scene.
    static void Click(string method)
    {
        // Each object's search also takes in its descendants, so a behaviour can turn up several
        // times, hence Distinct. Inactive objects and disabled behaviours are passed over.
        // DeclaredOnly matches a method only where the behaviour's own class declares it. The
        // first match in creation order wins.
        MonoBehaviour target = Host.Objects.SelectMany(o => o.GetComponentsInChildren<MonoBehaviour>()).Distinct()
            .FirstOrDefault(b => b.enabled && b.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) != null);
        if (target == null) throw new ArgumentException("nothing here has " + method);
        // No arguments are passed. DoNotWrapExceptions lets the game method's own exception reach
        // Main rather than a TargetInvocationException.
        target.GetType().GetMethod(method).Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    static void Show()
    {
        Console.WriteLine("[" + Application.loadedLevelName + "]");
        foreach (GameObject o in Host.Objects.Where(o => o.activeInHierarchy))
        {
            Text text = o.GetComponent<Text>();
            Button button = o.GetComponent<Button>();
            Camera camera = o.GetComponent<Camera>();
            Renderer renderer = o.GetComponent<Renderer>();
            if (text && text.enabled) Console.WriteLine("  text " + o.name + ": " + text.text.Trim());
            if (button && button.enabled) Console.WriteLine("  button " + o.name + (button.interactable ? "" : " (not interactable)"));
            if (camera && camera.enabled) Console.WriteLine("  camera " + o.name);
            // Only renderers whose object carries a DORDAVIA_FadeManager are listed, so a plain
            // renderer never prints.
            if (renderer && renderer.enabled && o.GetComponent<DORDAVIA_FadeManager>()) Console.WriteLine("  shown " + o.name);
            if (o.tag == "Player") Console.WriteLine("  player at " + o.transform.position);
        }
    }

    static void MainMenu()
    {
        GameObject menu = new GameObject("MainMenu");
        menu.AddComponent<MainMenuHandler>();
        menu.AddComponent<MainMenuButtons>();
        menu.AddComponent<MainMenuBackHandler>().ShowBannerInThisScene = true;
    }

    /// <summary>
    /// Builders run at the end of a Frame, before any Start, so every reference wired here is in
    /// place when the behaviours start in the next frame.
    /// </summary>
    static void GamePlay(VehicleType vehicleType)
    {
        GameObject canvas = new GameObject("Canvas");
        // The engine-start sound, which the start button turns on.
        canvas.AddComponent<AudioSource>().enabled = false;
        UI_Handler ui = canvas.AddComponent<UI_Handler>();
        ui.ObjectiveDialogue = AddChild("ObjectiveDialogue", canvas);
        ui.DoneButton = AddButton("Done", ui.ObjectiveDialogue);
        ui.SeatBelltButton = AddButton("SeatBelt", canvas);
        ui.EnginStartButton = AddButton("EngineStart", canvas);
        ui.EnginStopButton = AddButton("EngineStop", canvas);
        ui.EnginStartHelpingText = AddLabel("EngineStartHelp", canvas, "Start the engine");
        ui.EnginStartButton.gameObject.SetActive(false);
        ui.EnginStopButton.gameObject.SetActive(false);
        ui.EnginStartHelpingText.SetActive(false);
        ReadTotalCoins coins = canvas.AddComponent<ReadTotalCoins>();
        coins.coinsTXT = AddLabel("Coins", canvas, "").GetComponent<Text>();

        // Five levels, each a parking bay ahead and a wall beyond it, off until LevelLoader picks
        // one; it starts before the culling camera below, which then finds the chosen level.
        GameObject world = new GameObject("World");
        LevelLoader loader = new GameObject("LevelLoader").AddComponent<LevelLoader>();
        loader.vehicleType = vehicleType;
        loader.Levels = new GameObject[5];
        loader.Objectives = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            loader.Levels[i] = AddChild("Level" + (i + 1), world);
            // Bays stand along z at 10 + 2i, so Bay1 is at 10 and Bay5 at 18. Every wall is at 60.
            AddChild("Bay" + (i + 1), loader.Levels[i]).AddComponent<Renderer>().transform.position = new Vector3(0f, 0f, 10f + 2f * i);
            AddChild("Wall" + (i + 1), loader.Levels[i]).AddComponent<Renderer>().transform.position = new Vector3(0f, 0f, 60f);
            loader.Levels[i].SetActive(false);
            loader.Objectives[i] = AddLabel("Objective" + (i + 1), ui.ObjectiveDialogue, "Park in bay " + (i + 1));
            loader.Objectives[i].SetActive(false);
        }

        GameObject car = new GameObject("Car");
        car.tag = "Player";
        car.AddComponent<CarController>();
        car.AddComponent<AudioSource>();
        car.AddComponent<Collider>();
        // As a child of the car, the camera sits at the car's position plus (0, 2, -6). With the
        // car at (0, 0, 10), the camera is at (0, 2, 4).
        Camera main = AddChild("MainCamera", car).AddComponent<Camera>();
        main.transform.position = new Vector3(0f, 2f, -6f);
        DORDAVIA_CullingSphere culling = main.gameObject.AddComponent<DORDAVIA_CullingSphere>();
        culling.parentRootTransform = world.transform;
        culling.useOrthoCamera = false;

        OnTriggerCoinsOffering coin = new GameObject("Coin").AddComponent<OnTriggerCoinsOffering>();
        coin.ReadTotalCoinsScript = coins;
        coin.gameObject.AddComponent<AudioSource>().enabled = false;
        AddChild("CoinModel", coin.gameObject);

        CameraManager cameras = new GameObject("CameraManager").AddComponent<CameraManager>();
        // Index 0 is the car's camera, the only one enabled at start. NextCam therefore steps from
        // main to ParkingCamera1, then ParkingCamera2, then back to main.
        cameras.Cameras = new[] { main, AddChild("ParkingCamera1", world).AddComponent<Camera>(), AddChild("ParkingCamera2", world).AddComponent<Camera>() };
        cameras.Cameras[1].enabled = cameras.Cameras[2].enabled = false;
        new GameObject("ParkingTrigger").AddComponent<ParkingCam>().CameraManagerScript = cameras;

        new GameObject("BackHandler").AddComponent<GamePlaySceneBackHandler>();
    }

    static GameObject AddChild(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        // SetParent keeps the world position, so the new object stays at the origin and its local
        // position is minus the parent's. That is zero here, because each parent is still at the
        // origin when its children are added.
        child.transform.SetParent(parent.transform);
        return child;
    }

    static GameObject AddLabel(string name, GameObject parent, string text)
    {
        GameObject label = AddChild(name, parent);
        label.AddComponent<Text>().text = text;
        return label;
    }

    static Button AddButton(string name, GameObject parent)
    {
        return AddChild(name, parent).AddComponent<Button>();
    }
}
