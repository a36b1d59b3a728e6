// The start: does the host's part. Lays out the Game scene as the scene file would and plays it
// from commands typed one a line. Its one optional argument is the score server's address.
using System;
using System.Linq;
using UnityEngine;

public static class GameScene
{
    /// <summary>
    /// Kept here because Build runs later, from Host.Load, and needs it to rewrite the HSController
    /// URLs.
    /// </summary>
    static string server;

    public static void Main(string[] args)
    {
        // With no argument the address points at port 5050, which is the port ScoreServer takes
        // when it is given none.
        Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5050/");
        string line;
        while ((line = Console.ReadLine()) != null) Run(line.Trim());
    }

    public static void Start(string scoreServer)
    {
        server = scoreServer;
        // The builder must be in place before LoadLevel, since Host.Load calls it right after
        // clearing the scene; the 51 frames then run the new scene's Start methods and its first
        // second of play.
        Host.build = Build;
        Application.LoadLevel(SceneNum.Game);
        Frames(51);
    }

    // Each command runs its frame and then a second's worth of frames.
    public static void Run(string command)
    {
        // Splits at the first space only, so everything after the command word stays whole in
        // rest.
        var words = command.Split(' ', 2);
        var rest = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "click":
                // The pointer lasts one frame: the stub's Raycast and GetMouseButtonDown read it
                // in the next Update, and Host.Frame clears it. LastOrDefault picks the newest
                // active object of that name, for example the latest of several Lopta2(Clone)
                // balls.
                Input.pointer = Host.scene.LastOrDefault(g => g.name == rest && g.activeInHierarchy);
                if (Input.pointer == null) Host.Say("no active object " + rest);
                break;
            case "escape": Input.escape = true; break;
            case "pause": Host.Pause(); break;
            // At 0.02 s a frame, "wait 3" runs 150 frames and returns without the extra second the
            // other commands get.
            case "wait": Frames((int)(50 * float.Parse(rest))); return;
            // These holders start inactive, so they are taken from the scene list, because Find
            // sees only active objects.
            case "show" when rest == "ChallengeHolder" || rest == "BuyHolder":
                Host.scene.First(g => g.name == rest).SetActive(true);
                break;
            case "submit": GameObject.Find("HSController").GetComponent<HSController>().SubmitScore(rest); break;
            case "": return;
            default: Host.Say("commands: click NAME, escape, pause, wait SECONDS, show ChallengeHolder, show BuyHolder, submit NAME"); return;
        }
        Frames(51);
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Host.Frame();
    }

    static GameObject O(string name, GameObject parent = null, bool active = true)
    {
        return new GameObject(name, parent, active);
    }

    static TextMesh Text(string name, GameObject parent = null)
    {
        return O(name, parent).AddComponent<TextMesh>();
    }

    /// <summary>
    /// Host.Load calls this on each level load: every level gets an Invoker, and only the Game
    /// level gets the board and its panels.
    /// </summary>
    static void Build(int level)
    {
        O("Invoker").AddComponent<Invoker>();
        if (level != SceneNum.Game) return;

        var dugmiciboje = new GameObject[6];
        var prefabovi = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            dugmiciboje[i] = O("Boja" + i);
            // Made as prefabs, so they stay out of the scene; only their (Clone) copies can be
            // clicked.
            prefabovi[i] = new GameObject("Lopta" + i, null, true, true);
        }

        var g = O("Galavana").AddComponent<Galavana>();
        g.dugmiciboje = dugmiciboje;
        g.prefabovi = prefabovi;
        g.Tabla = O("Tabla");
        g.Tabla.AddComponent<Animation>();
        g.TatkoLinija = Enumerable.Range(0, 8).Select(i => O("Linija" + i, g.Tabla).transform).ToArray();
        g.ParentZaTackice = O("ParentZaTackice", g.Tabla).transform;
        g.TatkoZaKombinaciju = O("TatkoZaKombinaciju", g.Tabla);
        g.CrnaTackaPrefab = new GameObject("CrnaTacka", null, true, true);
        g.BelaTackaPrefab = new GameObject("BelaTacka", null, true, true);
        g.namestu = Text("namestu");
        g.vanmesta = Text("vanmesta");
        g.skor = Text("skor");
        g.DugmeOK = O("DugmeOK", null, false);
        g.DugmePauza = O("DugmePauza");
        g.HolderPauza = O("HolderPauza", null, false);
        g.HolderRate = O("HolderRate", null, false);
        g.HolderSijalice = O("HolderSijalice");
        g.UkljucenaS = O("UkljucenaS", g.HolderSijalice);
        g.IskljucenaS = O("IskljucenaS", g.HolderSijalice, false);
        g.KrajHolder = O("KrajHolder", null, false);
        g.YouWon = O("YouWon", null, false);
        g.poeniWon = Text("poeniWon", g.YouWon);
        g.YouLost = O("YouLost", null, false);
        g.poeniLost = Text("poeniLost", g.YouLost);
        g.HolderSubmitScore = O("HolderSubmitScore", null, false);

        g.ChallengeHolder = O("ChallengeHolder", null, false);
        // The challenge picker shares Galavana's colour buttons and ball prefabs.
        var b = g.ChallengeHolder.AddComponent<BirajKomb>();
        b.dugmiciboje = dugmiciboje;
        b.prefabovi = prefabovi;
        b.sendchallenge = O("sendchallenge", g.ChallengeHolder);
        b.backspace = O("backspace", g.ChallengeHolder);
        b.ParentZaChallKomb = O("ParentZaChallKomb", g.ChallengeHolder).transform;
        b.Get3Bulbs = O("Get3Bulbs", g.ChallengeHolder);

        var buyHolder = O("BuyHolder", null, false);
        var k = buyHolder.AddComponent<BuyKontroler>();
        k.DugmeYes = O("DugmeYes", buyHolder);
        k.DugmeNo = O("DugmeNo", buyHolder);
        k.DugmeIksic = O("DugmeIksic", buyHolder);
        // The buy panel's controller and the Kupi object are separate; the activity's billing
        // answer goes by message to Kupi.
        O("Kupi").AddComponent<Kupi>().BuyHolder = buyHolder;

        var hs = O("HSController").AddComponent<HSController>();
        hs.addScoreURL = Kept(hs.addScoreURL);
        hs.highscoreURL = Kept(hs.highscoreURL);
    }

    // The score server's address with the URL's own path kept, as the Inspector would set it.
    static string Kept(string url)
    {
        // Skips the scheme by searching for '/' after the "//" and keeps everything past that
        // slash. In an http URL "//" is at index 5, so the search starts at 7 and the scheme and
        // host are dropped. server must end in '/' for the joined address to be well formed.
        return server + url.Substring(url.IndexOf('/', url.IndexOf("//") + 2) + 1);
    }
}
