// Job "attack" through the scene the host builds: load enemies, find a grid, drop, fight, results, logs, replays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

/// <summary>
/// Dispose also clears Everyplay's static closed-modal flag, so it cannot carry over into the next
/// test.
/// </summary>
public class AttackJobTests : SceneTests
{
	public override void Dispose()
	{
		base.Dispose();
		Everyplay.UserClosesSharingModal = false;
	}

	// A player who is past tutorial 01 comes back (own grid on the server).
	void Veteran(int energy = 5000, int sparqs = 100)
	{
		// The first launch saves the grid and player info to the server. The data set then gets
		// tutorial 01 marked complete, the given energy and sparqs and a record for each of the
		// four enemy types. It is saved locally, and a second Start relaunches on it.
		Start();
		gc.CloudSyncGrid();
		gc.cloudServices.CloudSyncPlayerInfo(true);
		Program.Run(0.5f);
		var ds = gc.cloudServices.gridDataSet;
		ds.Put("level01", "complete"); ds.Put("energy", energy.ToString()); ds.Put("sparqs", sparqs.ToString());
		foreach (var t in new[] { "crawler", "hatcher", "grunt", "centurion" }) ds.Put(t, "1|0|" + DateTime.UtcNow.ToString("O") + "|0");
		ds.SaveDataLocally();
		Start();
	}

	/// <summary>
	/// Unlike the account tests' helper, C checks no reply; tests compare the reply or ignore it.
	/// </summary>
	static string C(string command) => Program.Command(command);

	/// <summary>
	/// Every structure was built a day ago, sits on network 1 and has no upgrade under way.
	/// </summary>
	static StructureDynamoDTO S(string type, float x, float z, string level = "1", float energy = 0) => new StructureDynamoDTO {
		type = type, level = level, x_position = x, z_position = z, energy_in_storage = energy, network = 1, upgradingTo = "", upgradeNotificationID = "", buildCompletedTime = DateTime.UtcNow.AddDays(-1), upgradingBot = -1 };

	// Another player's grid of map 01, saved the way a client saves it.
	static void Opponent(string id, int epoc, params StructureDynamoDTO[] structures)
	{
		// Cloak and timestamp are a day past, so the grid can be picked. epoc orders the
		// candidates, and the tests below see the lowest reviewed first.
		var g = new GridsDynamoDTO { user_id = id, user_name = "Foe " + id, map = "01", arn_endpoint = "GCM:dev-" + id, cloak_duration = 6, epoc_time = epoc,
			cloaked_until = DateTime.UtcNow.AddDays(-1), timestamp = DateTime.UtcNow.AddDays(-1), structures = structures.ToList() };
		// GetJsonString's opening brace is cut off and the flag is put in front, so
		// isSimulationGrid:false becomes the first field of the same object.
		GameServer.Backend.Invoke("syncGrid", "{\"isSimulationGrid\":false," + g.GetJsonString().Remove(0, 1));
	}

	string ServerGrid(string id) => ThirdParty.Json.LitJson.JsonMapper.ToObject(ServerFile("grids.json"))[id].ToJson();

	// Queues the enemies in the program-simulation panel, then lets their load time pass.
	void Load(params string[] types)
	{
		if (!ui.programSimulationManager.gameObject.activeSelf) C("click Simulate Button");
		foreach (var t in types) C("click Load Panel " + t + "/Load Button");
		// Each pass marks every queue's next item as due a second ago and runs one short update,
		// which finishes one item. One pass per loaded enemy therefore drains the queues, even
		// when all the enemies are the same type.
		for (int i = 0; i < types.Length; i++)
		{
			foreach (var eo in gc.enemyOptionManager.dictionary.Values) eo.timeNextCompleted = DateTime.UtcNow.AddSeconds(-1);
			Program.Run(0.1f);
		}
	}

	void Drop(string type, float x, float y) { C("click Spawn " + type); C("touch " + x + " " + y); }

	// Drops at a world point (outside map 01's build area, |z| > 3) and returns the enemy dropped there.
	EnemyClass DropAt(string type, float x, float z)
	{
		// The world point goes through the main camera to a screen point. The enemy nearest to it,
		// by squared distance, is taken as the one just dropped.
		var p = Camera.main.WorldToScreenPoint(new Vector3(x, 0, z));
		Drop(type, p.x, p.y);
		return UnityEngine.Object.FindObjectsOfType<EnemyClass>().OrderBy(e => (e.transform.position - new Vector3(x, 0, z)).sqrMagnitude).First();
	}

	[Fact]
	public void LoadEnemiesQueueCountDownAndCancelRefunds()
	{
		Veteran(energy: 1000);
		C("click Simulate Button");
		var d = gc.enemyOptionManager.dictionary;
		Assert.Equal(new[] { "crawler", "hatcher", "grunt", "centurion" }, d.Keys);
		// The level-1 crawler costs 10 energy and 1 ZB, loads in 15 s, and has speed 0.8 and
		// health 100 at index 1.
		Assert.Equal((1, 10, 1, 15, 0.8f, 100f), (d["crawler"].level, d["crawler"].currentCost, d["crawler"].currentZbs, d["crawler"].timeToLoad, d["crawler"].speed[1], d["crawler"].health[1]));
		Assert.Equal((95, 4, 60), (d["hatcher"].currentCost, d["hatcher"].currentZbs, d["hatcher"].timeToLoad));

		C("click Load Panel crawler/Load Button"); C("click Load Panel crawler/Load Button"); C("click Load Panel grunt/Load Button");
		// Two crawlers at 10 and a grunt at 25 give 1000 - 45 = 955. The 4 ZBs are two crawlers at
		// 1 each plus the grunt's 2.
		Assert.Equal(1000 - 10 - 10 - 25, gc.energy);
		Assert.Equal((2, 0), (d["crawler"].amountQueued, d["crawler"].amountLoaded));
		Assert.Equal("4/100 ZBs", ui.programSimulationManager.zbText.text);
		d["crawler"].timeNextCompleted = DateTime.UtcNow.AddSeconds(-1);
		Program.Run(0.2f);
		Assert.Equal((1, 1), (d["crawler"].amountQueued, d["crawler"].amountLoaded));
		Assert.True(ui.programSimulationManager.startSimulationButton.interactable);
		Assert.Equal("1", ui.enemySpawnButtonDictionary["crawler"].amountLoadedText.text);

		C("click Load Panel crawler/Cancel Button");
		// Cancel removes a queued crawler, not the loaded one, and refunds its 10: 955 + 10 = 965,
		// and the ZBs drop to 3.
		Assert.Equal(1000 - 10 - 10 - 25 + 10, gc.energy);
		Assert.Equal((0, 1), (d["crawler"].amountQueued, d["crawler"].amountLoaded));
		Assert.Equal("3/100 ZBs", ui.programSimulationManager.zbText.text);
		C("click Load Panel crawler/Load Button"); C("click Load Panel crawler/Load Button");
		d["crawler"].timeNextCompleted = DateTime.UtcNow.AddSeconds(-16); // both done while the panel was not updating
		Program.Run(0.2f);
		Assert.Equal((0, 3), (d["crawler"].amountQueued, d["crawler"].amountLoaded));

		// Short of energy: the SPARQ price of the shortfall, paid on the modal's SPARQ button.
		gc.energy = 45;
		// The hatcher costs 95 against 45 energy. The shortfall of 50 is priced at one SPARQ on
		// the modal's third button.
		C("click Load Panel hatcher/Load Button");
		Assert.Equal("1", ui.modalPanelGenerator.modalPanel.button3.GetComponentInChildren<UnityEngine.UI.Text>().text);
		C("click Modal Panel/Button3");
		// Paying spends that SPARQ (100 to 99), queues the hatcher and uses up all the energy.
		Assert.Equal((99, 1, 0f), (gc.sparqs, d["hatcher"].amountQueued, gc.energy));
	}

	[Fact]
	public void TutorialAttackLoadsTheTutorialGrid()
	{
		Start();
		// Seven dialog steps lead to the Simulate button, three more to the load and two more to
		// the start, as the tutorial script runs.
		for (int i = 0; i < 7; i++) C("click Dialog Panel Button");
		C("click Simulate Button");
		for (int i = 0; i < 3; i++) C("click Dialog Panel Button");
		C("click Load Panel grunt/Load Button");
		C("click Dialog Panel Button"); C("click Dialog Panel Button");
		Assert.True(gc.IsInvoking("CloudSyncGrid")); // the tutorial's cloak asked for a save
		Assert.Equal("clicked Canvas/Program Simulation/Start Simulation Button", C("click Start Simulation Button"));
		Program.Run(1f);
		Assert.True(gc.simulationMode);
		// The tutorial attacks a fixed grid of four structures and offers no next grid.
		Assert.Equal("tutorial1", gc.cloudServices.simGrid.user_id);
		Assert.Equal(4, gc.allStructures.Length);
		Assert.False(ui.simulateUIManager.nextGridButton.gameObject.activeSelf);
		Drop("grunt", 200, 540);
		Assert.True(gc.simulationUnderway);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<EnemyClass>());
		Program.Run(4f);
		Assert.Contains("\"structures\":[]", ServerGrid(gc.cloudServices.hashId + "01")); // saved before the attack, not the tutorial grid
	}

	[Fact]
	public void AttackReviewsTheOldestOpponentGridThenNextGridAndAttack()
	{
		Veteran(energy: 1000, sparqs: 10);
		// The grids are saved in reverse of their epoc order, so picking oppA01 shows the choice
		// follows the lower epoc.
		Opponent("oppB01", 2000, S("connector", 0, 0));
		Opponent("oppA01", 1000, S("connector", 0, 0), S("battery", 2, 0));
		Load("grunt");
		C("click Start Simulation Button");
		Program.Run(1f);
		Assert.Equal("oppA01", gc.cloudServices.simGrid.user_id);
		// Reviewing a grid marks it under_attack 1. Moving on resets it to 0, and dropping an
		// enemy sets 2.
		Assert.Contains("\"under_attack\":1", ServerGrid("oppA01"));

		Assert.NotNull(C("click Next Grid Button"));
		Program.Run(1f);
		// Both the grunt's 25 and the change fee are taken from the 1000.
		Assert.Equal(1000 - 25 - Utils.CHANGE_GRID_ENERGY_COST, gc.energy);
		Assert.Equal("oppB01", gc.cloudServices.simGrid.user_id);
		Assert.Contains("\"under_attack\":0", ServerGrid("oppA01"));

		Drop("grunt", 200, 540);
		Program.Run(0.5f);
		Assert.Contains("\"under_attack\":2", ServerGrid("oppB01"));
		// Once the fight has started the grid can no longer be changed.
		Assert.False(ui.simulateUIManager.nextGridButton.gameObject.activeSelf);
	}

	[Fact]
	public void NextGridWithoutEnergyAsksForSparqsAndCancelKeepsTheButton()
	{
		Veteran(energy: 100, sparqs: 10);
		Opponent("oppA01", 1000, S("connector", 0, 0));
		Opponent("oppB01", 2000, S("connector", 0, 0));
		Load("grunt");
		C("click Start Simulation Button");
		Program.Run(1f);
		// Energy is set below the change fee, so the modal asks.
		gc.energy = 20;
		C("click Next Grid Button");
		Assert.StartsWith("Not enough energy to change grid!", ui.modalPanelGenerator.modalPanel.questionText.text);
		C("click Modal Panel/Button1");
		Assert.True(ui.simulateUIManager.nextGridButton.gameObject.activeSelf);
		// The third button pays with one SPARQ: sparqs go from 10 to 9, energy is spent to 0, and
		// the next grid loads.
		C("click Next Grid Button"); C("click Modal Panel/Button3");
		Program.Run(1f);
		Assert.Equal((9, 0f, "oppB01"), (gc.sparqs, gc.energy, gc.cloudServices.simGrid.user_id));
	}

	[Fact]
	public void NoOpponentEndsWithATooltipAndAnEmptyIdListFallsBackToSetup()
	{
		Veteran();
		// Only the player's own grid is on the server, so no opponent can be found.
		Opponent(gc.cloudServices.hashId + "01", 1000, S("solarTurret", 0, 2)); // the player's own grid
		Start();
		var from = Camera.main.WorldToScreenPoint(new Vector3(0, 0, 2)); var to = Camera.main.WorldToScreenPoint(new Vector3(2.6f, 0, 1.1f));
		C("touch " + from.x + " " + from.y); C("drag " + from.x + " " + from.y + " " + to.x + " " + to.y); // moved: a save in 3 s
		Load("grunt");
		C("click Start Simulation Button");
		Program.Run(1f);
		Assert.True(ui.toolTipText.text.Contains("weren't able to generate a grid"), GameHost.Screen.Show());
		Assert.True(ui.endSimulationManager.gameObject.activeSelf);
		Program.Run(3f);
		// The turret dragged to (2.6, 1.1) is saved, and later stands, at (2, 2).
		Assert.Contains("\"x_position\":2", ServerGrid(gc.cloudServices.hashId + "01"));
		C("click End Simulation/Ok Button"); C("click Modal Panel/Button1");
		Program.Run(1f);
		Assert.Equal(new Vector3(2, Utils.STRUCTURE_Y_POSITION, 2), gc.allStructures.Single().transform.position); // the move kept
		Opponent("oppA01", 1000, S("connector", 0, 0));
		// With the candidate ids cleared, loading the next grid finds the opponent saved after the
		// failed search.
		gc.potentialSimulationGridIds.Clear();
		gc.cloudServices.LoadNextSimGrid();
		Program.Run(1f);
		Assert.Equal("oppA01", gc.cloudServices.simGrid.user_id);
	}

	[Fact]
	public void FightBreaksTheGridThenResultsArePaidSavedAndTheDefenderIsCloakedAndNotified()
	{
		Veteran(energy: 1000);
		Opponent("oppA01", 1000, S("connector", 0, 2), S("connector", 3, 2));
		Load("crawler", "crawler", "crawler");
		C("click Start Simulation Button");
		Program.Run(1f);
		int credits = gc.credits;
		// One crawler is dropped beside each connector and one between them, at z 3.3, just
		// outside the build area.
		var enemy = DropAt("crawler", 0, 3.3f); DropAt("crawler", 3, 3.3f); DropAt("crawler", 1.5f, 3.3f);
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<EnemyClass>().Length);
		Assert.Equal((0.8f, 1f, 25f, 100f), (enemy.speed, enemy.fireRate, enemy.attackPower, enemy.healthScript.maxHealth));
		// The loop allows up to 60 s of game time and stops once the results show. Four more
		// seconds let them be sent.
		for (int i = 0; i < 60 && !ui.endSimulationManager.gameObject.activeSelf; i++) Program.Run(1f);
		Assert.True(ui.endSimulationManager.gameObject.activeSelf);
		Program.Run(4f);
		float destroyed = gc.gridDestroyedPercent;
		Assert.Equal(100f, destroyed);
		Assert.Equal(destroyed.ToString("N0") + "%", ui.endSimulationManager.destroyedText.text);
		Assert.True(gc.creditsEarned > 0);
		Assert.Equal(credits + gc.creditsEarned, gc.credits);

		var sims = ServerFile("dynamodb/Simulations.json");
		// The simulation id is the attacker's hashId, then 01, then ten digits.
		Assert.Matches("^" + gc.cloudServices.hashId + "01[0-9]{10}$", gc.lastSimulationId);
		Assert.Contains(gc.lastSimulationId, sims);
		Assert.Contains("oppA01", sims);
		var grid = ThirdParty.Json.LitJson.JsonMapper.ToObject(ServerFile("grids.json"))["oppA01"];
		Assert.Equal("0", grid["under_attack"].ToString());
		Assert.Equal(gc.cloudServices.simGrid.epoc_time, (int)grid["epoc_time"]); // sent to the second
		// Seconds left on the cloak: cloak_duration 6 gives 6 × 3600 = 21600, less up to 200 s of
		// test time.
		int cloakUntil = (int)grid["epoc_time"] - Utils.GetSecondsSinceEpoch(DateTime.UtcNow);
		Assert.InRange(cloakUntil, 6 * 3600 - 200, 6 * 3600); // hours, not days
		Assert.Contains("GRID ATTACKED", ServerFile("sns.log"));

		C("click End Simulation/Ok Button");
		C("click Modal Panel/Button1");
		Program.Run(1f);
		Assert.False(gc.simulationMode);
		Assert.True(ui.buildUI.activeSelf);
		// No replay was shared, so replays stay unavailable.
		Assert.Equal("false", gc.cloudServices.canViewReplays);

		string sent = gc.lastSimulationId; // the defender is cloaked now: no grid, results of nothing
		C("click Simulate Button"); C("click Start Simulation Button");
		Program.Run(1f);
		Assert.True(ui.endSimulationManager.gameObject.activeSelf);
		Assert.Empty(ui.endSimulationManager.enemiesUsedGridTransform.GetComponentsInChildren<EnemiesUsedPanel>());
		// No new result is sent, so the id is still the previous one.
		Assert.Equal(sent, gc.lastSimulationId);
	}

	[Fact]
	public void DefencesStructuresHurtSlowAndExplode()
	{
		Veteran();
		// Each defence sits beside a drop point. The battery is level 3B with 100 energy stored.
		Opponent("oppA01", 1000, S("solarTurret", 0, 3), S("windTurbine", -4, -3), S("cspTower", 4, -3), S("geothermalField", 0, -3), S("battery", 8, 3, "3B", 100));
		Load("grunt", "grunt", "grunt", "grunt", "grunt", "grunt");
		C("click Start Simulation Button");
		Program.Run(1f);
		var nearTurret = DropAt("grunt", 0, 4.2f); var nearBlades = DropAt("grunt", -4, -4.2f); var nearBeam = DropAt("grunt", 5.2f, -3.5f); var slowed = DropAt("grunt", 0, -4.2f);
		var battery = gc.allStructures.Select(s => s.GetComponent<StructureClass>()).First(s => s.structureType == "battery");
		var nearBattery = DropAt("grunt", 8, 4.2f);
		Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<EnemyClass>().Length);
		Program.Run(2f);
		// A destroyed enemy tests false, so it also counts as hurt.
		foreach (var e in new[] { nearTurret, nearBlades, nearBeam }) Assert.True(!e || e.healthScript.currentHealth < e.healthScript.maxHealth, e.name);
		// The grunt by the geothermal field must be slowed: its private speed multiplier, read by
		// reflection, is below 1.
		Assert.True((float)typeof(EnemyClass).GetField("speedMultiplyer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(slowed) < 1f);
		float before = nearBattery ? nearBattery.healthScript.currentHealth : 0f;
		// Breaking the battery must hurt the grunt standing beside it.
		battery.GetComponent<HealthScript>().TakeDamage(100000f);
		Program.Run(0.5f);
		Assert.True(battery.broken);
		Assert.True(!nearBattery || nearBattery.healthScript.currentHealth < before);
		var turret = gc.allStructures.Select(s => s.GetComponent<StructureClass>()).First(s => s.structureType == "solarTurret");
		turret.SetLevelTo(gc.structureUpgradeManger.dictionary["solarTurret2"]); // a new level after the turret has fired
		DropAt("grunt", 0, 4.2f);
		Program.Run(1.5f);
		// The new level's shot carries 65 damage.
		Assert.Equal(65f, turret.shot.GetComponent<DestroyByContact>().damageAmount);
	}

	[Fact]
	public void HatcherDeathDropsThreeCrawlersOnTheGround()
	{
		Veteran();
		Opponent("oppA01", 1000, S("battery", 0, 0));
		Load("hatcher", "crawler");
		C("click Start Simulation Button");
		Program.Run(1f);
		Drop("hatcher", 200, 540);
		Program.Run(3f);
		var hatcher = UnityEngine.Object.FindObjectOfType<EnemyClass>();
		// The hatcher is lifted 0.3 before it dies, so the check below shows the crawlers are set
		// down at ENEMY_Y_POSITION rather than at its height.
		hatcher.transform.position += new Vector3(0, 0.3f, 0);
		hatcher.healthScript.TakeDamage(100000f);
		Program.Run(0.2f);
		var crawlers = UnityEngine.Object.FindObjectsOfType<EnemyClass>().Where(e => e.type == "crawler").ToList();
		Assert.Equal(3, crawlers.Count);
		Assert.All(crawlers, c => Assert.True(Mathf.Abs(c.transform.position.y - Utils.ENEMY_Y_POSITION) < 0.05f));
		// One loaded crawler plus three hatched makes 4 used and none destroyed. With enemies
		// left, the fight goes on.
		Assert.Equal((4, 0), (gc.enemiesUsedDictionary["crawler"].numLoaded, gc.enemiesUsedDictionary["crawler"].numDestroyed));
		Assert.False(ui.endSimulationManager.gameObject.activeSelf);
	}

	[Fact]
	public void SystemLogsShowAttacksAndDefencesNewestFirstAndTheBadgeCountsNewDefences()
	{
		Veteran();
		var cs = gc.cloudServices;
		string me = cs.hashId;
		int now = Utils.GetSecondsSinceEpoch(DateTime.UtcNow);
		// The sim id is the attacker's id, 01 and the epoc in ten digits. replay_link holds ago,
		// so the played URL shows which row played.
		SimulationResultDTO R(string att, string def, int ago, string name) => new SimulationResultDTO {
			sim_id = att + "01" + (now - ago).ToString("D10"), epoc_time = now - ago, simulating_user_id = att, simulating_user_name = name, defending_user_id = def,
			defending_user_name = name, percent_grid_destroyed = 40, energy_collected = 100, credits_earned = 5, replay_link = ago.ToString(), timestamp = DateTime.UtcNow.AddSeconds(-ago),
			enemiesUsed = new List<EnemiesUsedDTO> { new EnemiesUsedDTO { type = "grunt", level = 1, numLoaded = 3, numDestroyed = 2 } } };
		// Two defences of the player's grid (300 s and 100 s ago) and two attacks by the player
		// (200 s and 250 s ago).
		cs.CloudSyncSimulationResult(R("x", me + "01", 300, "Old foe"));
		cs.CloudSyncSimulationResult(R("y", me + "01", 100, "New foe"));
		cs.CloudSyncSimulationResult(R(me, "z01", 200, "Victim"));
		cs.CloudSyncSimulationResult(R(me, "w01", 250, "Prey"));
		Program.Run(0.5f);
		cs.UpdateSimulationDefenseBadgeCount();
		Program.Run(0.5f);
		// The badge counts both defences. Opening the logs hides it, and a later count gives 0.
		Assert.Equal("2", ui.defenseBadgeText.text);
		Assert.True(ui.defenseBadgeText.transform.parent.gameObject.activeSelf);

		C("click System Logs Button");
		Program.Run(0.5f);
		var logs = ui.systemLogsPanel.scrollPanelTransform.GetComponentsInChildren<LogPanel>();
		// Rows are newest first: 100 s before 300 s here, and 200 s before 250 s on the attacks
		// tab.
		Assert.Equal(new[] { "New foe", "Old foe" }, logs.Select(l => l.aliasText.text));
		Assert.False(ui.defenseBadgeText.transform.parent.gameObject.activeSelf);
		C("click System Logs Panel/Simulations Tab");
		Program.Run(0.5f);
		Assert.Equal(new[] { "Victim", "Prey" }, ui.systemLogsPanel.scrollPanelTransform.GetComponentsInChildren<LogPanel>().Select(l => l.aliasText.text));
		// Two Replay buttons make the plain click ambiguous. #2 is Prey's row, whose link is 250.
		Assert.StartsWith("ambiguous", C("click Replay Button"));
		C("click Replay Button #2"); // the host presses the Nth of equal buttons
		Assert.Contains("Played replay: https://api.everyplay.com/videos/250\n", GameHost.Screen.Show());
		cs.UpdateSimulationDefenseBadgeCount();
		Program.Run(0.5f);
		Assert.Equal("0", ui.defenseBadgeText.text);
	}

	[Fact]
	public void SharedReplayIsUploadedLinkedRewardedAndPlaysFromTheLog()
	{
		Veteran(sparqs: 10);
		Opponent("oppA01", 1000, S("connector", 0, 0));
		Load("crawler");
		C("click Start Simulation Button");
		Program.Run(1f);
		Drop("crawler", 200, 540);
		Program.Run(2f);
		C("click End Simulation Button");
		Program.Run(4f);
		C("click End Simulation/Ok Button");
		// The second modal button leads to the upload offer. Accepting it with the first pays 5
		// SPARQs, so sparqs go from 10 to 15.
		C("click Modal Panel/Button2");
		Program.Run(1f);
		Assert.Equal("Uploading your video earns you 5 SPARQS!", ui.modalPanelGenerator.modalPanel.questionText.text);
		C("click Modal Panel/Button1");
		Assert.Equal(15, gc.sparqs);
		Assert.Equal("true", gc.cloudServices.canViewReplays);
		Assert.False(gc.simulationMode);
		// The newest uploaded video's id is stored as the result's replay_link in {"S": ...} form.
		// Spaces are removed before matching.
		int video = Everyplay.Uploaded.Keys.Max();
		Assert.Contains("\"replay_link\":{\"S\":\"" + video + "\"}", ServerFile("dynamodb/Simulations.json").Replace(" ", ""));

		C("click System Logs Button");
		C("click System Logs Panel/Simulations Tab");
		Program.Run(0.5f);
		var log = ui.systemLogsPanel.scrollPanelTransform.GetComponentInChildren<LogPanel>();
		log.replayButton.onClick.Invoke();
		Program.Run(0.5f);
		Assert.Contains("Played replay: https://api.everyplay.com/videos/" + video + "\n", GameHost.Screen.Show());
		// A replay_link of "null" hides the replay button, and the no-replay text answers with a
		// tooltip.
		log.InitLogPanel(new SimulationResultDTO { sim_id = "x01" + "1234567890", replay_link = "null", timestamp = DateTime.UtcNow }, true);
		Assert.False(log.replayButton.gameObject.activeSelf);
		log.noReplayText.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Assert.StartsWith("Hmmm...the cameras must have gone down", ui.toolTipText.text);

		// the next attack's replay shared through the delayed modal earns its own reward
		Load("crawler");
		C("click Start Simulation Button"); Program.Run(1f);
		Drop("crawler", 200, 540); Program.Run(2f);
		C("click End Simulation Button"); Program.Run(4f);
		C("click End Simulation/Ok Button");
		// The delayed sharing prompt, started here by hand, shows the same offer.
		EveryplayManager.instance.StartCoroutine(EveryplayManager.instance.DelayShowEveryplayModal(0.1f));
		Program.Run(1f);
		Assert.Equal("Uploading your video earns you 5 SPARQS!", ui.modalPanelGenerator.modalPanel.questionText.text);
	}
}
