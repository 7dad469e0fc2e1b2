/*
 * Drives the example scene through text commands and checks what the game shows: countdown,
 * scoring, collectibles, game over, ads, leaderboard, score submission and the platform's turning.
 * The constructor finds a free loopback port, starts a leaderboard server there with the same key
 * the shared client sends, then clears the game's static state and player prefs before building
 * the scene. Run, Shown, Round and Post wrap the command runner, text lookup, starting a round and
 * posting a record straight to that server. Dispose closes the server so its port is released
 * before the next test.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game keeps static state (GameManager.Instance, collectibleLevels, the static events).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the example's scene afresh, with the game's static state as a new process has it and a
/// leaderboard replacement on a loopback port, and drives it as the example does.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// One client is shared by all tests; its bearer "key" matches the key given to
    /// LeaderboardServer.Start, so Post and the read-back in SubmittingPostsTheScoreOnce are
    /// accepted.
    /// </summary>
    static readonly HttpClient client = new HttpClient { DefaultRequestHeaders = { { "Authorization", "Bearer key" } } };
    readonly HttpListener server;
    readonly string url;
    readonly GameManager game;

    public GameTests()
    {
        // Port 0 lets the system pick a free port; the probe is stopped at once so the HTTP
        // listener can bind that port instead.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = LeaderboardServer.Start("127.0.0.1", port, "key");
        url = "http://127.0.0.1:" + port + "/";
        // Set before Example.Build runs, with the same address and key the server was started
        // with.
        Environment.SetEnvironmentVariable("LEADERBOARD_URL", url);
        Environment.SetEnvironmentVariable("LEADERBOARD_KEY", "key");

        // These statics outlive a test in one process, so each test resets them to the values a
        // new process would start with.
        Host.Unload();
        GameManager.Instance = null;
        GameManager.collectibleLevels.Clear();
        RewardCollectible.currentSprite = null;
        Baby.isDead = false;
        // The PlayerPrefs stub keeps values in memory for the whole process, so an earlier test's
        // high score or name would otherwise carry over.
        PlayerPrefs.SetInt("HighScore", 0);
        PlayerPrefs.SetInt("LeaderboardScore", 0);
        PlayerPrefs.SetString("LeaderboardSnack", "");
        PlayerPrefs.SetString("username", "");
        Example.Build();
        game = Example.game;
    }

    public void Dispose()
    {
        server.Close();
    }

    /// <summary>
    /// Commands run strictly in order, so each sees the scene as the previous one left it.
    /// </summary>
    static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Example.Run(command);
        }
    }

    static string Shown(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    /// <summary>
    /// The countdown shows 3, 2, 1 a second apart, so three seconds of waiting always end with the
    /// round running.
    /// </summary>
    static void Round()
    {
        Run("press StartGame", "wait 3");
    }

    void Post(string name, int score, string snack)
    {
        // Doubled braces give literal braces: Post("Ann", 5, "Cookie") sends
        // {"fields":{"Name":"Ann","Score":5,"Snack":"Cookie"}}.
        string json = $"{{\"fields\":{{\"Name\":\"{name}\",\"Score\":{score},\"Snack\":\"{snack}\"}}}}";
        // EnsureSuccessStatusCode throws on any non-success status, so a refused post fails the
        // test right here.
        client.PostAsync(url, new StringContent(json)).Result.EnsureSuccessStatusCode();
    }

    [Fact]
    public void PlayCountsDownThenRunsTheRound()
    {
        Run("press StartGame");
        Assert.Equal("3", Shown("CountdownPage/Countdown"));
        Run("wait 1");
        Assert.Equal("2", Shown("CountdownPage/Countdown"));
        Run("wait 1");
        Assert.Equal("1", Shown("CountdownPage/Countdown"));
        Run("wait 1");
        Assert.False(game.startPage.activeSelf || game.countdownPage.activeSelf || game.gameOverPage.activeSelf);
        Assert.True(game.scoreText.enabled && game.scoreText.gameObject.activeSelf);
        Assert.Equal("0", game.scoreText.text);
        Assert.True(game.AchievementsBar.activeSelf && game.flyingBricks.activeSelf);
        Assert.Equal("Cookie", Example.collectible.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void BrickLeavingTheScreenScoresOnce()
    {
        Round();
        Run("wait 1");
        Assert.Equal("1", game.scoreText.text);
    }

    [Fact]
    public void CatchingScoresCountsAndMovesToTheNextCollectible()
    {
        Round();
        Run("catch", "catch", "catch");
        // Each Cookie is worth 5, so three catches give 15 and leave level 0 unfinished; the
        // fourth makes 20, finishes it and moves on to Teddy.
        Assert.Equal(0f, game.highestAchieved);
        Run("catch");
        Assert.Equal("20", game.scoreText.text);
        Assert.Equal(4, GameManager.collectibleLevels[0]["achieved"]);
        Assert.Equal(1f, game.highestAchieved);
        Assert.Equal("Cookie", game.achievementSprite.GetComponent<Image>().sprite.name);
        Assert.Equal("Teddy", RewardCollectible.currentSprite.name);

        // A Teddy adds its own 10 alone; a name that matches no level adds nothing.
        Run("catch");
        // 30 = the 20 from four Cookies plus 10 for one Teddy.
        Assert.Equal(30, game.score);
        Assert.Equal(1, GameManager.collectibleLevels[1]["achieved"]);
        game.AddCollectible("Nothing", "Collectible");
        Assert.Equal(30, game.score);
    }

    [Fact]
    public void FallingEndsTheRoundWithScoreAndHighScore()
    {
        // Seeded at 10 so the first game's 0 shows the old record, and the second game's 20
        // replaces it.
        PlayerPrefs.SetInt("HighScore", 10);
        Round();
        Run("fall");
        Assert.True(game.gameOverPage.activeSelf);
        Assert.Equal("0", Shown("GameOverPage/Score"));
        Assert.Equal("High Score: 10", Shown("GameOverPage/HighScore"));
        Assert.True(game.noAchievementText.enabled && !game.achievementText.enabled);

        // ConfirmGameOver restarts the countdown, so after three seconds four catches score 20
        // again.
        Run("press ConfirmGameOver", "wait 3", "catch", "catch", "catch", "catch", "fall");
        Assert.Equal("20", Shown("GameOverPage/Score"));
        Assert.Equal("High Score: 20", Shown("GameOverPage/HighScore"));
        Assert.True(game.achievementText.enabled && !game.noAchievementText.enabled);
    }

    [Fact]
    public void RetryStartsTheCountdownWithAnAdEveryFewGames()
    {
        int ads = 0;
        // The event is static, so the handler is removed at the end or it would keep counting in
        // later tests.
        AdManager.AdDelegate counted = () => ads++;
        AdManager.AdComplete += counted;
        Run("press StartGame");
        // An ad after the 2nd death, then after 3 more.
        foreach (int adsSoFar in new[] { 0, 1, 1, 1, 2 })
        {
            Run("wait 3", "catch", "fall", "press ConfirmGameOver");
            Assert.Equal(adsSoFar, ads);
            Assert.True(game.countdownPage.activeSelf);
            // One catch per game, yet progress reads 0 after every retry, so collectible levels
            // reset when a game restarts.
            Assert.Equal(0, GameManager.collectibleLevels[0]["achieved"]);
        }
        AdManager.AdComplete -= counted;
        Assert.Equal(4f, game.gamesRequired);
    }

    [Fact]
    public void LeaderboardShowsRecordsInRankOrderAndGoesBack()
    {
        // Bob's 9 outranks Ann's 5, so Bob fills row 1 and Ann row 2.
        Post("Ann", 5, "Cookie");
        Post("Bob", 9, "Teddy");
        Run("press ShowLeaderboard", "wait 0.1");
        // While the leaderboard is open the baby sits 2.7 above its start height of 0.85, compared
        // to three decimal places.
        Assert.Equal(0.85f + 2.7f, Example.baby.transform.position.y, 3);
        Assert.Equal(new[] { "9", "Bob", "Ann" }, new[] { Shown("Score/1"), Shown("Name/1"), Shown("Name/2") });
        Assert.Equal("Teddy", GameObject.Find("Snack/1").GetComponent<Image>().sprite.name);

        Post("Cy", 12, "Milk");
        Run("press RefreshData", "wait 0.1");
        Assert.Equal("Cy", Shown("Name/1"));
        // With the server stopped the refresh fails and the previous three rows stay on screen.
        server.Stop();
        Run("press RefreshData", "wait 0.1");
        Assert.Equal(new[] { "Cy", "Bob", "Ann" }, new[] { Shown("Name/1"), Shown("Name/2"), Shown("Name/3") });
        Run("press ExitLeaderboard");
        Assert.True(game.startPage.activeSelf);
        Assert.Equal(0.85f, Example.baby.transform.position.y, 3);

        // Opened from game over, the leaderboard leaves the fallen baby where it is and returns to
        // the game-over page, not the start page.
        Round();
        Run("fall");
        Vector3 fallen = Example.baby.transform.position;
        Run("press ShowLeaderboard");
        Assert.Equal(fallen, Example.baby.transform.position);
        Run("press ExitLeaderboard");
        Assert.True(game.gameOverPage.activeSelf);
    }

    [Fact]
    public async Task SubmittingPostsTheScoreOnce()
    {
        Round();
        // Six catches then a fall; pressing SetAndGetName with an empty name only prompts for one.
        Run("catch", "catch", "catch", "catch", "catch", "catch", "fall", "press ShowSubmitScore", "type", "press SetAndGetName");
        Assert.Equal("Please enter your name!", Shown("SubmitScorePage/SuccessMessage"));

        Text scoreText = GameObject.Find("SubmitScorePage/ScoreText").GetComponent<Text>();
        // A post that the server refuses shows the error and can be made again.
        Leaderboard submit = game.enterYourScore.GetComponent<Leaderboard>();
        // The server was started with "key", so this key makes it refuse the post.
        submit.apiKey = "wrong";
        Run("type Ann", "press SetAndGetName", "wait 0.1");
        Assert.Equal("Whoops! An error, try again!", Shown("SubmitScorePage/SuccessMessage"));
        Assert.True(scoreText.enabled);
        submit.apiKey = "key";
        // Pressed twice, yet Assert.Single below finds one stored record.
        Run("press SetAndGetName", "wait 0.1", "press SetAndGetName", "wait 0.1");
        Assert.Equal("Hell yeah! All set.", Shown("SubmitScorePage/SuccessMessage"));
        Assert.False(scoreText.enabled);
        JsonArray records = JsonNode.Parse(await client.GetStringAsync(url))["records"].AsArray();
        JsonNode fields = Assert.Single(records)["fields"];
        // 4 Cookies at 5 and 2 Teddies at 10; 6 caught is a Teddy by SetAndGetName's mapping.
        Assert.Equal(("Ann", 40, "Teddy"), ((string)fields["Name"], (int)fields["Score"], (string)fields["Snack"]));
        // A successful submit also keeps score, snack and name in PlayerPrefs.
        Assert.Equal((40, "Teddy", "Ann"), (PlayerPrefs.GetInt("LeaderboardScore"), PlayerPrefs.GetString("LeaderboardSnack"), PlayerPrefs.GetString("username")));

        Run("press ExitSubmitScore");
        Assert.True(scoreText.enabled && game.gameOverPage.activeSelf);

        // With no server the post cannot reach it at all, and the same error message is shown as
        // for a refused key.
        server.Stop();
        Run("press ConfirmGameOver", "wait 3", "fall", "press ShowSubmitScore", "type Bo", "press SetAndGetName", "wait 0.1");
        Assert.Equal("Whoops! An error, try again!", Shown("SubmitScorePage/SuccessMessage"));
    }

    [Fact]
    public void PlatformTurnsAtTheEdgeNoSoonerThanNecessaryTimeAndAtOnceOnAWall()
    {
        // After 2.5 seconds the platform still moves right; a wall turns it at once.
        Run("wait 2.5");
        Assert.False(Example.platform.goingLeft);
        Run("wall");
        Assert.True(Example.platform.goingLeft);
        // Past the edge again, but its last turn was less than necessaryTime ago.
        Run("wait 0.5");
        Assert.True(Example.platform.goingLeft);
        // One second more is long enough past the last turn for the edge to turn it back.
        Run("wait 1");
        Assert.False(Example.platform.goingLeft);
    }
}
