// Stand-in server for the game's servers and the Facebook graph calls (HttpListener on 127.0.0.1).
// It keeps what it is sent while it runs and answers from that:
//   POST .../AudioSubmission.ashx   form name, fbid and one file: that fbid's voice
//   GET  .../AudioRetrieval.ashx?fbid=X   that voice; without fbid a random voice; 404 when none
//   POST .../RegisterDevice.ashx    form fbid, token, platform: recorded
//   graph (the user named by access_token "id:name"): GET /me, POST /me/scores,
//   GET /{app id}/scores (best first), GET /{id}/picture (a blank image)
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Text.Json;

public class StandInServer
{
	public readonly ConcurrentDictionary<string, byte[]> Voices = new ConcurrentDictionary<string, byte[]>();
	public readonly ConcurrentDictionary<string, string> Users = new ConcurrentDictionary<string, string>();
	public readonly ConcurrentDictionary<string, int> Scores = new ConcurrentDictionary<string, int>();
	public readonly ConcurrentQueue<(string fbid, string token, string platform)> Devices = new ConcurrentQueue<(string, string, string)>();
	public int Port { get; private set; }
	HttpListener listener;

	// A 1x1 transparent PNG: the blank placeholder picture.
	static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGNgYGBgAAAABQABpfZFQAAAAABJRU5ErkJggg==");

	public static void Main(string[] args)
	{
		var server = Start(args.Length > 0 ? int.Parse(args[0]) : 5080);
		Console.WriteLine("[server] listening on http://127.0.0.1:" + server.Port + "/");
		Thread.Sleep(Timeout.Infinite);
	}

	public static StandInServer Start(int port)
	{
		var server = new StandInServer { Port = port, listener = new HttpListener() };
		server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.listener.Start();
		Task.Run(server.Loop);
		return server;
	}

	public void Stop() { listener.Close(); }

	async Task Loop()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = await listener.GetContextAsync(); }
			catch (Exception) { return; }
			_ = Task.Run(() => Handle(context));
		}
	}

	void Handle(HttpListenerContext context)
	{
		HttpListenerRequest req = context.Request;
		int status = 200;
		byte[] body;
		string type = "application/json";
		try
		{
			var (fields, files) = ReadForm(req);
			string path = req.Url.AbsolutePath;
			string note = "";
			if (path.EndsWith("/AudioSubmission.ashx") && req.HttpMethod == "POST")
			{
				string fbid = fields.GetValueOrDefault("fbid", "");
				if (files.Count == 0) { status = 400; body = Text("no file"); }
				else { Voices[fbid] = files[0].data; body = Text("OK"); note = fbid + " " + fields.GetValueOrDefault("name") + " " + files[0].data.Length + " bytes"; }
				type = "text/plain";
			}
			else if (path.EndsWith("/AudioRetrieval.ashx"))
			{
				string fbid = req.QueryString["fbid"];
				byte[] voice = null;
				if (fbid != null) Voices.TryGetValue(fbid, out voice);
				else { var all = Voices.Values.ToArray(); if (all.Length > 0) voice = all[Random.Shared.Next(all.Length)]; }
				if (voice == null) { status = 404; body = Text("no voice"); type = "text/plain"; }
				else { body = voice; type = "audio/wav"; note = voice.Length + " bytes"; }
			}
			else if (path.EndsWith("/RegisterDevice.ashx") && req.HttpMethod == "POST")
			{
				Devices.Enqueue((fields.GetValueOrDefault("fbid"), fields.GetValueOrDefault("token"), fields.GetValueOrDefault("platform")));
				body = Text("OK");
				type = "text/plain";
				note = "fbid " + fields.GetValueOrDefault("fbid");
			}
			else if (path.EndsWith("/picture"))
			{
				// Any path ending in /picture gets the same 1x1 PNG with status 200, whatever the
				// id, whereas the Graph API answers with that user's own profile picture.
				body = BlankPng;
				type = "image/png";
			}
			else (status, body) = Graph(req, path, fields, ref note);
			Console.WriteLine("[server] " + req.HttpMethod + " " + req.Url.PathAndQuery + " -> " + status + " " + note);
		}
		catch (Exception ex)
		{
			status = 500;
			body = Text(ex.Message);
		}
		context.Response.StatusCode = status;
		context.Response.ContentType = type;
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}

	(int, byte[]) Graph(HttpListenerRequest req, string path, Dictionary<string, string> fields, ref string note)
	{
		string[] parts = path.Trim('/').Split('/');
		if (req.HttpMethod == "GET" && parts.Length == 2 && parts[1] == "scores")
		{
			var data = Scores.OrderByDescending(s => s.Value)
				.Select(s => new { user = new { name = Users.GetValueOrDefault(s.Key, ""), id = s.Key }, score = s.Value });
			return (200, Json(new { data }));
		}
		// Any token with text before a colon is read as id:name and renames that user, whereas the
		// Graph API checks the token with Facebook and takes the id and name from the account.
		string token = req.QueryString["access_token"] ?? "";
		int colon = token.IndexOf(':');
		if (colon <= 0) return (400, Json(new { error = new { message = "An active access token must be used" } }));
		string id = token.Substring(0, colon);
		Users[id] = token.Substring(colon + 1);
		if (req.HttpMethod == "GET" && parts.Length == 1 && parts[0] == "me")
		{
			if (Scores.TryGetValue(id, out int score))
				return (200, Json(new { id, name = Users[id], score = new { data = new[] { new { score } } } }));
			return (200, Json(new { id, name = Users[id] }));
		}
		if (req.HttpMethod == "POST" && path.Trim('/') == "me/scores" && int.TryParse(fields.GetValueOrDefault("score"), out int posted))
		{
			Scores[id] = posted;
			note = id + " score " + posted;
			return (200, Text("true"));
		}
		return (404, Json(new { error = new { message = "Unknown path" } }));
	}

	static byte[] Text(string s) { return Encoding.UTF8.GetBytes(s); }
	static byte[] Json(object o) { return JsonSerializer.SerializeToUtf8Bytes(o); }

	// Fields and files of a url-encoded or multipart form.
	static (Dictionary<string, string>, List<(string name, byte[] data)>) ReadForm(HttpListenerRequest req)
	{
		var fields = new Dictionary<string, string>();
		var files = new List<(string, byte[])>();
		if (!req.HasEntityBody) return (fields, files);
		byte[] body;
		using (var ms = new MemoryStream()) { req.InputStream.CopyTo(ms); body = ms.ToArray(); }
		string contentType = req.ContentType ?? "";
		if (contentType.StartsWith("application/x-www-form-urlencoded"))
		{
			foreach (string pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] kv = pair.Split('=', 2);
				fields[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
			}
		}
		else if (contentType.StartsWith("multipart/form-data"))
		{
			string boundary = contentType.Substring(contentType.IndexOf("boundary=") + 9).Trim('"');
			byte[] marker = Encoding.ASCII.GetBytes("--" + boundary);
			int start = IndexOf(body, marker, 0);
			while (start >= 0)
			{
				int partStart = start + marker.Length + 2;
				int next = IndexOf(body, marker, partStart);
				if (next < 0) break;
				int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
				string headers = Encoding.UTF8.GetString(body, partStart, headerEnd - partStart);
				byte[] content = body[(headerEnd + 4)..(next - 2)];
				string name = Attribute(headers, "name");
				if (Attribute(headers, "filename") != null) files.Add((name, content));
				else fields[name] = Encoding.UTF8.GetString(content);
				start = next;
			}
		}
		return (fields, files);
	}

	static string Attribute(string headers, string key)
	{
		foreach (string piece in headers.Split(';', '\n'))
		{
			string p = piece.Trim();
			if (p.StartsWith(key + "=")) return p.Substring(key.Length + 1).Trim('"', '\r');
		}
		return null;
	}

	static int IndexOf(byte[] data, byte[] pattern, int from)
	{
		for (int i = from; i <= data.Length - pattern.Length; i++)
		{
			int j = 0;
			while (j < pattern.Length && data[i + j] == pattern[j]) j++;
			if (j == pattern.Length) return i;
		}
		return -1;
	}
}
