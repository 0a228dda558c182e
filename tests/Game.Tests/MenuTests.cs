// The main-menu jobs (JOBS.md 1-6, 11-13, 15), run as the player runs them against the in-process game server.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Menu helpers shared by the menu and online tests.</summary>
public abstract class MenuTest : GameTest
{
	protected MenuTest() : base(true) { }

	protected MainMenu Menu => MainMenu.Instance;

	/// <summary>
	/// Builds a path under the game's data folder m_data. For example, Data("builds/P0_B0.twb")
	/// names the first player's first saved town, which the tests check for on disk.
	/// </summary>
	protected string Data(string a_path) => Path.Combine(m_data, a_path);

	/// <summary>Runs frames until the scene is open, then half a second more for its objects to start.</summary>
	protected void Enter(string a_scene)
	{
		// Polls frames until Unity reports the scene by name. The extra half second lets the new
		// scene's objects run their start-up before any command clicks on them.
		WaitFor(() => Application.loadedLevelName == a_scene);
		Run("wait 0.5");
	}

	/// <summary>
	/// Waits until the screen text from Show contains a_text. This is used where a server reply
	/// fills a list after an unknown number of frames, so a fixed wait could end too early.
	/// </summary>
	protected void WaitScreen(string a_text) => WaitFor(() => Show().Contains(a_text));

	/// <summary>Creates a town from the menu's create panel (or town list) and opens the builder on it.</summary>
	protected void CreateTown(string a_name)
	{
		// The three commands run in order: open the create panel, type the name, confirm. The name
		// goes in as typed and the game may change it; Job 3 shows "My  Town" coming back as
		// My_Town.
		Run("click m_btnCreate", "type m_inputFieldBuildName " + a_name, "click m_btnCreateBuild");
		// Enter waits for the Game scene and its start-up, so callers can work the builder as soon
		// as this returns.
		Enter(Scenes.Game);
	}

	/// <summary>Home, Exit, and No to saving: back to the menu.</summary>
	protected void ExitBuilder()
	{
		// Answering No to the save prompt drops anything not yet saved. Job 5 therefore saves with
		// Home, Save before calling this.
		Run("click m_btnHeaderHome", "click m_btnHomeExit", "click m_btnSaveOnExitNo");
		Enter(Scenes.Menu);
	}

	/// <summary>Starts the program and lets the first second pass, as a player does before the first click, and the first start's
	/// downloads come back (they set the current town meanwhile, and leaving the menu would cut them off).</summary>
	protected void Begin()
	{
		StartMenu();
		// The remote settings must have arrived before a test relies on values that come from
		// them, such as coin prices or lock timers.
		WaitFor(() => ServerData.Instance.m_serverDataRetrieved);
		Run("wait 1");
		// Waits out the first start's default-town downloads. A test that left the menu before
		// they finish would cut them off.
		WaitFor(() => Simulation.PendingWebRequests == 0);
		Run("wait 0.2");
	}

	/// <summary>Ends the program and starts it again on the same data.</summary>
	protected void Restart()
	{
		// Fails the test if the run that is ending logged any line starting with Exception.
		// Otherwise the reset below would throw that log away unseen.
		Assert.DoesNotContain(Simulation.Log, l => l.StartsWith("Exception"));
		// Reset ends the run but keeps the data folder, so Begin starts again on the same saves.
		// Job 11's volumes and Job 13's owned pack are checked across this restart.
		Simulation.Reset();
		Begin();
	}

	/// <summary>Puts a town file straight into the server's layouts (as the defaults the code names are there).</summary>
	protected void ServerTown(int a_id, string a_save)
	{
		// Lays the town out as the server stores it, one folder per id. For a_id 52 that gives
		// layouts/52/52.twb and layouts/52/52.png.
		string dir = Path.Combine(m_server.DataFolder, "layouts", a_id.ToString());
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, a_id + ".twb"), a_save);
		File.WriteAllBytes(Path.Combine(dir, a_id + ".png"), Png);
	}
}

public class MenuTests : MenuTest
{
	// Job 1
	[Fact]
	public void StartOpensCreatePanelShowsVersionAndAppliesRemoteSettings()
	{
		// Started offline, the settings wait for the connection.
		Simulation.Online = false;
		// StartMenu is used instead of Begin, because Begin waits for server data, which cannot
		// arrive while offline.
		StartMenu();
		PurchaseController pc = PurchaseController.Instance;
		ServerData sd = ServerData.Instance;
		// The shipped settings hold the same free tries and lock timers as the code: clear them to see them arrive.
		pc.m_freeTrialUseObjectsAmount = pc.m_freeTrialShowObjectsAmount = 0;
		sd.m_lockObjectTimerMin = sd.m_lockObjectTimerMax = 0;
		// The online command lets the settings request that was held back go through.
		Run("wait 0.2", "online");
		WaitFor(() => sd.m_serverDataRetrieved);
		string screen = Show();
		Assert.Contains("panels: m_panelCreate\n", screen);
		Assert.Contains("label m_labelVersion: V1\n", screen);
		// Expected, in order: 250 coins for the tree, 1,500 for the castle, a 5,000-coin unlock
		// for pack 1, 1,000 coins from coin pack 1, and 3 free use and 3 free show tries.
		Assert.Equal(new[] { 250, 1500, 5000, 1000, 3, 3 }, new[] { sd.GetCoinValueOnObject(Scenes.Tree.m_id), sd.GetCoinValueOnObject(Scenes.Castle.m_id),
			pc.GetUnlockVCAmountForPackID(Purchasable.PackID.PACK_1), pc.m_productIDVCPack1CoinAmount, pc.m_freeTrialUseObjectsAmount, pc.m_freeTrialShowObjectsAmount });
		Assert.Equal(new[] { 60f, 90f }, new[] { sd.m_lockObjectTimerMin, sd.m_lockObjectTimerMax });
	}

	// Job 2
	[Fact]
	public void PlayersAreAddedSelectedAndDeleted()
	{
		Begin();
		// Clicking create with the name field still empty must raise the notice, not make an
		// account.
		Run("click m_btnBackBuild", "click m_btnCreatePlayer");
		Assert.Contains("notification: You need to enter a name to create an account\n", Show());
		Run("type m_inputFieldPlayerName Alice", "click m_btnCreatePlayer", "wait 0.2");
		string screen = Show();
		Assert.Contains("panels: m_panelBuild\n", screen);
		// The trailing space makes the check match the whole name Alice, not a longer name that
		// starts with it.
		Assert.Contains("player: Alice ", screen);
		Run("click m_btnCreate", "click m_btnBackBuild", "wait 0.2");
		// The new player is listed before the starting player, named Player.
		Assert.Contains("list m_scrollViewPlayerGrid: Alice | Player\n", Show());
		Run("row Player", "wait 0.2");
		Assert.Contains("player: Player ", Show());

		// btn2 is the row's second button, here delete, which opens a confirmation with its own
		// text.
		Run("click m_btnCreate", "click m_btnBackBuild", "wait 0.2", "row Alice btn2");
		Assert.Contains("label m_label: Delete this player and all of its Towns?\n", Show());
		// After Yes, the same create-and-back route reopens the player list so it can be read
		// again.
		Run("click m_btnCheckYes", "wait 0.2", "click m_btnDrive", "click m_btnCreate", "click m_btnBackBuild", "wait 0.2");
		screen = Show();
		Assert.Contains("list m_scrollViewPlayerGrid: Player\n", screen);
		Assert.DoesNotContain("Alice", screen);
	}

	// Job 3
	[Fact]
	public void CreateTownSavesItAndOpensTheBuilder()
	{
		Begin();
		// An empty town name must raise the notice and stay on the menu.
		Run("click m_btnCreateBuild");
		Assert.Contains("notification: You need to enter a name to create a Town\n", Show());
		CreateTown("My  Town");
		string screen = Show();
		Assert.Contains("scene: Game ", screen);
		// The two spaces in "My  Town" come out as one underscore in the saved name.
		Assert.Contains("town: My_Town ", screen);
		// The first town of the first player is saved as P0_B0; Job 6 shows the next one as P0_B1.
		Assert.True(File.Exists(Data("builds/P0_B0.twb")));
	}

	// Job 4
	[Fact]
	public void TownRowOpensItsDisplayAndBackReturns()
	{
		Begin();
		CreateTown("Hill");
		ExitBuilder();
		Run("row Hill", "wait 0.2");
		string screen = Show();
		Assert.Contains("panels: m_panelBuildDisplay\n", screen);
		Assert.Contains("label m_labelBuildDisplayLayout: Hill\n", screen);
		// A town made here and never uploaded shows no votes label.
		Assert.DoesNotContain("m_labelBuildDisplayVotes", screen);
		Assert.Equal(640, Menu.m_textureBuildDisplayScreenshot.mainTexture.width);
		// For a local town, Play, Delete and Upload are enabled and Download and Vote are not, in
		// that order.
		Assert.Equal(new[] { true, true, true, false, false }, new[] { Menu.m_btnBuildDisplayPlay, Menu.m_btnBuildDisplayDelete,
			Menu.m_btnBuildDisplayUpload, Menu.m_btnBuildDisplayDownload, Menu.m_btnBuildDisplayVote }.Select(b => b.isEnabled));
		Run("click m_btnBuildDisplayBack", "wait 0.2");
		Assert.Contains("list m_scrollViewBuildGrid: Hill", Show());
	}

	// Job 5
	[Fact]
	public void PlayLoadsTheSavedTownThroughTheLoadingScene()
	{
		Begin();
		CreateTown("Rails");
		// The two taps lay a track, giving the 2 points checked later. Then a Tree is chosen from
		// the Trees catalogue and placed by a tap, and Home, Save writes it before leaving.
		Run("tap 300 200", "tap 724 200", "click m_btnHeaderObjects", "click m_btnObjectControlsAdd", "row Trees", "row Tree", "wait 0.2",
			"tap 512 384", "wait 0.5", "click m_btnHeaderHome", "click m_btnHomeSave", "wait 0.5");
		Assert.Contains("object Tree(Clone)", Show());
		ExitBuilder();
		Run("row Rails", "click m_btnBuildDisplayPlay");
		// Checked right after the click: Play goes through the loading scene before the Game scene
		// opens.
		Assert.Equal(Scenes.LoadingScene, Application.loadedLevelName);
		Enter(Scenes.Game);
		string screen = Show();
		Assert.Contains("object Tree(Clone)", screen);
		Assert.Contains("track: 2 points", screen);
	}

	// Job 6
	[Fact]
	public void DeleteTownsFromRowAndDisplayButOnlyTheLocalCopyOfOnlineOnes()
	{
		// Town 52 is one of the default towns that the first start downloads, so it arrives
		// locally as builds/52.twb.
		ServerTown(52, TreeSave);
		Begin();
		WaitFor(() => File.Exists(Data("builds/52.twb")));
		CreateTown("A");
		ExitBuilder();
		CreateTown("B");
		ExitBuilder();
		// btn2 on town A's row asks to delete it by name.
		Run("row A btn2");
		Assert.Contains("label m_label: Delete Town \"A\"?\n", Show());
		Run("click m_btnCheckYes", "wait 0.2");
		// A was made first, so its file is P0_B0; B's is P0_B1.
		Assert.False(File.Exists(Data("builds/P0_B0.twb")));
		// The display's own Delete button goes through the same confirmation.
		Run("row B", "click m_btnBuildDisplayDelete", "click m_btnCheckYes", "wait 0.2");
		Assert.False(File.Exists(Data("builds/P0_B1.twb")));
		// Only the downloaded default town is left, listed under its saved name and vote count.
		Assert.Contains("list m_scrollViewBuildGrid: Train_Town_#1 (99+ votes)\n", Show());
		Run("click m_btnBuildOnline", "click m_btnBuildOnlineDownloaded", "wait 0.2", "row Train_Town_#1 btn2");
		Assert.Contains("label m_label: Delete local copy of online Town \"Train_Town_#1\"?\n", Show());
		Run("click m_btnCheckYes", "wait 0.2");
		// Deleting an online town removes only the local copy; the server's file for 52 stays.
		Assert.False(File.Exists(Data("builds/52.twb")));
		Assert.True(File.Exists(Path.Combine(m_server.DataFolder, "layouts/52/52.twb")));
		Assert.DoesNotContain("Train_Town_#1", Show());
	}

	// Job 11
	[Fact]
	public void OptionsSlidersSetAndKeepTheVolumes()
	{
		Begin();
		Run("click m_btnOptions", "slide m_sliderMusic 0.25", "slide m_sliderSoundFX 0.5");
		// The sliders set the volumes right away, before any restart.
		Assert.Equal(new[] { 0.25f, 0.5f }, new[] { SoundManager.Instance.GetMusicVolume(), SoundManager.Instance.GetSoundFXVolume() });
		Restart();
		Run("click m_btnOptions");
		string screen = Show();
		Assert.Contains("slider m_sliderMusic: 0.25\n", screen);
		Assert.Contains("slider m_sliderSoundFX: 0.5\n", screen);
		// After the restart, the saved music volume is applied to the music source itself, not
		// only to the slider.
		Assert.Equal(0.25f, SoundManager.Instance.m_musicSource.volume);
		Run("click m_btnOptionsBack", "wait 0.2");
		Assert.Contains("panels: m_panelCreate\n", Show());
	}

	// Job 12
	[Fact]
	public void RatePromptAfterEnoughStartsAndYesUnlocksTheReward()
	{
		Begin();
		// Begin is start 1. Each pass checks that the prompt is absent, then restarts, reaching
		// the start named by the loop variable. So the prompt is absent on starts 1 to 3 and first
		// expected on start 4.
		for (int start = 2; start <= 4; start++)
		{
			Assert.DoesNotContain("m_panelRateApp", Show());
			Restart();
		}
		Assert.Contains("label m_label: Enjoying the game? Rate it and get the Castle for free!\n", Show());
		// The wait gives the reward time to unlock before the notice is read.
		Run("click m_btnCheckYes", "wait 1.2");
		Assert.Contains("notification: Castle unlocked!\n", Show());
		CreateTown("R");
		Run("click m_btnHeaderObjects", "click m_btnObjectControlsAdd", "row Buildings", "wait 0.2");
		string screen = Show();
		// The Castle no longer carries a lock marker once unlocked by the rate reward.
		Assert.Contains("list m_scrollViewItemsGrid: Farm | Sawmill | Castle\n", screen);
		ExitBuilder();
		// Back on the menu, the rate prompt does not come back.
		Assert.DoesNotContain("m_panelRateApp", Show());
	}

	// Job 13: a locked catalogue item, its pack's purchase panel
	[Fact]
	public void LockedItemShowsItsPriceAndItsPackIsBoughtWithCoinsNotWithAnUnpaidStore()
	{
		Begin();
		CreateTown("Shop");
		Run("click m_btnHeaderObjects", "click m_btnObjectControlsAdd", "row Buildings", "wait 0.2");
		// A locked item shows its own unlock price, 1,500 coins for the Castle.
		Assert.Contains("list m_scrollViewItemsGrid: Farm | Sawmill | Castle [locked 1,500 coins]\n", Show());
		Run("row Castle", "click m_btnTryObjectBuy", "wait 0.2");
		string screen = Show();
		Assert.Contains("PanelPurchasePack1", screen);
		Assert.Contains("label m_labelVCAmount: Unlock with coins: 5,000\n", screen);
		// The store does not approve purchases by default, so paying for the pack fails with a
		// notice.
		Run("click m_btnPurchase");
		Assert.Contains("notification: The purchase of Pack 1 was not completed.\n", Show());
		// With too few coins, buying with coins is refused and the Castle stays locked.
		Run("click m_btnBuyWithVC", "wait 0.2");
		screen = Show();
		Assert.Contains("notification: You need 5,000 coins to unlock the Pack 1\n", screen);
		Assert.Contains("Castle [locked 1,500 coins]", screen);

		// The returned number is used as the balance after buying coins. Unlocking the pack must
		// take exactly 5,000 from it.
		int coins = BuyCoins(Purchasable.PackID.VC_PACK_3);
		Run("row Castle", "click m_btnTryObjectBuy", "click m_btnBuyWithVC", "wait 0.2");
		screen = Show();
		Assert.Contains("notification: Pack 1 purchased!\n", screen);
		Assert.Contains("coins: " + (coins - 5000) + "\n", screen);
		Assert.Contains("list m_scrollViewItemsGrid: Farm | Sawmill | Castle\n", screen);
		// The program starts again on the same data: the pack is still owned.
		Restart();
		Run("row Shop", "click m_btnBuildDisplayPlay");
		Enter(Scenes.Game);
		Run("click m_btnVehicleDifVehicle", "click m_btnHeaderObjects", "click m_btnObjectControlsAdd", "row Buildings", "wait 0.2");
		Assert.Contains("list m_scrollViewItemsGrid: Farm | Sawmill | Castle\n", Show());
	}

	// Job 13: the coin shop
	[Fact]
	public void CoinShopSendsPacksToTheStoreAndTheFreePackToAds()
	{
		Begin();
		// The menu hides its coin button in Awake; the shop opens through it once it is shown.
		Menu.m_btnCoins.gameObject.SetActive(true);
		Run("click m_btnCoins", "wait 0.2");
		string screen = Show();
		Assert.Contains("m_panelCoins", screen);
		Assert.Contains("label m_labelName: 1,000 Coins\n", screen);
		Assert.Contains("label m_labelName: Free Coins\n", screen);
		// A slash path picks the buy button inside that pack's entry.
		Run("click VC_PACK_1/m_btnBuy");
		Assert.Contains("notification: The purchase of 1,000 Coins was not completed.\n", Show());
		Run("click VC_PACK_FREE/m_btnBuy");
		Assert.Contains("notification: No free coin offers are available right now.\n", Show());
		Run("click m_btnClose", "wait 0.2");
		screen = Show();
		// Closing the shop first offers a free-coins video instead of closing outright.
		Assert.Contains("label m_labelFreeCoins: Close the shop? Watch a video for FREE coins!\n", screen);
		Assert.DoesNotContain("1,000 Coins", screen);
		Run("click m_btnWatchVideoFreeCoins");
		Assert.Contains("notification: No videos are available right now.\n", Show());
		Run("click m_btnCloseFreeCoins", "wait 0.2");
		Assert.DoesNotContain("m_panelCoins", Show());

		// Approval is switched on only for this purchase. The finally block turns it off even if
		// the command throws, so it never outlasts this block.
		StoreService.ApprovePurchasesForTest(true);
		try
		{
			Run("click m_btnCoins", "wait 0.2", "click VC_PACK_2/m_btnBuy");
		}
		finally
		{
			StoreService.ApprovePurchasesForTest(false);
		}
		screen = Show();
		// Coin pack 2 gives 3,000 coins, and the balance label shows 3,000 after the approved
		// purchase.
		Assert.Contains("label m_labelName: 3,000 Coins\n", screen);
		Assert.Contains("label m_labelCoins: 3,000\n", screen);
	}

	// Job 15
	[Fact]
	public void ExitQuitsTheProgram()
	{
		Begin();
		Run("click m_btnExit");
		// Exit only sets the simulation's quit flag, which is read here.
		Assert.True(Simulation.QuitRequested);
	}
}
