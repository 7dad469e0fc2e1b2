// The start. In a Unity build the scene makes the objects and the engine runs them; here this example plays the
// engine's part: Build makes the scene's objects in code with the inspector values that they need, and Run turns a
// typed command into clicks, typing, time and contacts, then runs a frame. The tests build and drive the same scene.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Example
{
    /// <summary>
    /// Length of every simulated frame; a wait of S seconds runs round(S / FrameSeconds) frames, so
    /// "wait 1" gives 30 frames and "wait 0.01" rounds to 0, leaving only the frame that Run always
    /// ends with.
    /// </summary>
    const float FrameSeconds = 1 / 30f;

    /// <summary>
    /// Set by Build and read by Run and Print, so Build has to run first.
    /// </summary>
    public static GameManager game;
    public static Baby baby;
    public static RewardCollectible collectible;
    public static OscillatingPlatform platform;
    static InputField nameInput;
    static GameObject wall;

    public static void Main()
    {
        Build();
        Print();
        // Reads commands until input ends, printing the scene once after the build and again after
        // every command.
        for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
        {
            Run(line);
            Print();
        }
    }

    /// <summary>
    /// Makes the scene as the editor would have it, the start page showing and the other pages hidden, and runs its
    /// first frame. LEADERBOARD_URL points both leaderboards at the web API; by default, the replacement on this machine.
    /// LEADERBOARD_KEY is the apiKey that a score is posted with.
    /// </summary>
    public static void Build()
    {
        // The loopback default is used only when the variable is unset.
        string url = Environment.GetEnvironmentVariable("LEADERBOARD_URL") ?? "http://127.0.0.1:5080/";

        var camera = Make("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        // The camera object is active, so GameManager's Awake and OnEnable run inside this call,
        // before any of the fields below are assigned.
        game = camera.AddComponent<GameManager>();

        game.baby = baby = Make("Baby").AddComponent<Baby>();
        baby.animator = baby.gameObject.AddComponent<Animator>();
        baby.gameObject.AddComponent<Rigidbody>();
        Make("HitBox", baby.gameObject).AddComponent<HitBox>();         // with the Collider2D that it requires
        Make("Environment").AddComponent<RectTransform>().rect = new Rect(0, 0, 1080, 1920);

        game.progress = Make("Progress");
        string[] snacks = { "Cookie", "Teddy", "Milk", "Bacon", "Bun", "Pie", "Cake" };
        // RewardCollectible finds its sprite by name through Progress.GetSprite, which returns
        // null for a name missing from this list.
        game.progress.AddComponent<Progress>().sprites = snacks.Select(Blank).ToArray();
        collectible = Make("Collectible").AddComponent<RewardCollectible>();
        collectible.gameObject.tag = "Collectible";
        collectible.gameObject.AddComponent<Collider2D>();

        game.startPage = Make("StartPage");
        MakeText("HighScore", game.startPage).gameObject.AddComponent<HighScore>();
        // The page is made inactive before its child exists, so CountdownText gets no OnEnable,
        // and its countdown does not start, until the page is activated.
        game.countdownPage = Make("CountdownPage", active: false);
        MakeText("Countdown", game.countdownPage).gameObject.AddComponent<CountdownText>();
        game.gameOverPage = Make("GameOverPage", active: false);
        game.gameOverScoreText = MakeText("Score", game.gameOverPage);
        game.achievementText = MakeText("AchievementText", game.gameOverPage, "Achievement unlocked!");
        game.noAchievementText = MakeText("NoAchievementText", game.gameOverPage, "No achievement yet");
        game.achievementSprite = Make("AchievementSprite", game.gameOverPage);
        game.achievementSprite.AddComponent<Image>();
        MakeText("HighScore", game.gameOverPage).gameObject.AddComponent<HighScore>();

        game.leaderboardPage = Make("LeaderboardPage", active: false);
        // The page is inactive, so this Leaderboard's Awake and OnEnable wait until the page is
        // shown, by which time the rows below exist.
        MakeLeaderboard(game.leaderboardPage, true, url);
        foreach (string column in new[] { "Score", "Name", "Snack" })
        {
            var rows = Make(column, game.leaderboardPage);
            // Ten rows, named "1" to "10", under each column, giving paths such as
            // LeaderboardPage/Score/3.
            for (int rank = 1; rank <= 10; rank++)
            {
                // Hidden until RenderData fills the row.
                var row = Make(rank.ToString(), rows).AddComponent(column == "Snack" ? typeof(Image) : typeof(Text));
                ((Behaviour)row).enabled = false;
            }
        }

        game.enterYourScore = Make("SubmitScorePage", active: false);
        // Unlike the leaderboard page, this board is built with callAPI off; both share the same
        // URL and key.
        var submit = MakeLeaderboard(game.enterYourScore, false, url);
        submit.scoreText = MakeText("ScoreText", game.enterYourScore);
        submit.name = nameInput = Make("Name Input", game.enterYourScore).AddComponent<InputField>();
        nameInput.textComponent = MakeText("Text", nameInput.gameObject);
        MakeText("Text", Make("Submit Button", game.enterYourScore), "Submit");
        MakeText("Leaderboard Header", game.enterYourScore, "Your name here!");
        submit.successMessage = MakeText("SuccessMessage", game.enterYourScore);

        game.scoreText = MakeText("GameScore", null, "0");
        game.scoreText.gameObject.SetActive(false);
        game.AchievementsBar = Make("AchievementsBar", active: false);
        game.AchievementsBar.AddComponent<Image>();
        game.flyingBricks = Make("FlyingBricks", active: false);
        var parallaxer = game.flyingBricks.AddComponent<BricksParallaxer>();
        parallaxer.speed = 2;
        parallaxer.points = 1;
        // Bricks start at y = -4, 0 and 4, with x = y / 4, giving (-1, -4), (0, 0) and (1, 4); the
        // parallaxer's Start records these once the object first runs a frame.
        parallaxer.bricks = new[] { -4f, 0f, 4f }.Select(y => MakeBrick(game.flyingBricks, y)).ToArray();

        platform = Make("Platform").AddComponent<OscillatingPlatform>();
        platform.transform.position = new Vector3(0, -2, 0);
        var platformRenderer = platform.gameObject.AddComponent<SpriteRenderer>();
        platformRenderer.sprite = Blank("Platform");
        platformRenderer.bounds = new Bounds(platform.transform.position, new Vector3(1, 0.25f, 0));
        platform.prefab = platform.gameObject;
        platform.cam = camera.GetComponent<Camera>();
        platform.speed = platform.shiftSpeed = 1;
        platform.necessaryTime = 1;
        wall = Make("Wall");
        wall.tag = "Wall";
        Make("Inventory").AddComponent<Inventory>().reward = collectible.gameObject;

        // This first frame calls Start and then Update on every enabled behaviour of an active
        // object.
        Host.Frame(FrameSeconds);
    }

    /// <summary>
    /// press NAME, type [TEXT], wait SECONDS, catch, fall or wall; then one frame.
    /// </summary>
    public static void Run(string command)
    {
        // Only the first space splits, so "type Ann Lee" gives the argument "Ann Lee"; a command
        // without one gets "".
        string[] words = command.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "press":
                // A button calls a public method of an active component.
                var target = Host.Active<MonoBehaviour>().FirstOrDefault(b => b.enabled && b.GetType().GetMethod(argument) != null);
                if (target == null)
                {
                    Console.WriteLine("No button calls " + argument);
                }
                else
                {
                    // SendMessage calls the method on every behaviour of that object that has it,
                    // not only on the one found.
                    target.gameObject.SendMessage(argument);
                }
                break;
            case "type":
                // "type" with no text clears the field.
                nameInput.text = argument;
                break;
            case "wait":
                // Invariant culture makes "0.5" parse the same in every locale; "wait 3" runs 90
                // frames here, plus Run's closing frame.
                for (int frame = (int)Math.Round(float.Parse(argument, CultureInfo.InvariantCulture) / FrameSeconds); frame > 0; frame--)
                {
                    Host.Frame(FrameSeconds);
                }
                break;
            case "catch":
                // Passes the Collider2D found on the baby or, failing that, its children depth
                // first, which is the one on HitBox, since RewardCollectible counts a catch only
                // from an object with HitBox.
                collectible.gameObject.SendMessage("OnTriggerEnter2D", baby.GetComponentInChildren<Collider2D>());
                break;
            case "fall":
                // One unit below the bottom edge, at the screen's horizontal centre, so
                // Baby.Update in the closing frame sees the baby below the view.
                Vector3 bottom = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, 0, 0));
                baby.transform.position = new Vector3(bottom.x, bottom.y - 1, 0);
                break;
            case "wall":
                platform.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(wall));
                break;
            default:
                Console.WriteLine("Commands: press NAME, type [TEXT], wait SECONDS, catch, fall, wall");
                break;
        }
        // Every command, including an unknown one or a press that found no button, ends with
        // exactly one frame.
        Host.Frame(FrameSeconds);
    }

    /// <summary>
    /// Every active, enabled Text and Image and every SpriteRenderer with its sprite, then where the baby and the
    /// platform are.
    /// </summary>
    static void Print()
    {
        foreach (Component shown in Host.Active<Component>())
        {
            // Text and Image count only when enabled, which hides the unfilled leaderboard rows; a
            // SpriteRenderer is printed whether or not it is enabled.
            string seen = shown switch
            {
                Text text when text.enabled => text.text,
                Image image when image.enabled => image.sprite?.name ?? "(no sprite)",
                SpriteRenderer renderer => renderer.sprite?.name ?? "(no sprite)",
                _ => null
            };
            if (seen != null)
            {
                Console.WriteLine(PathOf(shown.transform) + ": " + seen);
            }
        }
        Console.WriteLine("Baby at " + baby.transform.position + ", Platform at " + platform.transform.position + "\n");
    }

    static string PathOf(Transform transform)
    {
        // Joins names from the root down, e.g. "GameOverPage/Score".
        return transform.parent == null ? transform.gameObject.name : PathOf(transform.parent) + "/" + transform.gameObject.name;
    }

    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var made = new GameObject(name);
        made.transform.parent = parent?.transform;
        // Activation comes after parenting, so a child made under an inactive page counts as
        // inactive in its hierarchy from the start.
        made.SetActive(active);
        return made;
    }

    static Text MakeText(string name, GameObject parent, string text = "")
    {
        var made = Make(name, parent).AddComponent<Text>();
        made.text = text;
        return made;
    }

    static Leaderboard MakeLeaderboard(GameObject page, bool callAPI, string url)
    {
        var board = page.AddComponent<Leaderboard>();
        board.callAPI = callAPI;
        board.apiURL = board.apiPostURL = url;
        // Null when LEADERBOARD_KEY is unset.
        board.apiKey = Environment.GetEnvironmentVariable("LEADERBOARD_KEY");
        board.progress = game.progress.GetComponent<Progress>();
        board.rewardCollectible = collectible;
        return board;
    }

    static Transform MakeBrick(GameObject parent, float y)
    {
        var brick = Make("Brick", parent);
        brick.AddComponent<SpriteRenderer>().sprite = Blank("Brick");
        brick.transform.position = new Vector3(y / 4, y, 0);
        return brick.transform;
    }

    /// <summary>
    /// The art is missing: a blank placeholder with the sprite's name.
    /// </summary>
    static Sprite Blank(string name)
    {
        // Print shows this name as the sprite.
        return new Sprite { name = name };
    }
}
