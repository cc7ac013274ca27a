// Stand-in for the game's server (api.php and the level-override files): answers the requests the
// scripts post, on 127.0.0.1, signed with the scripts' own MD5 scheme and the secrets it is given.
// Usage: GameServer PORT SECRET [overrides.xml] [--level-secret S] [--gift PLAYER:COINS]...
// PLAYER is the request's token (Facebook log-in) or, without one, its jmid; * means any player.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml.Linq;

public static class Program
{
	static string secret, levelSecret, overridesFile, action;
	static readonly Dictionary<string, string> progress = new Dictionary<string, string>();
	static readonly List<KeyValuePair<string, int>> gifts = new List<KeyValuePair<string, int>>();
	static HttpListener listener;

	// What was answered, "ACTION STATUS" a line ("levels STATUS" for the override file); lock it to read.
	public static readonly List<string> Answered = new List<string>();

	static void Main(string[] args)
	{
		Start(args);
		Console.WriteLine("Game server stand-in on http://127.0.0.1:" + args[0] + "/");
		Serve();
	}

	// Listens as Main's arguments say, with no saved progress; Serve answers until Stop (tests run
	// the server in-process this way).
	public static void Start(string[] args)
	{
		int port = int.Parse(args[0]);
		progress.Clear();
		gifts.Clear();
		overridesFile = null;
		lock (Answered) Answered.Clear();
		secret = args[1];
		levelSecret = secret;
		for (int i = 2; i < args.Length; i++)
		{
			if (args[i] == "--level-secret") levelSecret = args[++i];
			else if (args[i] == "--gift")
			{
				string[] g = args[++i].Split(':');
				gifts.Add(new KeyValuePair<string, int>(g[0], int.Parse(g[1])));
			}
			else overridesFile = args[i];
		}

		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
	}

	public static void Stop() { listener.Stop(); }

	public static void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (HttpListenerException) { return; }
			int status = 200;
			string body;
			action = null;
			try { body = Handle(context.Request, ref status); }
			catch (Exception e) { status = 500; body = "error-" + e.Message; }
			lock (Answered) Answered.Add(action + " " + status);
			Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + action + " -> " + status + " " + body.Replace("\n", " "));
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			try
			{
				context.Response.StatusCode = status;
				context.Response.ContentType = "text/plain; charset=utf-8";
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception) { } // the client or the listener went away: the answer is dropped
		}
	}

	static string Handle(HttpListenerRequest request, ref int status)
	{
		string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
		NameValueCollection f = HttpUtility.ParseQueryString(text);
		string path = request.Url.AbsolutePath;

		action = path.Contains("/levels/") ? "levels" : f["action"];
		if (path.Contains("/levels/")) return LevelOverrides(f["seed"], ref status);
		if (!path.EndsWith("/api.php")) { status = 404; return "not found"; }

		string token = f["token"] ?? "";
		string player = token != "" ? token : f["jmid"] ?? "";
		switch (f["action"])
		{
			case "login":
				if (f["hash"] != MD5(token + secret + f["friends"] + f["lastlevel"] + f["totalstars"] + f["totalscore"] + f["coins"] + f["totalspent"] + f["adviews"] + f["sessiontime"] + f["sessions"]))
					return Refuse(ref status);
				return UserData(player, f["salt"]);
			case "saveprogress":
				if (f["hash"] != MD5(secret + token + f["level"] + f["lastlevel"] + f["stars"] + f["totalstars"] + f["score"] + f["totalscore"] + f["coins"] + f["totalspent"] + f["adviews"] + f["sessiontime"] + f["sessions"]))
					return Refuse(ref status);
				if (!string.IsNullOrEmpty(f["progress"]) && f["progresssign"] == MD5(f["progress"] + secret))
					progress[player] = f["progress"];
				return UserData(player, f["salt"]);
			case "verify":
				if (f["hash"] != MD5(secret + f["receipt"] + f["itemId"])) return Refuse(ref status);
				return "ok";
			case "logout":
				if (f["hash"] != MD5(secret + token)) return Refuse(ref status);
				return "ok";
			case "error":
				return "ok";
		}
		status = 400;
		return "error-action";
	}

	static string Refuse(ref int status)
	{
		status = 403;
		return "error-hash";
	}

	// Lines joined by '!' as SocialManager.ParseUserData splits them:
	// time-BASE64(t)-MD5(secret+t) ! progressdata-BASE64(progress) ! giftbox-CODE-MD5(secret+t+salt+CODE)
	static string UserData(string player, string salt)
	{
		string t = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
		var lines = new List<string> { "time-" + Base64(t) + "-" + MD5(secret + t) };
		string saved;
		if (progress.TryGetValue(player, out saved)) lines.Add("progressdata-" + Base64(saved));
		int gift = gifts.FindIndex(g => g.Key == player || g.Key == "*");
		if (gift >= 0)
		{
			string code = gifts[gift].Value + "coins";
			gifts.RemoveAt(gift);
			lines.Add("giftbox-" + code + "-" + MD5(secret + t + salt + code));
		}
		return string.Join("!", lines);
	}

	// The override file with <hash>MD5(version + level secret + seed)</hash> added to its root.
	static string LevelOverrides(string seed, ref int status)
	{
		if (overridesFile == null) { status = 404; return "no overrides"; }
		XDocument doc = XDocument.Load(overridesFile);
		XElement version = doc.Descendants("version").FirstOrDefault();
		doc.Descendants("hash").Remove();
		doc.Root.Add(new XElement("hash", MD5((version != null ? version.Value : "") + levelSecret + seed)));
		return doc.ToString();
	}

	static string Base64(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }

	// Lowercase hex of the UTF-8 bytes, as JMUtil.MD5 in the scripts.
	static string MD5(string s) { return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(s))); }
}
