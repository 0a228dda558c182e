// Shared set-up of the tests: a fresh engine, data folder and (when asked) game server per test,
// the scenes built by the example's builders, and the player's commands.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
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
