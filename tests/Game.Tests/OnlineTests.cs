// The online-town jobs (JOBS.md 7-10, 14) against the in-process game server.
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

public class OnlineTests : MenuTest
{
	// Job 7
	[Fact]
	public void ListingsSearchDownloadedFilterAndNothingOffline()
	{
		// Alpha's id is kept so the server's vote script can give it 5 votes directly, which gives
		// the listing a vote order to check.
		int alpha = Upload("other-device", "Alpha", "1.0");
		Upload("other-device", "Beta", "1.0");
		Upload("other-device", "Elm", "1.0");
		using (HttpClient http = new HttpClient())
			http.PostAsync(m_server.Url + "scripts/layout_vote.php", new FormUrlEncodedContent(new Dictionary<string, string> { ["id"] = alpha.ToString(), ["votes"] = "5" })).Wait();
		ServerTown(52, TreeSave);
		ServerTown(50, TreeSave);
		Begin();
		WaitFor(() => File.Exists(Data("builds/50.twb")) && File.Exists(Data("builds/52.twb")));
		Run("click m_btnDrive", "click m_btnBuildOnline");
		// In the vote order, Alpha with 5 votes leads.
		WaitScreen("list m_scrollViewBuildOnlineGrid: Alpha (5 votes) | Elm (0 votes) | Beta (0 votes)\n");
		// The search "A" keeps Beta too, so matching ignores case; Elm has no a and drops out.
		Run("type m_inputFieldBuildOnlineSearch A", "click m_btnSearchBuildOnline"); // in the listing's order
		WaitScreen("list m_scrollViewBuildOnlineGrid: Alpha (5 votes) | Beta (0 votes)\n");
		Run("click m_btnBuildOnlineListNewest");
		// Newest first is the reverse of upload order: Elm, Beta, Alpha.
		WaitScreen("list m_scrollViewBuildOnlineGrid: Elm (0 votes) | Beta (0 votes) | Alpha (5 votes)\n");

		Run("click m_btnBuildOnlineDownloaded", "wait 0.2", "click m_btnBuildOnlineDownloaded", "wait 0.2"); // listed anew, not twice
		// The pattern accepts the two default towns in either order. The (?!\1) lookahead forbids
		// the same name appearing twice.
		string downloaded = @"list m_scrollViewBuildLocalGrid: (Spiral|Train_Town_#1) \(99\+ votes\) \| (?!\1)(Spiral|Train_Town_#1) \(99\+ votes\)\n";
		Assert.Matches(downloaded, Show());
		// Lower-case "train" finds Train_Town_#1, so the local search also ignores case.
		Run("type m_inputFieldBuildLocalSearch train", "click m_btnSearchBuildLocal", "wait 0.2");
		Assert.Contains("list m_scrollViewBuildLocalGrid: Train_Town_#1 (99+ votes)\n", Show());
		// An empty search brings back the full downloaded list.
		Run("type m_inputFieldBuildLocalSearch ", "click m_btnSearchBuildLocal", "wait 0.2");
		Assert.Matches(downloaded, Show());

		// While offline, the not-downloaded tab shows no online list at all.
		Run("offline", "click m_btnBuildOnlineNotDownloaded", "wait 0.5");
		Assert.DoesNotContain("list m_scrollViewBuildOnlineGrid", Show());
	}

	// Job 8
	[Fact]
	public void DownloadStoresTheTownAndItsScreenshotAndItPlays()
	{
		int id = Upload("other-device", "Meadow", "1.0");
		// Future is uploaded with version 2.0, which this app refuses with an update notice.
		Upload("other-device", "Future", "2.0");
		Begin();
		Run("click m_btnDrive", "click m_btnBuildOnline");
		WaitScreen("Meadow (0 votes)");
		Run("row Future", "click m_btnBuildDisplayDownload", "click m_btnCheckYes", "wait 0.2");
		Assert.Contains("notification: Application update required to download Town \"Future\"\n", Show());
		Run("click m_btnBuildDisplayBack");
		WaitScreen("Meadow (0 votes)");
		// Going offline before the download opens a check panel that carries only the connection
		// message.
		Run("row Meadow", "offline", "click m_btnBuildDisplayDownload");
		Assert.Contains("label m_label: An internet connection is needed to perform this action.\n", Show());
		// Run returns its report text, which shows the Yes button is not active in that panel.
		Assert.Contains("(no active object m_btnCheckYes)", Run("click m_btnCheckYes"));
		Assert.False(Menu.m_btnBuildDisplayPlay.isEnabled);

		Run("click m_btnCheckNo", "online", "click m_btnBuildDisplayDownload", "click m_btnCheckYes");
		WaitFor(() => File.Exists(Data("builds/" + id + ".twb")));
		Assert.Contains("notification: Application update required to download Town \"Future\"\n", Show()); // a priority notice stays its time
		WaitScreen("notification: Town download successful\n"); // then the waiting one shows
		Assert.True(Menu.m_btnBuildDisplayPlay.isEnabled);
		Assert.True(File.Exists(Data("builds/" + id + ".twb")));
		Assert.True(File.Exists(Data("screenshots/" + id + ".png")));
		// No other town file was written, so the refused Future left nothing behind.
		Assert.False(Directory.GetFiles(Data("builds"), "*.twb").Any(f => !f.EndsWith(id + ".twb")));

		Run("click m_btnBuildDisplayBack");
		WaitScreen("Meadow (0 votes)");
		Run("click m_btnBuildOnlineDownloaded", "wait 0.2");
		Assert.Contains("list m_scrollViewBuildLocalGrid: Meadow (0 votes)\n", Show());
		Run("row Meadow"); // its display downloads the screenshot again
		WaitFor(() => File.Exists(Data("screenshots/" + id + ".png")));
		byte[] screenshot = File.ReadAllBytes(Data("screenshots/" + id + ".png"));
		Run("click m_btnBuildDisplayPlay");
		Enter(Scenes.Game);
		Assert.Contains("object Tree(Clone) pos (5, 0, 5)", Show());
		// Playing it writes no local save and keeps the downloaded screenshot.
		Assert.Equal(new[] { id + ".twb" }, Directory.GetFiles(Data("builds"), "*.twb").Select(Path.GetFileName));
		Assert.Equal(screenshot, File.ReadAllBytes(Data("screenshots/" + id + ".png")));
	}

	// Job 9
	[Fact]
	public void UploadSharesATownOfThisDeviceButNotADownloadedOne()
	{
		ServerTown(52, TreeSave);
		Begin();
		CreateTown("Mine");
		ExitBuilder();
		Run("row Mine", "click m_btnBuildDisplayUpload");
		Assert.Contains("label m_label: Upload your Town \"Mine\" to share with others?\n", Show());
		Run("click m_btnCheckYes");
		WaitScreen("notification: Town upload successful\n");
		// Town 52 is served from files only, so the single entry expected in m_server.Towns is the
		// upload.
		GameServerTown town = Assert.Single(m_server.Towns);
		// The upload carries this device's id, test-device.
		Assert.Equal(new[] { "Mine", "test-device" }, new[] { town.name, town.user_id });
		Assert.True(File.Exists(Path.Combine(m_server.DataFolder, "layouts", town.id.ToString(), town.id + ".png")));
		Run("click m_btnBuildDisplayBack", "wait 0.2", "row Mine", "wait 0.2");
		// Once uploaded, the display shows a votes label, starting at 0.
		Assert.Contains("label m_labelBuildDisplayVotes: 0\n", Show());
		Run("click m_btnBuildDisplayBack", "click m_btnBuildOnline");
		WaitScreen("list m_scrollViewBuildOnlineGrid: Mine (0 votes)\n");

		Run("click m_btnBuildOnlineDownloaded", "wait 0.2", "row Train_Town_#1", "wait 0.2");
		// For a downloaded town made on another device, Upload is disabled, no confirmation opens,
		// and the server count stays at one.
		Assert.Contains("(m_btnBuildDisplayUpload is disabled)", Run("click m_btnBuildDisplayUpload"));
		Assert.DoesNotContain("PanelMainMenuCheck", Show());
		Assert.Single(m_server.Towns);
	}

	// Job 10
	[Fact]
	public void VoteRaisesTheVotesOnceOnScreenAndOnTheServer()
	{
		int id = Upload("other-device", "Meadow", "1.0");
		Begin();
		// Each vote is set to add 3, on the instance that is running after Begin.
		ConstantObj.Instance.m_voteToIncBy = 3;
		Run("click m_btnDrive", "click m_btnBuildOnline");
		WaitScreen("Meadow (0 votes)");
		Run("row Meadow", "click m_btnBuildDisplayVote");
		Assert.Contains("label m_labelBuildDisplayVotes: 3\n", Show());
		// The vote is recorded for this id only after the server call; the server count is read
		// after that.
		WaitFor(() => ConstantObj.Instance.HasVotedOnLayout(id));
		Assert.Equal(3, m_server.Towns[0].votes);
		Assert.Contains("(m_btnBuildDisplayVote is disabled)", Run("click m_btnBuildDisplayVote"));
		Run("click m_btnBuildDisplayBack");
		WaitScreen("Meadow (3 votes)");
		Run("row Meadow");
		// Reopening the town keeps Vote disabled, and the server count stays at 3.
		Assert.Contains("(m_btnBuildDisplayVote is disabled)", Run("click m_btnBuildDisplayVote"));
		Assert.Equal(3, m_server.Towns[0].votes);
	}

	// Job 14
	[Fact]
	public void FirstStartDownloadsTheDefaultTownsOnceSkippingMissingOnes()
	{
		ServerTown(52, TreeSave);
		Begin();
		// Only town 52 exists on the server. The other defaults fail with 404, and the wait needs
		// at least eight such log lines.
		WaitFor(() => File.Exists(Data("screenshots/52.png")) && Simulation.Log.Count(l => l.Contains("404")) >= 8);
		Assert.Equal(new[] { "52.twb" }, Directory.GetFiles(Data("builds"), "*.twb").Select(Path.GetFileName));
		// Alongside the town file, the download writes its details as builds/online/52.json.
		Assert.Equal(new[] { "52.json" }, Directory.GetFiles(Data("builds/online")).Select(Path.GetFileName));

		File.Delete(Data("builds/52.twb"));
		Restart();
		// The real-time sleep gives any download the restart starts time to finish; the file must
		// still not come back.
		Thread.Sleep(300);
		Run("wait 0.5");
		Assert.False(File.Exists(Data("builds/52.twb")));
	}
}
