// The start: a console program that does the engine's part and no more. It builds in code what a
// level's scene file would hold (blank placeholders for art and sound), turns each typed command into
// the click, key, contact or wait a player makes, and prints one line of what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using MadLevelManager;

/// <summary>
/// All state lives in static fields, so one scene at a time is driven, and every command runs to
/// completion before the next line is read.
/// </summary>
public static class Program
{
    #region member
    /// <summary>
    /// These become PlayerController.Sounds in this order, each clip carrying only its name; Status
    /// prints the name of the clip on the camera's second AudioSource, so these names are what the
    /// "sound" field can show.
    /// </summary>
    private static readonly string[] soundNames = { "gameover", "clear", "pause", "jump", "coin", "die", "flagpole", "brick" };
    /// <summary>
    /// The objects of the current scene by name, found even while inactive.
    /// </summary>
    private static Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();
    #endregion

    #region Start
    public static void Main(string[] args)
    {
        // The first scene is loaded and its status printed before any command is read.
        Console.WriteLine(Load(args.Length > 0 ? args[0] : "Level1"));
        string line;
        // ReadLine gives null at the end of input, which ends the program; each line in between
        // prints exactly one status line.
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Run(line));
        }
    }
    /// <summary>
    /// Gives the engine the scenes in build order and the level manager its levels, and loads SCENE.
    /// </summary>
    public static string Load(string scene)
    {
        // The index in this array becomes Application.loadedLevel, and LoadLevel rejects any name
        // that is not listed here.
        Host.Scenes = new[] { "MainMenu", "LevelSelect", "Level1", "Level2", "Level3" };
        // MadLevel's HasNext and LoadNext follow this order, so Level3 has no next level.
        MadLevel.Levels = new[] { "Level1", "Level2", "Level3" };
        // Host.Load calls Build on every load, so it has to be set before the first load below.
        Host.Build = BuildScene;
        // Loading through Run turns an unknown scene name into a "cannot do" line instead of an
        // exception.
        return Run("load " + scene);
    }
    #endregion

    #region Scene
    private static void BuildScene(string scene)
    {
        // Host.Load has already destroyed the previous scene; clearing keeps stale entries from
        // being read by Status.
        built.Clear();
        // MainMenu and LevelSelect belong to the rest of the game and are empty here.
        if (!MadLevel.Levels.Contains(scene))
            return;
        Make("NavBar");
        GameObject setting = Make("pnlSetting");
        // Each setting's only child is named "mark", so Mark reaches them as child 0 of "music"
        // and "sound" rather than by name.
        Make("mark", Make("music", parent: setting));
        Make("mark", Make("sound", parent: setting));
        Make("PlusScore").AddComponent<PlusScore>();
        GameObject bar = Make("BarPanel");
        bar.AddComponent<Animator>();
        GameObject bulletBar = Make("Bullet", parent: bar);
        Make("Count", parent: bulletBar).AddComponent<Text>().text = "0";
        // The hint object; Status lists "hint" until DeadAfterTime destroys it.
        Make("Info", parent: bulletBar).AddComponent<DeadAfterTime>();
        Make("ScoreText", parent: Make("Score")).AddComponent<Text>().text = "0";
        Make("LevelText", parent: Make("Level")).AddComponent<Text>();
        // Images start white, so Status counts three lives until a turn image is given another
        // colour.
        for (int i = 1; i <= 3; i++)
        {
            Make("Turn" + i).AddComponent<Image>();
        }
        Make("LosePanel");
        GameObject finish = Make("FinishPanel");
        finish.AddComponent<Animator>();
        GameObject labels = Make("Labels", parent: finish);
        foreach (string label in new[] { "ScoreLabel", "TimeLabel", "BestTimeLabel" })
        {
            Make(label, parent: labels).AddComponent<Text>();
        }
        GameObject buy = Make("BuyPanel");
        Make("MaxBullet", parent: buy).AddComponent<Text>();
        Make("InputField", parent: buy).AddComponent<InputField>();
        Make("PausePanel").AddComponent<Animator>();

        // The camera's first AudioSource plays the music from the start, the second sound effects.
        GameObject camera = Make("Main Camera", tag: "MainCamera");
        // Camera.main finds this object by its MainCamera tag; GetComponents returns the two
        // AudioSources in the order added, so index 0 is music and index 1 is sound effects.
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>().Play();
        camera.AddComponent<AudioSource>();

        GameObject player = Solid("Player", "Player", 0, 1);
        player.AddComponent<Animator>();
        player.AddComponent<Rigidbody2D>();
        GameObject effects = Make("Effects", parent: player);
        Make("star", parent: effects).AddComponent<ParticleSystem>();
        Make("break", parent: effects).AddComponent<ParticleSystem>();
        // A 0.2 by 0.2 box made as a child of the player at the player's position.
        GameObject shot = Solid("bullet", "Untagged", 0, 1, 0.2f, 0.2f, player);
        shot.AddComponent<Bullet>();
        shot.AddComponent<Rigidbody2D>();
        PlayerController controller = player.AddComponent<PlayerController>();
        // Only scenes in MadLevel.Levels get here, so for "Level2" the text after "Level" parses
        // to 2.
        controller.Level = int.Parse(scene.Substring("Level".Length));
        controller.Sounds = soundNames.Select(n => new AudioClip { name = n }).ToArray();

        // Centred at x 10 and 30 wide, the ground spans x -5 to 25 with its top at y 0.5, where
        // the 1-high player at y 1 rests.
        Solid("ground", "Ground", 10, 0, 30, 1);
        for (int i = 1; i <= 3; i++)
        {
            // The coins stand at x 2, 3 and 4; as triggers, a touch sends them OnTriggerEnter2D
            // rather than OnCollisionEnter2D.
            Item("coin" + i, ItemType.Coin, 10, 1 + i).collider2D.isTrigger = true;
        }
        Item("mushroom", ItemType.MushRoom, 50, 5);
        Item("flower", ItemType.Flower, 5, 6);
        // ItemInfo.NewObject swaps the sprite through GetComponent<SpriteRenderer>(), so the block
        // needs a SpriteRenderer before NewSprite is set.
        ItemInfo block = Item("block", ItemType.UnknowItem, 20, 7, 3);
        block.gameObject.AddComponent<SpriteRenderer>();
        block.NewSprite = new Sprite { name = "used" };
        block.NewObjects = new[] { Hidden(Item("mushroom2", ItemType.MushRoom, 50, 7, 4)) };
        Item("brick", ItemType.UnknowItem, 10, 8, 3);
        // coin4 is not made a trigger, unlike coin1 to coin3, so touching it sends collision
        // messages.
        Item("hidden", ItemType.HiddenObjects, 0, 9, 3).NewObjects = new[] { Hidden(Item("coin4", ItemType.Coin, 10, 9, 4)) };
        // The door is a child of the pipe, but Make places it at world (11, 2) before parenting,
        // so it sits on top of the 2-high pipe centred at (11, 1).
        ItemInfo door = Item("door", ItemType.MagicDoor, 0, 11, 2, Solid("pipe", "Untagged", 11, 1, 2, 2));
        door.gameObject.AddComponent<MovingEnemy>().CollisionSide = DeadSide.Top;
        // The first entry of NewObjects is taken as the door's exit, at (25, 1).
        door.NewObjects = new[] { Make("exit", x: 25, y: 1) };
        Enemy("goomba", 100, false, 13);
        Enemy("turtle", 200, true, 14);
        Solid("platform", "Anchor", 16, 2, 3, 0.5f);
        Solid("pit", "Dead", 18, -1);
        Solid("flag", "Finish", 28, 1);
    }
    /// <summary>
    /// The position is set before SetParent, which keeps world position, so x and y are world
    /// coordinates and not offsets from the parent.
    /// </summary>
    private static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.position = new Vector3(x, y, 0);
        if (parent != null)
            go.transform.SetParent(parent.transform);
        built[name] = go;
        return go;
    }
    private static GameObject Solid(string name, string tag, float x, float y, float width = 1, float height = 1, GameObject parent = null)
    {
        GameObject go = Make(name, parent, x, y, tag);
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return go;
    }
    private static ItemInfo Item(string name, ItemType type, int score, float x, float y = 1, GameObject parent = null)
    {
        ItemInfo ii = Solid(name, "Item", x, y, parent: parent).AddComponent<ItemInfo>();
        ii.Type = type;
        ii.Score = score;
        return ii;
    }
    /// <summary>
    /// Inactive objects are skipped by GameObject.Find and by Host.Step, so a hidden item can be
    /// neither touched nor updated until ItemInfo.NewObject activates it.
    /// </summary>
    private static GameObject Hidden(ItemInfo item)
    {
        item.gameObject.SetActive(false);
        return item.gameObject;
    }
    /// <summary>
    /// An enemy that kills the player on every side but its top, where the player kills it.
    /// </summary>
    private static void Enemy(string name, int score, bool isReborn, float x)
    {
        MovingEnemy me = Solid(name, "Enemy", x, 1).AddComponent<MovingEnemy>();
        me.Score = score;
        me.IsReborn = isReborn;
        me.KillSide = DeadSide.Top;
    }
    #endregion

    #region Commands
    /// <summary>
    /// Carries out one typed command, lets the frames it takes pass, and returns what the screen shows.
    /// </summary>
    public static string Run(string line)
    {
        // Only the first space splits, so "touch coin1 top" gives the command "touch" and the
        // argument "coin1 top".
        string[] parts = line.TrimStart().Split(' ', 2);
        string arg = parts.Length > 1 ? parts[1] : "";
        try
        {
            // Every command but wait lets one frame pass.
            int frames = 1;
            switch (parts[0])
            {
                case "type":
                    // The text is written as a player would type it, then TextBuyChange is called
                    // as the field's change event would call it.
                    built["InputField"].GetComponent<InputField>().text = arg;
                    Player().TextBuyChange(arg);
                    break;
                case "key":
                    // Host.Step clears pressed and released keys after each frame, so a key reads
                    // as down for one frame only; names outside the four KeyCodes throw.
                    Host.Press(Enum.Parse<KeyCode>(arg.Trim()));
                    break;
                case "release":
                    Host.Release(Enum.Parse<KeyCode>(arg.Trim()));
                    break;
                case "wait":
                    // Seconds become frames of 0.02 s: "wait 1" gives 1 / 0.02 = 50 frames, and
                    // zero or a negative time runs no frame.
                    frames = (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / Host.FrameTime);
                    break;
                case "touch":
                    Touch(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                    break;
                case "load":
                    // The frame that follows runs Start on the new scene's scripts.
                    Application.LoadLevel(arg.Trim());
                    break;
                default:
                    Click(parts[0], arg.Trim());
                    break;
            }
            // An exception thrown while frames pass stops the rest of them; steps already run are
            // not undone.
            for (int i = 0; i < frames; i++)
            {
                Host.Step();
            }
        }
        catch (Exception e)
        {
            return "cannot do '" + line.Trim() + "': " + e.Message;
        }
        return Status();
    }
    /// <summary>
    /// Scenes without a player, such as the menus, make typing and buttons fail with this message.
    /// </summary>
    private static PlayerController Player()
    {
        if (PlayerController.Instance == null)
            throw new InvalidOperationException("no player in this scene");
        return PlayerController.Instance;
    }
    /// <summary>
    /// A UI button calls a public method of PlayerController by name with its one fixed argument.
    /// </summary>
    private static void Click(string method, string arg)
    {
        // DeclaredOnly keeps inherited public methods, such as StartCoroutine, from being called
        // as buttons; a name with several overloads throws.
        MethodInfo m = typeof(PlayerController).GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        if (m == null)
            throw new ArgumentException("no such command or button");
        // Every parameter gets the same argument converted to its type; methods without parameters
        // ignore it, and text that does not convert throws.
        object[] args = m.GetParameters().Select(p => Convert.ChangeType(arg, p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        // DoNotWrapExceptions lets the method's own exception, and so its message, reach Run
        // instead of a TargetInvocationException.
        m.Invoke(Player(), BindingFlags.DoNotWrapExceptions, null, args, null);
    }
    /// <summary>
    /// touch OBJECT FACE [MOVER]: OBJECT is placed with its FACE against MOVER, and both get the
    /// contact: OnTriggerEnter2D where OBJECT's collider is a trigger, else OnCollisionEnter2D.
    /// </summary>
    private static void Touch(string[] words)
    {
        // For "touch coin1 left" with the player centred at (0, 1) and both boxes 1 wide, at.x = 0
        // + (1 + 1) / 2 = 1, so coin1 moves to (1, 1) with its left face on the player's right
        // face.
        GameObject obj = Find(words[0]);
        GameObject mover = Find(words.Length > 2 ? words[2] : "Player");
        // The mover needs a collider, or reading its bounds throws.
        Bounds m = mover.collider2D.bounds;
        Vector3 size = obj.collider2D.bounds.size;
        Vector3 at = m.center;
        switch (words[1])
        {
            case "top": at.y -= (m.size.y + size.y) / 2; break;
            case "bottom": at.y += (m.size.y + size.y) / 2; break;
            case "left": at.x += (m.size.x + size.x) / 2; break;
            case "right": at.x -= (m.size.x + size.x) / 2; break;
            default: throw new ArgumentException("the face is top, bottom, left or right");
        }
        obj.transform.position = at;
        // Only OBJECT's collider decides whether both sides get trigger or collision messages.
        if (obj.collider2D.isTrigger)
        {
            mover.SendMessage("OnTriggerEnter2D", obj.collider2D);
            obj.SendMessage("OnTriggerEnter2D", mover.collider2D);
            return;
        }
        Rigidbody2D body = mover.GetComponent<Rigidbody2D>();
        // Both sides receive the mover's velocity, and zero when it has no Rigidbody2D.
        Vector2 velocity = body == null ? Vector2.zero : body.velocity;
        mover.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = obj, relativeVelocity = velocity });
        obj.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = mover, relativeVelocity = velocity });
    }
    private static GameObject Find(string name)
    {
        // Only active objects are found, so hidden or destroyed ones cannot be touched; with
        // several of one name, the first created wins.
        GameObject go = GameObject.Find(name);
        if (go == null)
            throw new ArgumentException("nothing named " + name + " is in the scene");
        return go;
    }
    #endregion

    #region Status
    /// <summary>
    /// scene, state, position, x speed, parent | score, bullet and lives of the HUD | open panels with
    /// what they show | the sound last played | the music.
    /// </summary>
    public static string Status()
    {
        PlayerController player = PlayerController.Instance;
        // Only the scene name is printed while there is no player.
        if (player == null)
            return Application.loadedLevelName;
        Vector3 at = player.transform.position;
        Transform parent = player.transform.parent;
        List<string> panels = new List<string>();
        // activeSelf is read, so a panel counts as open by its own flag even if a parent is
        // inactive.
        if (built["pnlSetting"].activeSelf)
            panels.Add("setting" + Mark("music") + Mark("sound"));
        if (built["BuyPanel"].activeSelf)
            panels.Add("buy " + built["InputField"].GetComponent<InputField>().text + " " + Label("MaxBullet"));
        if (built["FinishPanel"].activeSelf)
            panels.Add("finish score " + Label("ScoreLabel") + " time " + Label("TimeLabel") + " best " + Label("BestTimeLabel"));
        if (built["LosePanel"].activeSelf)
            panels.Add("lose");
        // A destroyed object compares equal to null, so once DeadAfterTime has destroyed Info the
        // hint disappears although built still holds it.
        if (built["Info"] != null && built["Info"].activeInHierarchy)
            panels.Add("hint");
        AudioSource[] sources = Camera.main.GetComponents<AudioSource>();
        return string.Format(CultureInfo.InvariantCulture,
            "{0} {1} at ({2:0.##}, {3:0.##}) speed {4:0.##} parent {5} | score {6} bullets {7} lives {8} | panels {9} | sound {10}{11} | music {12}{13}",
            Application.loadedLevelName, player.state, at.x, at.y, player.GetComponent<Rigidbody2D>().velocity.x,
            parent == null ? "-" : parent.gameObject.name, Label("ScoreText"), Label("Count"),
            Enumerable.Range(1, 3).Count(i => built["Turn" + i].GetComponent<Image>().color.Equals(Color.white)),
            panels.Count == 0 ? "-" : string.Join(", ", panels),
            sources[1].clip == null ? "-" : sources[1].clip.name, sources[1].mute ? " (muted)" : "",
            sources[0].isPlaying ? "playing" : "stopped", sources[0].mute ? " (muted)" : "");
    }
    private static string Label(string name)
    {
        // A name that was not built throws KeyNotFoundException.
        return built[name].GetComponent<Text>().text;
    }
    /// <summary>
    /// A setting's mark shows while that channel is muted.
    /// </summary>
    private static string Mark(string name)
    {
        // For the music channel this gives " music-mark", appended directly after "setting".
        return built[name].transform.GetChild(0).gameObject.activeSelf ? " " + name + "-mark" : "";
    }
    #endregion
}
