/*
 * Fetches supply packs from a cloud call, builds one UI panel per pack and lets the player pick
 * one. SupplyPacksManager requests the JSON when enabled, parses it into SupplyPack objects and
 * instantiates a SupplyPackPanelManager per pack, indexed by abbreviation. Each panel adds a
 * content row for every content field not equal to "0". Choosing a pack turns its panel blue,
 * grays the others, and shows the pack description in the chat text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ThirdParty.Json.LitJson;

/// <summary>
/// LitJson fills this from the server reply by property name. The six content fields hold amounts
/// as strings, and "0" means the pack lacks that item.
/// </summary>
public class SupplyPack {
	public string name { get; set; }
	public string abbreviation { get; set; }
	public int cost { get; set; }
	public string simCon1 { get; set; }
	public string simCon2 { get; set; }
	public string simCon3 { get; set; }
	public string buildCon1 { get; set; }
	public string buildCon2 { get; set; }
	public string buildCon3 { get; set; }
	public string description { get; set; }
}

public class SupplyPackList {
	public List<SupplyPack> items { get; set; }
}

public class SupplyPackPanelManager : MonoBehaviour
{
	[AlertIfNull]
	public Text titleText;
	[AlertIfNull]
	public Text costText;
	[AlertIfNull]
	public Image backgroundImage;
	[AlertIfNull]
	public Button selectButton;
	[AlertIfNull]
	public Button purchaseButton;
	[AlertIfNull]
	public Transform packContentsGridTransform;
	[AlertIfNull]
	public GameObject packContentsPrefab;

	public SupplyPack supplyPack;

	void Awake() {
		if (packContentsPrefab == null) {
			Debug.LogError("Can't find prefab!");
		}
	}

	/// <summary>
	/// Content rows are added in a fixed order: simCon 1 to 3, then buildCon 1 to 3.
	/// </summary>
	public void InitPanel(SupplyPack sp) {
		supplyPack = sp;
		titleText.text = sp.name;
		costText.text = sp.cost.ToString("N0");
		if (sp.simCon1 != "0")
			CreatePackContentsPanel ("simCon", "1", sp.simCon1);
		if (sp.simCon2 != "0")
			CreatePackContentsPanel ("simCon", "2", sp.simCon2);
		if (sp.simCon3 != "0")
			CreatePackContentsPanel ("simCon", "3", sp.simCon3);
		if (sp.buildCon1 != "0")
			CreatePackContentsPanel ("buildCon", "1", sp.buildCon1);
		if (sp.buildCon2 != "0")
			CreatePackContentsPanel ("buildCon", "2", sp.buildCon2);
		if (sp.buildCon3 != "0")
			CreatePackContentsPanel ("buildCon", "3", sp.buildCon3);
	}

	private void CreatePackContentsPanel(string type, string level, string amount) {
		// The copy keeps the prefab's rotation, and SetParent with false keeps its local values
		// under the grid, so the grid's layout decides where it sits.
		GameObject go = Instantiate (packContentsPrefab, packContentsPrefab.transform.position, packContentsPrefab.transform.rotation);
		go.transform.SetParent (packContentsGridTransform, false);
		PackContentsPanelManager pcpm = go.GetComponent<PackContentsPanelManager> ();
		if (pcpm == null) {
			Debug.LogError ("Can't find pcpm");
			return;
		}

		pcpm.InitPanel (type, level, amount);
	}

	/// <summary>
	/// Only the background changes; blue marks the chosen pack.
	/// </summary>
	public void SetActive(bool isActive) {
		if (isActive) {
			backgroundImage.color = ColorPalette.blue;
		}
		else {
			backgroundImage.color = ColorPalette.gray;
		}
	}
}

public class SupplyPacksManager : MonoBehaviour
{
	GameController gameController;

	public Text noviText;
	public GameObject supplyPackPrefab;
	public Transform scrollPanelTransform;
	public Dictionary<string, SupplyPackPanelManager> supPackPanelDict;

	void Awake() {
		GameObject gameControllerObject = GameObject.FindWithTag ("GameController");
		if (gameControllerObject != null) {
			gameController = gameControllerObject.GetComponent <GameController>();
		}
		if (gameController == null) {
			Debug.LogError ("Cannot Find Game Controller");
		}
		if (supplyPackPrefab == null) {
			Debug.LogError("Can't find prefab!");
		}
		supPackPanelDict = new Dictionary<string, SupplyPackPanelManager> ();
	}

	void OnEnable() {
		InitSupplyPacks ();
	}

	/// <summary>
	/// The empty dictionary acts as the guard: after a load that produced panels, re-enabling the
	/// screen makes no new request. A failed request adds nothing, so the next OnEnable tries
	/// again.
	/// </summary>
	public void InitSupplyPacks() {
		if (supPackPanelDict.Count == 0) {
			noviText.text = "Let me see what kind of packs I can put together for you...one second..";
			UnityAction<string> successCallback = (jsonString) => { OnGetSupplyPackSuccess(jsonString); };
			UnityAction<string> errorCallback = (error) => { noviText.text = "Sorry, I can't sell packs right now. Try again later!"; };
			gameController.cloudServices.lambdaServices.GetSupplyPacks(successCallback, errorCallback);
		}
	}

	public void OnGetSupplyPackSuccess(string jsonString) {
		// The reply must be a JSON array of pack objects, and panels are appended in array order.
		List<SupplyPack> spFromJson = JsonMapper.ToObject<List<SupplyPack>> (jsonString);
		foreach (SupplyPack sp in spFromJson) {
			CreateSupplyPackPanel(sp);
		}

		noviText.text = "Here are the packs I have available right now. Let me know which one you want.";
	}

	private void CreateSupplyPackPanel(SupplyPack sp) {
		GameObject go = Instantiate (supplyPackPrefab, supplyPackPrefab.transform.position, supplyPackPrefab.transform.rotation);
		go.transform.SetParent (scrollPanelTransform, false);
		SupplyPackPanelManager sppm = go.GetComponent<SupplyPackPanelManager> ();
		if (sppm == null) {
			Debug.LogError ("Can't find sppm");
			return;
		}

		sppm.InitPanel (sp);
		// The abbreviation is the key. Dictionary.Add throws on a duplicate, which ends this call
		// before that panel's buttons get listeners.
		supPackPanelDict.Add (sppm.supplyPack.abbreviation, sppm);
		// Both closures capture this sppm, so each button acts on its own panel's pack.
		sppm.selectButton.onClick.AddListener (() => { noviText.text = sppm.supplyPack.description; SelectPack(sppm.supplyPack.abbreviation); });
		sppm.purchaseButton.onClick.AddListener (() => { PurchaseSupplyPack(sppm.supplyPack); });
	}

	/// <summary>
	/// Returns null for an unknown abbreviation or before any packs have loaded.
	/// </summary>
	public SupplyPack GetSupplyPack(string abbreviation) {
		if (supPackPanelDict.ContainsKey (abbreviation))
			return supPackPanelDict [abbreviation].supplyPack;
		return null;
	}

	/// <summary>
	/// Only the panel with a matching abbreviation turns blue; an unknown abbreviation turns every
	/// panel gray.
	/// </summary>
	public void SelectPack(string abbreviation) {
		foreach (KeyValuePair<string, SupplyPackPanelManager> sppm in supPackPanelDict) {
			sppm.Value.SetActive(sppm.Value.supplyPack.abbreviation == abbreviation);
		}
	}

	public void PurchaseSupplyPack(SupplyPack sp) {
	}
}
