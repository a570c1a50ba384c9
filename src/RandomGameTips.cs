/*
 * Shows one randomly chosen tip, prefixed "TIP: ", when the object awakes. The tip text is passed
 * through Utils.AddColorsToText before display.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RandomGameTips : MonoBehaviour {
	[AlertIfNull]
	public Text tipText;
	
	List<string> tipList = new List<string>{
		"Sparqs are an integral part of building your grid. Make sure to collect as many as you can!", 
		"Don't want to wait for your structures to complete? Use Sparqs!", 
		"When first starting to build a new grid, it's best to gain energy by completing simulations.", 
		"Look in the simulation logs to watch replays of attacks on your grid and figure out your grid's vulnerabilities.",
		"You can click the purple plus button next to your Sparq count to open the menu for more sparqs.", 
		"Playing on an older device? You can turn off the neon glow in the settings panel to improve game performance.",
		"Sparqs are best used to complete structures quickly.",
		"You'll only benefit from Solar Fields and other structures that generate energy if they are attached to batteries (in the same micro grid)."
	};


	void Awake () {
		tipText.text = "TIP: " + Utils.AddColorsToText (GetNewTip ());
	}

	string GetNewTip(){
		// The integer Random.Range excludes its upper bound, so every index from 0 to Count-1 can
		// be picked.
		return tipList [Random.Range (0, tipList.Count)];
	}
}
