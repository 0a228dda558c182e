// The builder's jobs about saving, loading and starting again (JOBS.md 24, 27, 29, 30, 31), run as the player runs them.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class HomeTests : BuilderTest
{
	/// <summary>
	/// Single throws if the builds folder holds no .twb file or several, so each use also checks
	/// that exactly one save exists.
	/// </summary>
	string SaveFile => Directory.GetFiles(Path.Combine(m_data, "builds"), "*.twb").Single();

	/// <summary>A tried Castle and a Tree placed, saved on exit; back on the menu.</summary>
	void SaveTownWithCastleAndTree()
	{
		// The Castle at 400, 384 is only tried, so the saved town holds an unowned object at about
		// -7.6 m beside an owned Tree at (600 - 512) / 14.8 ≈ 5.95 m.
		OpenBuilder();
		Do("click m_btnHeaderObjects|click m_btnObjectControlsAdd|row Buildings|row Castle|click m_btnTryObjectYes|tap 400 384|wait 0.5");
		Place("Trees", "Tree", 600, 384);
		// Yes on the exit prompt writes the save before the menu returns; callers reopen the town
		// with row Town.
		Do("click m_btnHeaderHome|click m_btnHomeExit|click m_btnSaveOnExitYes|wait 1");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void Job24_HomeSaveRestartRestoreOptionsResumeAndExitAskingToSave()
	{
		OpenBuilder();
		Do("click m_btnHeaderObjects|click m_btnObjectControlsRandomScale|click m_btnObjectControlsRandomRotate");
		Place("Buildings", "Farm", 512, 384);
		// A save and a screenshot already exist at this point; deleting both shows that Save alone
		// writes them again.
		string shot = Directory.GetFiles(Path.Combine(m_data, "screenshots")).Single();
		File.Delete(SaveFile);
		File.Delete(shot);
		Do("click m_btnHeaderHome|click m_btnHomeSave");
		Assert.Equal("Save Complete", GameController.Instance.m_panelSaving.m_label.text);
		Assert.Contains("Objects/Farm", File.ReadAllText(SaveFile));
		Assert.True(File.Exists(shot));
		Do("click m_btnHeaderObjects");
		Place("Rocks", "Rock", 300, 384);
		// Restart empties the town. Restore then brings back only the saved Farm, at rotY 0 and
		// scale 1 because the random toggles are off.
		Do("click m_btnHeaderHome|click m_btnHomeDelete|click m_btnRestartYes|wait 1");
		Assert.DoesNotContain("object ", Show()); // emptied
		Do("click m_btnHeaderHome|click m_btnHomeRestore|click m_btnSaveOnRestoreYes|wait 1");
		string s = Show();
		Assert.Equal(new[] { "object Farm(Clone) pos (0, 0, 0) rotY 0 scale 1 screen (512, 384)" }, s.Split('\n').Where(l => l.StartsWith("object ")));
		Do("click m_btnVehicleDifVehicle|click m_btnHeaderHome|click m_btnHomeOptions");
		s = Show();
		Assert.Contains("m_panelOptions", s);
		Assert.Contains("slider m_sliderMusic: 1", s);
		Do("click m_btnOptionsClose|click m_btnHeaderHome|click m_btnHomeResume");
		Assert.Contains("builder: panel HEADER", Show());
		Do("click m_btnHeaderObjects");
		Place("Rocks", "Rock", 300, 384);
		// Exiting with unsaved changes asks to save. No leaves the file without the Rock; the
		// later round ends with Yes and writes it.
		Do("click m_btnHeaderHome|click m_btnHomeExit");
		Assert.Contains("m_panelSaveOnExit", Show());
		Do("click m_btnSaveOnExitNo|wait 1");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.DoesNotContain("Objects/Rock", File.ReadAllText(SaveFile));
		Do("row Town|click m_btnBuildDisplayPlay|wait 1.5|click m_btnVehicleDifVehicle|click m_btnHeaderObjects");
		Place("Rocks", "Rock", 300, 384);
		Do("click m_btnHeaderHome|click m_btnHomeExit|click m_btnSaveOnExitYes|wait 1");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Contains("Objects/Rock", File.ReadAllText(SaveFile));
	}

	[Fact]
	public void Job27_TutorialForANewTownOfAReturningPlayerUntilItsGoalsAreMet()
	{
		OpenBuilder();
		Assert.DoesNotContain("m_panelTutorial", Show()); // a brand new player gets none
		Do("click m_btnHeaderHome|click m_btnHomeExit|click m_btnSaveOnExitNo|wait 1");
		// The log is checked here because Simulation.Reset clears it, and the check in Dispose
		// would then see only what follows.
		Assert.DoesNotContain(Simulation.Log, l => l.StartsWith("Exception"));
		Simulation.Reset(); // the program starts again: the player returns
		StartMenu();
		WaitFor(() => ServerData.Instance.m_serverDataRetrieved);
		// The same data folder keeps the player, so Create goes straight to naming a town, and
		// this second town opens with the tutorial.
		Do("wait 0.5|click m_btnCreate|type m_inputFieldBuildName Second|click m_btnCreateBuild|wait 2");
		string s = Show();
		Assert.Contains("m_panelTutorial", s);
		Assert.Contains("label m_labelTutorial: Tap the ground to lay track. Lay at least 30 meters.", s);
		// The Loop's roughly 110 m meets the 30 m goal and moves the tutorial on to vehicles.
		Do(Loop + "|wait 0.2");
		Assert.Contains("label m_labelTutorial: Now open Vehicles and pick one to put it on your track.", Show());
		Do("click m_btnHeaderVehicles|row Steam Engine|wait 0.5");
		s = Show();
		Assert.DoesNotContain("m_panelTutorial", s); // ended
		Assert.Contains("m_panelHelp", s);
	}

	[Fact]
	public void Job29_UnownedObjectsOfALoadedTownBlowUpAfterTheLockTimer()
	{
		SaveTownWithCastleAndTree();
		// A short countdown: its length (a remote setting) is not what this test is about.
		ServerData.Instance.m_lockObjectTimerMin = ServerData.Instance.m_lockObjectTimerMax = 2;
		// With min and max both 2, the countdown is fixed: nothing has blown up 1.5 s after Play,
		// and after 3 s the Castle has.
		Do("row Town|click m_btnBuildDisplayPlay|wait 1.5");
		string s = Show();
		Assert.DoesNotContain("[blown up]", s);
		Assert.DoesNotContain("notification:", s);
		Do("wait 1.5");
		s = Show();
		Assert.Contains("notification: Objects you don't own have been blown up.", s);
		Assert.Matches(@"object Castle\(Clone\) .* \[blown up\]", s);
		Assert.Matches(@"object Tree\(Clone\) .*screen \(600, 384\)\n", s); // owned: stays
		// Buying its pack with coins brings the Castle back.
		int coins = BuyCoins(Purchasable.PackID.VC_PACK_3);
		Do("click m_btnVehicleDifVehicle|click m_btnHeaderObjects|click m_btnObjectControlsAdd|row Buildings|row Castle|click m_btnTryObjectBuy|click m_btnBuyWithVC|wait 1.5");
		s = Show();
		Assert.Contains("notification: Pack 1 purchased!", s);
		Assert.Contains("coins: " + (coins - 5000) + "\n", s);
		Assert.Matches(@"object Castle\(Clone\) .*screen \(400, 384\)\n", s);
	}

	[Fact]
	public void Job30_LoadingSceneWaitsItsDelayThenLoadsTheSaveOrOpensTheNewTown()
	{
		SaveTownWithCastleAndTree();
		// 0.3 s after Play the Loading scene is showing; by 0.6 s the Game scene has loaded the
		// save, with the Castle near -7.58 m and the Tree at 5.95 m.
		Do("row Town|click m_btnBuildDisplayPlay|wait 0.3");
		string s = Show();
		Assert.StartsWith("scene: Loading", s);
		Assert.Contains("label m_labelLoading: Loading...", s);
		Do("wait 0.3");
		s = Show();
		Assert.StartsWith("scene: Game", s);
		Assert.Matches(@"object Castle\(Clone\) pos \(-7\.58, 0, 0\)", s);
		Assert.Matches(@"object Tree\(Clone\) pos \(5\.95, 0, 0\)", s);
		// A new town also goes through Loading, then opens empty under its own name.
		Do("click m_btnHeaderHome|click m_btnHomeExit|click m_btnSaveOnExitNo|wait 1|click m_btnCreate|type m_inputFieldBuildName Second|click m_btnCreateBuild|wait 0.3");
		Assert.StartsWith("scene: Loading", Show()); // a new town goes through it too
		Do("wait 0.3");
		s = Show();
		Assert.StartsWith("scene: Game", s);
		Assert.Contains("town: Second", s);
		Assert.DoesNotContain("object ", s);
	}

	[Fact]
	public void Job31_LoadSaveManagerSavesASnapshotAndLoadsTheSelectedOne()
	{
		OpenBuilder();
		Do("click m_btnHeaderObjects");
		Place("Trees", "Tree", 300, 384);
		// Two saves in a row make two snapshots; the pattern takes the first of the names listed
		// after 'of:'.
		Do("click m_saveBtn|click m_saveBtn"); // two snapshots at once
		string name = Regex.Match(Show(), @"choice m_saveGameList: .*   of: (.+) \| .+\n").Groups[1].Value;
		Assert.NotEmpty(name);
		Place("Rocks", "Rock", 600, 384);
		// Loading the chosen snapshot replaces the town: one Tree at (300 - 512) / 14.8 ≈ -14.3 m
		// and no Rock, and the snapshot stays listed.
		Do("type m_saveGameList " + name + "|click m_loadBtn|wait 1");
		string s = Show();
		Assert.Single(Positions(s, "Tree")); // only the selected one was loaded
		Assert.Matches(@"object Tree\(Clone\) pos \(-14\.34, 0, 0\)", s);
		Assert.DoesNotContain("Rock", s);
		Assert.Contains("of: " + name + " | ", s); // still listed
	}
}
