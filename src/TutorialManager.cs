/*
 * Runs the game's scripted tutorials. InitTutorial picks a builder by tutorial name and saved
 * step, and that builder returns a queue of TutorialStep objects that is played from front to
 * back. Each step first plays its dialog lines through the UI controller. The callback on the
 * step's closing line calls NextToolTip, which drops the blank tooltip at the head of the step and
 * shows the next one, wiring a button or game event so that finishing the tooltip calls
 * NextToolTip again. When a step runs out of tooltips, NextStep drops it and starts the next step,
 * and an empty queue means no tutorial is running. Tooltip and dialog callbacks save progress with
 * cloudServices.UpdateDialogInfo and copy it into currentStep, so a later InitTutorial call with
 * the saved step resumes partway through.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Events;

/// <summary>
/// Not a MonoBehaviour, so instances are made with new and wired up by whoever creates them. The
/// step queue and the two step strings belong to the instance, while the two dictionaries are
/// static and shared by every instance.
/// </summary>
public class TutorialManager{
	/// <summary>
	/// Every UI element, the game controller and the cloud save layer are reached through this
	/// reference. It must be set before any method here runs, because nearly every method
	/// dereferences it without a null check.
	/// </summary>
	[AlertIfNull]
	public UIController uiController;
	/// <summary>
	/// Queue of pending steps. Element 0 is the step being played, and inside it toolTipSet[0] is
	/// the tooltip on screen. It stays null until the first builder result is stored, is replaced
	/// by each builder's fresh list, and is shrunk in place by NextStep. An empty list is how the
	/// class knows a tutorial has ended.
	/// </summary>
	public IList<TutorialStep> tutorialStepList;

	/// <summary>
	/// Name given to InitTutorial. It is kept even when the "complete" redirect plays the Level06
	/// step instead, so it can differ from the builder actually in use.
	/// </summary>
	public string currentTutorial;
	/// <summary>
	/// Step the player has reached. It starts as the step given to InitTutorial and is moved
	/// forward by callbacks, alongside the value they save with UpdateDialogInfo.
	/// DetermineDefaultStructureInBuildMenu compares it against fixed step strings.
	/// </summary>
	public string currentStep;

    static Dictionary<string, int> tutorialDict;
    static Dictionary<string, int> dialogInfoStep;

    /// <summary>
    /// Shared closing line for several steps. The callback attached to it grants Sparqs: 150 in the
    /// two star tutorials and 1000 in the Map 02, 03 and 04 steps. It also calls NextToolTip to
    /// move from the dialog to the tooltips.
    /// </summary>
    string giveSparqsDialog = "Oh and before I forget, here are some Sparqs I collected while on our ship to help you complete your next objective!";



	/// <summary>
	/// Starts a tutorial unless one is already running. tutorialName picks the builder and step is
	/// the saved resume point; a map builder given a later step returns fewer steps, so the player
	/// carries on where they stopped. An empty result hides the dialog panel, and a non-empty one
	/// starts the first step's dialog.
	/// </summary>
	public void InitTutorial(string tutorialName, string step){
        // A running tutorial is never interrupted. The call is dropped, not queued, so anything
        // that should still be shown later needs another call after the queue empties.
        if(CurrentlyInTutorial()){
			return;	} //already in a tutorial
		// These are stored before the "complete" branch changes the local tutorialName and step.
		// After a redirect they still hold the caller's values, for example "05" and "complete"
		// while the Level06 "waiting" step plays.
		currentTutorial=tutorialName;
		currentStep=step;
		// A finished tutorial normally shows nothing. The one exception is when the unlocked map
		// is "06" and the level06 entry in gridDataSet reads "waiting": any completed tutorial is
		// then turned into Level06's "waiting" step, which announces that Map 06 is open.
		if(step=="complete"){
			if((uiController.gameController.cloudServices.GetUnlockedMap()=="06")&&(uiController.gameController.cloudServices.gridDataSet.Get("level06")=="waiting")){
				tutorialName="06";
				step="waiting";
			} else {
				// Nothing to play, so the dialog panel is hidden and the step queue is left as it
				// was. currentTutorial and currentStep have already taken the new values.
				uiController.dialogPanel.gameObject.SetActive(false);
				return;
			}
		}
		// Map tutorials "01" to "11" receive the step and may skip ahead, while the named one-off
		// tutorials ignore it and return their full list every time. A name with no case leaves
		// tutorialStepList untouched; after the guard above, that is either null or an empty list.
		switch(tutorialName){
		case "01":
			tutorialStepList=Level01(step);	break;
		case "02":	//WindTurbine
			tutorialStepList=Level02(step);	break;
		case "03":	//BigBaddy
			tutorialStepList=Level03(step);	break;
		case "04":	//Upgrades and Shop
			tutorialStepList=Level04(step);	break;
		case "05":	//CSPTower
			tutorialStepList=Level05(step);	break;
		case "06":	//RECLAIM Recruits
			tutorialStepList=Level06(step);	break;
		case "07":
			tutorialStepList=Level07(step);	break;
		case "08":
			tutorialStepList=Level08(step);	break;
		case "09":
			tutorialStepList=Level09(step);	break;
		case "10":
			tutorialStepList=Level10(step);	break;
		case "11":
			tutorialStepList=Level11(step);	break;
		// Some named tutorials map to builders with other names: CapacityStar plays
		// EnergyStarTutorial and CleanAirStar plays CAPsTutorial.
		case "CapacityStar":
			tutorialStepList=EnergyStarTutorial();	break;
		case "CleanAirStar":
			tutorialStepList=CAPsTutorial();	break;
		case "FirstDefense":
			tutorialStepList=FirstDefenseTutorial();	break;
		case "CantOpenWorldMap":
			tutorialStepList=CantNavigateWorldMap();	break;
		case "NextMap":
			tutorialStepList=NextMapTutorial();	break;
		case "LowSparqs":
			tutorialStepList=LowSparqsTutorial();	break;
		case "CollectEnergy":
			tutorialStepList=CollectEnergyTutorial();	break;
		case "UpgradeTurret":
			tutorialStepList=UpgradeTurretTutorial();	break;
		case "FoundSparqs":
			tutorialStepList=FoundSparqsTutorial();	break;

		}
		// Skipped only when no list has ever been stored and the name matched no case, so an
		// unknown first tutorial leaves the dialog panel as it is.
		if(tutorialStepList!=null){
            // An empty queue hides the dialog panel instead of starting anything. This happens
            // with Level08 to Level11, with Level07 at "waiting", and with a step past a map's
            // tutorial, such as Level03 given "02".
            if (tutorialStepList.Count == 0)
                uiController.dialogPanel.gameObject.SetActive(false);
            else
                BeginStepDialog();
		}
	}

	//Starting a few things for other types of tutorials aside from Level01
	public void BeginStepDialog(){
		// Every step built in this class carries a dialog set, so this branch is the one taken.
		// InitDialogPanel hands the lines to the UI, and the callback on the step's closing line
		// calls NextToolTip to begin the tooltips. A step without dialog would go straight to its
		// tooltips.
		if(tutorialStepList[0].dialogSet!=null){
			uiController.InitDialogPanel(tutorialStepList[0].dialogSet);
		}else{	//no dialog begin tooltips
			NextToolTip();
		}
	}
	/// <summary>
	/// Advances the head step by one tooltip. It closes toolTipSet[0] by running its completion
	/// callback and unhooking its listeners, then removes it. It then either ends the step through
	/// NextStep or shows the new toolTipSet[0] with fresh listeners. Every builder here puts a
	/// blank ToolTipObject at index 0, and the first call after a dialog removes it, which brings
	/// the first real tooltip to the head.
	/// </summary>
	public void NextToolTip(){
        //close previous tooltip and remove callbacks
        if (tutorialStepList[0].toolTipSet != null && tutorialStepList[0].toolTipSet[0] != null && tutorialStepList[0].toolTipSet[0].text != null) {
            // A tooltip's callbackAction is its completion action: it runs here, when the player
            // leaves the tooltip, not when it appears. For example, the SIMULATE tooltip in
            // Map1Step001 loads the tutorial troops and saves step "02" only after the button
            // press has routed back into this method.
            if (tutorialStepList[0].toolTipSet[0].callbackAction != null)
                tutorialStepList[0].toolTipSet[0].callbackAction.Invoke();
            // Listeners come off before advancing so that another click, or another firing of the
            // same event, does not skip the next tooltip. Level01 reuses buildButton and
            // buildStartedEvent across several consecutive steps.
            if (tutorialStepList[0].toolTipSet[0].triggerButton != null)
                tutorialStepList[0].toolTipSet[0].triggerButton.onClick.RemoveListener(NextToolTip);
            // The empty catch swallows any exception from this removal, including the
            // NullReferenceException thrown for a button-only tooltip whose triggerEvent is null.
            // Such tooltips therefore still reach the removal below.
            try { tutorialStepList[0].toolTipSet[0].triggerEvent.RemoveListener(NextToolTipObjectID); } catch { }
        }

        //Remove the current tooltip
        if (tutorialStepList[0].toolTipSet.Count > 0)
			tutorialStepList[0].toolTipSet.RemoveAt(0);

        //If there are no tooltips remaining, next step
		if(tutorialStepList[0].toolTipSet.Count<=0){
			// The return matters. NextStep has already moved to the next step or emptied the
			// queue, and the code below would otherwise wire up the next step's blank tooltip or
			// index an empty list.
			NextStep();	return;
		}

        //open the next tooltip
        ToolTipObject tto = tutorialStepList[0].toolTipSet[0];
        if (tto!=null){
            if (tto.triggerButton!= null)
                tto.triggerButton.onClick.AddListener(NextToolTip);
            if (tto.triggerEvent != null)
                tto.triggerEvent.AddListener(NextToolTipObjectID);
			// Listeners are attached before NextToolTip returns. Callbacks such as the one in
			// Map1Step006 rely on this when they invoke buildCompleteEvent straight after calling
			// NextToolTip, because the invoke then completes the tooltip that was just shown.
			uiController.LaunchToolTip(tto);
        }
    }

    /// <summary>
    /// Adapter that lets int-carrying events such as buildCompleteEvent advance a tooltip. The
    /// argument is ignored, so any firing counts, whatever object it names, including the Invoke(0)
    /// calls made by the wait-for-build steps.
    /// </summary>
    public void NextToolTipObjectID(int objectID) {
        NextToolTip();
    }

	/// <summary>
	/// Ends the head step: it hides the tooltip panel, drops the step and starts the next step's
	/// dialog. When the last step is dropped nothing more runs, and CurrentlyInTutorial turns
	/// false, so InitTutorial will accept a new tutorial.
	/// </summary>
	public void NextStep(){
		uiController.toolTipPanel.gameObject.SetActive(false);
		tutorialStepList.RemoveAt(0);
		if(tutorialStepList.Count>0){
			BeginStepDialog();
		}
	}

	/// <summary>
	/// True while any step is queued. Null (nothing ever started) and an empty list (finished, or a
	/// builder returned nothing) both count as not being in a tutorial.
	/// </summary>
	public bool CurrentlyInTutorial(){
		return ((tutorialStepList!=null)&&(tutorialStepList.Count>0));
	}


	/// <summary>
	/// Offers two follow-up tutorials, but only once the level01 dialog is recorded as complete and
	/// nothing is playing; the checks go through uiController.tutorialManager. CollectEnergy is
	/// checked first and wins when both apply. Each is offered only while its own dialog is not
	/// complete, and at most one is started per call.
	/// </summary>
	public void CheckForAdditionalTutorials(){ 
        if (uiController.gameController.cloudServices.AlreadyCompletedDialog("level01")) {
			if(!uiController.tutorialManager.CurrentlyInTutorial()){
                //Check if Energy collection is needed
                if (!uiController.gameController.cloudServices.AlreadyCompletedDialog("CollectEnergy"))
                    if ((StructureHasEnergy() && uiController.gameController.energy < uiController.gameController.purgo.energyStorage - 1000)){
                        uiController.tutorialManager.InitTutorial("CollectEnergy", "00");
                        return;
                    }
                //Check if Turret Upgrade is needed
                if (!uiController.gameController.cloudServices.AlreadyCompletedDialog("UpgradeTurret"))
                    if (CanUpgradeTurret()) {
                        uiController.tutorialManager.InitTutorial("UpgradeTurret", "00");
                        return;
                    }
            }
        }
	}

    /// <summary>
    /// Linear scan of allStructures that returns on the first structure storing more than 10
    /// energy. Entries without a StructureClass are skipped, and an empty array gives false.
    /// </summary>
    public bool StructureHasEnergy() {
        for (int i = 0; i < uiController.gameController.allStructures.Length; i++) {
            StructureClass sC = uiController.gameController.allStructures[i].GetComponent<StructureClass>();
            if (sC != null)
                if (sC.energyInStorage > 10)
                    return true;
        }
        return false;
    }
    /// <summary>
    /// Both conditions must hold: ship energy strictly above the listed cost of the solarTurret2
    /// upgrade, and at least one solarTurret whose structureLevel string is "1". Levels are
    /// compared as text, not as numbers.
    /// </summary>
    public bool CanUpgradeTurret() {
        // Example: with a cost of 5000, energy of exactly 5000 returns false without scanning,
        // while 5001 goes on to look for a level "1" solar turret.
        if (uiController.gameController.energy > uiController.gameController.structureUpgradeManger.dictionary["solarTurret2"].cost) {
            for (int i = 0; i < uiController.gameController.allStructures.Length; i++) {
                StructureClass sC = uiController.gameController.allStructures[i].GetComponent<StructureClass>();
                if (sC != null)
                    if (sC.structureType == "solarTurret")
                        if (sC.structureLevel == "1")
                            return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Lets the build menu preselect the structure the current step asks for. Outside a tutorial,
	/// or on any step not listed, the caller's structureType is returned unchanged. Example:
	/// tutorial "01" at step "09" returns "connector" whatever was requested.
	/// </summary>
	public string DetermineDefaultStructureInBuildMenu(string structureType){
		if(!CurrentlyInTutorial()) return structureType;
		if(currentTutorial=="01"){
            // Level01 steps "05", "07", "09" and "12" are the points where Map1Step005, 007, 009
            // and 012 ask the player to build that structure.
            if (currentStep == "05")  return  "solarField";
            else if (currentStep == "07")  return  "battery";
            else if (currentStep == "09")  return  "connector";
            else if (currentStep == "12")  return  "solarTurret";
        } else if(currentTutorial=="02"){
            // Step "02" is the Map2Step2 point where a Wind Turbine is to be built; Level02 saves
            // "02" when the player travels to Map 02.
            if (currentStep == "02")  return  "windTurbine";
        } else if(currentTutorial=="05"){
            // Only step "00" is matched here, so a Level05 tutorial started at "01" still plays
            // Map5Step1 but gets no preselected CSP Tower.
            if (currentStep == "00")  return  "cspTower";
		}
		return structureType;
	}

	#region Specific Tutorials
	//////////////////////////////////////////-
	// LEVEL_01 //////////////////////////////
	//////////////////////////////////////////
	public List<TutorialStep> Level01(string step){
		List<TutorialStep> tsl=new List<TutorialStep>();
		// The HUD is first shown in full. The cases below hide parts of it as they chain, so a
		// later resume point leaves more of it visible, and the step callbacks turn the hidden
		// parts back on as the tutorial reaches them.
		uiController.energyGroup.SetActive(true);
		uiController.buildButton.gameObject.SetActive(true);
		uiController.sparqsGroup.SetActive(true);
		uiController.creditsGroup.SetActive(true);
		uiController.simulateUIManager.nextGridButton.gameObject.SetActive(true);
		uiController.simulateUIManager.endSimulationButton.gameObject.SetActive(true);
		uiController.cloakManager.gameObject.SetActive(true);
		uiController.simulateButton.gameObject.SetActive(true);
		uiController.upperRightGroup.SetActive(true);
		uiController.systemLogsButton.gameObject.SetActive(true);
		switch(step){
		// An unrecognised step is treated like "01" and replays Level01 from the start.
		default: 
		case "01": //Intro message, destroy grid
			// quickLoginButton appears only on a fresh start. energyGroup stays hidden until the
			// first callback in Map1Step001 grants energy and shows it.
			uiController.quickLoginButton.gameObject.SetActive(true);
			uiController.energyGroup.SetActive(false);
			tsl.Add(Map1Step001());
			// goto case is C#'s explicit fall-through; every non-final case here ends with one so
			// that all later steps are appended.
			goto case "02";
		case "02": //Explain Trial Simulation Panel
			tsl.Add(Map1Step002());
			goto case "03";
		case "03": //Setup sim, launch
			// Credits stay hidden through the first simulation, until the final tooltip callback
			// of Map1Step003 shows them.
			uiController.creditsGroup.SetActive(false);
			tsl.Add(Map1Step003());
			// Map1Step003 and Map1Step004 are added together here, so a resume at "04" adds no
			// step of its own and goes straight on to the solar field.
			tsl.Add(Map1Step004());
			goto case "04";
		case "04": //cred explain dialog
			goto case "05";
		case "05": //build a solarfield
			// The build button and upper-right group are hidden until the callbacks of Map1Step005
			// reveal them for the first build.
			uiController.buildButton.gameObject.SetActive(false);
			uiController.upperRightGroup.SetActive(false);
			tsl.Add(Map1Step005());
			goto case "06";
		case "06": //wait for dude to finish
			// The wait-for-build step is added only while the solar field is unfinished, so a grid
			// that already has a complete one skips to the battery. sparqsGroup is hidden only in
			// that case, and a dialog callback in Map1Step006 shows it again.
			if(!uiController.gameController.GridContainsCompleteStructure("solarField")){
				uiController.sparqsGroup.SetActive(false);
				tsl.Add(Map1Step006());
			}
			goto case "07";
		case "07": //build a battery
			tsl.Add(Map1Step007());
			goto case "08";
		case "08": //wait for dude to finish
			// Same rule for the battery: Map1Step008 is added only while no complete battery is on
			// the grid.
			if(!uiController.gameController.GridContainsCompleteStructure("battery"))
			tsl.Add(Map1Step008());
			goto case "09";
		case "09": //build a connector
			tsl.Add(Map1Step009());
			goto case "10";
		case "10": //wait for dude to finish
			// Same rule for the connector: Map1Step010 is added only while no complete connector
			// is on the grid.
			if(!uiController.gameController.GridContainsCompleteStructure("connector"))
			tsl.Add(Map1Step010());
			goto case "11";
		case "11": //move structures into a single micro grid
			tsl.Add(Map1Step011());
			goto case "12";
		case "12": //build solarturret
			tsl.Add(Map1Step012());
			goto case "13";
		case "13": //wait for dude to finish
			// Same rule for the solar turret: Map1Step013 is added only while no complete turret
			// is on the grid.
			if(!uiController.gameController.GridContainsCompleteStructure("solarTurret")){
			tsl.Add(Map1Step013());
			}
			goto case "14";
		case "14": //final instructions
			// The last step starts with the map UI, simulation controls and logs button hidden.
			// Callbacks in Map1Step014 show them again and open the map.
			uiController.mapUIManager.gameObject.SetActive(false);
			uiController.simulateButton.gameObject.SetActive(false);
			uiController.cloakManager.gameObject.SetActive(false);
			uiController.simulateUIManager.nextGridButton.gameObject.SetActive(false);
			uiController.simulateUIManager.endSimulationButton.gameObject.SetActive(false);
			uiController.systemLogsButton.gameObject.SetActive(false);
			tsl.Add(Map1Step014());	break;
		// InitTutorial never sends "complete" here, because it returns early or redirects to
		// tutorial "06". A direct call still shows the full HUD from above and gets an empty list.
		case "complete":
			break;
		}
		return tsl;
	}

	//////////////////////////////////////////-
	// LEVEL_02
	//////////////////////////////////////////
	public List<TutorialStep> Level02(string step){ //Wind Turbine
		List<TutorialStep> tsl=new List<TutorialStep>();
		// Checked first because "complete" sorts after "02" and would otherwise still receive
		// Map2Step4.
		if(step=="complete") return tsl;
		// Every other step receives the closing step, so Level02 is never empty for a non-complete
		// step.
		tsl.Add(Map2Step4());
		if(String.CompareOrdinal(step,"02")<1) tsl.Add(Map2Step2());
		if(String.CompareOrdinal(step,"01")<1) tsl.Add(Map2Step1());
		tsl.Reverse();
		return tsl;
	}
	//////////////////////////////////////////-
	// LEVEL_03
	//////////////////////////////////////////
	public List<TutorialStep> Level03(string step){ //Crawler Step
		// Only steps sorting at or before "01", such as "00" or "01", produce the single step.
		// Anything later gives an empty list, which InitTutorial treats as nothing to show, and
		// Reverse has no effect on one element.
		List<TutorialStep> tsl=new List<TutorialStep>();
		if(step=="complete") return tsl;
		if(String.CompareOrdinal(step,"01")<1) tsl.Add(Map3Step1());
		tsl.Reverse();
		return tsl;
	}
	//////////////////////////////////////////-
	// LEVEL_04 - Shop Tutorial
	//////////////////////////////////////////
	public List<TutorialStep> Level04(string step){ //Shop Step
		// Same resume rule as Level03: Map4Step1 for steps up to "01", an empty list afterwards.
		List<TutorialStep> tsl=new List<TutorialStep>();
		if(step=="complete") return tsl;
		if(String.CompareOrdinal(step,"01")<1) tsl.Add(Map4Step1());
		tsl.Reverse();
		return tsl;
	}
	//////////////////////////////////////////-
	// LEVEL_05 - CSP Tutorial
	//////////////////////////////////////////
	public List<TutorialStep> Level05(string step){ //CSP Step
		// Same resume rule as Level03. DetermineDefaultStructureInBuildMenu preselects the CSP
		// Tower only when the step is "00".
		List<TutorialStep> tsl=new List<TutorialStep>();
		if(step=="complete") return tsl;
		if(String.CompareOrdinal(step,"01")<1) tsl.Add(Map5Step1());
		tsl.Reverse();
		return tsl;
	}
	//////////////////////////////////////////-
	// LEVEL_06 - RECLAIM RECRUITS
	//////////////////////////////////////////
	public List<TutorialStep> Level06(string step){ //RECLAIM Recruits
		// The two branches exclude each other. "waiting" sorts after "01", so it yields only
		// MapNowAvailable, whose callback saves level06 as "00"; a later call with "00" or "01"
		// then yields Map6Step1. The list never holds more than one step.
		List<TutorialStep> tsl=new List<TutorialStep>();
		if(step=="complete") return tsl;
		if(step=="waiting") tsl.Add(MapNowAvailable());
		if(String.CompareOrdinal(step,"01")<1) tsl.Add(Map6Step1());
		tsl.Reverse();
		return tsl;
	}

	//////////////////////////////////////////-
	// LEVEL_07 - TEMP NOT AVAIL
	//////////////////////////////////////////
	public List<TutorialStep> Level07(string step){
		// Any step other than "complete" and "waiting" plays MapNotAvailable. Its callback saves
		// level07 as "waiting", after which this returns an empty list.
		List<TutorialStep> tsl = new List<TutorialStep>();
		if (step == "complete") return tsl;
		if (step != "waiting") tsl.Add(MapNotAvailable());
		tsl.Reverse();
		return tsl;
	}

	//////////////////////////////////////////-
	// LEVEL_08 - TEMP NOT AVAIL
	//////////////////////////////////////////
	public List<TutorialStep> Level08(string step){
		// The step is ignored and the list is empty, so InitTutorial just hides the dialog panel
		// for this map.
		List<TutorialStep> tsl = new List<TutorialStep>();
		return tsl;
	}

	//////////////////////////////////////////-
	// LEVEL_09 - TEMP NOT AVAIL
	//////////////////////////////////////////
	public List<TutorialStep> Level09(string step){
		// Empty like Level08, so starting this map's tutorial only hides the dialog panel.
		List<TutorialStep> tsl = new List<TutorialStep>();
		return tsl;
	}

	//////////////////////////////////////////-
	// LEVEL_10 - TEMP NOT AVAIL
	//////////////////////////////////////////
	public List<TutorialStep> Level10(string step){
		// Empty like Level08, so starting this map's tutorial only hides the dialog panel.
		List<TutorialStep> tsl = new List<TutorialStep>();
		return tsl;
	}

	//////////////////////////////////////////-
	// LEVEL_11 - TEMP NOT AVAIL
	//////////////////////////////////////////
	public List<TutorialStep> Level11(string step){
		// Empty like Level08, so starting this map's tutorial only hides the dialog panel.
		List<TutorialStep> tsl = new List<TutorialStep>();
		return tsl;
	}

	//////////////////////////////////////////-
	// CapacityStar Tutorial
	//////////////////////////////////////////
    public List<TutorialStep> EnergyStarTutorial(){
		// This builder and those below take no step, so each plays its whole list from the
		// beginning every time InitTutorial starts it.
		List<TutorialStep> tsl=new List<TutorialStep>();
        tsl.Add(CapacityStarStep1());
        return tsl;
	}

    //////////////////////////////////////////-
    // CAPs Tutorial
    //////////////////////////////////////////
    public List<TutorialStep> CAPsTutorial() {
        List<TutorialStep> tsl = new List<TutorialStep>();
        // Single step: the Clean Air objective introduction.
        tsl.Add(CAPsStep1());
        return tsl;
    }

	//////////////////////////////////////////-
	// FirstDefenseTutorial
	//////////////////////////////////////////
	public List<TutorialStep> FirstDefenseTutorial(){
		List<TutorialStep> tsl = new List<TutorialStep>();
		// Single step: the report on the first attack and the pointer to the logs.
		tsl.Add(FirstDefenseStep1());
		return tsl;
	}
	//////////////////////////////////////////-
	// CantNavigateWorldMap Tutorial
	//////////////////////////////////////////
	public List<TutorialStep> CantNavigateWorldMap(){
		List<TutorialStep> tsl = new List<TutorialStep>();
		// Single step with no saved progress, so it plays again every time it is started.
		tsl.Add(CantNavigateWorldMap1());
		return tsl;
	}
	//////////////////////////////////////////-
	// NextMapTutorial
	//////////////////////////////////////////
	public List<TutorialStep> NextMapTutorial(){
		List<TutorialStep> tsl = new List<TutorialStep>();
		// Single step whose callback only calls NextToolTip; nothing is saved, so it repeats
		// whenever started.
		tsl.Add(NextMapUnlockedTutorial());
		return tsl;
	}
	//////////////////////////////////////////-
	// LowSparqsTutorial
	//////////////////////////////////////////
	public List<TutorialStep> LowSparqsTutorial(){
		List<TutorialStep> tsl = new List<TutorialStep>();
		// Single step that grants a Sparqs reserve and marks LowSparqs complete.
		tsl.Add(LowSparqsCount1());
		return tsl;
	}
	//////////////////////////////////////////-
	// CollectEnergyTutorial
	//////////////////////////////////////////
	public List<TutorialStep> CollectEnergyTutorial(){
		// Two steps. CollectEnergy1 waits for the player to collect from the battery and saves
		// "02"; CollectEnergy2 explains storage and saves "complete". This builder ignores the
		// saved step, so a restart after "02" plays both steps again.
		List<TutorialStep> tsl = new List<TutorialStep>();
		tsl.Add(CollectEnergy1());
		tsl.Add(CollectEnergy2());
		return tsl;
	}
	//////////////////////////////////////////-
	// UpgradeTurretTutorial
	//////////////////////////////////////////
	public List<TutorialStep> UpgradeTurretTutorial(){
		// Two steps. UpgradeTurret1 walks through the info panel to an upgrade and saves "02";
		// UpgradeTurret2 congratulates and saves "complete". As with CollectEnergy, a restart
		// replays both steps.
		List<TutorialStep> tsl = new List<TutorialStep>();
		tsl.Add(UpgradeTurret1());
		tsl.Add(UpgradeTurret2());
		return tsl;
	}
	//////////////////////////////////////////-
	// FoundSparqsTutorial
	//////////////////////////////////////////
	public List<TutorialStep> FoundSparqsTutorial(){
		// Single step with a random Sparqs grant and no saved progress.
		List<TutorialStep> tsl = new List<TutorialStep>();
		tsl.Add(FoundSparqs1());
		return tsl;
	}

	//------ SPECIFIC STEP ONLY TUTORIALS --------


    //////////////////////////////////////////-
    // Cleanair step 1 - CTA
    //////////////////////////////////////////
    public TutorialStep CAPsStep1() {
        IList<DialogObject> dlist = new List<DialogObject>();
        dlist.Add(new DialogObject("chuster", "smile", "Great! The map has a fully functional energy grid again!", null));
        dlist.Add(new DialogObject("chuster", "happy", "It's really looking like our plan might work!", null));
        dlist.Add(new DialogObject("chuster", "think", "Now, to make this map fully habitable to humans again, we'll need to clean the air a bit.", null));
        dlist.Add(new DialogObject("chuster", "smile", "For your next objective, you'll need to plant Bamboo Fields to earn enough Clean Air Points (CAPs).", null));

        UnityAction callbackAction1 = () => {
            // Progress is saved before the star is recalculated and the reward is granted.
            uiController.gameController.cloudServices.UpdateDialogInfo("CleanAirStar", "complete"); //skip to complete step
            uiController.gameController.RecalculateCleanAirStar(); //activate
            NextToolTip();
            uiController.gameController.AdjustSparqs(150);
            uiController.AddTutorialPulseFlash(uiController.mapUIManager.cleanAirStarManager.gameObject, 7);
        };
        dlist.Add(new DialogObject("chuster", "happy", giveSparqsDialog, callbackAction1));

        IList<ToolTipObject> ttolist = new List<ToolTipObject>();
        ttolist.Add(new ToolTipObject());

        // The one real tooltip has neither a button nor an event, so NextToolTip attaches nothing
        // to it.
        ttolist.Add(new ToolTipObject("Tap the center star for more information about your objective!", new Vector3(0f, -130f, 100f), new Vector2(250f, 85f)));

        return new TutorialStep(dlist, ttolist);
    }

	//////////////////////////////////////////-
	// Capacity step 1 - Congratulations
	//////////////////////////////////////////
	public TutorialStep CapacityStarStep1 (){
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","smile", "Ahhh the sweet smell of fresh air...nice work!", null));
		dlist.Add(new DialogObject("chuster","happy","For your final objective, we need to ensure humanity has enough energy storage capacity to live here again.", null));
		dlist.Add(new DialogObject("chuster","think","Build enough Batteries and Bamboo Fields, and we can move on to the next Map!", null));
		
		UnityAction callbackAction1=()=>{
			uiController.gameController.cloudServices.UpdateDialogInfo("CapacityStar","complete"); //skip to complete step
			uiController.gameController.SetEnergyStar(); //activate
			NextToolTip();
			uiController.gameController.AdjustSparqs(150);
			uiController.AddTutorialPulseFlash(uiController.mapUIManager.energyStarManager.gameObject, 7);
		};
		dlist.Add(new DialogObject("chuster","happy", giveSparqsDialog, callbackAction1));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());

        // The hint has no trigger, so it stays up after the step's progress is saved.
        ttolist.Add(new ToolTipObject("Tap the right star for more information about your objective!", new Vector3(0f, -130f, 100f), new Vector2(250f, 85f)));

		return new TutorialStep(dlist,ttolist);
	}

	//////////////////////////////////////////-
	// FirstDefense step 1 - Message
	//////////////////////////////////////////
	public TutorialStep FirstDefenseStep1(){
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","mad", "Oh no! Looks like we were attacked while you were gone!", null));
		dlist.Add(new DialogObject("chuster","smile","Good thing our structures are programmed to heal themselves!", null));
		dlist.Add(new DialogObject("chuster","worried","Unfortunately, the attackers destroyed some of the energy we had stored in our batteries...", null));
		UnityAction callbackAction1=()=>{
            uiController.gameController.cloudServices.UpdateDialogInfo("FirstDefense", "complete"); //prep for complete step
			NextToolTip();
			uiController.AddTutorialPulseFlash(uiController.defenseBadgeText.transform.parent.gameObject, 7);
			uiController.AddTutorialPulseFlash(uiController.defenseBadgeText.gameObject, 7);
			uiController.AddTutorialPulseFlash(uiController.systemLogsButton.image.gameObject, 7);
		};
		dlist.Add(new DialogObject("chuster","think","Let's check out the logs to see how we can better prepare for the next attack!", callbackAction1));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		// This tooltip has no trigger either, so tapping the log button does not advance it by
		// itself.
		ttolist.Add(new ToolTipObject("Tap the log button to view information about your attacker!", new Vector3(-275f, -10f, 100f), new Vector2(200f, 85f)));
		return new TutorialStep(dlist,ttolist);
	}

	//////////////////////////////////////////-
	// CantNavigateWorldMap1 step 1 - Message
	//////////////////////////////////////////
	public TutorialStep CantNavigateWorldMap1(){
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","think", "Hmmm...we can't just leave this Map like this...", null));
		dlist.Add(new DialogObject("chuster","mad","It's a mess!", null));
		UnityAction callbackAction1=()=>{
			NextToolTip();
			uiController.AddTutorialPulseFlash(uiController.mapUIManager.networkStarManager.gameObject, 7);
			uiController.AddTutorialPulseFlash(uiController.mapUIManager.cleanAirStarManager.gameObject, 7);
			uiController.AddTutorialPulseFlash(uiController.mapUIManager.energyStarManager.gameObject, 7);
		};
		dlist.Add(new DialogObject("chuster","smile","We need to achieve all 3 objectives before moving on!", callbackAction1));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		// Only the blank tooltip is queued, so the NextToolTip call in the closing callback
		// removes it and ends the step immediately.
		ttolist.Add(new ToolTipObject());
		return new TutorialStep(dlist,ttolist);
	}


	//////////////////////////////////////////-
	// LowSparqsCount1 step 1 - Message
	//////////////////////////////////////////
	public TutorialStep LowSparqsCount1(){
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","think", "Wow...you uh...really went through those Sparqs pretty quickly didn't you?", null));
		dlist.Add(new DialogObject("chuster","smile","That's ok! We have a few more here on reserve for you just in case!", null));
		dlist.Add(new DialogObject("chuster","think","Just remember, these are valuable resources.", null));
		UnityAction callbackAction1=()=>{
			NextToolTip();
			uiController.gameController.AdjustSparqs(100);
			uiController.gameController.cloudServices.UpdateDialogInfo("LowSparqs","complete"); //prep for complete step
		};
		dlist.Add(new DialogObject("chuster","smile", "Use them wisely!", callbackAction1));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		return new TutorialStep(dlist,ttolist);
	}

	//////////////////////////////////////////-
	// CollectEnergy step 1 - Collect from the Battery
	//////////////////////////////////////////
	public TutorialStep CollectEnergy1(){
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","smile", "Looks like our Battery has been collecting the energy generated from the Solar Field!", null));
		dlist.Add(new DialogObject("chuster","think", "The more energy we have in our Battery, the more likely we will be attacked. The enemy is drawn to it.", null));
		UnityAction callbackAction1=()=>{
			NextToolTip();
			// GameObject.Find with a path looks for an active "Base Outline Image" under an object
			// named "StructBattery(Clone)", the name Unity gives an instantiated prefab. If none
			// is found, the zoom and pulses are skipped, but the tooltip is still shown.
			GameObject structGO=GameObject.Find("StructBattery(Clone)/Base Outline Image");
			if(structGO!=null){
				HandleTouch.instance.ZoomToGameObject(structGO);
				uiController.AddTutorialPulseFlash(structGO, 7);
				uiController.AddTutorialPulseFlash(uiController.structureMenuManager.collectButton.gameObject, 7);
				StructureClass sC=structGO.GetComponentInParent<StructureClass>();
				// Adds one unit to the battery's stored energy, so it holds a nonzero amount while
				// the player is asked to collect it.
				if(sC!=null) sC.energyInStorage++;
			}
		};
		dlist.Add(new DialogObject("chuster","smile", "So let's collect the energy from our Battery so we don't alert the enemy.", callbackAction1));

		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		UnityAction callbackAction2=()=>{
			uiController.structureMenuManager.HideMenu();
			uiController.gameController.cloudServices.UpdateDialogInfo("CollectEnergy","02");
			currentStep="02";
		};
		// Advances on collectEnergyEvent. Leaving this tooltip hides the structure menu and saves
		// "02"; the step then ends, and CollectEnergy2's dialog begins.
		ttolist.Add(new ToolTipObject("Tap on the Battery, and select 'Collect' if energy is not automatically collected!", new Vector3(0f, -180f, 100f), new Vector2(350f, 70f), null, ref uiController.gameController.collectEnergyEvent, callbackAction2));
		return new TutorialStep(dlist,ttolist);
	}

	//////////////////////////////////////////-
	// CollectEnergy step 2 - Explain storage
	//////////////////////////////////////////
	public TutorialStep CollectEnergy2(){
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","happy", "Great! Collecting that energy put it in storage on our ship, the SSV Novo!", null));
		dlist.Add(new DialogObject("chuster","think", "The Novo storage is protected from enemy attacks, so we should collect the energy from our Battery fairly often.", null));
		dlist.Add(new DialogObject("chuster","smile", "The more Solar Fields we connect to the Battery, the faster the Battery will fill with energy.", null));
		UnityAction callbackAction1=()=>{
			uiController.AddTutorialPulseFlash(uiController.simulateButton.gameObject, 7);
			NextToolTip();
			uiController.structureMenuManager.HideMenu();
			uiController.gameController.cloudServices.UpdateDialogInfo("CollectEnergy","complete");
			currentStep="complete";
		};
		dlist.Add(new DialogObject("chuster","think", "So until we can build more Solar Fields, looks like we will have to rely on collecting energy from attack simulations.", callbackAction1));

		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		// No button and no event, so this last hint has no trigger and remains after the step is
		// saved as complete.
		ttolist.Add(new ToolTipObject("Run more simulations to earn energy!", new Vector3(-320f, -50f, 100f), new Vector2(150f, 85f), null, null));
		return new TutorialStep(dlist,ttolist);
	}

	//////////////////////////////////////////-
	// UpgradeTurret step 1 - Upgrade the Solar Turret
	//////////////////////////////////////////
	public TutorialStep UpgradeTurret1(){
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","think", "Now that we have collected a bit of energy, we should upgrade our defenses.", null));
		dlist.Add(new DialogObject("chuster","worried", "As we saw in the attack simulation, one Solar Turret isn't enough to protect our Battery.", null));
		UnityAction callbackAction1=()=>{
			NextToolTip();
			// Same lookup pattern as the battery: the turret's outline under
			// "StructSolarTurret(Clone)/Turret". If it is missing, only the zoom and highlights
			// are skipped.
			GameObject structGO=GameObject.Find("StructSolarTurret(Clone)/Turret/Outline Image");
			if(structGO!=null){
				HandleTouch.instance.ZoomToGameObject(structGO);
				uiController.AddTutorialPulseFlash(structGO, 7);
				uiController.AddTutorialPulseFlash(uiController.structureMenuManager.infoButton.gameObject, 7);
			}
		};
		dlist.Add(new DialogObject("chuster","think", "We should upgrade our Solar Turret.", callbackAction1));

		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		UnityAction callbackAction2=()=>{
			// Runs once the info panel has been shown, and highlights the level 2 upgrade entry.
			uiController.AddTutorialPulseFlash(uiController.structureInfoPanelManager.sup2.structOutlineImage.gameObject, 7);
		};
		ttolist.Add(new ToolTipObject("Tap on the Solar Turret and select 'Info'!", new Vector3(0f, -180f, 100f), new Vector2(250f, 70f), null, ref uiController.gameController.structureInfoShownEvent, callbackAction2));
		UnityAction callbackAction3=()=>{
			// Destroys the PulseFlash component added to the level 2 entry so it stops pulsing,
			// then moves the highlight to the upgrade button.
			UnityEngine.Object.Destroy(uiController.structureInfoPanelManager.sup2.structOutlineImage.gameObject.GetComponent<PulseFlash>());
			uiController.AddTutorialPulseFlash(uiController.structureInfoPanelManager.structureUpgradeButton.gameObject, 7);
		};
		ttolist.Add(new ToolTipObject("Select the level 2 upgrade!", new Vector3(-120f, 45f, 100f), new Vector2(150f, 85f), uiController.structureInfoPanelManager.sup2.mainPanelButton, callbackAction3));
		UnityAction callbackAction4=()=>{
			uiController.gameController.cloudServices.UpdateDialogInfo("UpgradeTurret","02");
			currentStep="02";
		};
		// Starting the upgrade build completes this tooltip and saves "02". The step then ends,
		// and UpgradeTurret2 follows.
		ttolist.Add(new ToolTipObject("Upgrade your Solar Turret!", new Vector3(215f, -115f, 100f), new Vector2(195f, 65f), null, ref uiController.gameController.buildStartedEvent, callbackAction4));
		return new TutorialStep(dlist,ttolist);
	}

	//////////////////////////////////////////-
	// UpgradeTurret step 2 - Congratulations
	//////////////////////////////////////////
	public TutorialStep UpgradeTurret2(){
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","happy", "Great! A few more of those and we should be well prepared for an enemy attack.", null));
		UnityAction callbackAction1=()=>{
			uiController.gameController.cloudServices.UpdateDialogInfo("UpgradeTurret","complete");
			currentStep="complete";
			NextToolTip();
		};
		dlist.Add(new DialogObject("chuster","smile", "Keep up the good work!", callbackAction1));

		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		return new TutorialStep(dlist,ttolist);
	}

	//////////////////////////////////////////-
	// NextMapUnlockedTutorial
	//////////////////////////////////////////
	public TutorialStep NextMapUnlockedTutorial(){
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","happy", "Fantastic! Another map complete!", null));
		dlist.Add(new DialogObject("chuster","think", "Let's gather up a lot of energy...", null));
		UnityAction callbackAction1=()=>{
			NextToolTip();
		};
		dlist.Add(new DialogObject("chuster","smile", "And move on to the next map!", callbackAction1));

		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		return new TutorialStep(dlist,ttolist);
	}


	//////////////////////////////////////////-
	// MapNowAvailableTutorial
	//////////////////////////////////////////
	public TutorialStep MapNowAvailable(){
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","happy", "Good news! I think we are finally ready to continue on to Map 06!", null));
		dlist.Add(new DialogObject("chuster","smile", "Better late than never...I always say...", null));
		dlist.Add(new DialogObject("chuster","think", "I said that once...", null));
		UnityAction callbackAction1=()=>{
			NextToolTip();
			uiController.gameController.cloudServices.UpdateDialogInfo("level06","00");
			uiController.AddTutorialPulseFlash(uiController.worldMapButton.gameObject, 7);
			
		};
		dlist.Add(new DialogObject("chuster","smile", "Anyway, open the world map when you're ready to go!", callbackAction1));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		return new TutorialStep(dlist,ttolist);
	}
	//////////////////////////////////////////-
	// MapNotAvailableTutorial
	//////////////////////////////////////////
	public TutorialStep MapNotAvailable(){
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","happy", "Fantastic! Another map complete!", null));
		dlist.Add(new DialogObject("chuster","think", "I have good news!...and bad news...", null));
		dlist.Add(new DialogObject("chuster","smile", "The good news is that you're moving along quicker than I expected! Well done!", null));
		dlist.Add(new DialogObject("chuster","worried", "The bad news is...well I'm not ready to move on to the next Map just yet...", null));
		dlist.Add(new DialogObject("chuster","smile", "More preparations are needed!", null));
		UnityAction callbackAction1=()=>{
			NextToolTip();
			uiController.gameController.cloudServices.UpdateDialogInfo("level07","waiting");
		};
		dlist.Add(new DialogObject("chuster","happy", "Keep running simulations and building your defenses in the mean time to prepare!", callbackAction1));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		// This hint has no trigger, so it stays until NextToolTip is called again.
		ttolist.Add(new ToolTipObject("Map 07 is not available yet! Check back in after the next update!", new Vector3(0f, -10f, 0f), new Vector2(200f, 85f)));
		return new TutorialStep(dlist,ttolist);
	}


	//////////////////////////////////////////-
	// FoundSparqs1 step 1 - Message
	//////////////////////////////////////////
	public TutorialStep FoundSparqs1(){
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","smile", "Good news!", null));
		dlist.Add(new DialogObject("chuster","happy", "I found some Sparqs floating around the Novo!", null));
		UnityAction callbackAction1=()=>{
			NextToolTip();
			uiController.gameController.AdjustSparqs(uiController.gameController.GetRandomSparqs());
		};
		dlist.Add(new DialogObject("chuster","smile", "Use them wisely!", callbackAction1));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		return new TutorialStep(dlist,ttolist);
	}

	//////////////////////////////////////////-
	// MAP OF DOOM  LEVEL_01
	//////////////////////////////////////////
	public TutorialStep Map1Step001(){
		IList<DialogObject> dlist=new List<DialogObject>();
		// The alias is read once, when the step is built during InitTutorial, not when the line is
		// shown.
		dlist.Add(new DialogObject("chuster","happy", "Fantastic you're conscious! Hello there "+uiController.gameController.cloudServices.GetAlias()+"!", null));
		dlist.Add(new DialogObject("chuster","smile", "You must have a lot of questions, but unfortunately there is very little time for that right now. My name is Chuster and you've been chosen for a very important mission.", null));
		UnityAction callbackAction=()=>{
			// Energy is set to zero before AdjustEnergy, so replaying the intro gives the same
			// starting figure instead of stacking grants.
			uiController.gameController.energy=0;
			uiController.gameController.AdjustEnergy(9950); //to add +50 at the start step2
			uiController.energyGroup.SetActive(true);
		};
		dlist.Add(new DialogObject("chuster","mad", "Earth has fallen to an invasive alien species, and we need to take it back!", callbackAction));
		dlist.Add(new DialogObject("chuster","think", "We have some energy now, but we'll need much more to save the planet.", null));
		dlist.Add(new DialogObject("chuster","smile", "We'll need to rebuild the energy grid, clean the air, and get rid of these aliens if we want to make Earth humanity's home again.", null));
		dlist.Add(new DialogObject("chuster","think", "It won't be easy, the grid will be under constant attack from the enemy!", null));
		UnityAction callbackAction1=()=>{
			// The simulate button is shown and pulsed at the same moment its tooltip appears, so
			// the player has a target to tap.
			uiController.simulateButton.gameObject.SetActive(true);
			NextToolTip();
			uiController.AddTutorialPulseFlash(uiController.simulateButton.gameObject, 7);
		};
		dlist.Add(new DialogObject("chuster","smile", "Let's run a simulation of an alien attack so you know what I'm talking about!", callbackAction1));

		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		// Runs once SIMULATE has been pressed. It loads the tutorial troop mix, saves "02" as the
		// resume point and hides the quick login button.
		UnityAction callbackAction2=()=>{
			SetTutorialTroops();
			uiController.gameController.cloudServices.UpdateDialogInfo("level01","02"); //prep for step2
			uiController.quickLoginButton.gameObject.SetActive(false);
			currentStep="02";
		};
		ttolist.Add(new ToolTipObject("Tap the SIMULATE Button!", new Vector3(-320f, -50f, 100f), new Vector2(150f, 85f), uiController.simulateButton,callbackAction2));
		
		return new TutorialStep(dlist,ttolist);
	}
	/// <summary>
	/// Resets every enemy option. Grunts get 35 loaded and none queued, and every other type is set
	/// to 0 loaded and 0 queued. RecalculatePurgoZbs runs inside the loop at the moment the grunt
	/// entry is reached.
	/// </summary>
	public void SetTutorialTroops(){
		foreach(KeyValuePair<string, EnemyOption> eOkvp in uiController.gameController.enemyOptionManager.dictionary){ 
			if(eOkvp.Key=="grunt"){
				eOkvp.Value.amountLoaded=35;
				eOkvp.Value.amountQueued=0;
				uiController.gameController.RecalculatePurgoZbs();
			}else{
				eOkvp.Value.amountLoaded=0;
				eOkvp.Value.amountQueued=0;
			}
		}	//foreach enemyOption
	}
	/// <summary>
	/// These calls run when the Level01 queue is built, not when the player reaches this step.
	/// Whenever the simulation config panel is inactive at build time, the troops are reset and the
	/// panel is set up right away.
	/// </summary>
	public TutorialStep Map1Step002(){
		if(!uiController.programSimulationManager.gameObject.activeSelf){
			SetTutorialTroops();
			uiController.SetupSimulationConfig();
		}
		IList<DialogObject> dlist=new List<DialogObject>();
		// Shown on the first line. It hides the start button so the simulation cannot begin yet,
		// and pulses the ZB memory display.
		UnityAction callbackAction=()=>{
			uiController.programSimulationManager.startSimulationButton.gameObject.SetActive(false);
			uiController.AddTutorialPulseFlash(uiController.programSimulationManager.zbLoadedFillImage.gameObject.transform.parent.gameObject, 5);
		};
		dlist.Add(new DialogObject("chuster","smile", "Here is where we configure our attack simulations.", callbackAction));
		dlist.Add(new DialogObject("chuster","think", "You have 100 Zeta Bytes (ZBs) of memory dedicated for alien troops.", null));
		UnityAction callbackAction1=()=>{
			uiController.buildButton.gameObject.SetActive(false);
			// The cloak's end time is the current UTC time plus purgo.cloakDuration hours; for
			// example, a duration of 24 puts it one day ahead.
			uiController.cloakManager.SetCloakedTime(DateTime.UtcNow.AddHours(uiController.gameController.purgo.cloakDuration));
			uiController.cloakManager.gameObject.SetActive(true);
			uiController.AddTutorialPulseFlash(uiController.programSimulationManager.gruntEnemyLoadPanel.gameObject, 3);
			NextToolTip();
		};
		dlist.Add(new DialogObject("chuster","smile", "I've taken the liberty of pre-loading some Grunts into memory already, but let's add some more!", callbackAction1));

		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
        UnityAction callbackAction2 = () => {
            uiController.gameController.cloudServices.UpdateDialogInfo("level01", "03"); //prep for step 3
            currentStep = "03";
        };
        // Advances when troopLoadedEvent fires after the player loads a troop, then saves "03".
        ttolist.Add(new ToolTipObject("Tap within the circle to load more troops into memory!", new Vector3(-163f, -42.5f, 100f), new Vector2(250f, 85f), null, ref uiController.gameController.troopLoadedEvent, callbackAction2));
		return new TutorialStep(dlist,ttolist);
	}
	/// <summary>
	/// Runs the first simulation through three chained tooltips: start the simulation, drop a
	/// troop, then end it. Only the last one has a completion callback.
	/// </summary>
	public TutorialStep Map1Step003(){
		if(!uiController.programSimulationManager.gameObject.activeSelf){
			uiController.SetupSimulationConfig();
		}
		IList<DialogObject> dlist=new List<DialogObject>();
		// The end-simulation button is hidden from the first line of this step until the final
		// tooltip's callback shows it again.
		UnityAction callbackAction2=()=>{
			uiController.simulateUIManager.endSimulationButton.gameObject.SetActive(false);
		};
		dlist.Add(new DialogObject("chuster","happy", "Excellent! Another troop has begun loading into memory!", callbackAction2));
		UnityAction callbackAction=()=>{
			NextToolTip();
			// The start button hidden in Map1Step002 comes back here, together with the tooltip
			// that tells the player to use it.
			uiController.programSimulationManager.startSimulationButton.gameObject.SetActive(true);
			uiController.AddTutorialPulseFlash(uiController.programSimulationManager.startSimulationButton.gameObject, 7);
		};
		dlist.Add(new DialogObject("chuster","smile", "Feel free to queue up a few more, then let's run the simulation!", callbackAction));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		ttolist.Add(new ToolTipObject("Load more troops into memory (Optional), and then run the simulation!", new Vector3(275f, -105f, 100f), new Vector2(250f, 85f), null, ref uiController.gameController.simulationStartedEvent, null));
		ttolist.Add(new ToolTipObject("Tap outside the "+ColorPalette.SetTextRed("red boundary")+" to drop a simulation troop!", new Vector3(20f, -205f, 100f), new Vector2(450f,27f), null, ref uiController.gameController.troopDroppedEvent, null));
		UnityAction callbackAction1=()=>{
			uiController.creditsGroup.SetActive(true);
			uiController.simulateUIManager.endSimulationButton.gameObject.SetActive(true);
			uiController.gameController.cloudServices.UpdateDialogInfo("level01","04"); //prep for step 4
			currentStep="04";
		};
		// Advances on endSimulationEvent. The callback shows credits and the end button again and
		// saves "04".
		ttolist.Add(new ToolTipObject("Drop more! Destroy the grid!", new Vector3(0f, -180f, 100f), new Vector2(250f, 70f), null, ref uiController.gameController.endSimulationEvent, callbackAction1));
		return new TutorialStep(dlist,ttolist);
	}
	/// <summary>
	/// Talks about the reward credits. The closing line passes NextToolTip itself as its callback.
	/// </summary>
	public TutorialStep Map1Step004(){
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","smile", "Nice work! The ARC has rewarded us for that simulation data!", null));
		dlist.Add(new DialogObject("chuster","think", "I wonder what we can do with these credits...maybe we'll be able to buy supplies from someone on the ARC later on.", NextToolTip));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
        UnityAction callbackAction1=()=>{
			uiController.gameController.cloudServices.UpdateDialogInfo("level01","05"); //prep for step 5
			currentStep="05";
		};
		// Placed far off to the side, as its text says, so it acts only as a wait for
		// simulationCompleteEvent, whose callback saves "05".
		ttolist.Add(new ToolTipObject("this should be offscreen", new Vector3(3200f,0, 100f),new Vector2(150f, 85f),  null, ref uiController.gameController.simulationCompleteEvent, callbackAction1));
		
		return new TutorialStep(dlist,ttolist);
	}
	/// <summary>
	/// Building this step hides the Sparqs, upper-right group, logs and simulate controls
	/// immediately, while the Level01 queue is assembled.
	/// </summary>
	public TutorialStep Map1Step005(){ //build solarfield
		uiController.sparqsGroup.SetActive(false);
		uiController.upperRightGroup.SetActive(false);
		uiController.systemLogsButton.gameObject.SetActive(false);
		uiController.simulateButton.gameObject.SetActive(false);
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","happy", "Let's use that energy we just earned to start our own grid!", null));
		dlist.Add(new DialogObject("chuster","think", "First, we'll need a structure that generates energy...", null));
		UnityAction callbackAction1=()=>{
			NextToolTip();
			uiController.buildButton.gameObject.SetActive(true);
			uiController.AddTutorialPulseFlash(uiController.buildButton.gameObject, 7);
		};
		dlist.Add(new DialogObject("chuster","smile", "Let's build a Solar Field to generate us some energy!", callbackAction1));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		// Runs after the BUILD press. It limits the build panel to the Solar Field by disabling
		// the other four listed options, then pulses the panel's build button.
		UnityAction callbackAction2=()=>{
			uiController.structureInfoPanelManager.connectorSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.batterySPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.solarFieldSPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.solarTurretSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.bambooFieldSPBM.SetEnabled(false);
			
			uiController.AddTutorialPulseFlash(uiController.structureInfoPanelManager.buildButton.gameObject, 7);
		};
		ttolist.Add(new ToolTipObject("Tap the BUILD Button!", new Vector3(320f, -50f, 100f), new Vector2(150f, 85f), uiController.buildButton, callbackAction2));
		// A started build saves "06", shows the upper-right group again and hides the quick login
		// button.
		UnityAction callbackAction3=()=>{
			uiController.gameController.cloudServices.UpdateDialogInfo("level01","06"); //prep for step 6
			uiController.upperRightGroup.SetActive(true);
			uiController.quickLoginButton.gameObject.SetActive(false);
			currentStep="06";
		};
		ttolist.Add(new ToolTipObject("Build a Solar Field!", new Vector3(290f, -115f, 100f), new Vector2(195f, 65f), null, ref uiController.gameController.buildStartedEvent, callbackAction3));
		return new TutorialStep(dlist,ttolist);
	}
	/// <summary>
	/// Waits for the Solar Field to be finished, offering Sparqs to speed it up.
	/// </summary>
	public TutorialStep Map1Step006(){//wait for build
		IList<DialogObject> dlist=new List<DialogObject>();
		UnityAction callbackAction0=()=>{
			uiController.AddTutorialPulseFlash(uiController.purgoUIManager.builderBotMaskImage0.transform.parent.gameObject, 7);
		};
		dlist.Add(new DialogObject("chuster","happy", "There! Your Builder Bot friend started building the structure for you!", callbackAction0));
		dlist.Add(new DialogObject("chuster","smile", "The status of the Builder Bot is in the top right corner of your HUD.", null));
		UnityAction callbackAction2=()=>{
			// The Sparqs count is reset before the grant and the group is shown. Because of the
			// reset, the two lines that share this callback leave the same count as running it
			// once would.
			uiController.gameController.sparqs=0; uiController.gameController.AdjustSparqs(1000); uiController.sparqsGroup.SetActive(true);
		};
		dlist.Add(new DialogObject("chuster","think", "Hmm it seems like it's going to take a while to build this structure...",callbackAction2 ));
        dlist.Add(new DialogObject("chuster", "think", "...but I'm kind of impatient...", callbackAction2));
        UnityAction callbackAction=()=>{
			uiController.buildButton.gameObject.SetActive(false);
			// NextToolTip comes before the check so the "Finish" tooltip is already listening on
			// buildCompleteEvent. If the field is already complete, the Invoke(0) then completes
			// that tooltip at once; otherwise the field is found and highlighted.
			NextToolTip();
			if(uiController.gameController.GridContainsCompleteStructure("solarField")){ //build faster
				if(uiController.gameController.buildCompleteEvent!=null) uiController.gameController.buildCompleteEvent.Invoke(0);
			} else { //show structure
				GameObject structGO=GameObject.Find("StructSolarField(Clone)/Base Outline Image");
				if(structGO!=null){
					HandleTouch.instance.ZoomToGameObject(structGO);
					uiController.AddTutorialPulseFlash(structGO, 7);
					uiController.AddTutorialPulseFlash(uiController.structureMenuManager.finishBuildButton.gameObject, 7);
				}
			}
		};
		dlist.Add(new DialogObject("chuster","smile", "Let's use some Sparqs to speed things up.", callbackAction));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		UnityAction callbackAction1=()=>{
			uiController.gameController.cloudServices.UpdateDialogInfo("level01","07"); //prep for step 7
			currentStep="07";
		};
        // Finishing the build, by Sparqs or by waiting, fires buildCompleteEvent and saves "07".
        ttolist.Add(new ToolTipObject("Tap on the Solar Field and select 'Finish'!", new Vector3(0f, -180f, 100f), new Vector2(250f, 70f), null, ref uiController.gameController.buildCompleteEvent, callbackAction1));
		return new TutorialStep(dlist,ttolist);
	}
	/// <summary>
	/// Same build pattern as the Solar Field, applied to the Battery.
	/// </summary>
	public TutorialStep Map1Step007(){//Build battery
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","smile", "Ooooooo the purple power! Those Specializable Progressive Atomically Realized Quantas (Sparqs) really come in handy!", null));
		dlist.Add(new DialogObject("chuster","think", "Ok, now that the Solar Field is generating energy...we need a place to store the energy.", null));
		UnityAction callbackAction1=()=>{
			uiController.buildButton.gameObject.SetActive(true);
			NextToolTip();
			uiController.AddTutorialPulseFlash(uiController.buildButton.gameObject, 7);
		};
		dlist.Add(new DialogObject("chuster","smile", "Let's add a Battery to our Grid.", callbackAction1));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		// Limits the build panel to the Battery.
		UnityAction callbackAction2=()=>{
			uiController.structureInfoPanelManager.connectorSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.batterySPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.solarFieldSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.solarTurretSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.bambooFieldSPBM.SetEnabled(false);
			
			uiController.AddTutorialPulseFlash(uiController.structureInfoPanelManager.buildButton.gameObject, 7);
		};
		ttolist.Add(new ToolTipObject("Tap the BUILD Button!", new Vector3(320f, -50f, 100f), new Vector2(150f, 85f), uiController.buildButton, callbackAction2));
		UnityAction callbackAction3=()=>{
			uiController.gameController.cloudServices.UpdateDialogInfo("level01","08"); //prep for step 8
			currentStep="08";
		};
		// A started battery build saves "08".
		ttolist.Add(new ToolTipObject("Build a Battery!", new Vector3(290f, -115f, 100f), new Vector2(195f, 65f), null, ref uiController.gameController.buildStartedEvent, callbackAction3));
		return new TutorialStep(dlist,ttolist);
	}
	/// <summary>
	/// Battery counterpart of Map1Step006, without the Sparqs grant.
	/// </summary>
	public TutorialStep Map1Step008(){//wait for build
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","happy", "There it goes again! Look at that bot build!", null));
        UnityAction callbackAction = () => {
            uiController.buildButton.gameObject.SetActive(false);
			NextToolTip();
            // Same ordering as the Solar Field wait: the tooltip is listening before
            // buildCompleteEvent is invoked for an already finished battery.
            if (uiController.gameController.GridContainsCompleteStructure("battery")) { //build faster
                if (uiController.gameController.buildCompleteEvent != null) uiController.gameController.buildCompleteEvent.Invoke(0);
            } else { //show structure
                GameObject structGO = GameObject.Find("StructBattery(Clone)/Base Outline Image");
                if (structGO != null) {
					HandleTouch.instance.ZoomToGameObject(structGO);
					uiController.AddTutorialPulseFlash(structGO, 7);
					uiController.AddTutorialPulseFlash(uiController.structureMenuManager.finishBuildButton.gameObject, 7);
                }
            }
		};
        dlist.Add(new DialogObject("chuster", "think", "...but seriously can't he build any faster? Good thing I brought a few Sparqs with us on this journey...", callbackAction));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		UnityAction callbackAction1=()=>{
			uiController.gameController.cloudServices.UpdateDialogInfo("level01","09"); //prep for step 9
			currentStep="09";
		};
        // A finished battery saves "09".
        ttolist.Add(new ToolTipObject("Tap on the Battery and select 'Finish'!", new Vector3(0f, -180f, 100f), new Vector2(250f, 70f), null, ref uiController.gameController.buildCompleteEvent, callbackAction1));
		return new TutorialStep(dlist,ttolist);
	}
	/// <summary>
	/// Same build pattern, applied to the Connector.
	/// </summary>
	public TutorialStep Map1Step009(){//Build Connector
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","smile", "Great! Build complete!", null));
        UnityAction callbackAction1=()=>{
			uiController.buildButton.gameObject.SetActive(true);
			NextToolTip();
			uiController.AddTutorialPulseFlash(uiController.buildButton.gameObject, 7);
		};
        dlist.Add(new DialogObject("chuster", "think", "Now, to transfer the energy from the Solar Field to the Battery, we can use a Connector.", callbackAction1));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		// Limits the build panel to the Connector.
		UnityAction callbackAction2=()=>{
			uiController.structureInfoPanelManager.connectorSPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.batterySPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.solarFieldSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.solarTurretSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.bambooFieldSPBM.SetEnabled(false);
			
			uiController.AddTutorialPulseFlash(uiController.structureInfoPanelManager.buildButton.gameObject, 7);
		};
		ttolist.Add(new ToolTipObject("Tap the BUILD Button!", new Vector3(320f, -50f, 100f), new Vector2(150f, 85f), uiController.buildButton, callbackAction2));
		UnityAction callbackAction3=()=>{
			uiController.gameController.cloudServices.UpdateDialogInfo("level01","10");
			currentStep="10";
        };
        // A started connector build saves "10".
        ttolist.Add(new ToolTipObject("Build a Connector!", new Vector3(290f, -115f, 100f), new Vector2(195f, 65f), null, ref uiController.gameController.buildStartedEvent, callbackAction3));
		return new TutorialStep(dlist,ttolist);
	}
	/// <summary>
	/// Connector counterpart of the wait steps.
	/// </summary>
	public TutorialStep Map1Step010(){//wait for build
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","happy", "That's more like it Builder Bot!", null));
        UnityAction callbackAction = () => {
            uiController.buildButton.gameObject.SetActive(false);
			NextToolTip();
            if (uiController.gameController.GridContainsCompleteStructure("connector")) { //build faster
                if (uiController.gameController.buildCompleteEvent != null) uiController.gameController.buildCompleteEvent.Invoke(0);
            } else { //show structure
                // The connector's outline sits one level deeper, under "Base Image Group", than
                // the battery's.
                GameObject structGO = GameObject.Find("StructConnector(Clone)/Base Image Group/Base Outline Image");
                if (structGO != null) {
					HandleTouch.instance.ZoomToGameObject(structGO);
					uiController.AddTutorialPulseFlash(structGO, 7);
					uiController.AddTutorialPulseFlash(uiController.structureMenuManager.finishBuildButton.gameObject, 7);
                }
            }
		};
        dlist.Add(new DialogObject("chuster", "think", "...but...I mean you could speed things up...if you want...", callbackAction));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		UnityAction callbackAction1=()=>{
			uiController.gameController.cloudServices.UpdateDialogInfo("level01","11");
			currentStep="11";
		};
        // A finished connector saves "11".
        ttolist.Add(new ToolTipObject("Tap on the Connector and select 'Finish'! Or wait until the structure has finished building!", new Vector3(0f, -180f, 100f), new Vector2(250f, 70f), null, ref uiController.gameController.buildCompleteEvent, callbackAction1));
		return new TutorialStep(dlist,ttolist);
	}
	/// <summary>
	/// Asks the player to join the structures into one micro grid and waits for
	/// singleMicroGridEvent.
	/// </summary>
	public TutorialStep Map1Step011(){ //Join structures into a single micro grid
		IList<DialogObject> dlist=new List<DialogObject>();
		UnityAction callbackAction=()=>{
			uiController.buildButton.gameObject.SetActive(false);
			// The first two lines both pulse the micro grid indicator.
			uiController.AddTutorialPulseFlash(uiController.microGridsGroup, 7);
		};
		dlist.Add(new DialogObject("chuster","smile", "Great! Our Grid is really starting to take shape!", callbackAction));
		UnityAction callbackAction2=()=>{
			uiController.AddTutorialPulseFlash(uiController.microGridsGroup, 7);
		};
		dlist.Add(new DialogObject("chuster","smile", "Your Micro Grid indicator in the top right corner displays how fragmented our Grid is.", callbackAction2));
		dlist.Add(new DialogObject("chuster","think", "The Solar Field will only be able to supply the Battery with energy if they are in the same Micro Grid.", null));
		UnityAction callbackAction1=()=>{
			NextToolTip();
			// With exactly one micro grid already, singleMicroGridEvent is invoked at once to
			// complete the drag tooltip that NextToolTip just wired up. Otherwise the first entry
			// in allStructures is focused and pulsed as the place to start dragging.
			if(uiController.gameController.microGrids.Count==1){
				if(uiController.gameController.singleMicroGridEvent!=null) uiController.gameController.singleMicroGridEvent.Invoke(0);
			}else {
				HandleTouch.instance.ZoomToGameObject(uiController.gameController.allStructures[0]);
				uiController.AddTutorialPulseFlash(uiController.gameController.allStructures[0], 7);
			}
		};
		dlist.Add(new DialogObject("chuster","smile", "So let's move the structures together into a single Micro Grid!", callbackAction1));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
        UnityAction callbackAction3=()=>{
			uiController.gameController.cloudServices.UpdateDialogInfo("level01","12");
			currentStep="12";
		};
        // Reaching a single micro grid saves "12".
        ttolist.Add(new ToolTipObject("Tap, then drag the structures next to each other so they are all connected!", new Vector3(0f, 140f, 100f), new Vector2(200f, 85f), null, ref uiController.gameController.singleMicroGridEvent, callbackAction3));
		return new TutorialStep(dlist,ttolist);
	}
	/// <summary>
	/// Same build pattern, applied to the Solar Turret.
	/// </summary>
	public TutorialStep Map1Step012(){
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","smile", "Success! Energy is now flowing from the Solar Field to the Battery!", null));
		dlist.Add(new DialogObject("chuster","think", "Now that energy is flowing, we need to be on alert for enemy attackers.", null));
		UnityAction callbackAction=()=>{
			uiController.buildButton.gameObject.SetActive(true);
			NextToolTip();
			uiController.AddTutorialPulseFlash(uiController.buildButton.gameObject, 7);
		};
		dlist.Add(new DialogObject("chuster","smile", "Protect our Grid with a Solar Turret!", callbackAction));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		// Limits the build panel to the Solar Turret.
		UnityAction callbackAction2=()=>{
			uiController.structureInfoPanelManager.connectorSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.batterySPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.solarFieldSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.solarTurretSPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.bambooFieldSPBM.SetEnabled(false);
			
			uiController.AddTutorialPulseFlash(uiController.structureInfoPanelManager.buildButton.gameObject, 7);
		};
		ttolist.Add(new ToolTipObject("Tap the BUILD Button!", new Vector3(320f, -50f, 100f), new Vector2(150f, 85f), uiController.buildButton, callbackAction2));
		UnityAction callbackAction3=()=>{
			uiController.gameController.cloudServices.UpdateDialogInfo("level01","13");
			currentStep="13";
		};
		// A started turret build saves "13".
		ttolist.Add(new ToolTipObject("Build a Solar Turret!", new Vector3(290f, -115f, 100f), new Vector2(195f, 65f), null, ref uiController.gameController.buildStartedEvent, callbackAction3));
		return new TutorialStep(dlist,ttolist);
	}
	/// <summary>
	/// Turret counterpart of the wait steps. It looks up the outline under "Turret", the same path
	/// UpgradeTurret1 uses.
	/// </summary>
	public TutorialStep Map1Step013(){ //wait for build
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","think", "An hour!? We really need to upgrade the Builder Bot at some point...", null));
		dlist.Add(new DialogObject("chuster","smile", "I know we are building gigantic structures that used to take weeks to complete...", null));
        UnityAction callbackAction = () => {
            uiController.buildButton.gameObject.SetActive(false);
			NextToolTip();
            // Same ordering as the other waits: the tooltip is listening before buildCompleteEvent
            // is invoked for an already finished turret.
            if (uiController.gameController.GridContainsCompleteStructure("solarTurret")) { //build faster
                if (uiController.gameController.buildCompleteEvent != null) uiController.gameController.buildCompleteEvent.Invoke(0);
            } else { //show structure
                GameObject structGO = GameObject.Find("StructSolarTurret(Clone)/Turret/Outline Image");
                if (structGO != null) {
					HandleTouch.instance.ZoomToGameObject(structGO);
					uiController.AddTutorialPulseFlash(structGO, 7);
					uiController.AddTutorialPulseFlash(uiController.structureMenuManager.finishBuildButton.gameObject, 7);
                }
            }
		};
        dlist.Add(new DialogObject("chuster", "think", "But don't you just feel like they should be completed immediately?", callbackAction));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		UnityAction callbackAction1=()=>{
			uiController.gameController.cloudServices.UpdateDialogInfo("level01","14");
			currentStep="14";
		};
        // A finished turret saves "14".
        ttolist.Add(new ToolTipObject("Tap on the Solar Turret and select 'Finish' to pander to Chuster's impatience!", new Vector3(0f, -180f, 100f), new Vector2(250f, 70f), null, ref uiController.gameController.buildCompleteEvent, callbackAction1));
		return new TutorialStep(dlist,ttolist);
	}
	/// <summary>
	/// Ends Level01. It explains the cloak, queues extra troops, restores the HUD and build
	/// options, opens the map and sets the first objective.
	/// </summary>
	public TutorialStep Map1Step014(){
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","smile", "Great! Now brace yourself for an incoming attack!", null));
		dlist.Add(new DialogObject("chuster","smile", "...any minute now...", null));
		UnityAction callbackAction=()=>{
			uiController.buildButton.gameObject.SetActive(false);
			// The cloak is restarted for purgo.cloakDuration hours from now and its display is
			// shown.
			uiController.cloakManager.SetCloakedTime(DateTime.UtcNow.AddHours(uiController.gameController.purgo.cloakDuration));
			uiController.cloakManager.gameObject.SetActive(true);
		};
		dlist.Add(new DialogObject("chuster","think", "Oh! I forgot our cloak is on!", callbackAction));
		dlist.Add(new DialogObject("chuster","smile", "While cloaked, we are invisible to our attackers.", null));
		dlist.Add(new DialogObject("chuster","think", "If our grid gets heavily attacked, we'll deploy our cloak to recuperate.", null));
		dlist.Add(new DialogObject("chuster","think", "While we wait for the Solar Field to generate some energy, we will have to rely on collecting energy from simulations.", null));
		UnityAction callbackAction1=()=>{
			uiController.structureMenuManager.HideMenu(); //making sure menu is closed for next simulate button pulse
			uiController.buildButton.gameObject.SetActive(true);
			uiController.simulateButton.gameObject.SetActive(true);
			// Adds 15 grunts to whatever is already queued rather than setting a count, then
			// recalculates memory use.
			uiController.gameController.enemyOptionManager.dictionary["grunt"].amountQueued+=15; //hand out a few more grunts
			uiController.gameController.RecalculatePurgoZbs();
		};
		dlist.Add(new DialogObject("chuster","smile", "I'll queue up some more troops for you so you can do more simulations!", callbackAction1));
		dlist.Add(new DialogObject("chuster","happy", "I think that about does it for your initial training!", null));
		// Undoes the hiding done while the Level01 queue was built. It restores the HUD,
		// re-enables all five listed build options, shows the map and zooms out.
		UnityAction callbackAction2=()=>{
			uiController.quickLoginButton.gameObject.SetActive(false);
			uiController.simulateUIManager.nextGridButton.gameObject.SetActive(true);
			uiController.creditsGroup.SetActive(true);
			uiController.systemLogsButton.gameObject.SetActive(true);
			uiController.mapUIManager.gameObject.SetActive(true);
			uiController.structureInfoPanelManager.connectorSPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.batterySPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.solarFieldSPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.solarTurretSPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.bambooFieldSPBM.SetEnabled(true);
			uiController.gameController.map.ShowMap();
			HandleTouch.instance.ZoomToPosition(new Vector3(0.25f,0,-1), 6.5f);
		};
		dlist.Add(new DialogObject("chuster","think", "Now, your first objective for this Map...", callbackAction2));
		dlist.Add(new DialogObject("chuster","smile", "Build your Grid from one goal area to the other! I'll leave the implementation strategy up to you!", null));
		UnityAction callbackAction3=()=>{
			// A login prompt appears only when gridDataSet has no stored login. Completion is
			// saved either way.
			if(!uiController.gameController.cloudServices.gridDataSet.HasLoginInfoStored()) {
				uiController.modalPanelGenerator.LoginAsk("Not logged in!");
			}
			uiController.gameController.cloudServices.UpdateDialogInfo("level01","complete"); //prep for step complete
			currentStep="complete";
			NextToolTip();
			HandleTouch.instance.ZoomToPosition(new Vector3(0.25f,0,0), 5.8f);
			uiController.AddTutorialPulseFlash(uiController.mapUIManager.networkStarManager.gameObject, 7);
			// A final grant of 7500 energy, added on top of the current amount.
			uiController.gameController.AdjustEnergy(7500); //Give them a little boost for the next step.
		};
		dlist.Add(new DialogObject("chuster","think", "Ok here is the last bit of our energy reserves and then I must go...lots of work to be done. I'll check back in later!", callbackAction3));
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		// The closing hint has no trigger, so it stays up once the step has been saved as
		// complete.
		ttolist.Add(new ToolTipObject("Tap the left star for more information about your objective!", new Vector3(0f, -130f, 100f), new Vector2(250f, 85f)));
		
		return new TutorialStep(dlist,ttolist);
	}

	//////////////////////////////////////////-
	// TUTORIAL 2 - WIND TURBINE
	//////////////////////////////////////////
	public TutorialStep Map2Step1(){ //congrats, intro to new tutorial
		IList<DialogObject> dlist=new List<DialogObject>();
		UnityAction callbackAction0=()=>{
			uiController.structureMenuManager.HideMenu();
			// Runs on the first line, so the structure menu is closed and the world map button is
			// visible before the rest of the dialog.
			uiController.worldMapButton.gameObject.SetActive(true);
		};
		dlist.Add(new DialogObject("chuster","smile", "Excellent! Map 01 complete! Great work!", callbackAction0));
		UnityAction callbackAction=()=>{
			NextToolTip();
			uiController.mapUIManager.gameObject.SetActive(true);
			uiController.hexBackgroundImage.gameObject.SetActive(true);
			uiController.worldMapButton.gameObject.SetActive(true);
			uiController.energyGroup.SetActive(true); uiController.sparqsGroup.SetActive(true); uiController.creditsGroup.SetActive(true);
			uiController.AddTutorialPulseFlash(uiController.worldMapButton.gameObject, 7);
			uiController.gameController.AdjustEnergy(5000); //Give them a little boost for the next step.
		};
		dlist.Add(new DialogObject("chuster","smile", "I've gathered up some resources for us to take to the next map. Let's go!", callbackAction));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		UnityAction callbackAction2=()=>{
			// Runs once the world map button is pressed, and pulses the Map 02 entry.
			uiController.AddTutorialPulseFlash(uiController.worldMapManager.worldMapButtons["02"].gameObject, 7);
		};
		ttolist.Add(new ToolTipObject("Tap the World Map Button!", new Vector3(320f, 20f, 100f), new Vector2(150f, 85f), uiController.worldMapButton, callbackAction2));
		// worldMapButtons["02"] is read when this step is built, so the world map buttons must
		// exist when the Level02 queue is created.
		ttolist.Add(new ToolTipObject("Select Map 02!", new Vector3(-76f, 155f, 100f), new Vector2(150f, 85f), uiController.worldMapManager.worldMapButtons["02"].button, null));
		// Pressing the load button saves "02" and shows the upper-right group again.
		UnityAction callbackAction1=()=>{
			uiController.upperRightGroup.SetActive(true);
			uiController.gameController.cloudServices.UpdateDialogInfo("level02","02");
			currentStep="02";
		};
		ttolist.Add(new ToolTipObject("Select\n'Travel to Map 02'!", new Vector3(287f, -72f, 0f), new Vector2(225f, 60f), uiController.worldMapManager.loadMapButton, callbackAction1));

		return new TutorialStep(dlist,ttolist);
	}
	/// <summary>
	/// Introduces the Wind Turbine and asks for one to be built.
	/// </summary>
	public TutorialStep Map2Step2(){ //Step 2: Build
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","think", "Hmm...this map has strong wind resources...", null));
		dlist.Add(new DialogObject("chuster","smile", "This would be the perfect time to try out my new invention...the Wind Turbine!", null));
		dlist.Add(new DialogObject("chuster","think", "Well...technically I didn’t invent the wind turbine...", null));
		dlist.Add(new DialogObject("chuster","think", "But I think I'm the first to create a weaponized version that slices up our enemies...so...that counts.", null));
		UnityAction callbackAction=()=>{
			NextToolTip();
			uiController.hexBackgroundImage.gameObject.SetActive(false);
			uiController.AddTutorialPulseFlash(uiController.buildButton.gameObject, 7);
		};
		dlist.Add(new DialogObject("chuster","smile", "Let's build one!", callbackAction));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		// Disables the five older options and enables the Wind Turbine, so it is the only listed
		// choice.
		UnityAction callbackAction2=()=>{
			uiController.structureInfoPanelManager.connectorSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.batterySPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.solarFieldSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.solarTurretSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.bambooFieldSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.windTurbineSPBM.SetEnabled(true);
			uiController.AddTutorialPulseFlash(uiController.structureInfoPanelManager.buildButton.gameObject, 7);
		};
		ttolist.Add(new ToolTipObject("Tap the BUILD Button!", new Vector3(320f, -50f, 100f), new Vector2(150f, 85f), uiController.buildButton, callbackAction2));
		// A started build saves "03", which is the resume point from which Level02 yields only
		// Map2Step4.
		UnityAction callbackAction1=()=>{
			uiController.gameController.cloudServices.UpdateDialogInfo("level02","03");
			currentStep="03";
		};
		ttolist.Add(new ToolTipObject("Build a Wind Turbine!", new Vector3(290f, -115f, 100f), new Vector2(195f, 65f), null, ref uiController.gameController.buildStartedEvent, callbackAction1));
		return new TutorialStep(dlist,ttolist);
	}
	/// <summary>
	/// Closes Level02. It restores the build options, unlocks the Centurion load panel and grants
	/// 1000 Sparqs.
	/// </summary>
	public TutorialStep Map2Step4(){ //Step 4: Simulation tease
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","smile", "Brilliant! I’d like to see those Grunts even try to get through that defense! They'll be sliced to bits!", null));
		dlist.Add(new DialogObject("chuster","think", "Sorry...that's a bit sadistic...", null));
		dlist.Add(new DialogObject("chuster","mad", "But what they have done to our planet...just makes my blood boil.", null));
		// Attached to two consecutive lines. It re-enables the five older options and shows the
		// Centurion load panel; the Wind Turbine option is left as it was.
		UnityAction callbackAction=()=>{ 
			uiController.structureInfoPanelManager.connectorSPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.batterySPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.solarFieldSPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.solarTurretSPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.bambooFieldSPBM.SetEnabled(true);
			uiController.programSimulationManager.centurionEnemyLoadPanel.gameObject.SetActive(true);
		};
		dlist.Add(new DialogObject("chuster","think", "Anyway, we have bigger problems than just Grunts.",callbackAction));
		dlist.Add(new DialogObject("chuster","think", "Centurions patrol this area as well. Make sure you are prepared for their long ranged attacks.",callbackAction));
		dlist.Add(new DialogObject("chuster","smile", "It seems like you have this under control though, so I’m going to get back to trying to contact the ARC for supplies.", null));
		dlist.Add(new DialogObject("chuster","mad", "The asteroid belt really did a number on our ship’s communication system...I will need some time to fix everything.", null));
		dlist.Add(new DialogObject("chuster","think", "Let me know when you've finished securing Map 02.", null));
		UnityAction callbackAction1=()=>{
			// Saves complete and updates currentStep before NextToolTip ends the step.
			uiController.gameController.cloudServices.UpdateDialogInfo("level02","complete");
			uiController.gameController.AdjustSparqs(1000);
			currentStep="complete";
			NextToolTip();
		};
		dlist.Add(new DialogObject("chuster","happy", giveSparqsDialog, callbackAction1));

		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		return new TutorialStep(dlist,ttolist);
	}
	//////////////////////////////////////////-
	// TUTORIAL 3 - CRAWLER
	//////////////////////////////////////////
	public TutorialStep Map3Step1(){ //Step 1: The big baddy Crawler is introduced
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","happy", "And so we begin our work on Map 03! Nice work!", null));
		dlist.Add(new DialogObject("chuster","smile", "In other good news, I think I have finally fixed the comms on the Novo here.", null));
		dlist.Add(new DialogObject("chuster","think", "Let’s give them a shot!", null));
		dlist.Add(new DialogObject("chuster","smile", "Hello, ARC 2, this is Captain Chuster of the SSV Novo, requesting supplies, over.", null));
		dlist.Add(new DialogObject("chuster","think", "...", null));
		dlist.Add(new DialogObject("chuster","smile", "I repeat, ARC 2, this is Captain Chuster of the SSV Novo, do you read me? Over.", null));
		dlist.Add(new DialogObject("novi","normal", "Captain, this is Novi aboard ARC 2, please say again...I must have misheard you...", null, true));
		dlist.Add(new DialogObject("chuster","think", "Uhh...hi Novi...it’s Chuster...", null));
		dlist.Add(new DialogObject("novi","mad", "CHUSTER!?!?!?! Give me one good reason why I shouldn’t cut this comm right now!?", null, true));
		dlist.Add(new DialogObject("chuster","think", "Please, Novi, we need help! Things here on Earth are worse than expected, we need supplies!", null));
		dlist.Add(new DialogObject("novi","eyeroll", "I thought I was clear before you left, what you’re doing is suicide. I don’t want to help you get yourself killed...or your little friend there...", null, true));
		dlist.Add(new DialogObject("chuster","smile", "Purgo. My friend’s name is Purgo.", null));
		// The alias is inserted into these lines when the step is built, as in Map1Step001.
		dlist.Add(new DialogObject("chuster","think", "Purgo likes to go by '"+uiController.gameController.cloudServices.GetAlias()+"' though.", null));
		dlist.Add(new DialogObject("novi","eyebrow", "Hmm...'"+uiController.gameController.cloudServices.GetAlias()+"' eh?", null, true));
		dlist.Add(new DialogObject("novi","normal", "Chuster...come back. Come back to us while you still can.", null, true));
		dlist.Add(new DialogObject("chuster","think", "...you know I can't go back to the ARC", null));
		dlist.Add(new DialogObject("chuster","smile", "We’ve already secured 2 maps, Novi. It’s working! My plan is working!", null));
		dlist.Add(new DialogObject("novi","eyebrow", "Working so well you are resorting to asking me for help?", null, true));
		dlist.Add(new DialogObject("chuster","think", "Well...yes...I’ve noticed Crawlers inhabiting Map 03... We could really use some supplies from the ARC.", null));
		dlist.Add(new DialogObject("chuster","shocked", "Crawlers do TRIPLE damage against Batteries, Connectors and Bamboo Fields!", null));
		dlist.Add(new DialogObject("chuster","think", "We could really use some supplies from the ARC.", null));
		dlist.Add(new DialogObject("chuster","smile", "Particularly the kind that go...“boom”?", null));
		dlist.Add(new DialogObject("novi","think", "I don’t know Chuster...", null, true));
		dlist.Add(new DialogObject("novi","normal", "Even if I wanted to help...", null, true));
		dlist.Add(new DialogObject("novi","think", "", null, true));
		dlist.Add(new DialogObject("chuster","think", "Say again, Novi? Your transmissions are a little fuzzy...", null));
		dlist.Add(new DialogObject("chuster","smile", "Please Novi, if you want us to stay alive...we need you.", null));
		dlist.Add(new DialogObject("novi","think", "I...this is a lot to take in...I need to thi...", null, true));
		dlist.Add(new DialogObject("novi","normal", "Someone’s coming, I have to go.", null, true));
		dlist.Add(new DialogObject("chuster","think", "Novi?", null));
		dlist.Add(new DialogObject("novi","static", " ", null, true));
		dlist.Add(new DialogObject("chuster","think", "...Novi?", null));
		dlist.Add(new DialogObject("chuster","mad", "Connection lost...", null));
		dlist.Add(new DialogObject("chuster","think", "Well...we will have to do without help for now.", null));
		dlist.Add(new DialogObject("chuster","smile", "Let's secure Map 03!", null));
		UnityAction callbackAction1=()=>{
			uiController.gameController.cloudServices.UpdateDialogInfo("level03","complete");
			currentStep="complete";
			uiController.gameController.AdjustSparqs(1000);
			NextToolTip();
		};
		dlist.Add(new DialogObject("chuster","happy", giveSparqsDialog, callbackAction1));

		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		return new TutorialStep(dlist,ttolist);
	}

	//////////////////////////////////////////-
	// TUTORIAL 4 - SHOP TUTORIAL
	//////////////////////////////////////////
	public TutorialStep Map4Step1(){ //Step 1: Return of Novi Intro
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("novi","normal", "Hello? Chuster, can you hear me?", null));
		dlist.Add(new DialogObject("chuster","happy", "Novi! I was afraid we wouldn’t hear back from you!", null));
		dlist.Add(new DialogObject("chuster","happy", "Yes, we can hear you Novi! Loud and clear!", null));
		dlist.Add(new DialogObject("chuster","think", "Does this mean you’ll help us?", null));
		dlist.Add(new DialogObject("novi","eyeroll", "Against my better judgement...yes.", null));
		dlist.Add(new DialogObject("novi","think", "I figured my options were A) Let you fail miserably without my help,", null));
		dlist.Add(new DialogObject("novi","eyebrow", "or B) Help you, and then you’d forever be in my debt.", null));
		dlist.Add(new DialogObject("chuster","think", "I...uhh...thank you?", null));
		dlist.Add(new DialogObject("novi","eyebrow", "You’re welcome. I'm looking forward to constantly reminding you how much you needed me.", null));
		dlist.Add(new DialogObject("novi","think", "Now, down to business.", null));
		dlist.Add(new DialogObject("novi","normal", "I’m not going to be able to get any explosives together anytime soon.", null));
		dlist.Add(new DialogObject("novi","eyeroll", "Your “grand exit” of the ARC put anything of that sort under tight surveillance.", null));
		dlist.Add(new DialogObject("chuster","think", "...but it was fun.", null));
		dlist.Add(new DialogObject("novi","think", "Anyway...what I CAN do for you right now is get you some upgrades for "+uiController.gameController.cloudServices.GetAlias(), null));
		dlist.Add(new DialogObject("novi","normal", "Energy storage systems, cloak enhancers, Builder Bots, etc.", null));
		dlist.Add(new DialogObject("chuster","smile", "Great! When do you expect them to get here?", null));
		dlist.Add(new DialogObject("novi","eyebrow", "Woah woah woah...I can’t just send these things all at once.", null));
		dlist.Add(new DialogObject("novi","normal", "and these things are expensive, I’ll need credits.", null));
		dlist.Add(new DialogObject("chuster","smile", "Credits won’t be a problem. I’ll have "+uiController.gameController.cloudServices.GetAlias()+" let you know when we are ready for the next upgrade.", null));
		dlist.Add(new DialogObject("novi","normal", "Very well. "+uiController.gameController.cloudServices.GetAlias()+" I’m setting up a link on your dashboard so you can contact me directly for supplies.", null));
		dlist.Add(new DialogObject("novi","think", "I have to go now. Don’t want anyone getting suspicious over here.", null));
		dlist.Add(new DialogObject("chuster","smile", "Novi...thank you for reconsidering. It means a lot.", null));
		dlist.Add(new DialogObject("chuster","think", "...Novi?", null));
		UnityAction callbackAction=()=>{
			uiController.novisShopButton.gameObject.SetActive(true);
			uiController.AddTutorialPulseFlash(uiController.novisShopButton.gameObject, 7);
			uiController.gameController.AdjustSparqs(1000);
			NextToolTip();
			uiController.gameController.cloudServices.UpdateDialogInfo("level04","complete");
			currentStep="complete";
		};
		dlist.Add(new DialogObject("chuster","smile", "Well, at least she agreed to help us. Let's check out her shop to see what she has to offer!", null));
		dlist.Add(new DialogObject("chuster","happy", giveSparqsDialog, callbackAction));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		// Runs once the shop button is pressed, and pulses the first entry of purgo.upgrades.
		UnityAction callback1=()=>{
			uiController.AddTutorialPulseFlash(uiController.gameController.purgo.upgrades[0], 7);
		};
		ttolist.Add(new ToolTipObject("Click on the shop button to see what Novi has available!", new Vector3(310f, 65f, 100f), new Vector2(190f, 75f), uiController.novisShopButton, callback1));
		// This last hint has no trigger.
		ttolist.Add(new ToolTipObject("Click on an upgrade to see what abilities it enhances!", new Vector3(0f, -100f, 100f), new Vector2(230f, 75f), null, null));
		return new TutorialStep(dlist,ttolist);
	}


	//////////////////////////////////////////-
	// TUTORIAL 5 - CSP TOWER
	//////////////////////////////////////////
	public TutorialStep Map5Step1(){ //Step 1: CSP Tower intro
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","think", "This is where the last of humanity left Earth so many years ago...The ARC was only able to save some of us...", null));
		dlist.Add(new DialogObject("chuster","worried", "Scientists, doctors, farmers, military, those who contributed to the building of the ARC...", null));
		dlist.Add(new DialogObject("chuster","mad", "...but billions of others were lost.", null));
		dlist.Add(new DialogObject("chuster","think", "I imagine there are still some Hatchers here, the mothers of Crawlers.", null));
		dlist.Add(new DialogObject("chuster","worried", "As the 'Hatcher' name suggests, don’t be surprised if some Crawlers are released when you destroy Hatchers.", null));
		dlist.Add(new DialogObject("chuster","happy", "I have the perfect solution! "+ColorPalette.SetTextBlue("Concentrated Solar Power (CSP) Towers") +"!", null));
		dlist.Add(new DialogObject("chuster","smile", "Weaponized of course!", null));
		dlist.Add(new DialogObject("chuster","think", "CSP Towers use mirrors to reflect the heat energy of the sun to a single point.", null));
		dlist.Add(new DialogObject("chuster","smile", "We then reflect that heat into an awesome long range laser beam!", null));
		UnityAction callbackAction=()=>{
			uiController.structureInfoPanelManager.connectorSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.batterySPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.solarFieldSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.solarTurretSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.bambooFieldSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.windTurbineSPBM.SetEnabled(false);
			uiController.structureInfoPanelManager.cspTowerSPBM.SetEnabled(true);
			NextToolTip();
			uiController.AddTutorialPulseFlash(uiController.buildButton.gameObject, 7);
			
		};
		dlist.Add(new DialogObject("chuster","smile", "Give it a try!", callbackAction));
		
		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		// This tooltip advances on the build button press and has no completion callback.
		ttolist.Add(new ToolTipObject("Open the Build menu!", new Vector3(320f, -50f, 100f), new Vector2(150f, 85f), uiController.buildButton, null));
		// The full build menu is restored only once a build starts; at the same time, level05 is
		// saved as complete.
		UnityAction callbackAction1=()=>{
			uiController.structureInfoPanelManager.connectorSPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.batterySPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.solarFieldSPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.solarTurretSPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.bambooFieldSPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.windTurbineSPBM.SetEnabled(true);
			uiController.structureInfoPanelManager.cspTowerSPBM.SetEnabled(true);
			uiController.gameController.cloudServices.UpdateDialogInfo("level05", "complete");
			currentStep="complete";
		};
		ttolist.Add(new ToolTipObject("Build a CSP Tower!", new Vector3(290f, -115f, 100f), new Vector2(195f, 65f), null, ref uiController.gameController.buildStartedEvent, callbackAction1));
		return new TutorialStep(dlist,ttolist);
	}


	//////////////////////////////////////////-
	// TUTORIAL 6 - RECLAIM RECRUITS
	//////////////////////////////////////////
	public TutorialStep Map6Step1(){ //Step 1: Geothermal intro
		IList<DialogObject> dlist=new List<DialogObject>();
		dlist.Add(new DialogObject("chuster","happy", "We have made it to heart of the Andes Mountains...absolutely beautiful...", null));
		dlist.Add(new DialogObject("chuster","think", "I remember visiting the hot springs near here on a family vacation...", null));
		dlist.Add(new DialogObject("chuster","smile", "The tectonic activity here heats the water to quite a hot temperature.", null));
		dlist.Add(new DialogObject("chuster","think", "We can use that geothermal energy to our advantage...", null));
		dlist.Add(new DialogObject("chuster","smile", "Introducing my latest structure...the Geothermal Field!", null));
		dlist.Add(new DialogObject("chuster","think", "Geothermal Fields use the heat within the Earth to generate energy for us.", null));
		dlist.Add(new DialogObject("chuster","smile", "And of course...I've made some slight modifications so that any enemies within the field are slowed and burned by the steam it produces.", null));
		dlist.Add(new DialogObject("chuster","think", "I hate steam...it hurts...", null));
		dlist.Add(new DialogObject("chuster","mad", ColorPalette.SetTextOrange("NOW THEY WILL FEEL THE WRATH OF STEAM!"), null));
		dlist.Add(new DialogObject("novi","normal", "Come in Chuster, can you hear me?", null));
		dlist.Add(new DialogObject("chuster","worried", "Err...Hello Novi!", null));
		dlist.Add(new DialogObject("chuster","think", "I was definitely not yelling about...anything...", null));
		dlist.Add(new DialogObject("novi","eyeroll", "...right.", null));
		dlist.Add(new DialogObject("novi","normal", "Anyway, remeber the RECLAIM movement you started a few years before you left?", null));
		// Each letter wrapped by SetTextGreen is coloured on its own, while the rest of each word
		// stays plain.
		dlist.Add(new DialogObject("chuster","smile", "Of course! "+ColorPalette.SetTextGreen("R") +"eclaiming "+ ColorPalette.SetTextGreen("E") +"arth "+ ColorPalette.SetTextGreen("C") +"an "+ ColorPalette.SetTextGreen("L") +"iberate "+ ColorPalette.SetTextGreen("A") +"ll "+ ColorPalette.SetTextGreen("I") +" "+ ColorPalette.SetTextGreen("M") +"aintain", null));
		dlist.Add(new DialogObject("novi","eyeroll", "Yes. The one where you used the acronym word in the acronym...", null));
		dlist.Add(new DialogObject("novi","eyebrow", "Well, there are actually more than 3 members now, thanks to you and "+uiController.gameController.cloudServices.GetAlias()+"'s progress so far.", null));
		dlist.Add(new DialogObject("chuster","happy", "That's fantastic news!", null));
		dlist.Add(new DialogObject("chuster","think", "I thought the group would have been disbanded after I left...who is leading the group?", null));
		dlist.Add(new DialogObject("novi","eyeroll", "Well...I may have taken up the presidential roll in your absense...", null));
		dlist.Add(new DialogObject("novi","eyebrow", "I guess I thought someone should be spreading the good news of what you're doing.", null));
		dlist.Add(new DialogObject("novi","eyeroll", "However crazy it is...", null));
		dlist.Add(new DialogObject("chuster","happy", "Wow...I can't thank you enough, Novi.", null));
		dlist.Add(new DialogObject("chuster","think", "So, how many members are there so far?", null));
		dlist.Add(new DialogObject("novi","think", "Only about 15 or so at this point...", null));
		dlist.Add(new DialogObject("novi","normal", "We are still a bit underground. You're gaining support, but people are nervous about what the ARC leadership will do if they find out what we're planning.", null));
		dlist.Add(new DialogObject("novi","think", "But I think soon we'll be able to go public with our message, and hopefully a peaceful persuasion will be easy with enough people backing us.", null));
		dlist.Add(new DialogObject("chuster","happy", "Thanks for the update, Novi! That's great news!", null));
		dlist.Add(new DialogObject("novi","think", "It's a start, but we still have a long way to go.", null));
		dlist.Add(new DialogObject("novi","normal", "Anyway, I have to go...let me know if you need any supplies.", null));
		
		UnityAction callbackAction1=()=>{
			uiController.gameController.cloudServices.UpdateDialogInfo("level06", "complete");
			currentStep="complete";
			NextToolTip();
		};
		dlist.Add(new DialogObject("chuster","smile", "Will do.", callbackAction1));

		IList<ToolTipObject> ttolist=new List<ToolTipObject>();
		ttolist.Add(new ToolTipObject());
		return new TutorialStep(dlist,ttolist);
	}


	#endregion //Level Specific tutorials

}
