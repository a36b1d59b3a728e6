// Stand-in for the game's score server (testigrice/addscore.php and display.php), on 127.0.0.1:
// keeps the name and score pairs it is sent while it runs and lists them, highest first, one a line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

public static class ScoreServer
{
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? int.Parse(args[0]) : 5050);
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port)
    {
        var scores = new List<(string name, int score)>();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("score server on http://127.0.0.1:" + port + "/");
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                var context = listener.GetContext();
                var query = context.Request.QueryString;
                string answer = "";
                lock (scores)
                {
                    if (context.Request.Url.AbsolutePath == "/testigrice/addscore.php" && int.TryParse(query["score"], out int score))
                    {
                        scores.Add((query["name"], score));
                        Console.WriteLine("kept " + query["name"] + " " + score);
                    }
                    else if (context.Request.Url.AbsolutePath == "/testigrice/display.php")
                        answer = string.Concat(scores.OrderByDescending(s => s.score).Select(s => s.name + " " + s.score + "\n"));
                    else context.Response.StatusCode = 404;
                }
                var bytes = System.Text.Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return listener;
    }
}
