// The engine's part for the game's scripts: lays out each scene in code as the editor would, runs
// the frames and hands on typed input, contacts and the other player's device. Sprites and sounds
// are blank placeholders.
using System.Globalization;
using System.Linq;
using System.Reflection;
using Multiplayer;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds each scene in code, drives frames at a fixed step and reads state back. Every field is
/// static, so Start must run before Run or Status, and each Start replaces the peer and the scene.
/// </summary>
public static class Example
{
    /// <summary>
    /// Seconds per frame. Every Run advances exactly one frame of this length, and wait turns
    /// seconds into a frame count with it.
    /// </summary>
    public const float FrameTime = 0.02f;
    /// <summary>
    /// Name of the last scene built. Build sets it even for names that build nothing, and Status
    /// prints it as given.
    /// </summary>
    public static string scene;
    /// <summary>
    /// The second match participant, made anew on each Start. A peer join pairs it with whichever
    /// listener is already waiting in MatchService.
    /// </summary>
    public static Peer peer;
    /// <summary>
    /// The current Play scene's three blood prefabs, in Max, Middle, Min order. Ragdoll copies them
    /// into every ragdoll, so Build fills them before the hero is made.
    /// </summary>
    private static GameObject[] blood;
    /// <summary>
    /// Child names given to every ragdoll. Archer looks up a HeroSkins field with each name by
    /// reflection, so each entry must match such a field or the SetValue call throws.
    /// </summary>
    private static readonly string[] parts = { "golova", "telo", "rukaRT", "rukaRB", "rukaLT", "rukaLB", "nogaRT", "nogaRB", "nogaLT", "nogaLB" };

    /// <summary>
    /// Prints the start status, then handles one command per input line until input ends. A failing
    /// command prints its message, and the loop carries on with the next line.
    /// </summary>
    public static void Main(string[] args)
    {
        System.Console.WriteLine(Start(args.Length > 0 ? args[0] : "Play"));
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            try
            {
                System.Console.WriteLine(Run(line.Trim()));
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("error: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Starts the program afresh in the named scene and runs its first frame.
    /// </summary>
    public static string Start(string sceneName)
    {
        Engine.Reset();
        peer = new Peer();
        SceneManager.sceneBuilder = Build;
        Build(sceneName);
        Engine.Step(FrameTime);
        return Status();
    }

    /// <summary>
    /// Hands on one typed command, runs a frame and tells the state.
    /// </summary>
    public static string Run(string line)
    {
        // The first word picks the action and the rest are its arguments. A missing argument
        // throws, which Main reports. An unknown word matches no case but still runs the frame
        // below.
        string[] words = line.Split(' ');
        switch (words[0])
        {
            case "down":
            case "move":
            case "up":
                // down, move and up all set the pointer to screen x and y, and only up releases
                // it. With the Components camera stub, one pixel is 2 × 5 / 500 = 0.02 world
                // units, so "down 600 250" points at world x 2, y 0.
                Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]));
                Input.mouseHeld = words[0] != "up";
                break;
            case "key":
                // Enum.Parse is case-sensitive here, so the key must be spelled exactly as a
                // KeyCode member or the call throws.
                Input.key = System.Enum.Parse<KeyCode>(words[1]);
                break;
            case "wait":
                // Runs round(seconds / FrameTime) − 1 frames here, and the step after the switch
                // adds the last one. Example: "wait 1" gives round(50) = 50, so 49 here plus 1, or
                // one second. "wait 0" runs only the final frame.
                for (int i = 1; i < System.Math.Round(Number(words[1]) / FrameTime); i++)
                {
                    Engine.Step(FrameTime);
                }
                break;
            case "hit":
                // Contacts are not computed, so this fakes one between the last Arrow found and
                // the named object. Relative velocity is the arrow's minus the target's, e.g. (10,
                // 0) − (0, −2) = (10, 2). A target without a Rigidbody2D throws on the
                // subtraction.
                GameObject target = Named(words[1]);
                Arrow arrow = Object.FindObjectsOfType<Arrow>().Last();
                Rigidbody2D body = target.GetComponent<Rigidbody2D>();
                Vector2 relative = arrow.GetComponent<Rigidbody2D>().velocity - body.velocity;
                arrow.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = target, rigidbody = body, relativeVelocity = relative });
                break;
            case "enter":
                // "enter A B" tells B that A's collider entered its trigger.
                Named(words[2]).SendMessage("OnTriggerEnter2D", Named(words[1]).GetComponent<Collider2D>());
                break;
            case "skin":
                HeroSkins skins = BaseGameManager.instance.hero.GetComponent<HeroSkins>();
                // "skin X s" calls ChangeX(s, true) on the hero's HeroSkins by reflection. If
                // there is no such public method, GetMethod gives null and Invoke throws.
                typeof(HeroSkins).GetMethod("Change" + words[1]).Invoke(skins, new object[] { words[2], true });
                break;
            case "back":
                // Among the scenes built here, only FindMatch has this component. Elsewhere the
                // search gives null and the call throws.
                Object.FindObjectOfType<FindMatchMultiplayer>().ClickBack();
                break;
            case "peer":
                if (words[1] == "join")
                {
                    MatchService.QuickMatch(peer);
                }
                else
                {
                    // Skip(1) keeps every word after "peer", so "peer 1 100 200 100 200" sends the
                    // five numbers 1, 100, 200, 100, 200.
                    peer.Send(words.Skip(1).Select(Number).ToArray());
                }
                break;
        }
        // Every command ends with one frame, so its effects show in the status that follows.
        Engine.Step(FrameTime);
        return Status();
    }

    /// <summary>
    /// A one-line key=value report. A part whose object is missing prints -, so every scene gives
    /// the same keys in the same order.
    /// </summary>
    public static string Status()
    {
        BaseGameManager manager = BaseGameManager.instance;
        // The hero has isEnemy false, so it is never picked here.
        RagdollWithBow enemy = Object.FindObjectsOfType<RagdollWithBow>().LastOrDefault(r => r.isEnemy);
        BottlesGameManager bottles = Object.FindObjectOfType<BottlesGameManager>();
        Telega telega = Object.FindObjectOfType<Telega>();
        MenuInGame menu = Object.FindObjectOfType<MenuInGame>();
        // result checks the win panel first. With neither panel active, or no menu, it reads -.
        // The cart x uses the invariant culture, so it always has a point decimal.
        return "scene=" + scene
            + " score=" + (manager ? manager.score.ToString() : "-")
            + " hero=" + (manager ? manager.hero.currentHealth.ToString() : "-")
            + " enemy=" + (enemy ? enemy.currentHealth.ToString() : "-")
            + " lives=" + (bottles ? bottles.lives.ToString() : "-")
            + " cart=" + (telega ? telega.transform.position.x.ToString(CultureInfo.InvariantCulture) : "-")
            + " diamonds=" + PlayerPrefs.GetInt("diamonds", 0)
            + " result=" + (!menu ? "-" : menu.panelWin.activeSelf ? "win" : menu.panelLose.activeSelf ? "lose" : "-");
    }

    /// <summary>
    /// Parsing with the invariant culture means "0.5" reads the same under any machine locale.
    /// </summary>
    private static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The newest object with that name, or "Archer/part" for a part of that archer.
    /// </summary>
    public static GameObject Named(string path)
    {
        // Only the first and last segments count. "Hero/golova" matches a golova whose parent is
        // named Hero, and a middle segment is ignored. With no match, Last throws.
        string[] names = path.Split('/');
        return Object.FindObjectsOfType<Transform>().Last(t => t.gameObject.name == names[names.Length - 1]
            && (names.Length == 1 || t.parent && t.parent.gameObject.name == names[0])).gameObject;
    }

    /// <summary>
    /// A null parent leaves the object at the scene root. The position is local, with z set to 0.
    /// </summary>
    private static GameObject Make(string name, Transform parent, float x = 0, float y = 0)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent);
        obj.transform.localPosition = new Vector3(x, y);
        return obj;
    }

    /// <summary>
    /// Every Play scene shares a base layout, then adds a mode chosen by exact name: PlayApple,
    /// PlayBottles, or the archer duel for any other Play name. FindMatch gets its two controllers.
    /// Any other name builds nothing.
    /// </summary>
    private static void Build(string sceneName)
    {
        scene = sceneName;
        if (sceneName == "FindMatch")
        {
            Make("MultiplayerController", null).AddComponent<MultiplayerController>();
            Make("FindMatch", null).AddComponent<FindMatchMultiplayer>();
        }
        // The prefix check is case-sensitive, so "play" builds nothing. FindMatch also stops here.
        if (!sceneName.StartsWith("Play"))
        {
            return;
        }

        // Prefabs live under an inactive root, out of play.
        Transform assets = Make("Assets", null).transform;
        assets.gameObject.SetActive(false);
        // The blood prefabs are set before the hero, because Ragdoll copies them.
        blood = new[] { Make("BloodMax", assets), Make("BloodMiddle", assets), Make("BloodMin", assets) };
        // The hero and the enemy template share this one arrow prefab. Arrow reads its Rigidbody2D
        // on every shot and contact.
        GameObject arrow = Make("Arrow", assets);
        arrow.AddComponent<Rigidbody2D>();
        arrow.AddComponent<Collider2D>();
        arrow.AddComponent<Arrow>();

        Make("Main Camera", null).AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        Make("SoundManager", null).AddComponent<SoundManager>();
        SkinsManager skinsManager = Make("SkinsManager", null).AddComponent<SkinsManager>();
        // Two skins and two bows give the random picks in SkinsManager a choice.
        skinsManager.skins = new[] { Skin("skin1"), Skin("skin2") };
        skinsManager.bows = new[] { Bow("bow1"), Bow("bow2") };
        MenuInGame menu = Make("MenuInGame", null).AddComponent<MenuInGame>();
        menu.panelWin = Make("PanelWin", menu.transform);
        menu.panelLose = Make("PanelLose", menu.transform);
        // Both panels start hidden, which Status shows as result=-, until GameOver shows one of
        // them.
        menu.panelWin.SetActive(false);
        menu.panelLose.SetActive(false);
        menu.prefabPlusDiamonds = Make("PlusDiamonds", assets);
        menu.prefabPlusDiamonds.AddComponent<TextMesh>();
        // Mode managers are added to this same object later, where BaseGameManager finds them with
        // GetComponent.
        GameObject managers = Make("GameManager", null);
        BaseGameManager manager = managers.AddComponent<BaseGameManager>();
        // The hero stands at x −6, y −2 at the root. It is the only archer given touch circles.
        manager.hero = Archer("Hero", null, -6, arrow, false);
        Make("KillZone", null, 0, -8).AddComponent<RemoveToContact>();

        if (sceneName == "PlayApple")
        {
            // The apple prefab is kinematic, like every Body.
            GameObject apple = Make("Apple", assets);
            Body(apple);
            managers.AddComponent<AppleGameManager>().prefabApple = apple;
            Telega telega = Make("Telega", null, 0, -3).AddComponent<Telega>();
            telega.wheel1 = Make("Wheel1", telega.transform, -1, -1).transform;
            telega.wheel2 = Make("Wheel2", telega.transform, 1, -1).transform;
            // The target is a child of the cart one unit above it, so it moves with the cart. Its
            // apple spawner sits two units higher.
            RagdollWithApple target = Ragdoll<RagdollWithApple>(Make("Target", telega.transform, 0, 1));
            target.spawnerApple = Make("SpawnerApple", target.transform, 0, 2).transform;
            target.soundDamage2 = new AudioClip { name = "damage2" };
        }
        else if (sceneName == "PlayBottles")
        {
            managers.AddComponent<BottlesGameManager>();
            // Bottles 1 to 3 stand at x 2, 4, 6 and y 6. Unlike other bodies they are dynamic, so
            // they fall from the first frame.
            for (int i = 1; i <= 3; i++)
            {
                GameObject bottle = Make("Bottle" + i, null, 2 * i, 6);
                bottle.tag = "Bottle";
                Body(bottle).isKinematic = false;
            }
        }
        else
        {
            // The enemy template is kept inside the inactive Assets root. Its non-null enemyPrefab
            // makes BaseGameManager.Start spawn a copy at (6, −2). The Apple and Bottles modes
            // leave enemyPrefab null, so no archer enemy spawns there.
            manager.enemyPrefab = Archer("Enemy", assets, 0, arrow, true).gameObject;
            manager.spawnPointEnemy = Make("SpawnPointEnemy", null, 6, -2).transform;
            Make("Pond", null, 0, -5).AddComponent<WaterPhysics>();
        }
    }

    /// <summary>
    /// Reflection fills every public Sprite field with a placeholder named skin.field, such as
    /// skin1.golova. A Sprite field added to SkinInfo is covered with no change here.
    /// </summary>
    private static SkinInfo Skin(string name)
    {
        SkinInfo skin = new SkinInfo { name = name };
        foreach (FieldInfo field in typeof(SkinInfo).GetFields().Where(f => f.FieldType == typeof(Sprite)))
        {
            field.SetValue(skin, new Sprite { name = name + "." + field.Name });
        }
        return skin;
    }

    private static BowInfo Bow(string name)
    {
        // bow1 gets colorTeteva (1, 0, 0, 1) and any other name gets (0, 0, 0, 1).
        return new BowInfo { name = name, bow = new Sprite { name = name }, colorTeteva = new Color(name == "bow1" ? 1 : 0, 0, 0, 1) };
    }

    /// <summary>
    /// What arrows hit and the host's contacts move: a collider and a body that the animation moves.
    /// </summary>
    private static Rigidbody2D Body(GameObject obj)
    {
        obj.AddComponent<SpriteRenderer>();
        obj.AddComponent<Collider2D>();
        Rigidbody2D body = obj.AddComponent<Rigidbody2D>();
        // Parts stay put until RagdollRefreshJointsScript.EnablePhysic clears this flag. The
        // bottles clear it themselves.
        body.isKinematic = true;
        return body;
    }

    /// <summary>
    /// Part children are made before T is added, and T gets the three blood prefabs, so blood must
    /// already be set by Build.
    /// </summary>
    private static T Ragdoll<T>(GameObject root) where T : BaseRagdoll, new()
    {
        root.AddComponent<AudioSource>();
        root.AddComponent<RagdollRefreshJointsScript>();
        foreach (string part in parts)
        {
            Body(Make(part, root.transform));
        }
        T ragdoll = root.AddComponent<T>();
        ragdoll.prefabBloodMax = blood[0];
        ragdoll.prefabBloodMiddle = blood[1];
        ragdoll.prefabBloodMin = blood[2];
        return ragdoll;
    }

    private static RagdollWithBow Archer(string name, Transform parent, float x, GameObject arrow, bool isEnemy)
    {
        GameObject root = Make(name, parent, x, -2);
        // The enemy's x scale of −1 mirrors it. The Animator holds only one clip, named
        // AimingWithBow.
        root.transform.localScale = new Vector3(isEnemy ? -1 : 1, 1, 1);
        root.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "AimingWithBow" } } };
        RagdollWithBow archer = Ragdoll<RagdollWithBow>(root);
        HeroSkins skins = root.AddComponent<HeroSkins>();
        skins.needRandomSkin = isEnemy;
        // At this point the root's only children are the ten parts, each matched to the HeroSkins
        // SpriteRenderer field of the same name. Bow, Aim and the other children are made after
        // this loop, so they are never looked up as fields.
        foreach (Transform limb in root.transform)
        {
            typeof(HeroSkins).GetField(limb.gameObject.name).SetValue(skins, limb.GetComponent<SpriteRenderer>());
        }

        archer.bowBody = Make("Bow", root.transform);
        archer.bowString1 = Make("String1", archer.bowBody.transform).transform;
        archer.bowString2 = Make("String2", archer.bowBody.transform).transform;
        skins.bow = archer.bowBody.AddComponent<SpriteRenderer>();
        skins.bowString1 = archer.bowString1.gameObject.AddComponent<SpriteRenderer>();
        skins.bowString2 = archer.bowString2.gameObject.AddComponent<SpriteRenderer>();
        archer.bowBody.AddComponent<Collider2D>();
        archer.arrowBody = Make("ArrowBody", root.transform);
        archer.arrowBody.AddComponent<Collider2D>();
        // Aim sits at local (0.5, 0.5) and the spawn point 0.5 further along Aim's x, so the arrow
        // starts at (1, 0.5) from the root. The enemy's −1 scale mirrors that x.
        archer.aimObject = Make("Aim", root.transform, 0.5f, 0.5f);
        archer.transformForArrow = Make("ArrowSpawn", archer.aimObject.transform, 0.5f).transform;
        archer.arrowPrefab = arrow;
        archer.isEnemy = isEnemy;
        // Both archers start at 3 of 3 health, which Status prints as hero= and enemy=.
        archer.maxHealth = 3;
        archer.currentHealth = 3;
        archer.healthViewObject = Make("Health", root.transform, 0, 2);
        archer.healthGreen = Make("Green", archer.healthViewObject.transform);
        archer.soundAiming = new AudioClip { name = "aiming" };
        archer.soundShoot = new AudioClip { name = "shoot" };
        archer.soundDamage1 = new AudioClip { name = "damage1" };
        archer.soundDamage2 = new AudioClip { name = "damage2" };
        // Only the hero gets the touch circles, and both start hidden. The enemy leaves them null.
        if (!isEnemy)
        {
            archer.touchCircleBegin = Make("TouchBegin", root.transform);
            archer.touchCircleEnd = Make("TouchEnd", root.transform);
            archer.touchCircleBegin.AddComponent<SpriteRenderer>();
            archer.touchCircleEnd.AddComponent<SpriteRenderer>();
            archer.touchCircleEnd.AddComponent<LineRenderer>();
            archer.touchCircleBegin.SetActive(false);
            archer.touchCircleEnd.SetActive(false);
        }
        return archer;
    }
}

/// <summary>
/// The other player's device in a match: sends the typed drags and prints what it receives.
/// </summary>
public class Peer : IMatchListener
{
    /// <summary>
    /// The last message as five invariant-culture numbers, which is also printed.
    /// </summary>
    public string received;

    public void OnRoomConnected()
    {
        System.Console.WriteLine("peer: matched");
    }

    public void OnMessage(byte[] data)
    {
        float[] values = new float[5];
        // Only the first 20 bytes are read, as five floats. A shorter message makes BlockCopy
        // throw.
        System.Buffer.BlockCopy(data, 0, values, 0, 20);
        received = string.Join(" ", values.Select(v => v.ToString(CultureInfo.InvariantCulture)));
        System.Console.WriteLine("peer got " + received);
    }

    public void Send(float[] values)
    {
        byte[] data = new byte[20];
        // Exactly the first five floats are copied. With fewer, BlockCopy throws, and extra ones
        // are dropped. Before a match is made, MatchService has no partner and delivers nothing.
        System.Buffer.BlockCopy(values, 0, data, 0, 20);
        MatchService.SendMessage(this, data);
    }
}
