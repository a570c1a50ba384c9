// Job "new game" through the scene the host builds: tutorials, dialogs, saving, pause, errors.
using System;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Builds on SceneTests' Start, gc, ui, dir and ServerFile. Each test restarts the app over saved
/// player and server data.
/// </summary>
public class NewgameJobTests : SceneTests
{
	TutorialManager tm => ui.tutorialManager;
	GridDataSet ds => gc.cloudServices.gridDataSet;

	// A player with saved data (and, when given, an own grid of map 01 on the server) starts the app again.
	void Saved(Action<GridDataSet> data, params StructureDynamoDTO[] grid)
	{
		// A scene is needed first, because the data set and cloud services live on the controller.
		if (gc == null) Start();
		var cs = gc.cloudServices;
		cs.CloudSyncPlayerInfo(true);
		if (grid.Length > 0)
		{
			// The grid key is the player's hashId + "01", the same key the loaded scene looks for.
			var g = new GridsDynamoDTO { user_id = cs.hashId + "01", user_name = cs.GetAlias(), map = "01", arn_endpoint = "", cloak_duration = 6,
				cloaked_until = DateTime.UtcNow, timestamp = DateTime.UtcNow, structures = grid.ToList() };
			// The grid's JSON has its opening brace removed and the isSimulationGrid field put in
			// front, so both go in one object.
			GameServer.Backend.Invoke("syncGrid", "{\"isSimulationGrid\":false," + g.GetJsonString().Remove(0, 1));
		}
		ds.Put("randomSparqsDate", DateTime.UtcNow.ToString("O")); // no random FoundSparqs
		ds.Put("sparqs", "500"); // nor LowSparqs
		// The caller's edits go in last, so they override the defaults set just above.
		data(ds);
		ds.SaveDataLocally();
		Start();
	}

	/// <summary>
	/// Each structure is level 1 in network 1, finished a day ago, with no builder bot (-1).
	/// </summary>
	static StructureDynamoDTO S(string type, float x, float z, float energy = 0) => new StructureDynamoDTO {
		type = type, level = "1", x_position = x, z_position = z, energy_in_storage = energy, network = 1, upgradingTo = "", upgradeNotificationID = "",
		buildCompletedTime = DateTime.UtcNow.AddDays(-1), upgradingBot = -1 };

	static string C(string command) => Program.Command(command);
	/// <summary>
	/// The reply must name the exact path clicked, so a click that hits a different object fails.
	/// </summary>
	static void Click(Component c) { string p = GameHost.Screen.PathOf(c.transform); Assert.Equal("clicked " + p, C("click " + p)); }
	void Next(int n) { for (int i = 0; i < n; i++) Click(ui.dialogPanel.button); }
	/// <summary>
	/// Stops after 60 clicks, so a dialog that never closes cannot loop forever.
	/// </summary>
	void AllDialogs() { for (int i = 0; i < 60 && Dialog != null; i++) Click(ui.dialogPanel.button); }
	/// <summary>
	/// Rich-text tags such as &lt;b&gt; are stripped, so StartsWith can match the plain words. The
	/// value is null while the panel is hidden.
	/// </summary>
	string Dialog => ui.dialogPanel.gameObject.activeInHierarchy ? System.Text.RegularExpressions.Regex.Replace(ui.dialogPanel.text.text, "<[^>]+>", "") : null;
	string Tip => ui.toolTipPanel.activeInHierarchy ? ui.toolTipText.text : null;
	void Touch(GameObject g) { var p = Camera.main.WorldToScreenPoint(g.transform.position); C("touch " + p.x + " " + p.y); }
	/// <summary>
	/// First throws if no structure of that type was loaded.
	/// </summary>
	GameObject Structure(string type) => gc.allStructures.First(s => s.GetComponent<StructureClass>().structureType == type);

	[Fact]
	public void NewGamePlaysTutorial01StepByStepAndResumesAtTheSavedStep()
	{
		Start();
		Assert.True(File.Exists(Path.Combine(dir, "player", "gpi.dat")));
		Assert.False(ui.modalPanelGenerator.modalPanel.gameObject.activeSelf); // the version check answered "true"
		Assert.Equal("01", gc.map.level);
		Assert.StartsWith("Fantastic you're conscious!", Dialog);
		// After six presses the seventh dialog's button reads OK, and pressing it leads to the
		// first tip.
		Next(6);
		Assert.Equal("OK", ui.dialogPanel.button.GetComponentInChildren<Text>().text);
		Next(1);
		Assert.Equal("Tap the SIMULATE Button!", Tip);
		Assert.NotNull(ui.simulateButton.GetComponent<PulseFlash>());
		// Tapping the tip panel does not dismiss this tip; only the SIMULATE button advances it.
		C("click Tool Tip Panel"); // the tip waits for its button
		Assert.Equal("Tap the SIMULATE Button!", Tip);
		C("click Simulate Button");
		// Each tutorial step is saved under level01 as it is reached.
		Assert.Equal("02", ds.Get("level01"));
		Assert.StartsWith("Here is where we configure", Dialog);
		Next(3);
		Assert.StartsWith("Tap within the circle", Tip);
		C("click Load Panel grunt/Load Button"); // the tip waits for a troop to load
		Assert.Equal("03", ds.Get("level01"));
		Next(2);
		Assert.StartsWith("Load more troops", Tip);
		Assert.True(ui.programSimulationManager.startSimulationButton.gameObject.activeInHierarchy);
		Program.Run(4f);
		float energy = gc.energy;

		// Restarting keeps the energy and resumes at saved step 03 with that step's dialog.
		Start();
		Assert.Equal(energy, gc.energy);
		Assert.Equal("03", tm.currentStep);
		Assert.StartsWith("Excellent! Another troop", Dialog);
		Program.Run(4f);
		Assert.Contains("\"" + gc.cloudServices.hashId + "01\"", ServerFile("grids.json")); // noGridFound: the next save created it
	}

	[Fact]
	public void LastStepOfTutorial01EndsAndCollectEnergyAndUpgradeTurretFollowOnce()
	{
		// Step 14 of tutorial 01, with 1000 energy, a turret and a battery holding 500, for the
		// tutorials that follow.
		Saved(d => { d.Put("level01", "14"); d.Put("energy", "1000"); }, S("solarTurret", 1, 2.5f), S("battery", 2, 1.5f, 500));
		Assert.StartsWith("Great! Now brace yourself", Dialog);
		// Eleven presses end tutorial 01 and mark level01 complete.
		Next(11);
		Assert.Equal("complete", ds.Get("level01"));
		Program.Run(3.5f); // the cloak is saved with the grid
		// Only the minutes are compared, since seconds can differ between the saved cloak time and
		// the check.
		Assert.Contains("\"cloaked_until\":\"" + ui.cloakManager.cloakedUntil.ToString("yyyy-MM-ddTHH:mm"), ServerFile("grids.json"));
		Assert.StartsWith("Tap the left star", Tip);
		// Not being logged in raises a modal, which is dismissed before the tip.
		Assert.StartsWith("Not logged in!", ui.modalPanelGenerator.modalPanel.questionText.text);
		C("click Modal Panel/Button1");
		C("click Tool Tip Panel");
		Assert.False(tm.CurrentlyInTutorial());

		Start(); // the battery holds energy: CollectEnergy
		Assert.Equal("CollectEnergy", tm.currentTutorial);
		Next(3);
		Assert.StartsWith("Tap on the Battery", Tip);
		Program.Run(2f); // the camera zooms to it
		Touch(Structure("battery")); // a tap collects
		Assert.StartsWith("Great! Collecting that energy", Dialog);
		Next(4);
		Assert.Equal("complete", ds.Get("CollectEnergy"));
		C("click Tool Tip Panel");
		Assert.False(tm.CurrentlyInTutorial());

		Start(); // energy for a level 2 turret: UpgradeTurret
		// More than 950 energy is the condition under which the turret upgrade tutorial appears.
		Assert.True(gc.energy > 950);
		Assert.Equal("UpgradeTurret", tm.currentTutorial);
		Next(3);
		Program.Run(2f);
		Touch(Structure("solarTurret"));
		Click(ui.structureMenuManager.infoButton);
		Assert.Equal("Select the level 2 upgrade!", Tip);
		Click(ui.structureInfoPanelManager.sup2.mainPanelButton);
		Assert.Equal("Upgrade your Solar Turret!", Tip);
		Click(ui.structureInfoPanelManager.structureUpgradeButton);
		// The upgrade moves UpgradeTurret to step 02; two more presses complete it.
		Assert.Equal("02", ds.Get("UpgradeTurret"));
		Assert.StartsWith("Great! A few more", Dialog);
		Next(2);
		Assert.Equal("complete", ds.Get("UpgradeTurret"));
		Assert.False(tm.CurrentlyInTutorial());

		Saved(d => d.Put("energy", "5000"));
		Assert.False(tm.CurrentlyInTutorial()); // saved under the key it is checked by: not again
	}

	[Fact]
	public void LaterTutorialsStartOnTheirEvents()
	{
		Saved(d => d.Put("level01", "complete"), S("solarField", -0.5f, 1.5f));
		Assert.False(tm.CurrentlyInTutorial());
		var cs = gc.cloudServices;
		// A saved simulation result with this player as defender makes the next start see an
		// attack.
		cs.Context.SaveAsync(new SimulationResultDTO { sim_id = "s1", epoc_time = Utils.GetSecondsSinceEpoch(DateTime.UtcNow), simulating_user_id = "foe01",
			defending_user_id = cs.hashId + "01", timestamp = DateTime.UtcNow }, r => { });
		Program.Run(0.2f);
		Start(); // attacked while away: FirstDefense
		Assert.StartsWith("Oh no! Looks like we were attacked", Dialog);
		Next(4);
		Assert.Equal("complete", ds.Get("FirstDefense"));
		C("click Tool Tip Panel");

		gc.AdjustSparqs(10 - gc.sparqs); // spent down to 10: LowSparqs
		Assert.Equal("LowSparqs", tm.currentTutorial);
		Next(4);
		// The low-sparqs tutorial gives 100: 10 + 100 = 110.
		Assert.Equal(110, gc.sparqs);
		Assert.False(tm.CurrentlyInTutorial());

		// The sparq find is random, so the date is cleared and the call repeated up to 200 times
		// until the tutorial starts.
		for (int i = 0; i < 200 && !tm.CurrentlyInTutorial(); i++) { ds.Put("randomSparqsDate", ""); gc.RandomChusterSparqs(); }
		Assert.Equal("FoundSparqs", tm.currentTutorial);
		Next(3);
		// The find added at least 10 to the 110.
		Assert.True(gc.sparqs >= 120);

		ui.mapUIManager.SetNetworkStar(true); // network star: CleanAirStar
		Assert.StartsWith("Great! The map has a fully functional", Dialog);
		AllDialogs();
		C("click Tool Tip Panel");
		ui.mapUIManager.SetCleanAirStar(5, 5); // clean-air star: CapacityStar
		Assert.StartsWith("Ahhh the sweet smell", Dialog);
		AllDialogs();
		C("click Tool Tip Panel");
		Assert.False(tm.CurrentlyInTutorial());

		// Completing map 01 unlocks 02 and starts map 02's tutorial at once.
		gc.UnlockNextLevel(); // map 01 done: map 02's tutorial
		Assert.Equal("02", gc.cloudServices.GetUnlockedMap());
		Assert.StartsWith("Excellent! Map 01 complete!", Dialog);

		Start(); // quit during it: map 02's tutorial starts over on map 02 and its last tip can be done there
		var travel = new[] { "World Map Button", "Map 02 Button", "Load Map Button" };
		foreach (var b in travel) C("click " + b);
		Program.Run(1f);
		AllDialogs();
		// The buttons must still click after the tutorial replays, and level02 is left at step 02.
		foreach (var b in travel) Assert.StartsWith("clicked", C("click " + b));
		Assert.Equal("02", ds.Get("level02"));
	}

	[Fact]
	public void EachMapsTutorialStartsOnItsMapAndTheWindTurbineOneEnds()
	{
		// The current map is 02, with 03 already unlocked and map 02's tutorial at step 03.
		Saved(d => { d.Put("level01", "complete"); d.Put("unlockedLevel", "03"); d.Put("currentLevel", "02"); d.Put("level02", "03"); });
		Assert.Equal("02", gc.map.level);
		Assert.StartsWith("Brilliant!", Dialog);
		AllDialogs();
		Assert.Equal("complete", ds.Get("level02"));
		Assert.False(tm.CurrentlyInTutorial());
		gc.UnlockNextLevel(); // current map 02 is not the last unlocked one: nothing
		Assert.Equal("03", gc.cloudServices.GetUnlockedMap());

		// Map 03's tutorial at step "00" starts as soon as map 03 loads.
		Saved(d => { d.Put("currentLevel", "03"); d.Put("level03", "00"); });
		Assert.Equal("03", gc.map.level);
		Assert.Equal("03", tm.currentTutorial);
		Assert.True(tm.CurrentlyInTutorial());
		AllDialogs();
		Assert.False(tm.CurrentlyInTutorial());
		gc.UnlockNextLevel(); // map 03 done: NextMap
		Assert.Equal("04", gc.cloudServices.GetUnlockedMap());
		Assert.StartsWith("Fantastic! Another map complete!", Dialog);
	}

	[Fact]
	public void EveryChangeSyncsAfterItsDelayAndTheGridIsSaved()
	{
		Saved(d => d.Put("level01", "complete"), S("battery", 2, 1.5f));
		// The credit change must not be written within 2 seconds of running, but must be by 3.5.
		gc.AdjustCredits(123);
		Program.Run(2f);
		Assert.DoesNotContain("\"credits\":\"123\"", GridDataSetText());
		Program.Run(1.5f);
		Assert.Contains("\"credits\":\"123\"", GridDataSetText());
		Assert.True(ui.purgoUIManager.noProfileText.gameObject.activeSelf); // "na": not logged in

		var b = Structure("battery");
		Touch(b);
		var p = Camera.main.WorldToScreenPoint(b.transform.position);
		// Drags the battery 200 pixels to the right.
		C("drag " + p.x + " " + p.y + " " + (p.x + 200) + " " + p.y);
		Program.Run(4f);
		float x = Structure("battery").transform.position.x;
		Assert.NotEqual(2f, x);
		// The saved x uses invariant-culture formatting, as in the grid file.
		Assert.Contains("\"x_position\":" + x.ToString(System.Globalization.CultureInfo.InvariantCulture), ServerFile("grids.json"));

		// An account is created on the backend for this device, then the saved login makes the
		// restart logged in.
		GameServer.Backend.Invoke("createAccount", "{\"loginEmail\":\"p@x.io\",\"loginHash\":\"h\",\"deviceId\":\"" + SystemInfo.deviceUniqueIdentifier + "\"}");
		Saved(d => { d.Put("loginEmail", "p@x.io"); d.Put("loginHash", "h"); });
		Assert.True(gc.cloudServices.isLoggedIn);
		gc.AdjustSparqs(7);
		Program.Run(3.5f);
		// The player info is stored as an escaped JSON string inside accounts.json, hence the
		// escaped quotes.
		Assert.Contains("\\\"sparqs\\\":\\\"" + gc.sparqs + "\\\"", ServerFile("accounts.json").Replace(" ", "")); // updatePlayerInfo
	}

	string GridDataSetText()
	{
		var f = Path.Combine(dir, "player", "gpi.dat");
		return File.ReadAllText(f).Replace(" ", "");
	}

	[Fact]
	public void PausingOver90SecondsReloadsTheSceneWhereTheGameWas()
	{
		Saved(d => { d.Put("level01", "complete"); d.Put("credits", "77"); }, S("battery", 2, 1.5f));
		var first = gc;
		// A 60-unit pause keeps the same controller; 100 reloads the scene.
		C("pause 60");
		Assert.Same(first, UnityEngine.Object.FindObjectOfType<GameController>());
		Assert.Contains("reloaded", C("pause 100"));
		Program.Run(3f);
		gc = UnityEngine.Object.FindObjectOfType<GameController>();
		Assert.NotSame(first, gc);
		// After the reload, credits, map and the single structure come back from saved data.
		Assert.Equal(77, gc.credits);
		Assert.Equal("01", gc.map.level);
		Assert.Single(gc.allStructures);
	}

	[Fact]
	public void FailedGridLoadRestartsTwiceThenErrorExitAndResetStartsANewGame()
	{
		Saved(d => d.Put("level01", "complete"), S("battery", 2, 1.5f));
		// Turning structures into a number and renaming the list makes the grid fail to load.
		File.WriteAllText(Path.Combine(dir, "server", "grids.json"), ServerFile("grids.json").Replace("\"structures\":[", "\"structures\":5,\"x\":["));
		Start();
		Program.Run(3f);
		gc = UnityEngine.Object.FindObjectOfType<GameController>();
		// The load failure restarts twice before the error modal shows.
		Assert.Equal(2, FailRestartManager.instance.restarts);
		var modal = ui.modalPanelGenerator.modalPanel;
		Assert.Contains("Error Code: SG004", modal.questionText.text);
		C("click Modal Panel/Button1"); // RESET GAME
		Assert.StartsWith("Are you sure you want to reset", modal.questionText.text);
		C("click Modal Panel/Button2"); // YES
		Program.Run(3f);
		gc = UnityEngine.Object.FindObjectOfType<GameController>();
		// After the reset the new game's first tutorial dialog appears.
		Assert.StartsWith("Fantastic you're conscious!", Dialog);

		File.Delete(Path.Combine(dir, "server", "grids.json")); // a new id made in the same second as the old one finds no grid either
		Saved(d => d.Put("level01", "complete")); // a finished map whose grid is missing: GL004
		// A completed map 01 with no grid on the server reports GL004.
		Assert.Contains("Error Code: GL004", ui.modalPanelGenerator.modalPanel.questionText.text);
	}
}
