// Stand-in for the game's web servers: the PHP pages on clan-server.example (and dragons-server.example, the
// same clan database), game-backend.example, gifts.example and promo.example. A small HTTP server on 127.0.0.1
// that answers <base>/<host>/<page> in the formats the game parses, from what the game posted to it (kept in
// memory while it runs). News and promo grants come from the operator: files in its data folder.
// Settings: GAME_SERVER_PORT (default 8080; 0 = any free port), GAME_SERVER_DATA_DIR (default ./server-data);
// the argument --stdin makes it end when its standard input closes (a test's process that started it ended):
//   news.txt   one news item a line: <image url>&<text>&<date>
//   promo.txt  one grant a line: <player name> <gems> (each line is paid once)
//   images/    files served at <base>/<host>/images/<file> (news pictures)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

public static class GameServer
{
    class Clan
    {
        public string json, device, name;
        public int trophies;   // as last sent to EditTrophies.php
    }

    class Message { public string sender, text, type; }

    static readonly Dictionary<string, Clan> clans = new Dictionary<string, Clan>();
    static readonly Dictionary<string, List<Message>> messages = new Dictionary<string, List<Message>>();
    static readonly Dictionary<string, string> donations = new Dictionary<string, string>();
    static readonly Dictionary<string, bool> invites = new Dictionary<string, bool>();   // code -> completed
    static readonly List<string[]> gifts = new List<string[]>();                           // { sender, type }
    static readonly Dictionary<string, string[]> handedOut = new Dictionary<string, string[]>();  // receiver -> gift
    static readonly HashSet<string> paidPromos = new HashSet<string>();
    static readonly Random random = new Random();
    static string dataDir;

    public static int Main(string[] args)
    {
        int port = int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8080");
        dataDir = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_SERVER_DATA_DIR") ?? "server-data");
        Directory.CreateDirectory(dataDir);
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        if (args.Contains("--stdin"))
        {
            new System.Threading.Thread(() => { Console.In.ReadToEnd(); Environment.Exit(0); }) { IsBackground = true }.Start();
        }
        Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + " (data: " + dataDir + ")");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try { Handle(context); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            finally { context.Response.Close(); }
        }
    }

    static void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        Dictionary<string, string> form = Form(request);
        string path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/');
        int slash = path.IndexOf('/');
        string host = slash < 0 ? path : path.Substring(0, slash);
        string page = slash < 0 ? "" : path.Substring(slash + 1);
        Console.WriteLine(request.HttpMethod + " " + host + "/" + page + (form.Count > 0 ? " " + string.Join(" ", form.Select(f => f.Key + "=" + Short(f.Value))) : ""));

        byte[] body;
        string answer;
        lock (clans)
        {
            answer = Answer(host, page, form);
        }
        if (answer != null)
        {
            body = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "text/plain; charset=utf-8";
        }
        else if (page.StartsWith("images/") && !page.Contains("..") && File.Exists(Path.Combine(dataDir, page)))
        {
            body = File.ReadAllBytes(Path.Combine(dataDir, page));
        }
        else
        {
            context.Response.StatusCode = 404;
            body = Encoding.UTF8.GetBytes("Not Found");
        }
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
    }

    /// <summary>The page's answer, or null when there is no such page.</summary>
    static string Answer(string host, string page, Dictionary<string, string> f)
    {
        if (page == "") return "OK";
        switch (host + "/" + page)
        {
            // Clans: one clan as the JSON the game posted; lists of clans joined by '|'.
            case "clan-server.example/CreateClan.php":
            case "clan-server.example/EditClan.php":
                string id = Get(f, "id");
                Clan clan;
                if (!clans.TryGetValue(id, out clan))
                {
                    if (page == "EditClan.php") return "";
                    clans[id] = clan = new Clan { device = Get(f, "device") };
                }
                clan.json = Get(f, "clan");
                clan.name = Field(clan.json, "name");
                return "";
            case "clan-server.example/ClansData.php":
            case "dragons-server.example/ClansData.php":
                return clans.TryGetValue(Get(f, "name"), out clan) ? clan.json : "";
            case "clan-server.example/EditTrophies.php":
                if (clans.TryGetValue(Get(f, "id"), out clan)) int.TryParse(Get(f, "trophies"), out clan.trophies);
                return "";
            case "clan-server.example/GetTrophies.php":
                return clans.TryGetValue(Get(f, "name"), out clan) ? clan.trophies.ToString() : "";
            case "clan-server.example/RandomClans.php":
                return Join(Device(f).OrderBy(c => random.Next()).Take(Number(f)));
            case "clan-server.example/MostTrophies.php":
                return Join(Device(f).OrderByDescending(MemberTrophies).Take(Number(f)));
            case "clan-server.example/SearchClan.php":
                string name = Get(f, "name").Trim();
                return Join(Device(f).Where(c => c.name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0));
            case "clan-server.example/DeleteClan.php":
                clans.Remove(Get(f, "id"));
                messages.Remove(Get(f, "id"));
                return "";

            // Chat: "sender&message&type|..." oldest first.
            case "clan-server.example/SendMessage.php":
                List<Message> chat;
                if (!messages.TryGetValue(Get(f, "id"), out chat)) messages[Get(f, "id")] = chat = new List<Message>();
                chat.Add(new Message { sender = Get(f, "sender"), text = Get(f, "message"), type = Get(f, "type") });
                return "";
            case "clan-server.example/GetClanMessages.php":
                return messages.TryGetValue(Get(f, "id"), out chat) ? string.Join("|", chat.Select(m => m.sender + "&" + m.text + "&" + m.type)) : "";
            case "clan-server.example/RemoveBattle.php":
            case "clan-server.example/RemoveRequest.php":
                string type = page == "RemoveBattle.php" ? "Battle" : "Dragon";
                foreach (List<Message> list in messages.Values) list.RemoveAll(m => m.sender == Get(f, "name") && m.type == type);
                return "";

            // Donated dragons: one waiting dragon (its identificationName) per receiver.
            case "clan-server.example/DonateDragon.php":
                donations[Get(f, "name")] = Get(f, "dragon");
                return "";
            case "clan-server.example/GetDonatedDragon.php":
                string dragon;
                return donations.TryGetValue(Get(f, "name"), out dragon) ? dragon : "";
            case "clan-server.example/RemoveDonatedDragon.php":
                donations.Remove(Get(f, "name"));
                return "";

            // Invites: a code, then "1" once a friend completed it.
            case "game-backend.example/AddInvite.php":
                if (!invites.ContainsKey(Get(f, "user"))) invites[Get(f, "user")] = false;
                return "";
            case "game-backend.example/IsThereInvite.php":
                return invites.ContainsKey(Get(f, "user")) ? "1" : "0";
            case "game-backend.example/CompleteInvite.php":
                if (invites.ContainsKey(Get(f, "user"))) invites[Get(f, "user")] = true;
                return "";
            case "game-backend.example/GetInvite.php":
                bool completed;
                return invites.TryGetValue(Get(f, "user"), out completed) && completed ? "1" : "0";
            case "game-backend.example/GetNews.php":
                return string.Join("|", Lines("news.txt"));

            // Christmas gifts: "0" coins, "1" gems, "2" none; GetGift hands out the oldest gift of another
            // player, RemoveGift (the same sender field) removes the one handed out to that player.
            case "gifts.example/AddGift.php":
                gifts.Add(new[] { Get(f, "sender"), Get(f, "type") });
                return "";
            case "gifts.example/GetGift.php":
                string[] gift = gifts.FirstOrDefault(g => g[0] != Get(f, "sender"));
                handedOut[Get(f, "sender")] = gift;
                return gift == null ? "2" : gift[1];
            case "gifts.example/RemoveGift.php":
                if (handedOut.TryGetValue(Get(f, "sender"), out gift) && gift != null) gifts.Remove(gift);
                handedOut.Remove(Get(f, "sender"));
                return "";

            // Promo: the gems of the player's first unpaid grant, or "".
            case "promo.example/GetPromo.php":
                string grant = Promo(Get(f, "name"));
                return grant == null ? "" : grant.Split(' ', StringSplitOptions.RemoveEmptyEntries)[1];
            case "promo.example/RemovePromo.php":
                grant = Promo(Get(f, "name"));
                if (grant != null) paidPromos.Add(grant);
                return "";
        }
        return null;
    }

    static string Promo(string player)
    {
        List<string> lines = Lines("promo.txt");
        for (int i = 0; i < lines.Count; i++)
        {
            string[] words = lines[i].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int gems;
            if (words.Length == 2 && words[0] == player && int.TryParse(words[1], out gems) && !paidPromos.Contains(i + ":" + lines[i]))
                return i + ":" + lines[i];
        }
        return null;
    }

    static List<string> Lines(string file)
    {
        string path = Path.Combine(dataDir, file);
        if (!File.Exists(path)) return new List<string>();
        return File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l != "" && !l.StartsWith("#")).ToList();
    }

    static IEnumerable<Clan> Device(Dictionary<string, string> f)
    {
        return clans.Values.Where(c => c.device == Get(f, "device")).ToList();
    }

    static int Number(Dictionary<string, string> f)
    {
        int n;
        return int.TryParse(Get(f, "number"), out n) ? n : 20;
    }

    static string Join(IEnumerable<Clan> list) { return string.Join("|", list.Select(c => c.json)); }

    static int MemberTrophies(Clan clan)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(clan.json))
            {
                return doc.RootElement.GetProperty("members").EnumerateArray().Sum(m => m.GetProperty("trophies").GetInt32());
            }
        }
        catch (Exception) { return clan.trophies; }
    }

    static string Field(string json, string name)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json)) return doc.RootElement.GetProperty(name).GetString() ?? "";
        }
        catch (Exception) { return ""; }
    }

    static string Get(Dictionary<string, string> f, string key)
    {
        string value;
        return f.TryGetValue(key, out value) ? value : "";
    }

    static Dictionary<string, string> Form(HttpListenerRequest request)
    {
        var form = new Dictionary<string, string>();
        string text = request.Url.Query.TrimStart('?');
        if (request.HasEntityBody)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) text += "&" + reader.ReadToEnd();
        }
        foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
            form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
        return form;
    }

    static string Short(string value) { return value.Length > 60 ? value.Substring(0, 57) + "..." : value; }
}
