// The rules beneath the jobs: packs, free tries and locks; the town save; the remote settings; online towns (downloaded-town
// filter, upload ownership, version check with its priority notice); the vehicle camera cycle; track point deletion.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using PackID = Purchasable.PackID;

public class RulesTests : GameTest
{
	public RulesTests() : base(true) { }

	static readonly string[] ViewCastle = { "click m_btnHeaderObjects", "click m_btnObjectControlsAdd", "row Buildings", "row Castle" };
	static readonly string[] Loop = { "click m_btnHeaderTrack", "wait 0.2", "tap 300 200", "tap 724 200", "tap 724 568", "tap 300 568", "click m_btnTrackCloseSpline", "wait 0.3" };

	static string Note => Notification.Instance.IsShowing() ? Notification.Instance.m_label.text : null;
	static ObjectBase[] Placed(string a_name) => Object.FindObjectsOfType(typeof(ObjectBase)).Cast<ObjectBase>().Where(o => o.name == a_name + "(Clone)").ToArray();
	string Items() => Show().Split('\n').First(l => l.StartsWith("list m_scrollViewItemsGrid")).Trim();
	static string F(float a_v) => (Math.Round(a_v, 2) + 0.0).ToString("0.00", CultureInfo.InvariantCulture);
	static string V(Vector3 a_v) => "(" + F(a_v.x) + ", " + F(a_v.y) + ", " + F(a_v.z) + ")";
	static string[] Points() => GameController.Instance.mSpline.ControlPoints.Select(c => V(c.transform.position)).ToArray();

	static List<string> RowsIn(UIGrid a_grid)
	{
		List<string> rows = new List<string>();
		for (int i = 0; i < a_grid.transform.childCount; i++)
		{
			ListItem row = a_grid.transform.GetChild(i).GetComponent<ListItem>();
			if (row) rows.Add(row.m_label.text);
		}
		return rows;
	}

	static List<string> OnlineRows() => RowsIn(MainMenu.Instance.m_scrollViewBuildOnlineGrid);
	static List<string> DownloadedRows() => RowsIn(MainMenu.Instance.m_scrollViewBuildLocalGrid).OrderBy(n => n, StringComparer.Ordinal).ToList();

	void OpenBuilder()
	{
		StartMenu();
		WaitFor(() => ServerData.Instance.m_serverDataRetrieved);
		Run("wait 0.3", "click m_btnBackBuild", "type m_inputFieldPlayerName Ann", "click m_btnCreatePlayer", "wait 0.3",
			"click m_btnCreate", "type m_inputFieldBuildName Rules Town", "click m_btnCreateBuild", "wait 2");
	}

	void OpenOnline(int a_towns)
	{
		StartMenu();
		Run("wait 0.3", "click m_btnBackBuild", "type m_inputFieldPlayerName Ann", "click m_btnCreatePlayer", "wait 0.3", "click m_btnBuildOnline");
		WaitFor(() => OnlineRows().Count == a_towns);
	}

	// Puts a town on the server the way another player's upload does.
	int Upload(string a_name, string a_device, string a_version = "1.0")
	{
		using HttpClient client = new HttpClient();
		MultipartFormDataContent form = new MultipartFormDataContent { { new StringContent(a_device), "user_id" }, { new StringContent(a_name), "name" },
			{ new StringContent(a_version), "version" }, { new ByteArrayContent(Encoding.UTF8.GetBytes("{\"Scene\":\"Game\"}")), "layout", "t.twb" } };
		return int.Parse(client.PostAsync(m_server.Url + "scripts/layout_upload.php", form).Result.Content.ReadAsStringAsync().Result);
	}

	static string Downloaded(int a_id) => ConstantObj.Instance.GetBuildFolder(false) + "/" + a_id + ".twb";

	void Download(string a_name, int a_id)
	{
		Run("row " + a_name, "click m_btnBuildDisplayDownload", "click m_btnCheckYes");
		WaitFor(() => File.Exists(Downloaded(a_id)));
	}

	// ---------------------------------------------------------------- packs, tries, locks

	[Fact]
	public void PackOwnershipRealMoneyUnpaidUntilApprovedAndKeptAcrossRestart()
	{
		OpenBuilder();
		PurchaseController store = PurchaseController.Instance;
		Assert.True(store.IsPurchased(PackID.NONE) && store.IsPurchased(PackID.STANDARD));
		Assert.False(store.IsPurchased(PackID.PACK_1));

		Run(ViewCastle);
		Run("click m_btnTryObjectBuy", "click m_btnPurchase");
		Assert.Equal("The purchase of Pack 1 was not completed.", Note);
		Assert.False(store.IsPurchased(PackID.PACK_1));
		Assert.Contains("Castle [locked", Items());

		StoreService.ApprovePurchasesForTest(true);
		try
		{
			Run("click m_btnPurchase");
		}
		finally
		{
			StoreService.ApprovePurchasesForTest(false);
		}
		Assert.Equal("Pack 1 purchased!", Note);
		Assert.True(store.IsPurchased(PackID.PACK_1));
		Assert.Equal("list m_scrollViewItemsGrid: Farm | Castle", Items());

		// The program starts again on the same data: the pack is still owned, its objects unlocked.
		Simulation.Reset();
		StartMenu();
		Assert.True(PurchaseController.Instance.IsPurchased(PackID.PACK_1));
		Run("wait 0.3", "row Rules_Town", "click m_btnBuildDisplayPlay", "wait 2", "click m_btnVehicleDifVehicle");
		Run(ViewCastle.Take(3).ToArray());
		Assert.Equal("list m_scrollViewItemsGrid: Farm | Castle", Items());
	}

	[Fact]
	public void FreeTriesCountDownThenMoreTriesCostCoins()
	{
		OpenBuilder();
		string[] labels = { "Try it now! 3 free tries remain.", "Try it now! 2 free tries remain.", "Try it now! 1 free try remains." };
		for (int i = 0; i < 3; i++)
		{
			Run(ViewCastle);
			Assert.Equal(labels[i], GameController.Instance.m_labelTryObjectYes.text);
			Run("click m_btnTryObjectYes", "tap " + (300 + 100 * i) + " 384", "wait 0.3");
		}
		Assert.Equal(3, Placed("Castle").Length);

		Run(ViewCastle);
		Assert.Equal("Get more tries for 500 coins.", GameController.Instance.m_labelTryObjectYes.text);
		Assert.Equal(0, PurchaseController.Instance.GetFreeTrialUseObjects());

		int coins = BuyCoins(PackID.VC_PACK_1);
		Run("click m_btnTryObjectYes");
		Assert.Equal("More Tries purchased!", Note);
		Assert.Equal(coins - 500, ConstantObj.Instance.GetCurrency());
		Run("row Castle");
		Assert.Equal("Try it now! 3 free tries remain.", GameController.Instance.m_labelTryObjectYes.text);
		Assert.Equal(3, Placed("Castle").Length);
	}

	[Fact]
	public void UnownedObjectOfALoadedTownBlowsUpOwnedStaysAndBuyingThePackWithCoinsRestoresIt()
	{
		OpenBuilder();
		// Short lock timer: its length is not the rule here.
		ServerData.Instance.m_lockObjectTimerMin = ServerData.Instance.m_lockObjectTimerMax = 1f;
		Run("click m_btnHeaderObjects", "click m_btnObjectControlsAdd", "row Trees", "row Tree", "wait 0.2", "tap 400 384", "wait 0.3");
		Run(ViewCastle);
		Run("click m_btnTryObjectYes", "tap 600 384", "wait 1.5");
		Assert.False(Placed("Castle")[0].IsLocked());   // a tried object stays while the town is open

		Run("click m_btnHeaderHome", "click m_btnHomeSave", "wait 1");
		Run("click m_btnHeaderHome", "click m_btnHomeRestore", "click m_btnSaveOnRestoreYes", "wait 2");
		ObjectBase tree = Placed("Tree")[0], castle = Placed("Castle")[0];
		Assert.True(castle.IsLocked());
		Assert.False(castle.collider.enabled);
		Assert.False(tree.IsLocked());
		Assert.Equal("Objects you don't own have been blown up.", Note);

		int coins = BuyCoins(PackID.VC_PACK_3);
		Run("click m_btnVehicleDifVehicle");
		Run(ViewCastle);
		Run("click m_btnTryObjectBuy", "click m_btnBuyWithVC");
		Assert.Equal("Pack 1 purchased!", Note);
		Assert.Equal(coins - 5000, ConstantObj.Instance.GetCurrency());
		Assert.Equal("list m_scrollViewItemsGrid: Farm | Castle", Items());
		Assert.False(castle.IsLocked());
		Assert.True(castle.collider.enabled && castle.IsPurchased());
		Run("wait 1.5");
		Assert.False(castle.IsLocked());
	}

	[Fact]
	public void ObjectUnlockedWithCoinsStaysUnlockedWherePlacedAndAfterRestoreWithoutItsPack()
	{
		OpenBuilder();
		ServerData.Instance.m_lockObjectTimerMin = ServerData.Instance.m_lockObjectTimerMax = 1f;
		int coins = BuyCoins(PackID.VC_PACK_3);
		Run(ViewCastle);
		Run("click m_btnTryObjectUnlockWithVC", "wait 0.3", "tap 400 384", "wait 0.3");
		Assert.Equal(coins - 1500, ConstantObj.Instance.GetCurrency());
		Run(ViewCastle);
		Run("tap 600 384", "wait 1.5");
		Assert.Equal(2, Placed("Castle").Count(c => !c.IsLocked()));

		Run("click m_btnHeaderHome", "click m_btnHomeSave", "wait 1");
		Run("click m_btnHeaderHome", "click m_btnHomeRestore", "click m_btnSaveOnRestoreYes", "wait 2");
		Assert.Equal(2, Placed("Castle").Count(c => !c.IsLocked()));
		Assert.False(PurchaseController.Instance.IsPurchased(PackID.PACK_1));
	}

	// ---------------------------------------------------------------- the town save

	static string TownState()
	{
		StringBuilder s = new StringBuilder();
		foreach (ObjectBase ob in Object.FindObjectsOfType(typeof(ObjectBase)).Cast<ObjectBase>().Where(o => !(o is ObjectVehicle)).OrderBy(o => o.name))
		{
			Rigidbody rb = ob.GetRigidbody();
			s.AppendLine(ob.name + " " + V(ob.transform.position) + " " + V(ob.transform.eulerAngles) + " " + V(ob.transform.localScale) + (rb && !rb.isKinematic ? " physics" : ""));
		}
		s.AppendLine(GameController.Instance.mSpline.Closed ? "closed" : "open");
		foreach (string p in Points()) s.AppendLine(p);
		return s.ToString();
	}

	[Fact]
	public void RestoredTownKeepsTransformsPhysicsTrackPointsAndClosedLoop()
	{
		OpenBuilder();
		Run(Loop);
		Run("click m_btnHeaderObjects", "click m_btnObjectControlsAdd", "row Trees", "row Tree", "wait 0.2", "tap 400 384", "wait 0.3",
			"click m_btnObjectControlsAdd", "row Rocks", "row Rock", "wait 0.2", "tap 600 384", "wait 0.3",
			"click m_btnObjectControlsSelect", "tap 600 384", "wait 0.3", "click m_btnObjectControlsDynamic", "wait 1");
		string saved = TownState();
		Assert.Contains("Rock(Clone)", saved);
		Assert.Contains(" physics", saved);
		Assert.Contains("closed", saved);
		Assert.Equal(4, Points().Length);

		Run("click m_btnHeaderHome", "click m_btnHomeSave", "wait 1", "click m_btnHeaderHome", "click m_btnHomeDelete", "click m_btnRestartYes", "wait 1");
		Assert.Empty(Points());
		Run("click m_btnHeaderHome", "click m_btnHomeRestore", "click m_btnSaveOnRestoreYes", "wait 1");
		Assert.Equal(saved, TownState());
	}

	// ---------------------------------------------------------------- remote settings

	[Theory]
	[InlineData("facebook")]
	[InlineData("object_coin_values")]
	[InlineData("ios")]
	[InlineData("android")]
	public void EachSettingsSectionLandsInTheControllers(string a_section)
	{
		string shipped = Path.Combine(Path.GetDirectoryName(typeof(GameServerHost).Assembly.Location), "settings.json");
		JsonObject section = JsonNode.Parse(File.ReadAllText(shipped))[a_section].DeepClone().AsObject();
		bool coinValues = a_section == "object_coin_values";
		if (coinValues)
		{
			section["1"] = 111;
			section["10002"] = 4444;
			section["twb_pack_1"] = 2222;
			section["free_trial_more_tries_use_cost"] = 7;
		}
		else
		{
			section["currency1"] = new JsonArray(11, 22, 33, 44);
			section["free_trial_use_objects"] = 7;
			section["lock_object_timer_min"] = 5;
			section["lock_object_timer_max"] = 6;
			section["advert_full_frequency"] = 9;
		}
		// A settings server holding only this section.
		string dir = Path.Combine(m_data, "remote");
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, "settings.json"), new JsonObject { [a_section] = section }.ToJsonString());
		Environment.SetEnvironmentVariable("GAME_SERVER", new Uri(dir + "/").AbsoluteUri);

		StartMenu();
		WaitFor(() => ServerData.Instance.m_serverDataRetrieved);
		PurchaseController pc = PurchaseController.Instance;
		ServerData sd = ServerData.Instance;
		Assert.Equal(7, pc.m_freeTrialUseObjectsAmount);
		if (coinValues)
		{
			Assert.Equal(new[] { 111, 4444, -1 }, new[] { sd.GetCoinValueOnObject(1), sd.GetCoinValueOnObject(10002), sd.GetCoinValueOnObject(7) });
			Assert.Equal(2222, pc.GetUnlockVCAmountForPackID(PackID.PACK_1));
		}
		else
		{
			Assert.Equal(new[] { 11, 22, 33, 44 }, new[] { pc.m_productIDVCPack1CoinAmount, pc.m_productIDVCPack2CoinAmount, pc.m_productIDVCPack3CoinAmount, pc.m_productIDVCPack4CoinAmount });
			Assert.Equal(new[] { 5f, 6f }, new[] { sd.m_lockObjectTimerMin, sd.m_lockObjectTimerMax });
			Assert.Equal(9, AdvertController.Instance.m_advertFullFrequency);
		}
	}

	// ---------------------------------------------------------------- online towns

	[Fact]
	public void DownloadedTownsAreListedAnewForEachNameFilter()
	{
		int valley = Upload("Rail Valley", "other-device"), harbour = Upload("Harbour", "other-device");
		OpenOnline(2);
		Download("Rail Valley", valley);
		Run("click m_btnBuildDisplayBack");
		WaitFor(() => OnlineRows().Count == 2);
		Download("Harbour", harbour);
		Run("click m_btnBuildDisplayBack");
		WaitFor(() => OnlineRows().Count == 2);

		Run("click m_btnBuildOnlineDownloaded", "wait 0.2", "click m_btnBuildOnlineDownloaded", "wait 0.2");
		Assert.Equal(new[] { "Harbour", "Rail Valley" }, DownloadedRows());
		Run("type m_inputFieldBuildLocalSearch VALLEY", "click m_btnSearchBuildLocal", "wait 0.2");
		Assert.Equal(new[] { "Rail Valley" }, DownloadedRows());
		Run("type m_inputFieldBuildLocalSearch ", "click m_btnSearchBuildLocal", "wait 0.2");
		Assert.Equal(new[] { "Harbour", "Rail Valley" }, DownloadedRows());
	}

	[Fact]
	public void OnlyTheDeviceThatMadeATownCanUploadIt()
	{
		int id = Upload("Rail Valley", "other-device");
		OpenOnline(1);
		Download("Rail Valley", id);
		Assert.False(MainMenu.Instance.m_btnBuildDisplayUpload.isEnabled);
		// Even asked directly, the town of another device is not sent.
		ConstantObj.Instance.UploadLayoutFile();
		Run("wait 0.3");
		Thread.Sleep(300);
		Run("wait 0.3");
		Assert.Single(m_server.Towns);

		// On the device that made it, the same downloaded town can be uploaded.
		Environment.SetEnvironmentVariable("GAME_DEVICE_ID", "other-device");
		Run("click m_btnBuildDisplayBack");
		WaitFor(() => OnlineRows().Count == 1);
		Run("row Rail Valley");
		Assert.True(MainMenu.Instance.m_btnBuildDisplayUpload.isEnabled);
		Run("click m_btnBuildDisplayUpload", "click m_btnCheckYes");
		WaitFor(() => m_server.Towns.Count == 2);
		Assert.Equal("other-device", m_server.Towns[1].user_id);
	}

	[Fact]
	public void NewerTownIsRefusedWithAPriorityNoticeThatALaterMessageWaitsFor()
	{
		int current = Upload("Old Town", "other-device", "1.0"), newer = Upload("New Town", "other-device", "1.01");
		OpenOnline(2);
		Run("row New Town", "click m_btnBuildDisplayDownload", "click m_btnCheckYes");
		string refused = "Application update required to download Town \"New Town\"";
		Assert.Equal(refused, Note);
		Run("click m_btnBuildDisplayBack");
		WaitFor(() => OnlineRows().Count == 2);
		Download("Old Town", current);
		Assert.Equal(refused, Note);
		Run("wait 5");
		Assert.Equal("Town download successful", Note);
		Assert.False(File.Exists(Downloaded(newer)));
	}

	// ---------------------------------------------------------------- vehicles and track

	[Fact]
	public void VehicleCameraButtonCyclesWithItsIconAndSkipsTheCameraAlreadyShown()
	{
		OpenBuilder();
		Run(Loop);
		Run("click m_btnHeaderVehicles", "row Steam Engine", "wait 1");
		GameController gc = GameController.Instance;
		Assert.Equal("SkyCamera", gc.GetActiveCamera().name);
		foreach ((string button, string camera, string icon) in new[] { ("m_btnVehicleCamera", "MapCamera", "icon_camera_map"),
			("m_btnVehicleCamera", "VehicleCamera", "icon_camera_vehicle"), ("m_btnVehicleSkyCamera", "SkyCamera", "icon_camera_sky"),
			("m_btnVehicleCamera", "MapCamera", "icon_camera_map") })   // the cycle's next, the sky, is already shown
		{
			Run("click " + button, "wait 0.2");
			Assert.Equal(camera, gc.GetActiveCamera().name);
			Assert.Equal(icon, gc.m_btnVehicleCameraIcon.spriteName);
		}
	}

	[Fact]
	public void TrackDeleteTakesTheNearestPointAndALeftoverPointGoesToo()
	{
		OpenBuilder();
		Run(Loop);
		string[] c = Points();
		Run("click m_btnTrackDelete", "wait 0.2", "tap 720 560", "wait 0.5");
		Assert.Equal(new[] { c[0], c[1], c[3] }, Points());
		Run("tap 300 200", "wait 0.5");
		Assert.Equal(new[] { c[1], c[3] }, Points());
		// Down to one point: it cannot make a segment and goes too.
		Run("tap 300 568", "wait 0.5");
		Assert.Empty(Points());
	}
}

public class RulesNoServerTests : GameTest
{
	[Fact]
	public void UnreachableSettingsServerChangesNothing()
	{
		Scenes.Start();
		ConstantObj.Instance.m_debug = true;   // ServerData then logs the request's error
		WaitFor(() => Simulation.Log.Any(l => l.Contains("www.error")));
		Run("wait 0.2");
		Assert.False(ServerData.Instance.m_serverDataRetrieved);
		PurchaseController pc = PurchaseController.Instance;
		Assert.Equal(new[] { 2000, 1500000 }, new[] { pc.m_productIDVCPack1CoinAmount, pc.GetUnlockVCAmountForPackID(PackID.PACK_1) });
		Assert.Equal(-1, ServerData.Instance.GetCoinValueOnObject(1));
	}
}
