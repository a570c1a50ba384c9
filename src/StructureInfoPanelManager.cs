/*
 * Fills the structure info panel either for a structure about to be built, when no StructureClass
 * is passed, or for one already placed. ShowStructureInfo picks the data source and writes the
 * current stats. It then initializes the four upgrade tier panels (1, 2, 3A, 3B) and wires each
 * tier's click to SetInfoFromUpgradePanel, which writes stat differences, bar fills and the build
 * or upgrade button for that tier. baseStructure, existingStructureClass and newStructure are
 * shared state set by ShowStructureInfo, so SetInfoFromUpgradePanel relies on it having run first.
 * SetAllUpgradePanels draws the connectors between tiers and marks the selected tier.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class StructureInfoPanelManager : MonoBehaviour
{
	[AlertIfNull] public UIController uiController;
	[AlertIfNull] public Button buildButton;
	[AlertIfNull] public Image backgroundImage;
	[AlertIfNull] public GameObject buildPanel;
	[AlertIfNull] public GameObject infoPanel; 
	[AlertIfNull] public StructurePanelButtonManager solarFieldSPBM;
	[AlertIfNull] public StructurePanelButtonManager batterySPBM;
	[AlertIfNull] public StructurePanelButtonManager connectorSPBM;
	[AlertIfNull] public StructurePanelButtonManager solarTurretSPBM;
	[AlertIfNull] public StructurePanelButtonManager bambooFieldSPBM;
	[AlertIfNull] public StructurePanelButtonManager windTurbineSPBM;
	[AlertIfNull] public StructurePanelButtonManager cspTowerSPBM;
	[AlertIfNull] public StructurePanelButtonManager geothermalFieldSPBM;
	[AlertIfNull] public StructureUpgradePanel sup1;
	[AlertIfNull] public StructureUpgradePanel sup2;
	[AlertIfNull] public StructureUpgradePanel sup3A;
	[AlertIfNull] public StructureUpgradePanel sup3B;
	[AlertIfNull] public Text structureTypeText;
	[AlertIfNull] public Text structureDescriptionText;
	[AlertIfNull] public Text structureCapacityTextValue;
	[AlertIfNull] public Text structureAttackTextValue;
	[AlertIfNull] public Text structureGeneratesTextValue;
	[AlertIfNull] public Text structureHealthTextValue;
	[AlertIfNull] public Text structureRangeTextValue;
	[AlertIfNull] public Text structureCapacityTextUpgrade;
	[AlertIfNull] public Text structureAttackTextUpgrade;
	[AlertIfNull] public Text structureGeneratesTextUpgrade;
	[AlertIfNull] public Text structureHealthTextUpgrade;
	[AlertIfNull] public Text structureRangeTextUpgrade;
	[AlertIfNull] public Text structureSpecialText;
	[AlertIfNull] public Text structureSpecialTextValue;
	[AlertIfNull] public Text structureCapsTextValue;
	[AlertIfNull] public Text structureCapsTextValueUpgrade;
	[AlertIfNull] public Text structureBuildTimeTextValue;
	[AlertIfNull] public Image capsBarImageUpgrade;
	[AlertIfNull] public Image capacityBarImageUpgrade;
	[AlertIfNull] public Image attackBarImageUpgrade;
	[AlertIfNull] public Image generatesBarImageUpgrade;
	[AlertIfNull] public Image healthBarImageUpgrade;
	[AlertIfNull] public Image rangeBarImageUpgrade;
	[AlertIfNull] public Image capsBarImage;
	[AlertIfNull] public Image capacityBarImage;
	[AlertIfNull] public Image attackBarImage;
	[AlertIfNull] public Image generatesBarImage;
	[AlertIfNull] public Image healthBarImage;
	[AlertIfNull] public Image rangeBarImage;
	[AlertIfNull] public Image structUpgradeConnector1;
	[AlertIfNull] public Image structUpgradeConnector2A;
	[AlertIfNull] public Image structUpgradeConnector2B;
	[AlertIfNull] public Button structureUpgradeButton;
	[AlertIfNull] public Button structureRecycleButton;

	/// <summary>
	/// Level-1 upgrade data for the type being built; read only while newStructure is true.
	/// </summary>
	StructureUpgrade baseStructure;
	/// <summary>
	/// Null in build mode; otherwise the placed structure whose live stats are shown and compared
	/// against.
	/// </summary>
	StructureClass existingStructureClass;
	bool newStructure;
	/// <summary>
	/// Type last opened through ShowStructureInfoBuild, reused when that method is called with an
	/// empty type.
	/// </summary>
	string lastSelected;

	public StructureInfoPanelManager() {}

	public void ShowStructureInfo(string structureType, StructureClass existingStructClass)
	{
		var recycleAmount = 0f;
		// A null StructureClass means build mode, with an opaque background and the build panel
		// shown; otherwise the panel is half transparent and shows the placed structure's own
		// values.
		newStructure = existingStructClass == null;		
		if (newStructure) {
			buildPanel.SetActive(true);
			backgroundImage.color = new Color(0f, 0f, 0f, 1f);
			existingStructureClass = null;
			// The tutorial manager may substitute the requested type, and every later lookup uses
			// the returned type, suffixed with the tier name ("1", "2", "3A" or "3B").
			structureType = uiController.tutorialManager.DetermineDefaultStructureInBuildMenu(structureType);
			baseStructure = uiController.gameController.structureUpgradeManger.dictionary[structureType + "1"];
			// If the level-1 lookup yields null, the solar field's level-1 data is shown instead.
			if (baseStructure == null) {
				baseStructure = uiController.gameController.structureUpgradeManger.dictionary["solarField1"];
			}
		} else {
			buildPanel.SetActive(false);
			backgroundImage.color = new Color(0f, 0f, 0f, 0.5f);
			existingStructureClass = existingStructClass;
		} 
			
		SetAllStructureButtons(structureType);

		// size up when no build panel
		RectTransform rt = infoPanel.GetComponent<RectTransform>();
		// With the build panel showing, the info panel starts 160 in from the left and reaches the
		// right edge; without it, it is inset 75 on both sides.
		rt.offsetMin = new Vector2(newStructure ? 160 : 75, rt.offsetMin.y);
		rt.offsetMax = new Vector2(newStructure ? 0 : -75, rt.offsetMax.y);

		SetStructureLevelText(structureType, newStructure ? "1" : existingStructureClass.structureLevel);
		structureCapacityTextValue.text = (newStructure ? baseStructure.capacity : existingStructureClass.energyStorageCapacity).ToString("F0");
		structureAttackTextValue.text = (newStructure ? baseStructure.attack : existingStructureClass.attackPower).ToString("F0");
		structureHealthTextValue.text = newStructure ? baseStructure.health.ToString("F0") : existingStructureClass.healthScript.currentHealth.ToString("F0") + "/" + existingStructureClass.healthScript.maxHealth.ToString("F0");
		structureRangeTextValue.text = (newStructure ? baseStructure.range : existingStructureClass.range).ToString("F0");
		// A placed structure stores a rate, so energyGenerationRate is multiplied by 86400
		// (seconds per day) to match "/day"; a rate of 0.01 shows as 864/day. The level-1
		// generates value is shown as stored.
		structureGeneratesTextValue.text = (newStructure ? baseStructure.generates : existingStructureClass.energyGenerationRate * 86400d).ToString("F0") + "/day" + GetResourceLevelString(structureType, newStructure ? "1" : existingStructureClass.structureLevel);
		structureCapsTextValue.text = (newStructure ? baseStructure.caps : existingStructureClass.caps).ToString("F0");
		// buildTime is multiplied by 60 before being formatted as seconds, so a buildTime of 5 is
		// passed as 300.
		structureBuildTimeTextValue.text = Utils.FormatSecondsToTimeRemaining((newStructure ? baseStructure.buildTime : existingStructureClass.buildTime) * 60);

		// Upgrade deltas are cleared here and only refilled by SetInfoFromUpgradePanel, so no
		// stale values from a previously shown structure remain.
		structureCapacityTextUpgrade.text = string.Empty;
		structureAttackTextUpgrade.text = string.Empty;
		structureGeneratesTextUpgrade.text = string.Empty;
		structureHealthTextUpgrade.text = string.Empty;
		structureRangeTextUpgrade.text = string.Empty;
		structureSpecialTextValue.text = string.Empty;

		// hide upgrade progress bars
		capsBarImageUpgrade.gameObject.SetActive(false);
		capacityBarImageUpgrade.gameObject.SetActive(false);
		attackBarImageUpgrade.gameObject.SetActive(false);
		generatesBarImageUpgrade.gameObject.SetActive(false);
		healthBarImageUpgrade.gameObject.SetActive(false);
		rangeBarImageUpgrade.gameObject.SetActive(false);
		
		// initialize upgrade panels and hook up load methods
		// sup1
		sup1.InitPanel(uiController.gameController.structureUpgradeManger.dictionary[structureType + "1"], newStructure ? "1" : existingStructureClass.structureLevel, true, newStructure);
		sup1.mainPanelButton.onClick.AddListener(() => {
			SetInfoFromUpgradePanel(sup1);
		});
		// The tier at the current level is shown at once, and it sets recycleAmount; each later
		// matching tier replaces the amount rather than adding to it.
		if (sup1.isCurrentLevel) {
			SetInfoFromUpgradePanel(sup1);
			// The refund is purgo.recycleAmount times the summed cost of every tier up to the
			// current one; with a factor of 0.5 and costs 100 and 200, a level-2 structure refunds
			// 150.
			recycleAmount = uiController.gameController.purgo.recycleAmount * sup1.structureUpgrade.cost;
		}

		//sup2
		sup2.InitPanel(uiController.gameController.structureUpgradeManger.dictionary[structureType + "2"], newStructure ? "1" : existingStructureClass.structureLevel, true, newStructure);
		sup2.mainPanelButton.onClick.AddListener(() => {
			SetInfoFromUpgradePanel(sup2);
		});
		if (sup2.isCurrentLevel) {
			SetInfoFromUpgradePanel(sup2);
			recycleAmount = uiController.gameController.purgo.recycleAmount * (sup1.structureUpgrade.cost + sup2.structureUpgrade.cost);
		}

		// sup3A
		sup3A.InitPanel(uiController.gameController.structureUpgradeManger.dictionary[structureType + "3A"], newStructure ? "1" : existingStructureClass.structureLevel, true, newStructure);
		sup3A.mainPanelButton.onClick.AddListener(() => {
			SetInfoFromUpgradePanel(sup3A);
		});
		if (sup3A.isCurrentLevel) {
			SetInfoFromUpgradePanel(sup3A);
			// 3A and 3B are alternative branches after tier 2, so each refund sums tiers 1 and 2
			// plus only its own branch cost.
			recycleAmount = uiController.gameController.purgo.recycleAmount * (sup1.structureUpgrade.cost + sup2.structureUpgrade.cost + sup3A.structureUpgrade.cost);
		}

		// sup3B
		sup3B.InitPanel(uiController.gameController.structureUpgradeManger.dictionary[structureType + "3B"], newStructure ? "1" : existingStructureClass.structureLevel, true, newStructure);
		sup3B.mainPanelButton.onClick.AddListener(() => {
			SetInfoFromUpgradePanel(sup3B);
		});
		if (sup3B.isCurrentLevel) {
			SetInfoFromUpgradePanel(sup3B);
			recycleAmount = uiController.gameController.purgo.recycleAmount * (sup1.structureUpgrade.cost + sup2.structureUpgrade.cost + sup3B.structureUpgrade.cost);
		}

		// Runs after all four InitPanel calls because it reads isCurrentLevel on every tier panel.
		SetAllUpgradePanels(newStructure ? "1" : existingStructureClass.structureLevel);
		
		// setup recycle button
		if (uiController.gameController.cloudServices.gridDataSet.Get("level01") == "complete") {
			structureRecycleButton.gameObject.SetActive(!newStructure);
			structureRecycleButton.onClick.RemoveAllListeners();
			if (!newStructure) {
				// The recycle call is wrapped in recycleEvent and handed to ConfirmRecycle
				// together with the amount, rather than being run directly on click.
				var recycleEvent = new UnityEngine.Events.UnityAction(() => { existingStructClass.RecycleStructure(recycleAmount); });
				structureRecycleButton.onClick.AddListener(() => { uiController.modalPanelGenerator.ConfirmRecycle("Are you sure you want to recycle this structure for <color=#01DEFFFF>" + recycleAmount.ToString("N0") + " energy</color>?", recycleAmount, recycleEvent); });
			}
		}
		else {
			structureRecycleButton.gameObject.SetActive(false);
		}

		// The build sound plays only when the panel opens from hidden, so refreshing a panel that
		// is already open is silent.
		if (!gameObject.activeSelf) {
			AudioManager.instance.PlayBuildButtonPress();
		}

		gameObject.SetActive(true);
	}

	/// <summary>
	/// Build-menu entry point: an empty type reopens lastSelected, or solarField when nothing has
	/// been chosen yet.
	/// </summary>
	public void ShowStructureInfoBuild(string structureType)
	{
		if (string.IsNullOrEmpty(structureType)) { 
			structureType = string.IsNullOrEmpty(lastSelected) ? "solarField" : lastSelected; 
		}
		lastSelected = structureType;
		ShowStructureInfo(structureType, null);
	}

	/// <summary>
	/// Shows one tier's stats measured against a baseline: the level-1 data in build mode,
	/// otherwise the placed structure's current values.
	/// </summary>
	public void SetInfoFromUpgradePanel(StructureUpgradePanel sup)
	{
		AudioManager.instance.PlayButtonClickGame();

		SetAllUpgradePanels(sup.structureUpgrade.level);
		SetStructureLevelText(sup.structureUpgrade.type, sup.structureUpgrade.level);
		structureDescriptionText.text = sup.structureUpgrade.description;		

		// GetUpgradeStatText returns text only when the tier's value exceeds the baseline, so
		// equal or lower stats leave the field blank.
		structureCapsTextValueUpgrade.text = GetUpgradeStatText(sup.structureUpgrade.caps, newStructure ? baseStructure.caps : existingStructureClass.caps);
		structureCapacityTextUpgrade.text = GetUpgradeStatText(sup.structureUpgrade.capacity, newStructure ? baseStructure.capacity : existingStructureClass.energyStorageCapacity);
		structureAttackTextUpgrade.text = GetUpgradeStatText(sup.structureUpgrade.attack, newStructure ? baseStructure.attack : existingStructureClass.attackPower);
		structureGeneratesTextUpgrade.text = GetUpgradeStatText(sup.structureUpgrade.generates, newStructure ? baseStructure.generates : (float)existingStructureClass.energyGenerationRate * 86400f);
		structureHealthTextUpgrade.text = GetUpgradeStatText(sup.structureUpgrade.health, newStructure ? baseStructure.health : existingStructureClass.healthScript.maxHealth);
		structureRangeTextUpgrade.text = GetUpgradeStatText(sup.structureUpgrade.range, newStructure ? baseStructure.range : existingStructureClass.range);

		structureBuildTimeTextValue.text = Utils.FormatSecondsToTimeRemaining(sup.structureUpgrade.buildTime * 60);

		// An empty special reads "None"; the text is white for the current tier and blue for any
		// other tier.
		structureSpecialTextValue.text = sup.structureUpgrade.special == string.Empty ? "None" : sup.structureUpgrade.special;
		structureSpecialTextValue.color = sup.isCurrentLevel ? ColorPalette.white : ColorPalette.blue;

		// set info bars
		capsBarImage.fillAmount = (float)(newStructure ? baseStructure.caps : existingStructureClass.caps) / uiController.gameController.structureUpgradeManger.maxCaps;
		capacityBarImage.fillAmount = (newStructure ? baseStructure.capacity : existingStructureClass.energyStorageCapacity) / uiController.gameController.structureUpgradeManger.maxCapacity;
		attackBarImage.fillAmount = (newStructure ? baseStructure.attack : existingStructureClass.attackPower) / uiController.gameController.structureUpgradeManger.maxAttack;
		generatesBarImage.fillAmount = ((float)(newStructure ? baseStructure.generates : existingStructureClass.energyGenerationRate * 86400d)) / uiController.gameController.structureUpgradeManger.maxGenerates;
		healthBarImage.fillAmount = (newStructure ? baseStructure.health : existingStructureClass.healthScript.maxHealth) / uiController.gameController.structureUpgradeManger.maxHealth;
		rangeBarImage.fillAmount = (newStructure ? baseStructure.range : existingStructureClass.range) / uiController.gameController.structureUpgradeManger.maxRange;
		
		// set upgrade bars
		capsBarImageUpgrade.gameObject.SetActive(true);
		capacityBarImageUpgrade.gameObject.SetActive(true);
		attackBarImageUpgrade.gameObject.SetActive(true);
		generatesBarImageUpgrade.gameObject.SetActive(true);
		healthBarImageUpgrade.gameObject.SetActive(true);
		rangeBarImageUpgrade.gameObject.SetActive(true);

		// The upgrade bars show the selected tier's own value on the same scale, so the gap
		// between the two bars shows the gain.
		capsBarImageUpgrade.fillAmount = (float)sup.structureUpgrade.caps / uiController.gameController.structureUpgradeManger.maxCaps;
		capacityBarImageUpgrade.fillAmount = (float)sup.structureUpgrade.capacity / uiController.gameController.structureUpgradeManger.maxCapacity;
		attackBarImageUpgrade.fillAmount = (float)sup.structureUpgrade.attack / uiController.gameController.structureUpgradeManger.maxAttack;
		generatesBarImageUpgrade.fillAmount = (float)sup.structureUpgrade.generates / uiController.gameController.structureUpgradeManger.maxGenerates;
		healthBarImageUpgrade.fillAmount = (float)sup.structureUpgrade.health / uiController.gameController.structureUpgradeManger.maxHealth;
		rangeBarImageUpgrade.fillAmount = sup.structureUpgrade.range / uiController.gameController.structureUpgradeManger.maxRange;
	
		// setup buttons
		if (newStructure) {
			buildButton.onClick.RemoveAllListeners();
			if (sup.structureUpgrade.level == "1") {
				buildButton.onClick.AddListener(() => {
					HandleTouch.instance.CreateDragShell(uiController.gameController.GetStructurePrefabFromString(sup.structureUpgrade.type), true);
				});
				buildButton.gameObject.SetActive(true);
			}
			else {
				buildButton.gameObject.SetActive(false);
			}
			structureUpgradeButton.gameObject.SetActive(false);
		}
		else {
			structureUpgradeButton.onClick.RemoveAllListeners();
			// During tutorial "01" the upgrade button stays hidden through step "11". Steps are
			// compared as strings, so "09" counts as earlier but "2" sorts after "11".
			if (uiController.tutorialManager.currentTutorial == "01" && string.Compare(uiController.tutorialManager.currentStep, "11") <= 0)  {
				structureUpgradeButton.gameObject.SetActive(false);
			}
			else if (sup.showUpgradeButton && string.IsNullOrEmpty(existingStructureClass.upgradingTo)) {
				structureUpgradeButton.onClick.AddListener(() => {
					uiController.gameController.PurchaseStructureUpgrade(sup, existingStructureClass);
				});
				structureUpgradeButton.gameObject.SetActive(true);
			}
			else {
				structureUpgradeButton.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Selects only the button whose type matches exactly, so a type outside these eight leaves
	/// every button unselected; each cost label shows that type's level-1 cost.
	/// </summary>
	public void SetAllStructureButtons(string structureType)
	{
		this.eLog(structureType);
		solarFieldSPBM.SetSelected(structureType == "solarField");
		batterySPBM.SetSelected(structureType == "battery");
		connectorSPBM.SetSelected(structureType == "connector");
		solarTurretSPBM.SetSelected(structureType == "solarTurret");
		bambooFieldSPBM.SetSelected(structureType == "bambooField");
		windTurbineSPBM.SetSelected(structureType == "windTurbine");
		cspTowerSPBM.SetSelected(structureType == "cspTower");
		geothermalFieldSPBM.SetSelected(structureType == "geothermalField");
		
		solarFieldSPBM.costText.text = uiController.gameController.structureUpgradeManger.dictionary["solarField1"].cost.ToString("F0");
		batterySPBM.costText.text = uiController.gameController.structureUpgradeManger.dictionary["battery1"].cost.ToString("F0");
		connectorSPBM.costText.text = uiController.gameController.structureUpgradeManger.dictionary["connector1"].cost.ToString("F0");
		solarTurretSPBM.costText.text = uiController.gameController.structureUpgradeManger.dictionary["solarTurret1"].cost.ToString("F0");
		bambooFieldSPBM.costText.text = uiController.gameController.structureUpgradeManger.dictionary["bambooField1"].cost.ToString("F0");
		windTurbineSPBM.costText.text = uiController.gameController.structureUpgradeManger.dictionary["windTurbine1"].cost.ToString("F0");
		cspTowerSPBM.costText.text = uiController.gameController.structureUpgradeManger.dictionary["cspTower1"].cost.ToString("F0");
		geothermalFieldSPBM.costText.text = uiController.gameController.structureUpgradeManger.dictionary["geothermalField1"].cost.ToString("F0");
	}

	/// <summary>
	/// Hides all connectors, then shows them by current tier: gray for paths already taken, blue
	/// for the path to the selected tier. At current tier 2 with 3B selected, connector1 is gray
	/// and connector2B is blue. At tier 1, connector1 turns blue only when tier 2 is selected and
	/// unlocked.
	/// </summary>
	public void SetAllUpgradePanels(string supActive)
	{
		structUpgradeConnector1.gameObject.SetActive(false);
		structUpgradeConnector2A.gameObject.SetActive(false);
		structUpgradeConnector2B.gameObject.SetActive(false);
		if (sup1.isCurrentLevel) {
			if (supActive == "2" && sup2.unlocked) {
				structUpgradeConnector1.color = ColorPalette.blue;
				structUpgradeConnector1.gameObject.SetActive(true);
			}
		}
		else if (sup2.isCurrentLevel) {
			structUpgradeConnector1.color = ColorPalette.gray;
			structUpgradeConnector1.gameObject.SetActive(true);
			if (supActive == "3A") {
				structUpgradeConnector2A.color = ColorPalette.blue;
				structUpgradeConnector2A.gameObject.SetActive(true);
			}
			else if (supActive == "3B") {
				structUpgradeConnector2B.color = ColorPalette.blue;
				structUpgradeConnector2B.gameObject.SetActive(true);
			}
		}
		else if (sup3A.isCurrentLevel) {
			structUpgradeConnector1.color = ColorPalette.gray;
			structUpgradeConnector1.gameObject.SetActive(true);
			structUpgradeConnector2A.color = ColorPalette.gray;
			structUpgradeConnector2A.gameObject.SetActive(true);
		}
		else if (sup3B.isCurrentLevel) {
			structUpgradeConnector1.color = ColorPalette.gray;
			structUpgradeConnector1.gameObject.SetActive(true);
			structUpgradeConnector2B.color = ColorPalette.gray;
			structUpgradeConnector2B.gameObject.SetActive(true);
		}

		// Exactly one tier panel is marked selected when supActive is one of the four tier names;
		// any other value clears all four.
		sup1.SetSelected(supActive == "1");
		sup2.SetSelected(supActive == "2");
		sup3A.SetSelected(supActive == "3A");
		sup3B.SetSelected(supActive == "3B");
	}

	public void SetStructureLevelText(string type, string level)
	{
		// The regex puts a space before each capital letter not at a word start, then uppercases
		// the result, so "solarField" becomes "SOLAR FIELD".
		structureTypeText.text = Regex.Replace(type, @"(\B[A-Z])", " $1").ToUpper() + " <size=14><color=" + ColorPalette.ToRGBHex(ColorPalette.blue) + ">LEVEL " + level + "</color></size> <size=12>" + GetResourceTypeString(type, level) + "</size>";
	}

	/// <summary>
	/// Returns the gain as "+n" only when it is positive; 500 against 300 gives "+200".
	/// </summary>
	string GetUpgradeStatText(float supStat, float compareStat)
	{
		if (supStat - compareStat > 0f) {
			return "+" + (supStat - compareStat).ToString("F0");
		}
		return string.Empty;
	}

	/// <summary>
	/// Labels the energy source by type, with windTurbine at level 3A showing both wind and solar;
	/// any other type returns an empty string.
	/// </summary>
	string GetResourceTypeString(string type, string level)
	{
		if (type == "solarField" || type == "cspTower") { return ColorPalette.SetTextYellow("SOLAR"); }
		else if (type == "windTurbine") {
			if (level == "3A") { return "WIND / " + ColorPalette.SetTextYellow("SOLAR"); }
			else { return "WIND";
			}
		}
		else if (type == "bambooField") { return ColorPalette.SetTextGreen("BIO"); }
		else if (type == "geothermalField") { return ColorPalette.SetTextOrange("GEO"); }
		return string.Empty;
	}

	/// <summary>
	/// The {0:0%} format multiplies by 100 and rounds, so a rating of 0.756 shows as 76%. A 3A wind
	/// turbine averages its wind and solar ratings: 0.6 and 0.8 show as 70%.
	/// </summary>
	string GetResourceLevelString(string type, string level)
	{
		if (type == "solarField" || type == "cspTower") { return ColorPalette.SetTextYellow("<size=11> " + string.Format("{0:0%}", uiController.gameController.map.solarRating) + "</size>"); }
		else if (type == "windTurbine") {
			if (level == "3A") { return ColorPalette.SetTextYellow("<size=11> " + string.Format("{0:0%}", ((uiController.gameController.map.windRating + uiController.gameController.map.solarRating) / 2f)) + "</size>"); }
			else { return "<size=11> " + string.Format("{0:0%}", uiController.gameController.map.windRating) + "</size>"; }
		}
		else if (type == "bambooField") { return ColorPalette.SetTextGreen("<size=11> " + string.Format("{0:0%}", uiController.gameController.map.biomassRating) + "</size>"); }
		else if (type == "geothermalField") { return ColorPalette.SetTextOrange("<size=11> " + string.Format("{0:0%}", uiController.gameController.map.geoRating) + "</size>"); }
		return string.Empty;
	}
}
