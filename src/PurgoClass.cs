/*
 * Tracks which upgrades are equipped through a string of characters, one per upgrade position,
 * where "1" means equipped, and derives stats from the equipped upgrades. It also manages the
 * array of builder bots. The constructor finds the tagged upgrade objects in the scene, and
 * DetermineEquippedUnlocked resets the stats to their base values and adds the amount of each
 * equipped upgrade. EquipUpgrade writes a "1" and recomputes everything. Builder bots are loaded
 * from a comma-separated string, saved back into that format, and matched to structures by the bot
 * index each structure stores.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PurgoClass{

	GameController gameController;

	/// <summary>
	/// Base values that ResetUpgradeStats restores before the equipped upgrades add their amounts.
	/// </summary>
	const int BASE_ENERGY_STORAGE = 10000;

	const float BASE_RECYCLE_AMOUNT = 0.1F;

	const int BASE_CLOAK_DURATION = 6;

	const int BASE_BUILDER_BOTS = 1;

	[ReadOnly]
	public int zbMax = 100;

	[ReadOnly]
	public int energyStorage;

	[ReadOnly]
	public float recycleAmount;

	[ReadOnly]
	public int cloakDuration;

	[ReadOnly]
	public int builderBotCount;

	[ReadOnly]
	public int zbCurrent;

	[ReadOnly]
	public int zbLoaded;

	[ReadOnly]
	public string upgradeData;

	public GameObject[] upgrades;

	[ReadOnly]
	public BuilderBot[] builderBots;

	/// <summary>
	/// InitUpgrades runs at once, so the stats are valid as soon as the object exists. upgradeData
	/// must be long enough for every upgrade position, or Substring throws.
	/// </summary>
	public PurgoClass(string upgradeDataLoaded, GameController gameController){
		this.gameController = gameController;
		upgradeData = upgradeDataLoaded;
	
		InitUpgrades ();
	}

	public void InitUpgrades(){
		upgrades = GameObject.FindGameObjectsWithTag ("Purgo Upgrade");
		
		// An empty result only logs an error; processing continues with no upgrades.
		if (upgrades.Length == 0) {
			Debug.LogError("Error No Purgo Upgrades Found");
		}

		DetermineEquippedUnlocked ();
	}

	public void DetermineEquippedUnlocked(){
		// The reset comes first so that repeated calls don't stack upgrade amounts.
		ResetUpgradeStats ();

		if (upgrades == null) {
			Debug.LogError ("Upgrades Not Found");
			return;
		}

		foreach (GameObject go in upgrades) {
			PurgoUpgrade pu = go.GetComponent<PurgoUpgrade> ();

			//Check Equipped
			if ((upgradeData.Substring (pu.position, 1)) == "1") {
				pu.SetEquipped (true);
				UpdateStats(pu);
			} else {
				pu.SetEquipped (false);
			}

			//Check Unlocked (if a single pair is unlocked, return true)
			int startPosition = pu.position - (pu.position % 2) - 2;
			// An upgrade unlocks when either upgrade of the pair before its own pair is equipped.
			// For position 5, the pair starts at 5-1-2=2 and covers characters 2 and 3; position 4
			// gives the same start. Positions 0 and 1 get a negative start, so they use "11" and
			// are always unlocked.
			string pair = startPosition >= 0 ? upgradeData.Substring(startPosition, 2) : "11";
				if((pair).StartsWith("1") || (pair).EndsWith("1")){
					pu.SetUnlocked(true);
				}else{
					pu.SetUnlocked(false);
				}

		}
	}

	public void EquipUpgrade(int pos){
		// Remove plus Insert replaces the single character at pos with "1".
		upgradeData = (upgradeData.Remove (pos, 1));
		upgradeData = upgradeData.Insert (pos, "1");

		// The stats and visuals are recomputed before the UI reads them.
		DetermineEquippedUnlocked ();
		gameController.uiController.SetEnergyGroupInfo();

		//Builder Bot
		if(pos == 9){
			AddBuilderBot();
			gameController.uiController.purgoUIManager.SetBotsActive();
		}
	}

	public void ResetUpgradeStats(){
		energyStorage = BASE_ENERGY_STORAGE;
		recycleAmount = BASE_RECYCLE_AMOUNT;
		cloakDuration = BASE_CLOAK_DURATION;
		builderBotCount = BASE_BUILDER_BOTS;
	}

	/// <summary>
	/// Unknown types change nothing. Recycle amounts are percentages: an amount of 5 adds 0.05,
	/// taking 0.1 to 0.15.
	/// </summary>
	public void UpdateStats(PurgoUpgrade upgrade){

		switch (upgrade.type) {
		case "Energy Storage":
			energyStorage += upgrade.amount;
			break;
		case "Builder Bots":
			builderBotCount += upgrade.amount;
			break;
		case "Recycle Amount":
			recycleAmount += (float)upgrade.amount / 100;
			break;
		case "Cloak Duration":
			cloakDuration += upgrade.amount;
			break;
		default:
			break;
		}
	}

	public void InitBuilderBots(string builderBotString){

		// Only counts of 1 or 2 build an array; any other count returns and leaves builderBots
		// unchanged.
		if (builderBotCount == 1 || builderBotCount == 2) {
			builderBots = new BuilderBot[builderBotCount];
		} else {
			return;
		}

		builderBotString = (string.IsNullOrEmpty (builderBotString)) ? string.Empty : builderBotString;

		// An empty input splits into one empty entry. Entries beyond the bot count make the loop
		// return; bots with no entry get an empty string. With 2 bots, "a,b,c" ignores "c", and
		// "a" leaves bot 1 empty.
		string[] args = builderBotString.Split (',');

		for (int i = 0; i < args.Length; i++) {
				if (i < builderBots.Length) {
						builderBots [i] = new BuilderBot (args [i]);
				} else {
						return;
				}
		}
		for (int i = args.Length; i < builderBots.Length; i++) {
				builderBots [i] = new BuilderBot (string.Empty);
		}
	}

	public int GetBotsInUse(){
		int result = 0;
		for (int i = 0; i < builderBots.Length; i++) {
			if(builderBots[i].isBuilding == true){
				result += 1;
			}
		}

		return result;
	}

	/// <summary>
	/// Returns the first idle bot, or -1 when all bots are building.
	/// </summary>
	public int GetAvailableBotIndex(){

		for (int i = 0; i < builderBots.Length; i++) {
			if(builderBots[i].isBuilding == false){
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// sc.upgradingBot must be a valid index. A bot counts as building the structure when it is on
	/// the current map with the same type and level, and its completion time is within 3 seconds of
	/// the structure's.
	/// </summary>
	public bool BotIsBuildingStructure(StructureClass sc){
		if(builderBots[sc.upgradingBot].isBuilding == true && 
		   builderBots[sc.upgradingBot].map == sc.gameController.cloudServices.GetCurrentMap() && 
		   builderBots[sc.upgradingBot].structureType == sc.structureType && 
		   builderBots[sc.upgradingBot].structureLevel == sc.structureLevel){
			if(Mathf.Abs((float)(builderBots[sc.upgradingBot].completeDate - sc.buildCompletedTime).TotalSeconds) <= 3f){
				return true;
			}
		}
		return false;
	}

	public void ClearBuilderBot(StructureClass sc){

		if (BotIsBuildingStructure (sc)) {
			builderBots[sc.upgradingBot].ResetBot();
			gameController.uiController.purgoUIManager.RefreshOnNextUpdate();
		} else {
		}


	}

	/// <summary>
	/// With two bots, returns the one that finishes first; a tie gives 0. Any other count gives 0.
	/// </summary>
	public int GetNextAvailableBuilderBot(){
		if(builderBots.Length == 2){
			if(DateTime.Compare(builderBots[0].completeDate,builderBots[1].completeDate) <= 0){
				return 0;
			}
			return 1;
		}
		return 0;
	}

	public void AddBuilderBot(){
		List<BuilderBot> temp = new List<BuilderBot>();
		for (int i = 0; i < builderBots.Length; i++) {
			temp.Add(builderBots[i]);
		}
		temp.Add(new BuilderBot(string.Empty));
		builderBots = temp.ToArray ();
	}

	/// <summary>
	/// Produces the comma-joined format that InitBuilderBots splits.
	/// </summary>
	public string GetBuilderBotsDBString(){
		string result = string.Empty;

		for (int i = 0; i < builderBots.Length; i++) {
			result += builderBots[i].ToDBString() + ",";
		}

		if (builderBots.Length > 0) {
			result = result.TrimEnd(',');
		}
		return result;
	}

	/// <summary>
	/// Resets bots on the current map whose index has no structure under construction.
	/// </summary>
	public void RecalculateBotsInUse(){


		for (int i = 0; i < builderBots.Length; i++) {
			if(builderBots[i].map == gameController.cloudServices.GetCurrentMap() && gameController.GetStructureUnderConstruction(i) == null){
				builderBots[i].ResetBot();
			}
		}
	}




}
