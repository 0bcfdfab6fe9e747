// A stand-in for the Unity player and the editor's two scenes: it builds the menu scene and the "Game" scene
// in code, wired as the editor would, runs frames of 1/60 s and turns the commands typed on standard input
// into clicks, keys, mouse and touches.
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    static readonly string[] buttons = { "ToHome", "ToWorldList", "ToNewWorld", "Generate", "Exit" };
    static EventSystem eventSystem;
    static bool quit;

    public static void Main()
    {
        Start();
        Console.Write(Report());
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            try { Command(line); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            Console.Write(Report());
        }
    }

    public static void Start()
    {
        SceneManager.scenes["Menu"] = Menu;
        SceneManager.scenes["Game"] = Game;
        Application.quitting += () => quit = true;
        SceneManager.LoadScene("Menu");
        Frames(2);
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Step();
    }

    public static void Command(string line)
    {
        string[] w = line.Trim().Split(' ');
        switch (w[0])
        {
            case "click":
                if (!buttons.Contains(w[1])) throw new ArgumentException("no button " + w[1]);
                typeof(EventSystem).GetMethod(w[1]).Invoke(eventSystem, null);
                Frames(2);
                break;
            case "type":
                (w[1] == "NewName" ? eventSystem.NewName : eventSystem.NewSeed).text = string.Join(" ", w.Skip(2));
                break;
            case "play":
                Engine.FindAll<WorldItem>().ElementAt(int.Parse(w[1]) - 1).PlayButton.onClick.Invoke();
                Frames(2);
                break;
            case "hold":
                foreach (string key in w[1].Split('+')) Input.keys.Add(Enum.Parse<KeyCode>(key));
                Input.axes["Horizontal"] = (Input.GetKey(KeyCode.D) ? 1f : 0f) - (Input.GetKey(KeyCode.A) ? 1f : 0f);
                Input.axes["Vertical"] = (Input.GetKey(KeyCode.W) ? 1f : 0f) - (Input.GetKey(KeyCode.S) ? 1f : 0f);
                Frames(int.Parse(w[2]));
                break;
            case "mouse":
                Input.mouseButtons[int.Parse(w[1])] = true;
                Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                Frames(1);
                break;
            case "look":
                Input.axes["Mouse X"] = float.Parse(w[1]);
                Input.axes["Mouse Y"] = float.Parse(w[2]);
                Frames(1);
                break;
            case "touch":
                Input.touches = new[] { new Touch { fingerId = int.Parse(w[1]), phase = Enum.Parse<TouchPhase>(w[2]), position = new Vector2(float.Parse(w[3]), float.Parse(w[4])) } };
                Frames(1);
                break;
            case "wait":
                Frames(int.Parse(w[1]));
                break;
            default:
                throw new ArgumentException("unknown command " + w[0]);
        }
        Input.keys.Clear();
        Input.axes.Clear();
        Input.mouseButtons[0] = Input.mouseButtons[1] = false;
        Input.touches = new Touch[0];
    }

    // the texts on screen
    public static string Report()
    {
        var screen = new StringBuilder("--\n");
        foreach (Text t in Engine.FindAll<Text>()) screen.AppendLine(t.gameObject.name + ": " + t.text);
        return screen.ToString();
    }

    static GameObject Child(string name, GameObject parent)
    {
        var o = new GameObject(name);
        o.transform.parent = parent?.transform;
        return o;
    }

    static Text Label(string name, GameObject parent, string text = "")
    {
        var label = Child(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static void Menu()
    {
        eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
        eventSystem.data = new GameObject("Data").AddComponent<Data>();
        eventSystem.Home = Label("Home", null, "click ToWorldList | click ToNewWorld | click Exit").gameObject;
        eventSystem.Worlds = Label("Worlds", null, "play N | click ToHome").gameObject;
        eventSystem.ListContent = Child("ListContent", eventSystem.Worlds);
        eventSystem.NewWorld = Label("NewWorld", null, "type NewName TEXT | type NewSeed TEXT | click Generate | click ToHome").gameObject;
        eventSystem.NewName = Label("NewName", eventSystem.NewWorld);
        eventSystem.NewSeed = Label("NewSeed", eventSystem.NewWorld);
        eventSystem.ErrorTip = Label("ErrorTip", eventSystem.NewWorld).gameObject;
        GameObject item = GameObject.Prefab("World");
        WorldItem worldItem = item.AddComponent<WorldItem>();
        worldItem.Name = item.AddComponent<Text>();
        worldItem.PlayButton = item.AddComponent<Button>();
        eventSystem.ItemPrefab = item;
    }

    static GameObject Block(string name)
    {
        GameObject block = GameObject.Prefab(name);
        block.tag = "Block";
        block.AddComponent<BoxCollider>();
        return block;
    }

    static void Game()
    {
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<RectTransform>().rect = new Rect { width = Screen.width, height = Screen.height };
        var body = new GameObject("Player");
        body.AddComponent<CharacterController>();
        Player player = body.AddComponent<Player>();
        player.cam = Child("Camera", body);
        player.cam.transform.localPosition = new Vector3(0f, 0.6f, 0f);
        player.cam.AddComponent<Camera>();
        player.joystick = Child("Joystick", canvas);
        player.joystick.AddComponent<RectTransform>();
        player.joystick.SetActive(false);
        player.stick = Child("Stick", player.joystick);
        player.stick.AddComponent<RectTransform>();
        player.positionText = Label("HUD", canvas);
        player.chunkText = Label("HUD", canvas);
        player.velocityText = Label("HUD", canvas);
        player.rotationText = Label("HUD", canvas);
        player.flyText = Label("HUD", canvas);
        player.collisionText = Label("HUD", canvas);
        player.operateText = Label("HUD", canvas);
        player.touchText = Label("HUD", canvas);
        player.touchEventText = Label("HUD", canvas);
        player.data = new GameObject("Data").AddComponent<Data>();
        player.map = new GameObject("Map").AddComponent<Map>();
        player.map.data = player.data;
        player.map.player = player;
        player.map.computeShader = new ComputeShader();
        player.map.blockPrefabs = new[] { Block("Stone"), Block("Dirt"), Block("Grass") };
    }
}
