// Building, energy and map jobs through the scene as the host builds it: build, upgrade, move, energy, recycle, SPARQs on the map, map goals, camera.
using System;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

/// <summary>
/// xUnit creates a fresh instance for each test and calls Dispose after it, so every test gets its
/// own temporary directory and its own scene.
/// </summary>
public class BuildingJobTests : IDisposable
{
	/// <summary>
	/// Holds the "player" folder (Engine.DataPath) and the "server" folder (backend path). A GUID
	/// keeps parallel or repeated runs apart.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "building-" + Guid.NewGuid().ToString("N"));
	GameController gc;
	UIController ui => gc.uiController;

	public void Dispose()
	{
		// Dispose resets the engine and clears the backend path, so nothing keeps pointing into
		// the folder that is deleted next. An IOException during deletion is swallowed, which lets
		// the test result stand.
		Engine.Reset();
		GameServer.Backend.path = null;
		try { Directory.Delete(dir, true); } catch (IOException) { }
	}

	/// <summary>
	/// Builds one structure's JSON as stored in the server grid. Only type, level, position and
	/// stored energy vary; the rest is fixed: network 0, no upgrade pending, upgradingBot 0.
	/// S("battery", "1", 0, 0) is an empty level 1 battery at the origin.
	/// </summary>
	static string S(string type, string level, float x, float z, float energy = 0) =>
		"{\"type\":\"" + type + "\",\"level\":\"" + level + "\",\"x_position\":" + x + ",\"z_position\":" + z + ",\"energy_in_storage\":" + energy +
		",\"network\":0,\"health\":0,\"upgradingTo\":\"\",\"upgradeNotificationID\":\"\",\"buildCompletedTime\":\"0001-01-01T00:00:00.0000000Z\",\"upgradingBot\":0}";

	// A returning player (level 01 done) with a saved grid of map 01 made `hoursAgo` hours ago.
	void Start(string data = "", double hoursAgo = 0, params string[] structures)
	{
		// Start can be called more than once per test, so the previous scene is reset first.
		Engine.Reset();
		Engine.DataPath = Path.Combine(dir, "player");
		GameServer.Backend.path = Path.Combine(dir, "server");
		Directory.CreateDirectory(GameServer.Backend.path);
		// One 40-character id serves as the player's hashId and as the prefix of the grid key:
		// hash + "01" is this player's grid for map 01.
		const string hash = "0123456789abcdef0123456789abcdef01234567";
		// The player begins with 10000 energy, 5000 credits and 500 sparqs, and level01 is
		// complete. The extra `data` is spliced inside the object after randomSparqsDate, so it
		// must begin with a comma.
		new GridDataSet(null).SaveDataLocally("{\"hashId\":\"" + hash + "\",\"energy\":\"10000\",\"credits\":\"5000\",\"sparqs\":\"500\",\"level01\":\"complete\"," +
			"\"randomSparqsDate\":\"2099-01-01T00:00:00Z\"" + data + "}");
		// t is both cloaked_until and timestamp, so the grid reads as saved `hoursAgo` hours
		// earlier. The energy test passes 48 so structures produce while away.
		var t = DateTime.UtcNow.AddHours(-hoursAgo);
		File.WriteAllText(Path.Combine(GameServer.Backend.path, "grids.json"), "{\"" + hash + "01\":{\"user_id\":\"" + hash + "01\",\"user_name\":\"P\",\"map\":\"01\",\"under_attack\":0," +
			"\"under_attack_date\":0,\"epoc_time\":0,\"cloak_duration\":0,\"cloaked_until\":\"" + t.ToString("O") + "\",\"timestamp\":\"" + t.ToString("O") + "\",\"structures\":[" + string.Join(",", structures) + "]}}");
		// Clearing scheduled notifications means later assertions see only the ones this test's
		// builds created.
		NPBinding.NotificationService.ScheduledNotifications.Clear();
		SceneBuilder.Build();
		// The loop runs for 3f so loading ends before the controller is looked up and map 01 is
		// checked.
		Program.Run(3f);
		gc = UnityEngine.Object.FindObjectOfType<GameController>();
		Assert.Equal("01", gc.map.level);
	}

	/// <summary>
	/// Sends a text command to the host. A successful click answers with a string starting
	/// "clicked", which is what the helpers assert.
	/// </summary>
	static string Do(string command) => Program.Command(command);
	/// <summary>
	/// Projects a world point 0.25 above the ground to screen pixels, so taps and drags can be
	/// aimed at map coordinates.
	/// </summary>
	static Vector3 Px(float x, float z) => Camera.main.WorldToScreenPoint(new Vector3(x, 0.25f, z));
	static void Touch(Vector3 p) => Do("touch " + p.x + " " + p.y);
	static void TouchAt(float x, float z) => Touch(Px(x, z));
	StructureClass[] All() => GameObject.FindGameObjectsWithTag("Structure").Select(g => g.GetComponent<StructureClass>()).ToArray();
	/// <summary>
	/// Single throws unless exactly one structure sits at those coordinates. The match uses exact
	/// float equality, so positions must be the saved or placed values.
	/// </summary>
	StructureClass At(float x, float z) => All().Single(s => s.transform.position.x == x && s.transform.position.z == z);
	/// <summary>
	/// Turns a camelCase type into the UI object name. "solarField" becomes "Solar Field" and
	/// "cspTower" becomes "Csp Tower": the first letter is upper-cased and each later capital gets
	/// a space before it.
	/// </summary>
	static string Nice(string type) => char.ToUpper(type[0]) + string.Concat(type.Skip(1).Select(c => char.IsUpper(c) ? " " + c : c.ToString()));

	// Build menu, type, build button, then a tap where the shell lands with its centre on (x, z).
	void Build(string type, float x, float z)
	{
		Assert.StartsWith("clicked", Do("click Canvas/Build UI/Build Button"));
		Assert.StartsWith("clicked", Do("click Build Panel/" + Nice(type) + "/" + Nice(type) + " Button"));
		Assert.StartsWith("clicked", Do("click Build Panel/Build Button"));
		// The structure info panel must be closed before the placement tap.
		Assert.False(ui.structureInfoPanelManager.gameObject.activeSelf);
		float size = gc.GetStructurePrefabFromString(type).transform.localScale.x;
		// The offset depends on the prefab's scale. With a scale of 1 the tap falls at (x + 0.6, z
		// - 0.9), the same offset the raw-touch and drag tests use.
		TouchAt(x + 0.6f, z - 0.4f - size / 2);
	}

	/// <summary>
	/// Moving completeDate one second into the past makes the next frames finish the build without
	/// waiting out its timer.
	/// </summary>
	static void Elapse(StructureClass s) => s.buildingGroup.GetComponent<BuildingGroup>().completeDate = DateTime.UtcNow.AddSeconds(-1);
	/// <summary>
	/// Checks that a modal is open before pressing its button. Button 3 is the default confirm; the
	/// recycle dialog confirms with Button2.
	/// </summary>
	void Yes(int button = 3) { Assert.True(ui.modalPanelGenerator.modalPanel.gameObject.activeSelf); Assert.StartsWith("clicked", Do("click Modal Panel/Button" + button)); }
	/// <summary>
	/// Null while no modal is shown, so StartsWith against it fails instead of matching stale text.
	/// </summary>
	string Modal => ui.modalPanelGenerator.modalPanel.gameObject.activeSelf ? ui.modalPanelGenerator.modalPanel.questionText.text : null;

	[Fact]
	public void EachOfTheEightStructuresIsBuiltFromTheBuildMenu()
	{
		Start();
		string[] types = { "solarField", "battery", "connector", "solarTurret", "bambooField", "windTurbine", "cspTower", "geothermalField" };
		for (int i = 0; i < types.Length; i++)
		{
			gc.AdjustEnergy(10000f);
			// The eight types fill two rows. For i % 4 the x values are -6, -3, 0 and 3; the first
			// four sit at z -1.5 and the last four at 1.5. For example, i = 5 is at (-3, 1.5).
			float cost = gc.structureUpgradeManger.dictionary[types[i] + "1"].cost, x = -6f + (i % 4) * 3f, z = i < 4 ? -1.5f : 1.5f;
			Build(types[i], x, z);
			var s = At(x, z);
			Assert.Equal(types[i], s.structureType);
			Assert.Equal(10000f - cost, gc.energy);
			Assert.Equal("1", s.upgradingTo);
			Assert.True(gc.purgo.builderBots[s.upgradingBot].isBuilding);
			// The timer shows two units, such as "1h 30m" or "5m 20s".
			Assert.Matches("^\\d+[hm] \\d+[ms]$", s.buildingGroup.GetComponent<BuildingGroup>().timeText.text);
			Assert.Contains(NPBinding.NotificationService.ScheduledNotifications.Values, n => n.AlertBody == Utils.NormalizeCamelCase(types[i]).ToUpper() + " level 1 construction complete!");
			Elapse(s);
			Program.Run(0.2f);
			Assert.True(string.IsNullOrEmpty(s.upgradingTo));
			Assert.Equal(-1, gc.purgo.builderBots.ToList().FindIndex(b => b.isBuilding));
			// A destroyed Unity object is false in a bool test but is not a null reference. The
			// conditional turns it into a real null for Assert.Null.
			Assert.Null(s.buildingGroup ? s.buildingGroup : null);
		}
		// Eight distinct structures remain, so no build replaced an earlier one.
		Assert.Equal(8, All().Length);
	}

	[Fact]
	public void AShellOutsideABuildAreaOrOnAStructureTurnsRedAndIsRefused()
	{
		Start("", 0, S("battery", "1", 0, 0));
		// (0, 0) lies on the saved battery and (0, 5) lies outside any build area. Both placements
		// must be refused.
		foreach (var (x, z) in new[] { (0f, 0f), (0f, 5f) })
		{
			Do("click Canvas/Build UI/Build Button"); Do("click Build Panel/Battery/Battery Button"); Do("click Build Panel/Build Button");
			var p = Px(x + 0.6f, z - 0.9f);
			// Only the Began phase is sent, so the shell exists and its colour can be read before
			// release.
			Input.SetTouches(new[] { new Touch(0, p, TouchPhase.Began) }); Engine.Frame();
			var shell = UnityEngine.Object.FindObjectOfType<S_Dragable>();
			Assert.Equal(ColorPalette.red, shell.baseImageRend.color);
			// The touch list is emptied after Ended so no touch carries into later frames.
			Input.SetTouches(new[] { new Touch(0, p, TouchPhase.Ended) }); Engine.Frame(); Input.SetTouches(new Touch[0]);
			Program.Run(0.2f);
			Assert.Equal("Can't build structure there!", ui.toolTipText.text);
			Assert.Single(All());
			// A refused placement costs nothing: energy stays at 10000.
			Assert.Equal(10000f, gc.energy);
		}
	}

	[Fact]
	public void SparqsPayForMissingEnergyABusyBotOrBothAndFinishABuild()
	{
		Start();
		// Leaves 1000 energy, so the battery can only be paid for with sparqs.
		gc.AdjustEnergy(-9000f);
		Build("battery", 0, 0);
		Assert.StartsWith("Not enough energy to build structure!", Modal);
		Yes();
		// The sparq price is for a 2500 shortfall. Energy ends at 0, which implies a battery cost
		// of 3500.
		Assert.Equal(500 - Utils.CalculateSparqCost(2500f, 0), gc.sparqs);
		Assert.Equal(0f, gc.energy);
		var first = At(0, 0);
		Assert.Equal("1", first.upgradingTo);

		gc.AdjustEnergy(10000f);
		int sparqs = gc.sparqs;
		Build("connector", 3, 0);
		Assert.StartsWith("All builder bots in use!", Modal);
		// Confirming finishes the first build with sparqs, freeing its bot, then starts the
		// connector.
		Yes();
		Assert.True(string.IsNullOrEmpty(first.upgradingTo));
		Assert.Equal("1", At(3, 0).upgradingTo);
		// The finish price depends on the time left on the first build, so only a range is
		// checked.
		Assert.InRange(sparqs - gc.sparqs, 55, 61);
		// 10000 - 8900 gives the connector's cost of 1100, paid in energy.
		Assert.Equal(8900f, gc.energy);

		gc.AdjustEnergy(-8900f);
		Build("connector", -3, 0);
		Assert.StartsWith("Not enough energy and no free builder bots!", Modal);
		// Sparqs are zeroed before confirming, so the payment fails: no third structure, and a
		// not-enough-SPARQs modal follows.
		gc.AdjustSparqs(-gc.sparqs);
		Yes();
		Assert.Equal(2, All().Length);
		Program.Run(0.5f);
		Assert.StartsWith("You don't have enough SPARQs", Modal);

		gc.AdjustSparqs(100);
		// A tap on empty screen first clears any selection, so the next tap selects the connector.
		Do("touch 100 100");
		TouchAt(3, 0);
		Assert.StartsWith("clicked", Do("click Structure Menu/Finish Build Button"));
		Assert.StartsWith("Complete upgrade for CONNECTOR?", Modal);
		Yes();
		Assert.True(string.IsNullOrEmpty(At(3, 0).upgradingTo));
		// Finishing the connector's build costs 5 of the 100 sparqs.
		Assert.Equal(100 - 5, gc.sparqs);
	}

	void OpenInfo(float x, float z)
	{
		// Tapping empty screen first makes the structure tap open a fresh structure menu.
		Do("touch 100 100");
		TouchAt(x, z);
		Assert.StartsWith("clicked", Do("click Structure Menu/Info Button"));
	}

	[Fact]
	public void UpgradesGoOneTwoThreeAFromTheInfoPanelAndTheTreeShowsOwnedLockedAndBuyable()
	{
		Start("", 0, S("windTurbine", "1", 0, 0));
		var s = At(0, 0);
		var sip = ui.structureInfoPanelManager;
		// The wind turbine goes from level 1 to 2, then to 3A, through each level's panel and the
		// upgrade button.
		foreach (var (level, panel) in new[] { ("2", "Sup2"), ("3A", "Sup3 A") })
		{
			OpenInfo(0, 0);
			Assert.StartsWith("clicked", Do("click " + panel + "/Main Panel Button"));
			float energy = gc.energy;
			Assert.StartsWith("clicked", Do("click Structure Upgrade Button"));
			Assert.Equal(level, s.upgradingTo);
			Assert.Equal(energy - gc.structureUpgradeManger.dictionary["windTurbine" + level].cost, gc.energy);
			Assert.False(sip.gameObject.activeSelf); // the panel closes: no second purchase
			Elapse(s);
			Program.Run(0.2f);
			Assert.Equal(level, s.structureLevel);
			Assert.True(string.IsNullOrEmpty(s.upgradingTo));
		}
		// A level 3A wind turbine makes 385 per 86400 seconds, scaled by the mean of the map's
		// wind and solar ratings.
		Assert.Equal(385 / 86400d * (gc.map.windRating + gc.map.solarRating) / 2, s.energyGenerationRate, 9);
		OpenInfo(0, 0);
		Assert.True(sip.sup1.purchased && sip.sup2.purchased && sip.sup3A.isCurrentLevel);
		Assert.False(sip.sup3B.unlocked || sip.sup3B.purchased);
		// At the current top level the upgrade button is hidden.
		Assert.False(sip.structureUpgradeButton.gameObject.activeSelf);

		// InitPanel is called directly with other current levels. With "2", 3B is unlocked and
		// buyable but not owned. With "3B", the 3A branch is neither owned nor unlocked. With "1"
		// and the last flag true, level 2 shows no upgrade button.
		sip.sup3B.InitPanel(gc.structureUpgradeManger.dictionary["windTurbine3B"], "2", true, false);
		Assert.True(sip.sup3B.unlocked && sip.sup3B.showUpgradeButton && !sip.sup3B.purchased);
		sip.sup3A.InitPanel(gc.structureUpgradeManger.dictionary["windTurbine3A"], "3B", true, false);
		Assert.False(sip.sup3A.purchased || sip.sup3A.unlocked);
		sip.sup2.InitPanel(gc.structureUpgradeManger.dictionary["windTurbine2"], "1", true, true);
		Assert.False(sip.sup2.showUpgradeButton || sip.sup2.unlocked);
	}

	[Fact]
	public void AStructureIsPickedUpDraggedAndDroppedOnlyOnAFreeSpotInABuildArea()
	{
		Start("", 0, S("battery", "1", 0, 0), S("battery", "1", 3, 0));
		var s = At(0, 0);
		// The drops are: on the other battery (refused), outside the build area (refused), and on
		// a free spot in the area (accepted).
		foreach (var (x, z, ok) in new[] { (3f, 0f, false), (0f, 5f, false), (-3f, 1f, true) })
		{
			Do("touch 100 100");
			TouchAt(s.transform.position.x, s.transform.position.z);
			Assert.True(s.structureSelectedImage.activeSelf);
			var from = Px(s.transform.position.x, s.transform.position.z);
			var to = Px(x + 0.6f, z - 0.9f);
			Do("drag " + from.x + " " + from.y + " " + to.x + " " + to.y);
			// A refused drop leaves the structure off the target, and only a valid one puts it
			// exactly there.
			Assert.Equal(ok, s.transform.position.x == x && s.transform.position.z == z);
			if (!ok) Assert.Equal("Can't place structure there!", ui.toolTipText.text);
		}
		// The run lets the moved position reach the server grid. Spaces are stripped because of
		// the file's formatting.
		Program.Run(3f);
		Assert.Contains("\"x_position\":-3,", File.ReadAllText(Path.Combine(dir, "server", "grids.json")).Replace(" ", ""));
	}

	[Fact]
	public void EnergyMadeAwayIsStoredInTheNetworkAndCollectedUpToPurgosStorage()
	{
		// solar field (2x2) at 0,0 touches the battery at 1.5,0; a second battery alone at 5,0.
		Start("", 48, S("solarField", "1", 0, 0), S("battery", "1", 1.5f, 0), S("battery", "1", 5, 0));
		Program.Run(2f);
		// The solar field and the battery it touches form one network; the lone battery forms the
		// other.
		Assert.Equal(2, gc.microGrids.Count);
		Assert.Equal("2", ui.networkCountText.text);
		var battery = At(1.5f, 0);
		// Over the 48 hours away the solar field's output, about 450, was stored in its
		// neighbouring battery.
		Assert.InRange(battery.energyInStorage, 449f, 451f);
		// The lone battery has no producer in its network, so it stays empty.
		Assert.Equal(0f, At(5, 0).energyInStorage);

		// With 100 energy, one tap on the battery collects all 450: 100 + 450 = 550, and the
		// battery ends empty.
		gc.AdjustEnergy(-9900f);
		TouchAt(1.5f, 0);
		Assert.Equal(100f + 450f, gc.energy, 0);
		Assert.Equal(0f, battery.energyInStorage, 1);

		battery.energyInStorage = 400f;
		// Topping up and subtracting 50 gives 9950. The tap can take only 50 before the 10000
		// limit, so 350 stays in the battery.
		gc.AdjustEnergy(10000f);
		gc.AdjustEnergy(-50f);
		Do("touch 100 100");
		TouchAt(1.5f, 0);
		Assert.Equal(10000f, gc.energy);
		Assert.Equal(350f, battery.energyInStorage, 1);

		battery.energyInStorage = 100f;
		gc.AdjustEnergy(-1000f);
		Do("touch 100 100");
		TouchAt(1.5f, 0);
		Assert.StartsWith("clicked", Do("click Structure Menu/Collect Button"));
		// 9000 energy plus the battery's 100 gives 9100.
		Assert.Equal(9100f, gc.energy, 0);
	}

	[Fact]
	public void ARecycledStructureRefundsPartOfItsCostOnlyAfterLevel01()
	{
		// A level 2 battery is recycled, with energy lowered to 5000 before the refund.
		Start("", 0, S("battery", "2", 0, 0));
		OpenInfo(0, 0);
		gc.AdjustEnergy(-5000f);
		Assert.StartsWith("clicked", Do("click Structure Recycle Button"));
		Assert.StartsWith("Are you sure you want to recycle", Modal);
		Yes(2);
		Program.Run(0.5f);
		Assert.Empty(All());
		// The refund is recycleAmount times 3500 + 1500, added to the 5000 left.
		Assert.Equal(5000f + gc.purgo.recycleAmount * (3500 + 1500), gc.energy, 0);

		// With level01 only at step 14 (not yet "complete"), the info panel hides the recycle
		// button.
		Start(",\"level01\":\"14\"", 0, S("battery", "1", 0, 0));
		OpenInfo(0, 0);
		Assert.False(ui.structureInfoPanelManager.structureRecycleButton.gameObject.activeSelf);
	}

	[Fact]
	public void SparqsAppearEveryFourHoursUpToThreeAndATapCollectsOne()
	{
		// A last creation 9 hours ago with no saved instances yields two sparqs: one per four
		// elapsed hours.
		Start(",\"sparqInstances\":\"\",\"sparqInstanceLastCreatedOn\":\"" + DateTime.UtcNow.AddHours(-9).ToString("O") + "\"");
		Assert.Equal(2, gc.sparqInstances.Count);
		var sparq = gc.sparqInstances[0].transform.position;
		// The camera is centred over the sparq so its screen point is in view for the tap.
		Camera.main.transform.position = new Vector3(sparq.x, Camera.main.transform.position.y, sparq.z);
		Touch(Camera.main.WorldToScreenPoint(sparq));
		var fountain = UnityEngine.Object.FindObjectOfType<CollectionFountainManager>().transform.position;
		Assert.Equal((sparq.x, sparq.z), (fountain.x, fountain.z));
		Program.Run(0.2f);
		// One tap adds one sparq: 500 + 1. One instance and one tagged object remain.
		Assert.Equal(501, gc.sparqs);
		Assert.Single(gc.sparqInstances);
		Assert.Single(GameObject.FindGameObjectsWithTag("Sparq"));

		// After 30 hours the count stops at three, even with four entries in the saved list.
		Start(",\"sparqInstances\":\"1|1:2|2:3|3:4|4:\",\"sparqInstanceLastCreatedOn\":\"" + DateTime.UtcNow.AddHours(-30).ToString("O") + "\"");
		Assert.Equal(3, gc.sparqInstances.Count);
		// Three hours is under the four-hour step, so no sparq appears.
		Start(",\"sparqInstances\":\"\",\"sparqInstanceLastCreatedOn\":\"" + DateTime.UtcNow.AddHours(-3).ToString("O") + "\"");
		Assert.Empty(gc.sparqInstances);
	}

	[Fact]
	public void JoiningTheGoalsWithCapsAndCapacityCompletesMap01AndTheWorldMapLoadsMap02()
	{
		// connectors from the left goal (x -6.5) to the right one (x 7) with one gap at x 0.5; bamboo for caps, batteries for capacity.
		var grid = Enumerable.Range(0, 14).Where(i => i != 7).Select(i => S("connector", "1", -6.5f + i, 0))
			.Concat(Enumerable.Range(0, 3).Select(i => S("bambooField", "3A", -5f + 3 * i, -2)))
			.Concat(Enumerable.Range(0, 5).Select(i => S("battery", "1", -5f + 2 * i, 2))).ToArray();
		// Connectors run from x -6.5 to 6.5 except 0.5. Three level 3A bamboo fields sit at x -5,
		// -2 and 1, and five batteries at x -5 to 3.
		Start("", 0, grid);
		Program.Run(1f);
		// The three 3A bamboo fields give 12 caps, but the gap keeps the network star incomplete.
		Assert.Equal(12, gc.caps);
		Assert.False(ui.mapUIManager.networkStarManager.isComplete);
		Assert.Equal("01", gc.cloudServices.GetUnlockedMap());
		// Ten networks exist with the gap. Closing it joins the two connector runs, leaving nine.
		Assert.Equal("10", ui.networkCountText.text);
		Build("connector", 0.5f, 0);
		Elapse(At(0.5f, 0));
		Program.Run(1f);
		Assert.Equal("9", ui.networkCountText.text);
		Assert.True(ui.mapUIManager.networkStarManager.isComplete && ui.mapUIManager.cleanAirStarManager.isComplete && ui.mapUIManager.energyStarManager.isComplete);
		// Completing all three stars unlocks map 02.
		Assert.Equal("02", gc.cloudServices.GetUnlockedMap());

		Do("touch 100 100");
		Assert.StartsWith("clicked", Do("click World Map Button"));
		// mapButtons index 1 (map 02) can now be pressed; index 2 stays locked.
		Assert.True(ui.worldMapManager.mapButtons[1].button.interactable);
		Assert.False(ui.worldMapManager.mapButtons[2].button.interactable);
		Assert.StartsWith("clicked", Do("click Map 02 Button"));
		Assert.StartsWith("clicked", Do("click Load Map Button"));
		Program.Run(3f);
		Assert.Equal("02", gc.map.level);
		Assert.Equal("02", gc.cloudServices.GetCurrentMap());
		// Map 02 has no saved grid for this player, so it loads empty.
		Assert.Empty(All());
	}

	[Fact]
	public void OneFingerPansAndTwoFingersZoomWithinTheMapBounds()
	{
		Start();
		var cam = Camera.main;
		// Dragging 300 px to the left pans the camera right, past x 3.25.
		Do("drag 1200 540 900 540");
		Assert.True(cam.transform.position.x > 0.25f + 3f);
		Do("pinch 960 540 200 400");
		Assert.InRange(cam.orthographicSize, 1f, 4f);
		// A large pinch-out zoom is clamped at an orthographic size of 11.
		Do("pinch 960 540 400 10");
		Assert.Equal(11f, cam.orthographicSize);
		// Six wide drags push the camera against its right bound, which holds it at x 25.
		for (int i = 0; i < 6; i++) Do("drag 1800 540 100 540");
		Assert.Equal(25f, cam.transform.position.x);
	}

	[Fact]
	public void ProductionFollowsTheMapsRatingForEachEnergyType()
	{
		Start("", 0, S("battery", "1", 0, 0));
		var s = At(0, 0);
		// Loading map 02's data replaces the ratings without reloading the scene.
		gc.map.InitMap("02");
		// Each rate equals the map's rating for that type. "wind,solar" averages 1 and 0.9 to
		// 0.95, and an empty type gives 0.
		foreach (var (type, rating) in new[] { ("solar", 0.9f), ("wind", 1f), ("bio", 0.9f), ("geo", 0.75f), ("wind,solar", 0.95f), ("", 0f) })
		{
			// Over 86400 seconds the rate equals the rating. The battery is used only as something
			// to call the method on.
			s.DetermineEnergyGenerationRate(86400, type);
			Assert.Equal(rating, s.energyGenerationRate, 5);
		}
	}
}
