// One test per builder job of JOBS.md (16-23, 25, 26, 28 here; the others in HomeTests.cs), run as the player runs
// it: the menu makes a player and a town, the builder opens, the player's commands drive it. The build camera looks
// straight down: screen (512, 384) is the ground's centre, about 14.8 pixels a meter, screen y grows with world z.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the builder tests: it has GameTest start a game server, and adds Place, which turns
/// catalogue clicks into one command string, and Positions, which reads world positions back out of
/// the show text.
/// </summary>
public abstract class BuilderTest : GameTest
{
	/// <summary>
	/// true has GameTest start a game server on the port it picked, so the menu's and builder's
	/// requests reach a listener instead of failing as they would if the server were down.
	/// </summary>
	protected BuilderTest() : base(true) { }

	/// <summary>With the object controls open: the catalogue's category and item, a tap on the ground.</summary>
	protected void Place(string a_category, string a_item, int a_x, int a_y) =>
		Do("click m_btnObjectControlsAdd|row " + a_category + "|row " + a_item + "|tap " + a_x + " " + a_y + "|wait 0.5");

	/// <summary>World positions of the shown objects (or vehicles) whose name starts with a_name, in screen order.</summary>
	protected static List<Vector3> Positions(string a_screen, string a_name) =>
		Regex.Matches(a_screen, "(?:object|vehicle) " + Regex.Escape(a_name) + @"\S* pos \(([-\d.]+), ([-\d.]+), ([-\d.]+)\)")
			.Select(m => new Vector3(F(m.Groups[1].Value), F(m.Groups[2].Value), F(m.Groups[3].Value))).ToList();

	/// <summary>
	/// Parses with the invariant culture, so '6.77' from a show line reads as 6.77 even where the
	/// machine's locale writes decimals with a comma.
	/// </summary>
	static float F(string a_s) => float.Parse(a_s, CultureInfo.InvariantCulture);
}

/// <summary>
/// Each test opens a fresh builder and drives it only through command strings; screen figures
/// convert from (512, 384), e.g. screen x 700 is (700 - 512) / 14.8 ≈ 12.7 m.
/// </summary>
public class BuilderTests : BuilderTest
{
	[Fact]
	public void Job16_TrackAddDragInsertMoveDeleteCloseAndTooShortErrors()
	{
		OpenBuilder();
		Do("click m_btnHeaderVehicles");
		Assert.Contains("notification: Need track to use the Vehicle options", Show());
		// Two points 30 px apart make about 2 m of track, far short of 30 m, so the refusal now
		// names the length.
		Do("tap 500 384|tap 530 384|click m_btnHeaderVehicles");
		Assert.Contains("notification: Need 30 meters of track to use the Vehicle options", Show());
		// The drag starts where no point is, so a new point is added and follows the drag to 724,
		// 260: x (724 - 512) / 14.8 ≈ 14.3 and z (260 - 384) / 14.8 ≈ -8.4, the 14. and -8. the
		// pattern checks.
		Do("click m_btnHeaderTrack|wait 0.2|tap 300 200|drag 724 200 724 260");
		string s = Show();
		Assert.Contains("track: 4 points", s);
		Assert.Matches(@"point \(14\.\d+, [\d.]+, -8\.\d+\) screen \(72\d, 2[56]\d\)", s); // the newest point went with the drag
		float length = GameController.Instance.mSpline.Length;
		// The inserted point's z is (150 - 384) / 14.8 ≈ -15.8, and the listing must show it right
		// after the point at screen (300, 200), not at the end.
		Do("click m_btnTrackInsert|wait 0.2|tap 512 150|wait 0.2");
		s = Show();
		Assert.Contains("track: 5 points", s);
		Assert.Matches(@"screen \(300, 200\)\n  point \(0, [\d.]+, -15\.\d+\) screen \(512, 150\)", s); // between its neighbours
		Assert.True(GameController.Instance.mSpline.Length > length);
		// Dragging the point at 300, 200 down 100 px gives about (-14.3, -5.7) m; it keeps its
		// place in the order, right after the point at screen (530, 384).
		Do("click m_btnTrackMove|wait 0.2|drag 300 200 300 300|wait 0.2");
		Assert.Matches(@"screen \(530, 384\)\n  point \(-14\.\d+, [\d.]+, -5\.\d+\) screen \(29\d, 29\d\)", Show());
		// The tap is 5 px from the point at 500 and 25 px from the one at 530, so the nearer point
		// is the one deleted.
		Do("click m_btnTrackDelete|tap 505 384|wait 0.5");
		s = Show();
		Assert.Contains("track: 4 points", s);
		Assert.DoesNotContain("screen (500, 384)", s); // the nearest point went
		// Close Spline toggles: the first click closes the track and the second opens it again.
		Do("click m_btnTrackCloseSpline");
		Assert.Contains(", closed", Show());
		Do("click m_btnTrackCloseSpline");
		Assert.Contains(", open", Show());
		// Deletes the inserted point and the moved one, now near 296, 298, leaving the points at
		// 530, 384 and 724, 260.
		Do("click m_btnTrackDelete|tap 512 150|wait 0.5|tap 296 298|wait 0.5");
		Assert.Contains("track: 2 points", Show());
		Do("tap 728 258|wait 0.5");
		Assert.Contains("track: 0 points", Show()); // a lone point makes no segment and goes too
	}

	[Fact]
	public void Job17_ObjectsCatalogueRandomToggleStackPickerAndPickerRefusesUnowned()
	{
		OpenBuilder();
		Do("click m_btnHeaderObjects|click m_btnObjectControlsAdd");
		Assert.Contains("list m_scrollViewItemsGrid: Trees | Rocks | Roads | People | Cars | Buildings", Show());
		Do("row Buildings");
		Assert.Contains("list m_scrollViewItemsGrid: Farm | Sawmill | Castle [locked 1,500 coins]", Show());
		// The random toggles are turned off only after the Farm is placed, so the Farm keeps a
		// random pose while the Rock and Tree come out at rotY 0, scale 1. With Stack on, the Rock
		// lands on top of the Farm.
		Do("row Farm|tap 512 384|wait 0.5|click m_btnObjectControlsRandomScale|click m_btnObjectControlsRandomRotate|click m_btnObjectControlsStack");
		Place("Rocks", "Rock", 512, 384);
		Place("Trees", "Tree", 300, 384);
		// The first picker tap takes the Tree at x -14.3. The second drops a copy at (700 - 512) /
		// 14.8 ≈ 12.7; being a copy of a copy, its name gains a second (Clone).
		Do("click m_btnObjectControlsPicker|tap 300 384|tap 700 384|wait 0.5");
		string s = Show();
		Assert.Matches(@"object Farm\(Clone\) pos \(0, 0, 0\) rotY [\d.]+ scale (?!1 )", s); // random rotation and scale by default
		Assert.Matches(@"object Rock\(Clone\) pos \(0, [1-4]\.\d+, 0\) rotY 0 scale 1 ", s); // stacked on the farm, not random
		Assert.Contains("object Tree(Clone)(Clone) pos (12.72, 0, 0) rotY 0 scale 1 ", s); // the picker's copy
		// An object of a pack not owned (a tried Castle, saved and restored) counts down to its blow-up: no picking.
		Do("click m_btnObjectControlsAdd|row Buildings|row Castle|click m_btnTryObjectYes|tap 400 200|wait 0.5");
		// Save followed by Restore reloads the town, leaving the tried Castle as an unowned object
		// on its countdown: the case the picker must refuse.
		Do("click m_btnHeaderHome|click m_btnHomeSave|click m_btnHeaderHome|click m_btnHomeRestore|click m_btnSaveOnRestoreYes|wait 1");
		Do("click m_btnVehicleDifVehicle|click m_btnHeaderObjects|click m_btnObjectControlsPicker|tap 400 200");
		s = Show();
		Assert.Contains("notification: You need to unlock Castle to use the Picker Tool on it", s);
		// The refusal leaves the picker tool active.
		Assert.Equal(GameController.InputStatus.OBJECTS_PICKER, GameController.Instance.GetCurrentInputStatus());
		// An object that spawns its props beside the children it keeps still finishes its setup.
		Scenes.Tree.m_objectToSpawn = Scenes.Rock.gameObject;
		Scenes.Tree.m_objectToSpawnAmount = 1;
		Scenes.Tree.m_clearChildrenOnSpawn = false;
		Place("Trees", "Tree", 600, 300);
		// Finds the one ObjectBase that has a Rock(Clone) child; Single fails if the spawn made
		// none or several.
		ObjectBase tree = Object.FindObjectsOfType(typeof(ObjectBase)).Cast<ObjectBase>().Single(o => o.transform.Find("Rock(Clone)"));
		Assert.True(tree.IsSetup());
	}

	[Fact]
	public void Job18_CameraMovePansAndSkyCameraFollowsVehicle()
	{
		OpenBuilder();
		// The pointer moves 100 px left, so the camera shifts 100 / 14.8 ≈ 6.77 m along +x, at
		// height 45, to keep the same ground point under the pointer.
		Do("click m_btnHeaderCamera|drag 512 384 412 384");
		Assert.Contains("camera WorldCamera at (6.77, 45, 0)", Show()); // the ground point stays under the pointer
		// Two snapshots a second apart: in both, the selected engine sits at the screen centre
		// while its world position changes.
		Do(Loop + "|click m_btnHeaderVehicles|row Steam Engine|wait 1");
		string a = Show();
		Do("wait 1");
		string b = Show();
		Assert.Matches(@"camera SkyCamera at .*\n(.*\n)*vehicle Steam Engine\(Clone\) .* screen \(512, 384\) \[selected\]", a);
		Assert.Matches(@"vehicle Steam Engine\(Clone\) .* screen \(512, 384\) \[selected\]", b);
		Assert.NotEqual(Positions(a, "Steam Engine")[0], Positions(b, "Steam Engine")[0]);
	}

	[Fact]
	public void Job19_EditSelectMoveRotateScaleRaiseGroundCloneDynamicAdvancedDelete()
	{
		OpenBuilder();
		Do("click m_btnHeaderObjects|click m_btnObjectControlsRandomScale|click m_btnObjectControlsRandomRotate");
		Place("Rocks", "Rock", 512, 384);
		// A 100 px drag to the right with Move shifts the Rock (612 - 512) / 14.8 ≈ 6.77 m along
		// x.
		Do("click m_btnObjectControlsSelect|tap 512 384|click m_btnObjectControlsMove|drag 512 384 612 384");
		Assert.Contains("object Rock(Clone) pos (6.77, 0, 0) rotY 0 scale 1 ", Show());
		Do("click m_btnObjectControlsRotate|drag 612 384 812 384"); // from 90 degrees, 25 degrees of drag: one 15-degree snap
		Assert.Contains("object Rock(Clone) pos (6.77, 0, 0) rotY 105 scale 1 ", Show());
		// A 28 px drag with the Scale tool grows the Rock from 1 to 1.14.
		Do("click m_btnObjectControlsScale|drag 612 384 640 384");
		Assert.Contains("rotY 105 scale 1.14 ", Show());
		// Raise acts while the button is held; holding it for one second lifts the Rock to just
		// over 1 m.
		Do("press m_btnObjectControlsRaise|wait 1|release m_btnObjectControlsRaise");
		Assert.Matches(@"object Rock\(Clone\) pos \(6.77, 1\.0\d, 0\)", Show());
		// ToGround and a tap on the Rock bring it back to y 0; Clone then copies its position,
		// rotation and scale.
		Do("click m_btnObjectControlsToGround|tap 612 384|click m_btnObjectControlsClone|wait 0.3");
		Assert.Contains("object Rock(Clone)(Clone) pos (6.77, 0, 0) rotY 105 scale 1.14 ", Show());
		// After cloning, the original stays selected: Dynamic marks it [physics], Raise and Lower
		// are disabled while it is dynamic, and Delete later removes it.
		Do("click m_btnObjectControlsDynamic|wait 0.5");
		string s = Show();
		Assert.Contains("object Rock(Clone) pos (6.77, 0, 0) rotY 105 scale 1.14 screen (612, 384) [physics]", s);
		Assert.Contains("disabled: m_btnObjectControlsRaise, m_btnObjectControlsLower", s);
		Do("click m_btnObjectControlsDynamic|wait 0.5|click m_btnObjectControlsAdvancedOptions");
		s = Show();
		Assert.DoesNotContain("[physics]", s);
		Assert.Contains("label m_labelAdvanced: Advanced options", s);
		Do("click m_btnObjectControlsDelete");
		Assert.Contains("m_panelObjectDelete", Show());
		// Positions matches every name that starts with Rock, so Single counts both the original
		// and the copy.
		s = Do("click m_btnObjectDeleteYes|wait 0.2|show");
		Assert.Single(Positions(s, "Rock"));
		Assert.Contains("object Rock(Clone)(Clone) ", s); // the selected one went
	}

	[Fact]
	public void Job20_RoadsSnapWalkersWanderAndCarsDriveTheRoads()
	{
		OpenBuilder();
		Do("click m_btnHeaderObjects|click m_btnObjectControlsRandomScale|click m_btnObjectControlsRandomRotate");
		Place("People", "Walker", 300, 200); // no road yet: it wanders
		Place("Roads", "Road", 512, 384);
		Place("Roads", "Road", 590, 400);
		// Grabbed 1.4 meters beside the first road's edge, within the selection's sphere of 2: the road under the pointer moves.
		Do("click m_btnObjectControlsSelect|tap 562 400|wait 0.5|click m_btnObjectControlsMove|drag 562 400 580 384|wait 0.5");
		string s = Show();
		Assert.Contains("object Road(Clone) pos (0, 0, 0) rotY 0", s);
		Assert.Contains("object Road(Clone) pos (4, 0, 0) rotY 0", s); // end to end with the first road
		// The Car starts at x (540 - 512) / 14.8 ≈ 1.9 and is sampled once a second, twelve times.
		Place("Cars", "Car", 540, 384);
		Vector3 walker = Positions(Show(), "Walker")[0];
		List<Vector3> car = new List<Vector3>();
		for (int i = 0; i < 12; i++)
		{
			car.Add(Positions(Do("wait 1|show"), "Car")[0]);
		}
		s = Show();
		Assert.NotEqual(walker, Positions(s, "Walker")[0]);
		Assert.All(car, p => { Assert.InRange(p.x, -2.5f, 6.5f); Assert.InRange(p.z, -1f, 1f); }); // on the two roads
		Assert.Contains(car, p => p.x > 3f); // it reached the second road's centre
	}

	[Fact]
	public void Job21_VehiclesSpeedDirectionCamerasCrashAndDelete()
	{
		OpenBuilder();
		Do(Loop + "|click m_btnHeaderObjects|click m_btnObjectControlsRandomScale|click m_btnObjectControlsRandomRotate");
		Place("Rocks", "Rock", 724, 200); // on the track's second point
		Vector3 rock = Positions(Show(), "Rock")[0];
		// Slider 0 stops the train so its parts and buttons can be checked in place.
		Do("click m_btnHeaderVehicles|row Steam Engine|wait 0.5|slide m_sliderVehicleSpeed 0");
		string s = Show();
		Assert.Equal(3, Regex.Matches(s, "\nvehicle ").Count); // the engine and its two wagons
		Assert.Matches(@"vehicle Steam Engine\(Clone\) .* speed 0 .*\[selected\]", s);
		ObjectVehicle engine = GameController.Instance.GetSelectedVehicle();
		// Switch Direction flips Forward; the next line's first click sets it back, which the
		// later Forward check relies on.
		Do("click m_btnVehicleSwitchDir");
		Assert.False(engine.m_followScript.Forward);
		Do("click m_btnVehicleSwitchDir|click m_btnVehicleCamera|wait 0.3");
		Assert.Contains("camera MapCamera", Show());
		Do("click m_btnVehicleCamera|wait 0.3");
		Assert.Contains("camera VehicleCamera", Show());
		Do("click m_btnVehicleSkyCamera|wait 0.3|click m_btnVehicleCamera|wait 0.3"); // the cycle's next, the sky, is shown already
		Assert.Contains("camera MapCamera", Show());
		Assert.Equal("icon_camera_map", GameController.Instance.m_btnVehicleCameraIcon.spriteName);
		// The first Crash click turns crashing off, as CanCrash shows below, so the lap that
		// follows passes the rock untouched.
		Do("click m_btnVehicleCamera|click m_btnVehicleCamera|wait 0.3|click m_btnVehicleNext|wait 0.3|click m_btnVehicleCrash");
		Assert.Contains("camera SkyCamera", Show());
		Assert.True(engine.m_followScript.Forward);
		Assert.False(engine.CanCrash());
		Do("slide m_sliderVehicleSpeed 1|wait 12"); // a whole lap through the rock
		Assert.False(engine.HasCrashed());
		Assert.Equal(rock, Positions(Show(), "Rock")[0]);
		// The second Crash click turns crashing back on; slider 1 shows as speed 12 on the wagons.
		Do("click m_btnVehicleCrash");
		Assert.True(engine.CanCrash());
		Assert.Matches(@"vehicle Wagon\(Clone\) .* speed 12", Show());
		WaitFor(() => engine.HasCrashed()); // the rock derails it and is knocked away
		s = Do("wait 0.5|show");
		Assert.Matches(@"vehicle Steam Engine\(Clone\) .* \[crashed\]", s);
		Assert.Matches(@"object Rock\(Clone\) .* \[physics\]", s);
		Assert.NotEqual(rock, Positions(s, "Rock")[0]);
		Do("wait 10.5");
		Assert.DoesNotContain("vehicle ", Show()); // removed a while after the crash
		Do("click m_btnVehicleAdd|row Steam Engine|wait 0.5|slide m_sliderVehicleSpeed 0|wait 0.2");
		s = Show();
		Vector3 front = Positions(s, "Steam Engine")[0];
		List<Vector3> wagons = Positions(s, "Wagon");
		// The first wagon is the one nearest the engine. Its index into the Wagon list also
		// indexes screens, because both patterns read the same Wagon lines in the same order.
		// Dropping the comma gives the 'x y' form that tap takes.
		int first = wagons.IndexOf(wagons.OrderBy(w => (w - front).sqrMagnitude).First());
		string[] screens = Regex.Matches(s, @"vehicle Wagon\S* .* screen \((\d+, \d+)\)").Select(m => m.Groups[1].Value.Replace(",", "")).ToArray();
		Do("click m_btnVehicleDelete|tap " + screens[first] + "|wait 0.2");
		s = Show();
		Assert.DoesNotContain("vehicle Wagon", s); // the first wagon and the one after it
		Assert.Single(Positions(s, "Steam Engine"));
		// The Delete tool is still active, so a tap at 512, 384 removes the engine as well.
		Do("tap 512 384");
		Assert.DoesNotContain("vehicle ", Show());
	}

	[Fact]
	public void Job22_LockedItemsTryUnlockShortOfCoinsViewPackAndVehicleIncentive()
	{
		OpenBuilder();
		Do("click m_btnHeaderObjects|click m_btnObjectControlsAdd|row Buildings|row Castle");
		string s = Show();
		Assert.Contains("list m_scrollViewItemsGrid: Farm | Sawmill | Castle [locked 1,500 coins]", s);
		// A locked item offers three free tries, and each Try it now uses one.
		Assert.Contains("label m_labelTryObjectYes: Try it now! 3 free tries remain.", s);
		Do("click m_btnTryObjectYes|tap 400 384|wait 0.5");
		Assert.Single(Positions(Show(), "Castle"));
		Do("click m_btnObjectControlsAdd|row Buildings|row Castle");
		Assert.Contains("Try it now! 2 free tries remain.", Show());
		Do("click m_btnTryObjectUnlockWithVC");
		s = Show();
		Assert.Contains("notification: You need 1,500 coins to unlock the Castle", s);
		Assert.Contains("Castle [locked 1,500 coins]", s); // still locked, with its price
		// Row Castle reopens the offer after the failed unlock; the two Yes clicks use the second
		// and third free tries, leaving none.
		Do("row Castle|click m_btnTryObjectYes|click m_btnObjectControlsAdd|row Buildings|row Castle|click m_btnTryObjectYes");
		Do("click m_btnObjectControlsAdd|row Buildings|row Castle");
		Assert.Contains("label m_labelTryObjectYes: Get more tries for 300 coins.", Show()); // the server's price
		Do("click m_btnTryObjectYes");
		Assert.Contains("notification: You need 300 coins to unlock the ", Show());
		// BuyCoins returns the balance after the pack, so the check below can expect exactly 300
		// less once the tries are bought.
		int coins = BuyCoins(Purchasable.PackID.VC_PACK_1);
		Do("click m_btnObjectControlsAdd|row Buildings|row Castle|click m_btnTryObjectYes");
		s = Show();
		Assert.Contains("notification: More Tries purchased!", s);
		Assert.Contains("coins: " + (coins - 300) + "\n", s);
		// Buying tries resets the count to three.
		Do("row Castle");
		Assert.Contains("Try it now! 3 free tries remain.", Show());
		// Buy opens the whole pack's purchase panel, priced in coins, rather than unlocking the
		// single item.
		Do("click m_btnObjectControlsAdd|row Buildings|row Castle|click m_btnTryObjectBuy|wait 0.5");
		s = Show();
		Assert.Contains("PanelPurchasePack1", s);
		Assert.Contains("label m_labelVCAmount: Unlock with coins: 5,000", s);
		Do(Loop + "|click m_btnHeaderVehicles|row Express");
		Assert.Contains("label m_labelTryVehicleUnlockWithVC: Unlock Express with 4,000 coins.", Show());
		Do("click m_btnTryVehicleIncentive|wait 0.3");
		Assert.Contains("notification: No videos are available right now.", Show());
		// Without 4,000 coins the Express stays locked, and no Express is put on the track.
		Do("click m_btnTryVehicleUnlockWithVC");
		s = Show();
		Assert.Contains("notification: You need 4,000 coins to unlock the Express", s);
		Assert.Contains("Express [locked 4,000 coins]", s);
		Assert.Empty(Positions(s, "Express"));
	}

	[Fact]
	public void Job23_WeatherAndNightLights()
	{
		OpenBuilder();
		Do(Loop + "|click m_btnHeaderVehicles|row Steam Engine|wait 0.5");
		Assert.Matches(@"vehicle Steam Engine\(Clone\) .*\[selected\]\n", Show()); // by day: no headlight
		// Each weather button sets its weather while it stays day; DayNight then switches to night
		// and keeps SUN.
		Do("click m_btnVehicleDifVehicle|click m_btnHeaderWeather");
		foreach (string w in new[] { "Rain", "Storm", "Snow", "Sun" })
		{
			Do("click m_btnWeather" + w);
			Assert.Contains("weather: " + w.ToUpperInvariant() + ", DAY", Show());
		}
		Do("click m_btnWeatherDayNight");
		Assert.Contains("weather: SUN, NIGHT", Show());
		Do("click m_btnHeaderObjects");
		// Placed at night, the Farm shows its light and the newly added engine its headlight.
		Place("Buildings", "Farm", 512, 384);
		Do("click m_btnHeaderVehicles|row Steam Engine|wait 0.5");
		string s = Show();
		Assert.Matches(@"object Farm\(Clone\) .* \[light on\]", s);
		Assert.Matches(@"vehicle Steam Engine\(Clone\) .* \[headlight on\]", s);
	}

	[Fact]
	public void Job25_PauseStopsTimeUntilTheNextClick()
	{
		OpenBuilder();
		Do("click m_btnHeaderObjects");
		Place("People", "Walker", 512, 384);
		// The Walker's position and the first show line stay the same across a second of waiting;
		// the next click, on Camera, ends the pause and the Walker moves on.
		Do("click m_btnHeaderPause");
		string a = Show();
		Do("wait 1");
		string b = Show();
		Assert.Contains("PAUSED", b);
		Assert.Equal(Positions(a, "Walker"), Positions(b, "Walker"));
		Assert.Equal(a.Split('\n')[0], b.Split('\n')[0]); // the game time stood still
		Do("click m_btnHeaderCamera|wait 1");
		string c = Show();
		Assert.DoesNotContain("PAUSED", c);
		Assert.NotEqual(Positions(b, "Walker"), Positions(c, "Walker"));
	}

	[Fact]
	public void Job26_HelpTogglesAndShowsTheControlsEntry()
	{
		// With help kept on, the help heading follows the header that is picked, and holding Raise
		// shows that button's help text.
		OpenBuilder(true);
		Assert.Contains("label m_mainHeading: Help", Show());
		Do("click m_btnHeaderObjects");
		Assert.Contains("label m_mainHeading: Objects", Show());
		Do("press m_btnObjectControlsRaise|release m_btnObjectControlsRaise");
		Assert.Contains("label m_mainText: Hold to raise the selected object.", Show());
		// A Help click hides the help panel and heading even as another header is picked; a second
		// click brings the panel back on Help.
		Do("click m_btnHelp|click m_btnHeaderTrack");
		string s = Show();
		Assert.DoesNotContain("m_panelHelp", s);
		Assert.DoesNotContain("m_mainHeading", s);
		Do("click m_btnHelp");
		s = Show();
		Assert.Contains("m_panelHelp", s);
		Assert.Contains("label m_mainHeading: Help", s);
	}

	[Fact]
	public void Job28_IndustriesSpawnGoodsWhenAVehiclePassesOrOnTheirOwn()
	{
		OpenBuilder();
		Do(Loop + "|click m_btnHeaderObjects|click m_btnObjectControlsRandomScale|click m_btnObjectControlsRandomRotate");
		// The Farm sits at (660 - 512) / 14.8 ≈ 10 m; the loop's right side is at x 14.
		Place("Buildings", "Farm", 660, 384); // its pickup point reaches the track's right side
		Do("click m_btnHeaderVehicles|row Steam Engine|slide m_sliderVehicleSpeed 1|wait 4");
		Assert.NotEmpty(Positions(Show(), "Crate"));
		// The sawmill spawns constantly from its start: no vehicle needed.
		Do("click m_btnVehicleDifVehicle|click m_btnHeaderObjects");
		// The Sawmill sits near (-7.6, 14.6) m. Crates beyond z 14 lie by it, not by the Farm at z
		// 0, so they can only be the sawmill's.
		Place("Buildings", "Sawmill", 400, 600);
		Do("wait 2.5");
		Assert.Contains(Positions(Show(), "Crate"), p => p.z > 14);
	}
}
