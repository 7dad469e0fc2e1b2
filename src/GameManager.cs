/*
 * Runs the game's screen flow and scoring as one scene-persistent object. It switches pages in
 * this order: start, countdown, play, game over, optional ad, then countdown again. It listens to
 * static events from the countdown, the baby, the ad manager and the brick scroller. It raises its
 * own static events so other objects can start a run, react to a confirmed game over, or refresh
 * the collectible display. Score grows from passing bricks and caught collectibles. Each catch is
 * counted against a static per-level table, and the best score is kept in PlayerPrefs under
 * "HighScore".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake, and read by other scripts such as Leaderboard through
    /// GameManager.Instance.
    /// </summary>
    public static GameManager Instance;
    public Baby baby;
    public float setSceneSeconds;
    public GameObject scoringPlatform;
    public GameObject startPage;
    public GameObject gameOverPage;
    public GameObject countdownPage;
    public GameObject leaderboardPage;
    public GameObject AchievementsBar;
    public GameObject flyingBricks;
    public GameObject achievementSprite;
    public GameObject enterYourScore;
    public Text scoreText;
    public Text gameOverScoreText;
    public Text achievementText;
    public Text noAchievementText;
    /// <summary>
    /// Cleared at launch and at every countdown finish. Leaderboard sets it true after a successful
    /// post and sends nothing while it stays true.
    /// </summary>
    public bool hasSubmitted;

    //Achievements
    public float floorColliderOffset;

    /// <summary>
    /// Goes up by one on each death. ConfirmGameOver compares it with gamesRequired to decide
    /// whether an ad plays.
    /// </summary>
    public float gamesPlayed;
    /// <summary>
    /// Holds the 1-based level whose "achieved" count just reached its "required" count exactly.
    /// For example, the eighth Milk catch sets it to 3.
    /// </summary>
    public float highestAchieved = 0f;

    public GameObject progress;

    /// <summary>
    /// Holds the 1-based level of the last caught collectible (1 is Cookie, 7 is Cake).
    /// ConfirmGameOver sets it back to 1.
    /// </summary>
    public float currentLevel = 1f;
    /// <summary>
    /// Grows by one each time an ad is shown, so the gap between ads widens: after 2 games, then 3,
    /// then 4.
    /// </summary>
    public float gamesRequired = 2f;
    public Sprite defaultAchievementSprite;

    /// <summary>
    /// True at launch and whenever the Start page shows, false once a game ends. The leaderboard
    /// uses it to decide whether to shift the baby and which page to return to.
    /// </summary>
    public bool cameFromMenu = false;

    //!!!Original start position must equal starting Baby Position
    public Vector3 startingPos = new Vector3(0, 0.85f, 0);

    ////Achievements List

    // `currentLevel` values defined as: 1:Cookie, 2:Teddy, 3:Milk, 4:Bacon, 5:Bun, 6:Pie, 7:Cake

    public static List<Dictionary<string, object>> collectibleLevels = new List<Dictionary<string, object>>();

    /// <summary>
    /// Maps the same name strings used in collectibleLevels to r, g and b values on a 0–255 scale.
    /// Teddy also has scaleX and scaleY, so a lookup must use names that match exactly.
    /// </summary>
    public static Dictionary<string, Dictionary<string, float>> achievementPanelTransforms = new Dictionary<string, Dictionary<string, float>>();

    /// <summary>
    /// Emptied whenever a new countdown is started by AdComplete or ConfirmGameOver.
    /// </summary>
    public Dictionary<string, object> collectibleInventory = new Dictionary<string, object> { };
    /// <summary>
    /// Starts true, so Update does nothing until the first countdown finishes.
    /// </summary>
    private bool gameOver = true;

    public bool start = true;
    /// <summary>
    /// Taken from the baby in Start. Page changes drive its "Countdown" and "isDead" parameters.
    /// </summary>
    private Animator animator;
    public int score;
    public int cookies;

    private bool hasIntroTransitionedToStart;
    private GameObject nextToAdd;

    public bool GameOver
    {
        get { return gameOver; }
    }

    public GameObject NextToAdd
    {
        get { return nextToAdd; }
    }

    public Dictionary<string, object> GetInventory
    {
        get { return collectibleInventory; }
    }

    public List<Dictionary<string, object>> GetCollectibleLevels
    {
        get { return collectibleLevels; }
    }

    public Dictionary<string, Dictionary<string, float>> GetCollectibleTransforms
    {
        get { return achievementPanelTransforms; }
    }

    /// <summary>
    /// All three static events share this no-argument signature. Because the events are static,
    /// their subscribers are held independently of any one manager instance.
    /// </summary>
    public delegate void GameDelegate();
    public static event GameDelegate OnGameStarted;     // Called when the countdown finishes
    public static event GameDelegate OnGameOverConfirmed;     // Called when the player confirms on the game over screen
    public static event GameDelegate DisplayCollectible;       // Called in Update()

    /// <summary>
    /// Page state to set which UI elements are shown to the player
    /// </summary>
    private enum PageState
    {
        /// <summary>
        /// Gameplay: every page is hidden and only the score text stays visible.
        /// </summary>
        None,
        Start,
        GameOver,
        Countdown,
        Leaderboard,
        EnterScore,
        /// <summary>
        /// SetPageState has no case for this value, so passing it reaches default and changes
        /// nothing.
        /// </summary>
        AchievementsBar
    }

    /// <summary>
    /// The second and later managers destroy themselves, so scene reloads keep the original manager
    /// and its state.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            // ensures that there is only 1 game manager in the scene
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);             // makes sure the game manager between scenes
    }


    // Start is called here before the first frame update. 
    void Start()
    {

        // The animator is read once here. Assigning a different animator to the baby later is not
        // seen by this manager.
        animator = baby.animator;


        //Store collectible variables in a Dictionary
        for (int j = 0; j < 7; j++)
        {
            // Seven entries, where index 0–6 matches currentLevel 1–7 in the order given below.
            collectibleLevels.Add(new Dictionary<string, object>() { });
        }

        // Each level has "name", "required" (catches needed), "achieved" (catches so far) and
        // "score" (points per catch). The counts must stay boxed ints, because AddCollectible and
        // Leaderboard read them with "as int?", which gives null for a boxed float.
        collectibleLevels[0].Add("name", "Cookie");     //Cookie
        collectibleLevels[0].Add("required", 4);
        collectibleLevels[0].Add("achieved", 0);
        collectibleLevels[0].Add("scale", 1);
        collectibleLevels[0].Add("score", 5);

        // Colour entries are keyed by level name, not by index.
        achievementPanelTransforms["Cookie"] = new Dictionary<string, float>();
        achievementPanelTransforms["Cookie"]["r"] = 192f;
        achievementPanelTransforms["Cookie"]["g"] = 104f;
        achievementPanelTransforms["Cookie"]["b"] = 30f;

        collectibleLevels[1].Add("name", "Teddy");     //Teddy
        collectibleLevels[1].Add("required", 4);
        collectibleLevels[1].Add("achieved", 0);
        collectibleLevels[1].Add("scaleX", 113.49f);
        collectibleLevels[1].Add("scaleY", 189f);       //scale -> (0.72, 1.08, 1)
        collectibleLevels[1].Add("score", 10);

        achievementPanelTransforms["Teddy"] = new Dictionary<string, float>();
        achievementPanelTransforms["Teddy"]["scaleX"] = 0.72f;
        achievementPanelTransforms["Teddy"]["scaleY"] = 1.08f;
        achievementPanelTransforms["Teddy"]["r"] = 129f;
        achievementPanelTransforms["Teddy"]["g"] = 95f;
        achievementPanelTransforms["Teddy"]["b"] = 81f;

        collectibleLevels[2].Add("name", "Milk");     //Milk
        collectibleLevels[2].Add("required", 8);
        collectibleLevels[2].Add("achieved", 0);
        collectibleLevels[2].Add("score", 15);

        achievementPanelTransforms["Milk"] = new Dictionary<string, float>();
        achievementPanelTransforms["Milk"]["r"] = 27f;
        achievementPanelTransforms["Milk"]["g"] = 156f;
        achievementPanelTransforms["Milk"]["b"] = 212f;

        collectibleLevels[3].Add("name", "Bacon");     //Bacon
        collectibleLevels[3].Add("required", 14);
        collectibleLevels[3].Add("achieved", 0);
        collectibleLevels[3].Add("score", 20);

        achievementPanelTransforms["Bacon"] = new Dictionary<string, float>();
        achievementPanelTransforms["Bacon"]["r"] = 245f;
        achievementPanelTransforms["Bacon"]["g"] = 159f;
        achievementPanelTransforms["Bacon"]["b"] = 119f;

        collectibleLevels[4].Add("name", "Bun");     //Bun
        collectibleLevels[4].Add("required", 20);
        collectibleLevels[4].Add("achieved", 0);
        collectibleLevels[4].Add("score", 25);

        achievementPanelTransforms["Bun"] = new Dictionary<string, float>();
        achievementPanelTransforms["Bun"]["r"] = 238f;
        achievementPanelTransforms["Bun"]["g"] = 185f;
        achievementPanelTransforms["Bun"]["b"] = 73f;

        collectibleLevels[5].Add("name", "Pie");     //Pie
        collectibleLevels[5].Add("required", 25);
        collectibleLevels[5].Add("achieved", 0);
        collectibleLevels[5].Add("score", 30);

        achievementPanelTransforms["Pie"] = new Dictionary<string, float>();
        achievementPanelTransforms["Pie"]["r"] = 240f;
        achievementPanelTransforms["Pie"]["g"] = 185f;
        achievementPanelTransforms["Pie"]["b"] = 61f;

        collectibleLevels[6].Add("name", "Cake");     //Cake
        collectibleLevels[6].Add("required", 50);
        collectibleLevels[6].Add("achieved", 0);
        collectibleLevels[6].Add("score", 35);

        achievementPanelTransforms["Cake"] = new Dictionary<string, float>();
        achievementPanelTransforms["Cake"]["r"] = 241f;
        achievementPanelTransforms["Cake"]["g"] = 220f;
        achievementPanelTransforms["Cake"]["b"] = 150f;

        //Setting image in achievement bar navigation equal to null, and accordingly setting the value of alpha. Gives the appearance of blank space.
        achievementSprite.GetComponent<Image>().sprite = null;
        // An alpha of zero hides the empty image. The GameOver page checks this null sprite to
        // choose between the achievement text and the no-achievement text.
        achievementSprite.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        hasSubmitted = false;           //Avoid double score submissions

        // Because this is set at launch, a leaderboard opened from the first screen returns to the
        // Start page.
        cameFromMenu = true;

        //Reset Baby position to fix initial display bug
        baby.transform.position = startingPos;

    }

    /// <summary>
    /// Shows the current integer score. It is called after brick points and after each collectible
    /// catch.
    /// </summary>
    void UpdateScore()
    {
        scoreText.text = score.ToString();
    }

    /// <summary>
    /// Handles BricksParallaxer.BrickOffscreen; for example, a score of 12 plus 3 points shows 15.
    /// </summary>
    void BrickOffscreen(int points)
    {
        score = score + points;
        UpdateScore();
    }

    /// <summary>
    /// During a run, once RewardCollectible has a current sprite, DisplayCollectible is raised
    /// every frame.
    /// </summary>
    void Update()
    {
        if (gameOver)
        {
            return;
        }

        if (RewardCollectible.currentSprite != null)
        {
            DisplayCollectible();
        }

    }

    public void OpenPrivacy()
    {
        Application.OpenURL("https://game-site.example/privacy.html");
    }

    /// <summary>
    /// Each subscription here is undone in OnDisable, so a disabled or destroyed manager stops
    /// receiving the static callbacks.
    /// </summary>
    void OnEnable()
    {
        CountdownText.OnCountdownFinished += OnCountdownFinished;
        Baby.OnPlayerDied += OnPlayerDied;
        AdManager.AdComplete += AdComplete;
        BricksParallaxer.BrickOffscreen += BrickOffscreen;      //add score from BricksParallaxer.cs
    }

    void OnDisable()
    {
        CountdownText.OnCountdownFinished -= OnCountdownFinished;
        Baby.OnPlayerDied -= OnPlayerDied;
        AdManager.AdComplete -= AdComplete;
        BricksParallaxer.BrickOffscreen -= BrickOffscreen;
    }

    /// <summary>
    /// Moves from the countdown into play. It hides all pages, shows the achievements bar and
    /// bricks, raises OnGameStarted, and zeroes score and cookies. gameOver is cleared last, so
    /// Update starts working from the next frame.
    /// </summary>
    void OnCountdownFinished()
    {
        SetPageState(PageState.None);
        animator.SetBool("Countdown", false);
        AchievementsBar.SetActive(true);
        flyingBricks.SetActive(true);
        OnGameStarted();
        scoreText.enabled = true;
        hasSubmitted = false;           //Set so that user can submit score
        score = 0;
        cookies = 0;

        gameOver = false;

        if (RewardCollectible.currentSprite != null)
        {
            DisplayCollectible();           // fixes the Ad Return Game Countdown screen to display first collectible successfully
        }
    }

    /// <summary>
    /// Runs after an ad and repeats the no-ad branch of ConfirmGameOver. The animator leaves the
    /// dead state, the score reads "0", the inventory empties, the baby returns to startingPos, and
    /// the countdown page shows.
    /// </summary>
    void AdComplete()
    {
        animator.SetBool("isDead", false);
        animator.SetBool("Countdown", true);
        scoreText.text = "0";
        collectibleInventory.Clear();
        baby.transform.position = startingPos;
        SetPageState(PageState.Countdown);
    }

    /// <summary>
    /// Ends a run and counts it toward the ad interval. GetInt returns 0 for a missing key, so the
    /// first positive score is saved. With a stored 35, a score of 40 is written, while a score
    /// equal to the stored one is not.
    /// </summary>
    void OnPlayerDied()
    {
        gamesPlayed++;
        gameOver = true;
        AchievementsBar.SetActive(false);
        gameOverScoreText.text = scoreText.text;
        int highScore = PlayerPrefs.GetInt("HighScore");
        if (score > highScore)
        {
            PlayerPrefs.SetInt("HighScore", score);
        }

        SetPageState(PageState.GameOver);
    }


    /// <summary>
    /// Every case sets the active flag of each page it touches explicitly, so the result does not
    /// depend on which page was shown before.
    /// </summary>
    void SetPageState(PageState state)
    {
        switch (state)
        {
            case PageState.None:
                startPage.SetActive(false);
                gameOverPage.SetActive(false);
                countdownPage.SetActive(false);
                scoreText.gameObject.SetActive(true);
                leaderboardPage.SetActive(false);
                enterYourScore.SetActive(false);
                break;

            case PageState.Start:
                // Returning to the menu also puts the baby back at startingPos.
                cameFromMenu = true;
                baby.transform.position = startingPos;
                startPage.SetActive(true);
                gameOverPage.SetActive(false);
                countdownPage.SetActive(false);
                scoreText.gameObject.SetActive(false);
                leaderboardPage.SetActive(false);
                enterYourScore.SetActive(false);
                AchievementsBar.SetActive(false);
                break;

            case PageState.GameOver:
                start = false;
                cameFromMenu = false;
                startPage.SetActive(false);

                // This class makes the sprite null only in Start. After the first catch of the
                // session, the achievement text is shown instead of the no-achievement text.
                if (achievementSprite.GetComponent<Image>().sprite == null)
                {
                    noAchievementText.enabled = true;
                    achievementText.enabled = false;
                }
                else
                {
                    noAchievementText.enabled = false;
                    achievementText.enabled = true;
                }

                // Places the baby at 80% of the Environment rect's width and 42% of its height,
                // converted to world space by the Camera on this same object. For example, a
                // 1000×2000 rect gives screen point (800, 840). The scene needs an active object
                // named "Environment" with a RectTransform, and this object needs a Camera.
                RectTransform environment = GameObject.Find("Environment").GetComponent<RectTransform>();
                float x = environment.rect.width * 0.8f;
                float y = environment.rect.height * 0.42f;
                var worldcoord = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(x, y, 0));
                worldcoord.z = 0;
                baby.transform.position = worldcoord;
                AchievementsBar.SetActive(false);
                gameOverPage.SetActive(true);
                countdownPage.SetActive(false);
                leaderboardPage.SetActive(false);
                scoreText.gameObject.SetActive(false);
                enterYourScore.SetActive(false);
                break;

            case PageState.Countdown:
                start = false;
                // The score component is disabled while its GameObject stays active, and
                // OnCountdownFinished enables it again when play begins.
                scoreText.enabled = false; //opposite of prev

                startPage.SetActive(false);
                gameOverPage.SetActive(false);
                countdownPage.SetActive(true);
                scoreText.gameObject.SetActive(true);
                AchievementsBar.SetActive(false);
                leaderboardPage.SetActive(false);
                enterYourScore.SetActive(false);
                // Clears the baby's static death flag before the next run so it is not treated as
                // dead again.
                Baby.isDead = false;
                animator.SetBool("Countdown", true);
                animator.SetBool("isDead", false);

                break;
            case PageState.Leaderboard:
                startPage.SetActive(false);
                gameOverPage.SetActive(false);
                countdownPage.SetActive(false);
                AchievementsBar.SetActive(false);
                leaderboardPage.SetActive(true);
                scoreText.gameObject.SetActive(false);
                enterYourScore.SetActive(false);
                break;
            case PageState.EnterScore:
                // Shows the name-entry page with the baby back at startingPos and every other page
                // hidden.
                animator.SetBool("isDead", false);
                startPage.SetActive(false);
                gameOverPage.SetActive(false);
                AchievementsBar.SetActive(false);
                baby.transform.position = startingPos;
                AchievementsBar.SetActive(false);
                countdownPage.SetActive(false);
                leaderboardPage.SetActive(false);
                scoreText.gameObject.SetActive(false);
                enterYourScore.SetActive(true);
                break;


            default:
                return;
        }
    }


    /// <summary>
    /// Opens the name-entry page. The submission itself happens in Leaderboard.SetAndGetName, which
    /// reads score and hasSubmitted from this manager.
    /// </summary>
    public void ShowSubmitScore()
    {
        var pos = baby.transform.position;
        pos.y += 2.7f;
        baby.transform.position = pos;
        SetPageState(PageState.EnterScore);
    }

    /// <summary>
    /// Re-enables the texts that Leaderboard hides after a successful post, and restores the header
    /// text. GameObject.Find only returns active objects, so each path must exist and be active
    /// here, or GetComponent is called on null.
    /// </summary>
    public void ExitSubmitScore()
    {
        GameObject.Find("SubmitScorePage/ScoreText").GetComponent<Text>().enabled = true;
        GameObject.Find("SubmitScorePage/Name Input/Text").GetComponent<Text>().enabled = true;
        GameObject.Find("SubmitScorePage/Submit Button/Text").GetComponent<Text>().enabled = true;
        GameObject.Find("SubmitScorePage/Leaderboard Header").GetComponent<Text>().text = "Your name here!";
        SetPageState(PageState.GameOver);
    }

    /// <summary>
    /// From the menu the baby is lifted 2.7 units, and ExitLeaderboard lowers it by the same
    /// amount. From the game over screen it stays put.
    /// </summary>
    public void ShowLeaderboard()
    {
        if (cameFromMenu)
        {
            var pos = baby.transform.position;
            pos.y += 2.7f;
            baby.transform.position = pos;
        }
        SetPageState(PageState.Leaderboard);
    }

    public void ExitLeaderboard()
    {
        if (cameFromMenu)
        {
            var pos = baby.transform.position;
            pos.y -= 2.7f;
            baby.transform.position = pos;
            // The Start page then also resets the baby to startingPos.
            SetPageState(PageState.Start);
        }
        else
        {
            // The GameOver case recomputes the baby's position, so no shift is needed on this
            // path.
            SetPageState(PageState.GameOver);
        }
    }

    /// <summary>
    /// Raises OnGameOverConfirmed, resets the level and every "achieved" count, and raises
    /// DisplayCollectible so listeners redraw. It then either plays an ad or restarts straight into
    /// the countdown. With gamesRequired 2, the first death restarts directly. The second reaches 2
    /// &gt;= 2, shows the ad and moves on to gamesPlayed 0 and gamesRequired 3.
    /// </summary>
    public void ConfirmGameOver()
    {
        OnGameOverConfirmed();
        currentLevel = 1f;
        //Reset all achievements
        for (var j = 0; j < collectibleLevels.Count; j++)
        {
            collectibleLevels[j]["achieved"] = 0;
        }

        if (DisplayCollectible != null)
        {
            DisplayCollectible();
        } 

        if (gamesPlayed >= gamesRequired)
        {
            // When the ad ends, AdManager.AdComplete leads to AdComplete, which starts the
            // countdown.
            AdManager.ShowAd();
            gamesPlayed = 0;
            gamesRequired += 1;
        }
        else
        {
            animator.SetBool("isDead", false);
            animator.SetBool("Countdown", true);
            scoreText.text = "0";
            collectibleInventory.Clear();
            baby.transform.position = startingPos;
            SetPageState(PageState.Countdown);
        }

    }

    /// <summary>
    /// Called from the menu to begin the first countdown.
    /// </summary>
    public void StartGame()
    {
        SetPageState(PageState.Countdown);
        animator.SetBool("Countdown", true);
    }

    /// <summary>
    /// Looks up the caught collectible by name. On a match it adds that level's points, increments
    /// "achieved" and records the level. For example, catching "Milk" with achieved 7 adds 15,
    /// stores 8, and because 8 equals the required 8, sets highestAchieved and currentLevel to 3.
    /// </summary>
    public void AddCollectible(string collectible, string tag)
    {
        string levelName = "Cookie";

        for (var i = 0; i < collectibleLevels.Count; i++)
        {
            levelName = collectibleLevels[i]["name"] as string;
            int? ach = collectibleLevels[i]["achieved"] as int?;
            int? needs = collectibleLevels[i]["required"] as int?;

            //check achievements
            
            if (levelName == collectible)
            {        //Initially dictionary is arranged in a list of collectibles. Once we find name == collectible, we have found which collectible we have caught.
                // Adds the caught level's own score; an unmatched name adds nothing.
                score += (int)collectibleLevels[i]["score"];

                // ach is an int? holding a value, so the stored result boxes as an int and later
                // "as int?" reads still work.
                collectibleLevels[i]["achieved"] = (ach + 1);

                // The equality test fires only on the catch that reaches the requirement, not on
                // later catches.
                if ((ach + 1) == needs)
                {
                    highestAchieved = (i + 1);
                }
                currentLevel = (i + 1);
                break;
            }
        }
        UpdateScore();
        // If no name matched, levelName is left as the last level's name.
        var sprite = progress.GetComponent<Progress>().GetSprite(levelName);
        // Shows the level's sprite from Progress at full alpha, undoing the transparent blank set
        // in Start.
        achievementSprite.GetComponent<Image>().sprite = sprite;
        achievementSprite.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        if (DisplayCollectible != null)
        {
            DisplayCollectible();
        }
    }

}
