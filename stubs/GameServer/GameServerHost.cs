// Stand-in for the game's server (not rebuilt): remote settings, town listings, search, votes, uploads
// and the stored town files, over HTTP on 127.0.0.1; the town index is kept in <data>/towns.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

public class GameServerTown
{
	public int id;
	public string user_id;
	public string name;
	public double version;
	public int votes;
	public string file_dir;

	public GameServerTown Copy() { return (GameServerTown)MemberwiseClone(); }
}

public class GameServerHost
{
	class Index { public int next_id = 1; public List<GameServerTown> towns = new List<GameServerTown>(); }

	static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true };
	HttpListener m_listener;
	Thread m_thread;
	Index m_index;
	readonly object m_lock = new object();

	public string Url { get; private set; }
	public string DataFolder { get; private set; }

	public static GameServerHost Start(int a_port, string a_dataFolder)
	{
		GameServerHost host = new GameServerHost();
		host.DataFolder = Path.GetFullPath(a_dataFolder);
		Directory.CreateDirectory(host.DataFolder);
		string indexPath = host.IndexPath;
		host.m_index = File.Exists(indexPath) ? JsonSerializer.Deserialize<Index>(File.ReadAllText(indexPath), s_json) : new Index();
		host.Url = "http://127.0.0.1:" + a_port + "/";
		host.m_listener = new HttpListener();
		host.m_listener.Prefixes.Add(host.Url);
		host.m_listener.Start();
		host.m_thread = new Thread(host.Serve) { IsBackground = true };
		host.m_thread.Start();
		return host;
	}

	public void Stop()
	{
		m_listener.Close();
		m_thread.Join();
	}

	// Copies of the stored towns, in id order.
	public List<GameServerTown> Towns
	{
		get { lock(m_lock) return m_index.towns.Select(t => t.Copy()).ToList(); }
	}

	string IndexPath { get { return Path.Combine(DataFolder, "towns.json"); } }

	void Serve()
	{
		while(true)
		{
			HttpListenerContext ctx;
			try { ctx = m_listener.GetContext(); }
			catch(Exception) { return; }
			try
			{
				lock(m_lock)
					Handle(ctx);
			}
			catch(Exception e)
			{
				Console.Error.WriteLine(e);
				try { Answer(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch(Exception) { }
			}
		}
	}

	void Handle(HttpListenerContext a_ctx)
	{
		HttpListenerRequest req = a_ctx.Request;
		string path = req.Url.AbsolutePath;
		Dictionary<string, byte[]> form = ReadForm(req);
		string[] seg = path.Trim('/').Split('/');
		switch(path)
		{
		case "/settings.json":
			string settings = Path.Combine(Path.GetDirectoryName(typeof(GameServerHost).Assembly.Location), "settings.json");
			if(File.Exists(settings))
				Answer(a_ctx, 200, "application/json", File.ReadAllBytes(settings));
			else
				Answer(a_ctx, 404, "text/plain", Encoding.UTF8.GetBytes("no settings"));
			return;
		case "/scripts/layout_listing_best.php":
			Listing(a_ctx, Order(m_index.towns, "best"));
			return;
		case "/scripts/layout_listing_newest.php":
			Listing(a_ctx, Order(m_index.towns, "newest"));
			return;
		case "/scripts/layout_search.php":
			string text = Field(form, "name") ?? string.Empty;
			IEnumerable<GameServerTown> found = Order(m_index.towns.Where(t => t.name.Contains(text, StringComparison.OrdinalIgnoreCase)), Field(form, "listing"));
			int max;
			Listing(a_ctx, int.TryParse(Field(form, "max"), out max) ? found.Take(max) : found);
			return;
		case "/scripts/layout_vote.php":
			int voteId, amount;
			if(req.HttpMethod != "POST" || !int.TryParse(Field(form, "id"), out voteId) || !int.TryParse(Field(form, "votes"), out amount))
			{
				Text(a_ctx, 400, "need POST fields id and votes");
				return;
			}
			GameServerTown town = m_index.towns.FirstOrDefault(t => t.id == voteId);
			if(town == null)
			{
				Text(a_ctx, 404, "no town " + voteId);
				return;
			}
			town.votes += amount;
			Save();
			Text(a_ctx, 200, town.votes.ToString(CultureInfo.InvariantCulture));
			return;
		case "/scripts/layout_upload.php":
			string name = Field(form, "name");
			if(req.HttpMethod != "POST" || string.IsNullOrEmpty(name) || !form.ContainsKey("layout"))
			{
				Text(a_ctx, 400, "need POST fields name and layout");
				return;
			}
			double version;
			if(!double.TryParse(Field(form, "version"), NumberStyles.Float, CultureInfo.InvariantCulture, out version))
				version = 1.0;
			int id = m_index.next_id++;
			string dir = Path.Combine(DataFolder, "layouts", id.ToString());
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(Path.Combine(dir, id + ".twb"), form["layout"]);
			if(form.ContainsKey("screenshot"))
				File.WriteAllBytes(Path.Combine(dir, id + ".png"), form["screenshot"]);
			m_index.towns.Add(new GameServerTown { id = id, user_id = Field(form, "user_id") ?? string.Empty, name = name, version = version, votes = 0, file_dir = "../layouts/" + id + "/" + id + ".twb" });
			Save();
			Text(a_ctx, 200, id.ToString(CultureInfo.InvariantCulture));
			return;
		}
		if(seg.Length == 3 && seg[0] == "layouts" && seg[1].Length > 0 && seg[1].All(char.IsDigit) && seg[2].Length > 0 && !seg[2].Contains(".."))
		{
			string file = Path.Combine(DataFolder, "layouts", seg[1], seg[2]);
			if(File.Exists(file))
			{
				Answer(a_ctx, 200, file.EndsWith(".png") ? "image/png" : "application/octet-stream", File.ReadAllBytes(file));
				return;
			}
		}
		Text(a_ctx, 404, "not found: " + path);
	}

	// "best": most votes first; otherwise newest first.
	static IEnumerable<GameServerTown> Order(IEnumerable<GameServerTown> a_towns, string a_listing)
	{
		return a_listing == "best" ? a_towns.OrderByDescending(t => t.votes).ThenByDescending(t => t.id) : a_towns.OrderByDescending(t => t.id);
	}

	void Listing(HttpListenerContext a_ctx, IEnumerable<GameServerTown> a_towns)
	{
		Dictionary<string, object> page = new Dictionary<string, object> { ["count"] = 0 };
		int count = 0;
		foreach(GameServerTown t in a_towns)
			page["layout" + count++] = new[] { t };
		page["count"] = count;
		var root = new { data = new { layouts = new[] { page } } };
		Answer(a_ctx, 200, "application/json", JsonSerializer.SerializeToUtf8Bytes(root, s_json));
	}

	void Save()
	{
		File.WriteAllText(IndexPath + ".tmp", JsonSerializer.Serialize(m_index, s_json));
		File.Move(IndexPath + ".tmp", IndexPath, true);
	}

	static void Text(HttpListenerContext a_ctx, int a_status, string a_text)
	{
		Answer(a_ctx, a_status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(a_text));
	}

	static void Answer(HttpListenerContext a_ctx, int a_status, string a_type, byte[] a_body)
	{
		a_ctx.Response.StatusCode = a_status;
		a_ctx.Response.ContentType = a_type;
		a_ctx.Response.ContentLength64 = a_body.Length;
		a_ctx.Response.OutputStream.Write(a_body, 0, a_body.Length);
		a_ctx.Response.Close();
	}

	static string Field(Dictionary<string, byte[]> a_form, string a_name)
	{
		byte[] v;
		return a_form.TryGetValue(a_name, out v) ? Encoding.UTF8.GetString(v) : null;
	}

	// Query string, then url-encoded or multipart body fields (file parts by their field name).
	static Dictionary<string, byte[]> ReadForm(HttpListenerRequest a_req)
	{
		Dictionary<string, byte[]> form = new Dictionary<string, byte[]>();
		AddUrlEncoded(form, a_req.Url.Query.TrimStart('?'));
		if(!a_req.HasEntityBody)
			return form;
		MemoryStream ms = new MemoryStream();
		a_req.InputStream.CopyTo(ms);
		byte[] body = ms.ToArray();
		string type = a_req.ContentType ?? string.Empty;
		int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
		if(type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b >= 0)
			AddMultipart(form, body, type.Substring(b + 9).Split(';')[0].Trim().Trim('"'));
		else
			AddUrlEncoded(form, Encoding.UTF8.GetString(body));
		return form;
	}

	static void AddUrlEncoded(Dictionary<string, byte[]> a_form, string a_text)
	{
		foreach(string pair in a_text.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
			a_form[key] = Encoding.UTF8.GetBytes(eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1)));
		}
	}

	static void AddMultipart(Dictionary<string, byte[]> a_form, byte[] a_body, string a_boundary)
	{
		byte[] delim = Encoding.ASCII.GetBytes("\r\n--" + a_boundary);
		byte[] headEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
		int pos = a_body.AsSpan().IndexOf(delim.AsSpan(2));
		if(pos < 0)
			return;
		pos += delim.Length - 2;
		while(pos + 2 <= a_body.Length && !(a_body[pos] == '-' && a_body[pos + 1] == '-'))
		{
			int head = a_body.AsSpan(pos).IndexOf(headEnd);
			if(head < 0)
				return;
			string headers = Encoding.UTF8.GetString(a_body, pos, head);
			int start = pos + head + 4;
			int end = a_body.AsSpan(start).IndexOf(delim);
			if(end < 0)
				return;
			Match name = Regex.Match(headers, "(?<!file)name=\"?([^\";\r\n]*)", RegexOptions.IgnoreCase);
			if(name.Success)
				a_form[name.Groups[1].Value] = a_body.AsSpan(start, end).ToArray();
			pos = start + end + delim.Length;
		}
	}
}
