/*
 * Shows and advances the load queue for one enemy type, working on the EnemyOption passed to
 * InitEnemyLoadPanel. Loading follows wall-clock UTC time: timeNextCompleted holds when the front
 * unit finishes, and each finished unit moves from amountQueued to amountLoaded while that
 * deadline is pushed forward by timeToLoad. Update polls this every frame, redraws the countdown
 * and fill circle, and copies the counts onto the linked EnemySpawnButton. AddEnemyToQueue charges
 * through GameController and, when energy is short but memory fits, offers to pay the gap in
 * sparqs.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyLoadPanel : MonoBehaviour 
{
	[AlertIfNull] public Button cancelButton;
	[AlertIfNull] public Text bytesText;
	[AlertIfNull] public Text costText;
	[AlertIfNull] public Image enemyImage;
	[AlertIfNull] public Image loadCircleImage;
	[AlertIfNull] public Text numQueuedText;
	[AlertIfNull] public Text timeLeftText;
	[AlertIfNull] public Button leftSidePanelButton;

	[AlertIfNull] public Image healthBarImage, attackBarImage, rangeBarImage, speedBarImage;
	
	public EnemyOption enemyOption;
    [HideInInspector] public GameController gameController;
    public UIController uiController;
    [HideInInspector] public EnemySpawnButton esb;

	void Awake()
    {
        // The controller is found by tag; if none exists, gameController stays null and methods
        // that use it, such as SetBarsFillAmount and AddEnemyToQueue, will throw.
        GameObject gameControllerObject = GameObject.FindWithTag("GameController");
        if (gameControllerObject != null)
        {
            gameController = gameControllerObject.GetComponent<GameController>();
        }
        if (gameController == null)
        {
            Debug.Log("Cannot Find Game Controller");
        }
		leftSidePanelButton.onClick.AddListener(() => { LaunchEnemyInfoToolTip(); });
    }

	void Update()
	{
		// With no option assigned yet or an empty queue, the panel shows its idle state: cancel
		// hidden, texts cleared, circle full.
		if(enemyOption != null && enemyOption.amountQueued > 0)
		{
			cancelButton.gameObject.SetActive(true);
			
			RecalculateAmountQueued();
			
			timeLeftText.text = Utils.FormatSecondsToTimeRemaining(enemyOption.GetLoadTimeRemaining());
			
			// Fill runs from 0 when the front unit has just started to 1 when it is due. With
			// timeToLoad 25 and 10 seconds left, now minus timeNextCompleted is -10, giving 1 -
			// 10/25 = 0.6.
			loadCircleImage.fillAmount = 1f + (float)((System.DateTime.UtcNow - enemyOption.timeNextCompleted).TotalSeconds) / enemyOption.timeToLoad;
		}
		else
		{
			cancelButton.gameObject.SetActive(false);
			numQueuedText.text = string.Empty;
			timeLeftText.text = string.Empty;
			loadCircleImage.fillAmount = 1f;
		}
	}

	public void InitEnemyLoadPanel(EnemyOption eo)
	{
		// Units whose deadline has already passed are counted as loaded before the first Update
		// draws the panel.
		enemyOption = eo;
		costText.text = eo.currentCost.ToString();
		bytesText.text = eo.currentZbs.ToString();
		AddEnemiesFromEnemyOption();
	}

	public void SetBarsFillAmount()
	{
		// Each bar compares the level-1 stat with the largest level-1 stat among the types
		// EnemyOptionManager registered. With its four types, maxHealth is 450, so a crawler's 100
		// health fills about 0.22 of the bar.
		healthBarImage.fillAmount = enemyOption.health[1] / gameController.enemyOptionManager.maxHealth;
		attackBarImage.fillAmount = enemyOption.attackPower[1] / gameController.enemyOptionManager.maxAttack;
		rangeBarImage.fillAmount = enemyOption.range[1] / gameController.enemyOptionManager.maxRange;
		speedBarImage.fillAmount = enemyOption.speed[1] / gameController.enemyOptionManager.maxSpeed;

	}
	
	public void SetEnemySpawnButton(EnemySpawnButton esb)
	{
		// The button comes from uiController.enemySpawnButtonDictionary under this enemy type, and
		// it is kept in esb so RecalculateAmountQueued can update its counts as units finish.
		this.esb = esb = uiController.enemySpawnButtonDictionary[enemyOption.type];
        if (esb != null)
        {
            esb.SetAmountLoadedText(enemyOption.amountLoaded);
            esb.SetAmountQueuedText(enemyOption.amountQueued);
        }
	}
	
	public void AddEnemyToQueue()
	{
        // This event fires before the purchase is tried, so it is raised for failed attempts as
        // well.
        uiController.gameController.troopLoadedEvent.Invoke(0);
		if( gameController.PurchaseEnemy(enemyOption.currentCost, enemyOption.currentZbs) )
		{
			enemyOption.amountQueued++;
			AudioManager.instance.PlayEnemyLoadBegin();
			// Only the first unit added to an empty queue sets the deadline. Later units wait
			// behind it, because each completion chains the next one timeToLoad seconds later.
			if(enemyOption.amountQueued == 1)
			{
				enemyOption.timeNextCompleted = System.DateTime.UtcNow.AddSeconds(enemyOption.timeToLoad);
			}
			uiController.RefreshEnemySpawnPanel();
		}
		else
		{
            // PurchaseEnemy failed. If the unit's ZBs still fit under zbMax (for example zbMax 10,
            // zbCurrent 8 and a cost of 2 passes), the shortfall is treated as energy and sparqs
            // are offered; otherwise the memory tooltip is shown.
            if (gameController.purgo.zbMax >= gameController.purgo.zbCurrent + enemyOption.currentZbs)
            {
                UnityEngine.Events.UnityAction sparqAction = () =>
                {
                    int unlockCost = Utils.CalculateSparqCost(enemyOption.currentCost - gameController.energy, 0);
                    if (gameController.PurchaseWithSparqs(unlockCost))
                    {
						// Energy is set to exactly the unit's cost so that the recursive
						// AddEnemyToQueue call can pass the purchase check.
						gameController.energy = enemyOption.currentCost;
                        AddEnemyToQueue();
                        gameController.DelayCloudSyncPlayerInfo();
                    }
                };
                if (Utils.CalculateSparqCost(enemyOption.currentCost - gameController.energy, 0) <= gameController.sparqs)
                {
                    uiController.modalPanelGenerator.ConfirmUseSparqs(Utils.CalculateSparqCost(enemyOption.currentCost - gameController.energy, 0), sparqAction);
                }
                else
                {
                    HandleTouch.instance.delayClickInvoke = true;
                    uiController.LaunchToolTip("Not Enough Energy or Sparqs!", 0f, 0f, 200f, 50f, 2.5f);
                    AudioManager.instance.PlayEnemyCantLoad();
                }
            }

            else
            {
                HandleTouch.instance.delayClickInvoke = true;
                uiController.LaunchToolTip("Not Enough ZBs of Memory!", 0f, 0f, 200f, 50f, 2.5f);
                AudioManager.instance.PlayEnemyCantLoad();
            }
		}
	}
	
	public void AddEnemiesFromEnemyOption()
	{
		// Settles every unit finished by now without touching the UI or the ZB totals. Example:
		// timeToLoad 20, 4 queued, front due 45 seconds ago. Three passes move the deadline to 25
		// seconds ago, then 5 seconds ago, then 15 seconds ahead. That leaves 1 queued and 3 more
		// loaded.
		while(System.DateTime.UtcNow.CompareTo(enemyOption.timeNextCompleted) > 0 && enemyOption.amountQueued > 0)
		{
			enemyOption.timeNextCompleted = enemyOption.timeNextCompleted.AddSeconds(enemyOption.timeToLoad);
			enemyOption.amountQueued--;
			enemyOption.amountLoaded++;
		}
	}
	
	public void CancelLoad()
	{
		gameController.RefundEnemyOfType(enemyOption.type);
		AudioManager.instance.PlayStandardClose();
		uiController.RefreshEnemySpawnPanel();
		uiController.programSimulationManager.RefreshZbText();
	}
	
	public void RecalculateAmountQueued()
	{
		// This is the same catch-up as AddEnemiesFromEnemyOption, but each finished unit also
		// refreshes the linked button's counts and has GameController recalculate ZB usage.
		while (System.DateTime.UtcNow.CompareTo(enemyOption.timeNextCompleted) > 0 && enemyOption.amountQueued > 0)
		{
			enemyOption.amountQueued--;
			enemyOption.amountLoaded++;
			if (esb != null)
			{
				esb.SetAmountLoadedText(enemyOption.amountLoaded);
				esb.SetAmountQueuedText(enemyOption.amountQueued);
			}
			
			enemyOption.timeNextCompleted = enemyOption.timeNextCompleted.AddSeconds(enemyOption.timeToLoad);
			uiController.gameController.RecalculatePurgoZbs();
		}
		numQueuedText.text = "+" + enemyOption.amountQueued;
	}

	public void LaunchEnemyInfoToolTip()
    {
		string message = string.Empty;

		// A type with no case here returns early, showing no tooltip and playing no sound.
		switch(enemyOption.type)
        {
			case "grunt":
				message += "Grunts are brute force all-around troops that claw their way past structures.";
				break;
			case "centurion":
				message += "Centurions fire bolts of energy from a distance to detroy structures.\nStrong against Wind Turbines and Geothermal Plants.\nWeak against CSP Towers and long range Solar Turrets.";
				break;
			case "crawler":
				message += "Crawlers are quick, energy-hungry troops, but have low armor. They do 3x damage against Batteries, Connectors and Bamboo Fields.\nStrong against Batteries, Connectors and Bamboo Fields.\nWeak against most defenses.";
				break;
			case "hatcher":
				message += "Hatchers are the mothers of Crawlers. Slow, but can do major damage upon arrival. They drop Crawlers when defeated.\nStrong against short ranged defenses.\nWeak against CSP Towers and Geothermal Plants.";
				break;
			case "volan":
				message += "Volans are flying enemies that target defenses first. They are unaffected by Geothermal Plants.\nStrong against Geothermal Plants.\nWeak against CSP Towers and long range Solar Turrets.";
				break;
			case "phantus":
				message += "The heavy armored Phantus can take a massive amount of damage, and can deal equally massive damage if they make it to their target.\nStrong against short ranged defenses.\nWeak against CSP Towers and long range Solar Turrets.";
				break;
			default:
				return;
		}

		// Ratings read the bars' current fill, so SetBarsFillAmount must have run first. Above
		// 0.65 gives the top rating, below 0.35 the bottom one, and anything between gives MED.
		message += "\n" 
			+ ColorPalette.SetTextOrange("Health ") + (healthBarImage.fillAmount > 0.65f ? "HIGH"
								  : healthBarImage.fillAmount < 0.35f ? "LOW" : "MED") + "\n"
			+ ColorPalette.SetTextOrange("Attack ") + (attackBarImage.fillAmount > 0.65f ? "HIGH"
								  : attackBarImage.fillAmount < 0.35f ? "LOW" : "MED") + "\n"
			+ ColorPalette.SetTextOrange("Range ") + (rangeBarImage.fillAmount > 0.65f ? "LONG"
							   	  : rangeBarImage.fillAmount < 0.35f ? "SHORT" : "MED") + "\n"
			+ ColorPalette.SetTextOrange("Speed ") + (speedBarImage.fillAmount > 0.65f ? "FAST"
								  : speedBarImage.fillAmount < 0.35f ? "SLOW" : "MED");

		uiController.LaunchToolTip(message, 82.5f, -134f, 234f, 163f, -1f);

		AudioManager.instance.PlaySimulateButtonPress();
    }
}
