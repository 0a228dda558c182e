// The rules beneath the jobs that the job tests do not reach: an object unlocked on its own with coins, each remote settings
// section, a downloaded town of this device, and an unreachable settings server.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using PackID = Purchasable.PackID;

public class RulesTests : MenuTest
{
	/// <summary>
	/// Commands that open the building catalogue and select the Castle.
	/// </summary>
	static readonly string[] ViewCastle = { "click m_btnHeaderObjects", "click m_btnObjectControlsAdd", "row Buildings", "row Castle" };

	/// <summary>
	/// Finds every placed copy of a catalogue item by its clone name, for example "Castle(Clone)".
	/// </summary>
	static ObjectBase[] Placed(string a_name) => Object.FindObjectsOfType(typeof(ObjectBase)).Cast<ObjectBase>().Where(o => o.name == a_name + "(Clone)").ToArray();

	// ---------------------------------------------------------------- packs and locks

	[Fact]
	public void ObjectUnlockedWithCoinsStaysUnlockedWherePlacedAndAfterRestoreWithoutItsPack()
	{
		OpenBuilder();
		// Both lock timers are set to one second, so the 1.5 second wait after the second
		// placement outlasts them.
		ServerData.Instance.m_lockObjectTimerMin = ServerData.Instance.m_lockObjectTimerMax = 1f;
		int coins = BuyCoins(PackID.VC_PACK_3);
		Run(ViewCastle);
		// Unlocks the Castle alone with coins, then places it with a tap.
		Run("click m_btnTryObjectUnlockWithVC", "wait 0.3", "tap 400 384", "wait 0.3");
		// The single unlock costs the Castle's 1,500 coins, not the 5,000 of pack 1.
		Assert.Equal(coins - 1500, ConstantObj.Instance.GetCurrency());
		Run(ViewCastle);
		Run("tap 600 384", "wait 1.5");
		// Both placed Castles are unlocked, including the second, placed with no further payment.
		Assert.Equal(2, Placed("Castle").Count(c => !c.IsLocked()));

		Run("click m_btnHeaderHome", "click m_btnHomeSave", "wait 1");
		// Save, then restore: the reloaded Castles stay unlocked even though pack 1 was never
		// bought.
		Run("click m_btnHeaderHome", "click m_btnHomeRestore", "click m_btnSaveOnRestoreYes", "wait 2");
		Assert.Equal(2, Placed("Castle").Count(c => !c.IsLocked()));
		Assert.False(PurchaseController.Instance.IsPurchased(PackID.PACK_1));
	}

	// ---------------------------------------------------------------- remote settings

	[Theory]
	[InlineData("facebook")]
	[InlineData("object_coin_values")]
	[InlineData("ios")]
	[InlineData("android")]
	public void EachSettingsSectionLandsInTheControllers(string a_section)
	{
		// Copies one section from the shipped settings and overrides a few keys in it.
		JsonObject section = JsonNode.Parse(File.ReadAllText(Shipped))[a_section].DeepClone().AsObject();
		bool coinValues = a_section == "object_coin_values";
		if (coinValues)
		{
			// The numeric keys set the coin values of objects 1 and 10002.
			section["1"] = 111;
			section["10002"] = 4444;
			section["twb_pack_1"] = 2222;
			section["free_trial_more_tries_use_cost"] = 7;
		}
		else
		{
			// The currency1 array fills the coin amounts of coin packs 1 to 4, in order.
			section["currency1"] = new JsonArray(11, 22, 33, 44);
			section["free_trial_use_objects"] = 7;
			section["lock_object_timer_min"] = 5;
			section["lock_object_timer_max"] = 6;
			section["advert_full_frequency"] = 9;
			section["nag_screen_ad_url"] = "http://127.0.0.1/shop?ff_forward=1";
		}
		ServeSettings(new JsonObject { [a_section] = section }.ToJsonString()); // only this section

		StartMenu();
		WaitFor(() => ServerData.Instance.m_serverDataRetrieved);
		PurchaseController pc = PurchaseController.Instance;
		ServerData sd = ServerData.Instance;
		if (coinValues)
		{
			// Object 7 is absent from the section, so its coin value is -1.
			Assert.Equal(new[] { 111, 4444, -1 }, new[] { sd.GetCoinValueOnObject(1), sd.GetCoinValueOnObject(10002), sd.GetCoinValueOnObject(7) });
			Assert.Equal(new[] { 2222, 7 }, new[] { pc.GetUnlockVCAmountForPackID(PackID.PACK_1), pc.m_productIDMoreTriesUseCost });
		}
		else
		{
			Assert.Equal(7, pc.m_freeTrialUseObjectsAmount);
			Assert.Equal(new[] { 11, 22, 33, 44 }, new[] { pc.m_productIDVCPack1CoinAmount, pc.m_productIDVCPack2CoinAmount, pc.m_productIDVCPack3CoinAmount, pc.m_productIDVCPack4CoinAmount });
			Assert.Equal(new[] { 5f, 6f }, new[] { sd.m_lockObjectTimerMin, sd.m_lockObjectTimerMax });
			Assert.Equal(9, AdvertController.Instance.m_advertFullFrequency);
			// A nag URL carrying ff_forward=1 gives the SHOP forwarding.
			Assert.Equal(ServerData.InGameURLForwarding.SHOP, sd.m_inGameURLForwarding);
		}
	}

	[Fact]
	public void ASettingsReplyThatIsNotAnObjectChangesNothingAndTheNextFetchRuns()
	{
		// A JSON array is not an object, so the reply must be ignored.
		ServeSettings("[]");
		StartMenu();
		Run("wait 0.5");
		Assert.False(ServerData.Instance.m_serverDataRetrieved);
		// 2000 is the pack 1 coin amount held when no settings have been applied.
		Assert.Equal(2000, PurchaseController.Instance.m_productIDVCPack1CoinAmount);
		ServeSettings(File.ReadAllText(Shipped));
		ServerData.Instance.m_lastUpdated = DateTime.Now;
		// A second fetch is started by hand after good settings are served, and it must succeed.
		ServerData.Instance.GetServerData();
		WaitFor(() => ServerData.Instance.m_serverDataRetrieved);
	}

	/// <summary>
	/// The shipped settings.json sits beside the game server host's assembly.
	/// </summary>
	static string Shipped => Path.Combine(Path.GetDirectoryName(typeof(GameServerHost).Assembly.Location), "settings.json");

	/// <summary>The settings server: a folder whose settings file holds a_json.</summary>
	void ServeSettings(string a_json)
	{
		string dir = Path.Combine(m_data, "remote");
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, "settings.json"), a_json);
		// GAME_SERVER points at the folder as a file URI. The trailing slash makes the folder
		// itself the base for names resolved against it.
		Environment.SetEnvironmentVariable("GAME_SERVER", new Uri(dir + "/").AbsoluteUri);
	}

	// ---------------------------------------------------------------- online towns

	[Fact]
	public void ADownloadedTownThisDeviceMadeCanBeUploaded()
	{
		// The town is uploaded under this device's id, test-device, so once downloaded it counts
		// as made here.
		int id = Upload("test-device", "Rail Valley", "1.0");
		Begin();
		Run("click m_btnDrive", "click m_btnBuildOnline");
		WaitScreen("Rail Valley (0 votes)");
		Run("row Rail Valley", "click m_btnBuildDisplayDownload", "click m_btnCheckYes");
		WaitFor(() => File.Exists(Data("builds/" + id + ".twb")));
		Assert.True(MainMenu.Instance.m_btnBuildDisplayUpload.isEnabled);
		Run("click m_btnBuildDisplayUpload", "click m_btnCheckYes");
		// Uploading adds a second entry rather than replacing the first.
		WaitFor(() => m_server.Towns.Count == 2);
		Assert.Equal("test-device", m_server.Towns[1].user_id);
	}
}

public class RulesNoServerTests : GameTest
{
	[Fact]
	public void UnreachableSettingsServerChangesNothing()
	{
		// Scenes.Start opens the scenes with no server set up.
		Scenes.Start();
		ConstantObj.Instance.m_debug = true;   // ServerData then logs the request's error
		// Waits until the failed request's error is logged, which needs m_debug on.
		WaitFor(() => Simulation.Log.Any(l => l.Contains("www.error")));
		Run("wait 0.2");
		Assert.False(ServerData.Instance.m_serverDataRetrieved);
		PurchaseController pc = PurchaseController.Instance;
		// With no settings, pack 1 keeps 2000 coins and a 1500000 unlock amount, and object 1 has
		// no coin value.
		Assert.Equal(new[] { 2000, 1500000 }, new[] { pc.m_productIDVCPack1CoinAmount, pc.GetUnlockVCAmountForPackID(PackID.PACK_1) });
		Assert.Equal(-1, ServerData.Instance.GetCoinValueOnObject(1));
	}
}
