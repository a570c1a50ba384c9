/*
 * Runs the world map panel. Map buttons are keyed "01", "02" and so on by their order in
 * mapButtons, and are enabled only for unlocked maps. Clicking one selects it and shows its level
 * name, and the load button then builds the selected map and reloads the player's grid for it.
 * Every enable resets the selection to the current map, and Open shows a tutorial instead of the
 * panel while only map 01 is unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class WorldMapManager : MonoBehaviour {

	[AlertIfNull]
	public UIController uiController;

	//one per map, in map order (01, 02, ...)
	[AlertIfNull]
	public StructurePanelButtonManager[] mapButtons;

	[AlertIfNull]
	public Button loadMapButton;

	[AlertIfNull]
	public Text mapInfoText;

	public Dictionary<string, StructurePanelButtonManager> worldMapButtons;

	string selectedMap;

	void Awake(){
		loadMapButton.onClick.AddListener (LoadMap);
	}

	void OnEnable(){
		SetUnlocked ();
		SelectMap (uiController.gameController.cloudServices.GetCurrentMap ());
	}

	//for the world map button
	public void Open(){
		if(uiController.gameController.cloudServices.GetUnlockedMap () == "01"){
			uiController.tutorialManager.InitTutorial ("CantOpenWorldMap", "00");
		}
		else{
			gameObject.SetActive (true);
		}
	}

	public void SetUnlocked(){
		// The dictionary and its click listeners are built only on the first call, so later
		// enables refresh the enabled state without stacking listeners.
		if(worldMapButtons == null || worldMapButtons.Count == 0){
			worldMapButtons = new Dictionary<string, StructurePanelButtonManager> ();
			for(int i = 0; i < mapButtons.Length; i++){
				// Index 0 gives "01" and index 11 gives "12".
				string map = (i + 1).ToString ("00");
				worldMapButtons.Add (map, mapButtons [i]);
				// map is declared inside the loop, so each listener captures its own id rather
				// than the last one.
				mapButtons [i].button.onClick.AddListener (() => { SelectMap (map); });
			}
		}
		foreach(KeyValuePair<string, StructurePanelButtonManager> kvp in worldMapButtons){
			kvp.Value.SetEnabled (uiController.gameController.cloudServices.MapIsUnlocked (kvp.Key));
		}
	}

	public void SelectMap(string map){
		selectedMap = map;
		foreach(KeyValuePair<string, StructurePanelButtonManager> kvp in worldMapButtons){
			kvp.Value.SetSelected (kvp.Key == map);
		}
		mapInfoText.text = "MAP " + map + "\n" + uiController.gameController.map.mapOptionDictionary [map].levelName.ToUpper ();
		AudioManager.instance.PlayButtonClickGame ();
	}

	//a map visited before comes back with its grid; a new one starts empty (its first save needs the map set)
	public void LoadMap(){
		gameObject.SetActive (false);
		uiController.gameController.map.InitMap (selectedMap);
		uiController.gameController.ReloadMyGrid (selectedMap);
	}
}
