/*
 * Plays the game end to end through GameScene.Start and Run and checks what the stub engine
 * prints. The constructor points Console at a fresh StringWriter and resets the prefs, timeScale
 * and Galavana's private static countLost, since all of these outlive a test. Start recovers the
 * hidden row from the lines where ball clones are parented under TatkoZaKombinaciju. Line, Lose
 * and ReceiveChallenge build the moves and saved state the tests need. Screen text piles up across
 * every Start in one test, so the counts and regexes allow for earlier games.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test is a fresh install played through the example's own scene and commands.
public class GameTests
{
    StringWriter screen = new StringWriter();

    public GameTests()
    {
        Console.SetOut(screen);
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        typeof(Galavana).GetField("countLost", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
    }

    string Screen { get { return screen.ToString(); } }

    // Starts the game and reads its hidden row off the screen.
    int[] Start(string scoreServer = "http://127.0.0.1:9/")
    {
        GameScene.Start(scoreServer);
        // The screen keeps earlier games of the same test, so only the last four matches form the
        // current row. Each digit character minus '0' gives its colour; for example, '3' gives 3.
        return Regex.Matches(Screen, @"Lopta(\d)\(Clone\) -> TatkoZaKombinaciju").Select(m => m.Groups[1].Value[0] - '0').TakeLast(4).ToArray();
    }

    void Play(params string[] commands)
    {
        foreach (var command in commands) GameScene.Run(command);
    }

    void Line(params int[] colours)
    {
        foreach (var colour in colours) Play("click Boja" + colour);
        Play("click DugmeOK");
    }

    // As the activity leaves a received challenge in the prefs.
    static void ReceiveChallenge(params int[] row)
    {
        PlayerPrefs.SetInt("challenge", 1);
        for (int i = 0; i < 4; i++) PlayerPrefs.SetInt("boja" + (i + 1), row[i]);
    }

    /// <summary>
    /// A row has at most four distinct colours out of six, so some colour is always missing and
    /// First never fails.
    /// </summary>
    static int NotIn(int[] row) { return Enumerable.Range(0, 6).First(c => !row.Contains(c)); }

    /// <summary>
    /// Counts whole-line matches only, and TrimEnd drops any '\r' from Windows line ends.
    /// </summary>
    int Count(string line) { return Screen.Split('\n').Count(l => l.TrimEnd() == line); }

    [Fact]
    public void PlaysALine()
    {
        var row = Start();
        int wrong = NotIn(row);
        // Row colours go in places 0 and 1 and a wrong one in place 2, which the click on its
        // clone then takes back out.
        Play("click Boja" + row[0], "click Boja" + row[1], "click Boja" + wrong, "click Lopta" + wrong + "(Clone)");
        Assert.DoesNotContain(Host.scene, g => g.name == "Lopta" + wrong + "(Clone)"); // a ball taken out is destroyed
        Line(row[2], wrong);
        Assert.Contains("DugmeOK shown", Screen);
        Assert.Contains("namestu: 3", Screen);
        Assert.Contains("vanmesta: 0", Screen);
        Assert.Equal(3, Count("CrnaTacka(Clone) -> ParentZaTackice"));
        Play("click Boja0");
        Assert.Contains("Lopta0(Clone) -> Linija1", Screen);
    }

    [Fact]
    public void WinsWithPointsByLineAndTime()
    {
        Line(Start());
        Play("wait 3");
        Assert.Contains("Tabla plays AnimacijaZaTablu", Screen);
        Assert.Contains("YouWon shown", Screen);
        Assert.Contains("poeniWon: 600", Screen); // line 1: 200, and 10000 / 5² for the 5 s played
        Assert.Equal(1, PlayerPrefs.GetInt("pobede"));
        Assert.Equal(600, PlayerPrefs.GetInt("high"));
        Assert.Equal(600, PlayerPrefs.GetInt("skor"));
    }

    void Lose(int[] row)
    {
        int wrong = NotIn(row);
        // Plays eight lines of a colour absent from the row, then waits four seconds for the
        // ending to play out.
        for (int i = 0; i < 8; i++) Line(wrong, wrong, wrong, wrong);
        Play("wait 4");
    }

    [Fact]
    public void LosesAfterAnAdAndSpendsABulb()
    {
        Lose(Start());
        Assert.Contains("activity: InvokeShowAds()", Screen);
        Assert.Contains("KrajHolder shown", Screen);
        Assert.Contains("YouLost shown", Screen);
        Assert.Contains("poeniLost: 0", Screen);
        Assert.Equal(9, PlayerPrefs.GetInt("sijalice"));
        // The refill time is stored as DateTime.ToBinary text and should lie about a day ahead.
        var refill = DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("vreme")));
        Assert.InRange(refill, DateTime.Now.AddHours(23), DateTime.Now.AddDays(1));
        Assert.Equal(11, Count("IskljucenaS shown")); // ten flashes, then the spent bulb
        Assert.False(GameObject.Find("UkljucenaS"));
    }

    [Fact]
    public void RefillsTheBulbsADayAfterTheFirstIsSpent()
    {
        PlayerPrefs.SetInt("sijalice", 5);
        // With the refill time a minute in the past, the loss ends with the bulbs at 10.
        PlayerPrefs.SetString("vreme", DateTime.Now.AddMinutes(-1).ToBinary().ToString());
        Lose(Start());
        Assert.Equal(10, PlayerPrefs.GetInt("sijalice"));
    }

    [Fact]
    public void PausesOnEscapeButtonOrLeavingTheApp()
    {
        Start();
        Play("escape");
        Assert.Contains("HolderPauza shown", Screen);
        Assert.Equal(0, Time.timeScale);

        // Escape leaves timeScale at 0 and reloading does not reset it, so it is restored by hand.
        Time.timeScale = 1;
        Start();
        Play("click DugmePauza");
        Assert.Equal(2, Count("HolderPauza shown"));

        Start();
        Assert.Equal(3, Count("activity: Obustavi()")); // each game's start
        Play("pause", "escape");
        Assert.Equal(3, Count("HolderPauza shown"));
        Assert.Equal(4, Count("activity: Obustavi()"));
        Assert.DoesNotContain("no receiver", Screen);
    }

    [Fact]
    public void TakesAReceivedChallengeAsTheRowOnce()
    {
        ReceiveChallenge(3, 1, 4, 1);
        Assert.Equal(new[] { 3, 1, 4, 1 }, Start());
        Assert.Equal(0, PlayerPrefs.GetInt("challenge"));
    }

    [Fact]
    public void SendsAChallengeForThreeBulbs()
    {
        Start();
        // Balls 1 to 4 are placed, the 2 is taken out and 5 fills its place, which gives the sent
        // row 1, 5, 3, 4.
        Play("show ChallengeHolder", "click Boja1", "click Boja2", "click Boja3", "click Boja4", "click Lopta2(Clone)", "click Boja5", "click sendchallenge");
        Assert.Contains("activity: Challenge(1, 5, 3, 4)", Screen);
        Assert.Contains("ChallengeHolder hidden", Screen);
        Assert.Equal(13, PlayerPrefs.GetInt("sijalice"));

        Play("show ChallengeHolder", "click backspace", "show ChallengeHolder", "escape");
        Assert.Equal(3, Count("ChallengeHolder hidden"));
        Assert.Equal(2, Count("activity: Obustavi()"));
        Assert.DoesNotContain(Host.scene, g => g.transform.parent != null && g.transform.parent.gameObject.name == "ParentZaChallKomb");
    }

    [Fact]
    public void BuyingAsksTheActivityAndClosesOnItsAnswer()
    {
        Start();
        Play("show BuyHolder", "click DugmeYes");
        Assert.Contains("activity: KlikNaKupi()", Screen);
        Assert.NotEqual(1, PlayerPrefs.GetInt("inapp"));
        Play("show BuyHolder", "click DugmeNo", "show BuyHolder", "click DugmeIksic", "show BuyHolder", "escape");
        Assert.Equal(4, Count("BuyHolder hidden"));

        Play("show BuyHolder");
        // The stub activity never reports a purchase, so the test sends Kupljeno itself; the game
        // then reloads the level.
        GameObject.Find("Kupi").SendMessage("Kupljeno", "");
        Assert.Equal(1, PlayerPrefs.GetInt("inapp"));
        Assert.Equal(2, Count("level 2 loaded"));
        Assert.DoesNotContain("no receiver", Screen);
    }

    [Fact]
    public void AnswersTheActivitysOwnCalls()
    {
        Start();
        Play("show ChallengeHolder");
        GameObject.Find("ChallengeHolder").SendMessage("Kraj", "");
        Assert.Contains("activity: facebook(2)", Screen);

        Application.LoadLevel(SceneNum.Splash);
        // Build adds an Invoker on every level, so one exists in the splash level; the stub
        // activity answers with InitGame.
        Invoker.InvokeOpenSplashScreen(true);
        Assert.Contains("activity: InvokeOpenSplashScreen(True)", Screen);
        Assert.Equal(SceneNum.Menu, Application.loadedLevel);
        Invoker.InvokeShowAds();
        Assert.Contains("activity: InvokeShowAds()", Screen);
        Assert.DoesNotContain("no receiver", Screen);
    }

    [Fact]
    public void ScoresRepeatedColoursOnce()
    {
        // Position 0 matches. Of the rest, the row's 0, 1, 2 against the guess's 1, 0, 0 share one
        // 1 and one 0, which gives two out of place, and the third 0 counts for nothing.
        ReceiveChallenge(0, 0, 1, 2);
        Start();
        Line(0, 1, 0, 0);
        Assert.Contains("namestu: 1", Screen);
        Assert.Contains("vanmesta: 2", Screen);
    }

    [Fact]
    public void IgnoresOKAndSendBeforeFourBalls()
    {
        Start();
        Play("click Boja0", "click Boja1", "click Boja2", "click DugmeOK");
        // DugmeOK is still inactive after three balls, so the click command cannot find it.
        Assert.Contains("no active object DugmeOK", Screen);
        Assert.DoesNotContain("namestu", Screen);

        Play("show ChallengeHolder", "click Boja0", "click Boja1", "click Boja2", "click sendchallenge");
        Assert.DoesNotContain("activity: Challenge", Screen);
    }

    [Fact]
    public void KeepsAndListsHighScores()
    {
        Start();
        Assert.Contains("There was an error getting the high score: ", Screen);
        // This is the standard SHA-1 test vector for "abc", written as lowercase hex.
        Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", HSController.GetSHA1HashString("abc"));

        // Binding port 0 makes the system pick a free port, which is then released for
        // ScoreServer.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        ScoreServer.Start(port);
        var server = "http://127.0.0.1:" + port + "/";
        Line(Start(server));
        Play("wait 3", "submit ana");
        Start(server);
        // The high score list fetched at the next start carries the submitted name and the 600
        // points won.
        Assert.Contains("KONEKTOVANana 600", Screen);
    }
}
