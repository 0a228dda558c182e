// Shared set-up of the tests: a fresh engine, data folder and (when asked) game server per test,
// the scenes built by the example's builders, and the player's commands.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	// A closed loop of four points: (-14, -12), (14, -12), (14, 12), (-14, 12); about 110 meters.
	protected const string Loop = "click m_btnHeaderTrack|wait 0.2|tap 300 200|tap 724 200|tap 724 568|tap 300 568|click m_btnTrackCloseSpline";
	protected const string TreeSave = "{\"Scene\":\"Game\",\"Objects\":[{\"Prefab\":\"Objects/Tree\",\"Position\":[5,0,5],\"Rotation\":[0,0,0,1],\"Scale\":[1,1,1],\"Physics\":false}],\"Splines\":[]}";
	protected static readonly byte[] Png = new Texture2D(8, 8).EncodeToPNG();
	protected readonly string m_data;
	protected readonly Commands m_commands = new Commands { RealTime = false };
	protected readonly GameServerHost m_server;

	protected GameTest(bool a_server = false)
	{
		Simulation.Reset();
		m_data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(m_data);
		Environment.SetEnvironmentVariable("GAME_DATA", m_data);
		Environment.SetEnvironmentVariable("GAME_DEVICE_ID", "test-device");
		int port = FreePort();
		if (a_server)
		{
			m_server = GameServerHost.Start(port, Path.Combine(m_data, "server"));
		}
		// Without a server nothing listens on the port, so requests fail as when the server is down.
		Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port + "/");
	}

	protected void StartMenu()
	{
		Scenes.Start();
		m_commands.Frame();
	}

	static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	/// <summary>Runs the commands and returns what they printed.</summary>
	protected string Run(params string[] a_lines)
	{
		StringWriter w = new StringWriter();
		foreach (string line in a_lines)
		{
			m_commands.Run(line, w);
		}
		return w.ToString();
	}

	protected string Show() => Run("show");

	/// <summary>Runs commands given as one string, '|' between them.</summary>
	protected string Do(string a_lines) => Run(a_lines.Split('|'));

	/// <summary>Menu: a new player, a new town; the builder opens on the track tools (help turned off unless kept).</summary>
	protected void OpenBuilder(bool a_keepHelp = false)
	{
		StartMenu();
		WaitFor(() => ServerData.Instance.m_serverDataRetrieved);
		Do("wait 0.5|click m_btnBackBuild|type m_inputFieldPlayerName Alice|click m_btnCreatePlayer|wait 0.3|click m_btnCreate"
			+ "|type m_inputFieldBuildName Town|click m_btnCreateBuild|wait 2" + (a_keepHelp ? "" : "|click m_btnHelp"));
		Assert.Equal("Game", Application.loadedLevelName);
	}

	/// <summary>Uploads a town to the server as another device's game would; answers its id.</summary>
	protected int Upload(string a_device, string a_name, string a_version, string a_save = TreeSave)
	{
		MultipartFormDataContent form = new MultipartFormDataContent {
			{ new StringContent(a_device), "user_id" }, { new StringContent(a_name), "name" }, { new StringContent(a_version), "version" },
			{ new ByteArrayContent(Encoding.UTF8.GetBytes(a_save)), "layout", "t.twb" }, { new ByteArrayContent(Png), "screenshot", "t.png" } };
		using HttpClient http = new HttpClient();
		return int.Parse(http.PostAsync(m_server.Url + "scripts/layout_upload.php", form).Result.Content.ReadAsStringAsync().Result);
	}

	/// <summary>Runs frames until a_done holds (web requests take real time), failing after a_seconds.</summary>
	protected void WaitFor(Func<bool> a_done, float a_seconds = 10f)
	{
		DateTime end = DateTime.Now.AddSeconds(a_seconds);
		while (!a_done())
		{
			Assert.True(DateTime.Now < end, "timed out; screen:\n" + Show());
			m_commands.Frame();
			Thread.Sleep(5);
		}
	}

	/// <summary>Coins as a player gets them: a coin pack from the store, which pays only because this test says so.
	/// Answers the coins now held.</summary>
	protected int BuyCoins(Purchasable.PackID a_coinPack)
	{
		StoreService.ApprovePurchasesForTest(true);
		try
		{
			PurchaseController.Instance.Purchase(a_coinPack, false, 0);
		}
		finally
		{
			StoreService.ApprovePurchasesForTest(false);
		}
		return ConstantObj.Instance.GetCurrency();
	}

	public void Dispose()
	{
		string[] exceptions = Simulation.Log.Where(l => l.StartsWith("Exception")).ToArray();
		Simulation.Reset();
		m_server?.Stop();
		try { Directory.Delete(m_data, true); } catch (IOException) { }
		Assert.Empty(exceptions);
	}
}
