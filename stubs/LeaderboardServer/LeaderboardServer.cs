// A small working replacement for the hosted table behind Leaderboard's apiURL and apiPostURL, which can't be had
// here. It listens on the loopback address and port given on its command line and keeps its records in memory for
// as long as it runs. GET answers {"records":[{"id":…,"fields":{…}}, …]}, highest Score first; POST of
// {"fields":{…}} stores a new record under an id of its own and answers with it. Given a key, it refuses with 401 a
// POST whose Authorization header is not "Bearer KEY", as the hosted table does; the game's GET sends no key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public static class LeaderboardServer
{
    /// <summary>
    /// Usage: LeaderboardServer ADDRESS PORT [KEY], e.g. 127.0.0.1 5080.
    /// </summary>
    public static void Main(string[] args)
    {
        Start(args[0], int.Parse(args[1]), args.Length > 2 ? args[2] : null);
        Console.WriteLine("Leaderboard replacement listening on http://" + args[0] + ":" + args[1] + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>
    /// Answers on a thread of its own until the listener is stopped.
    /// </summary>
    public static HttpListener Start(string address, int port, string key = null)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://" + address + ":" + port + "/");
        listener.Start();
        var records = new List<JsonNode>();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;         // stopped or closed
                }
                Answer(context, records, key);
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    private static void Answer(HttpListenerContext context, List<JsonNode> records, string key)
    {
        JsonNode answer;
        if (context.Request.HttpMethod == "POST" && key != null && context.Request.Headers["Authorization"] != "Bearer " + key)
        {
            context.Response.StatusCode = 401;
            answer = new JsonObject { ["error"] = "AUTHENTICATION_REQUIRED" };
        }
        else if (context.Request.HttpMethod == "POST")
        {
            JsonNode posted = JsonNode.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
            answer = new JsonObject { ["id"] = "rec" + (records.Count + 1), ["fields"] = posted["fields"]?.DeepClone() };
            records.Add(answer);
        }
        else
        {
            var ranked = records.OrderByDescending(r => (double?)r["fields"]?["Score"] ?? 0).Select(r => r.DeepClone());
            answer = new JsonObject { ["records"] = new JsonArray(ranked.ToArray()) };
        }
        byte[] body = Encoding.UTF8.GetBytes(answer.ToJsonString());
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(body);
        context.Response.Close();
    }
}
