/*
 * Drives one objective star button. SetColors shows progress by toggling the complete and
 * incomplete groups, tinting the icon and setting the mask fill. A click plays a sound and opens a
 * tooltip whose text depends on the button's GameObject name. Awake finds the game controller by
 * its "GameController" tag and registers the click listener, so SetColors and the tooltip rely on
 * Awake having run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarButtonManager : MonoBehaviour {

    private GameController gameController;

    [AlertIfNull]
    public Button button;
    [AlertIfNull]
    public GameObject completeGroup;
    [AlertIfNull]
    public GameObject incompleteGroup;
    [AlertIfNull]
    public Image iconImage;
    [AlertIfNull]
    public Image completeImageMask;

    public bool isComplete;

    // Use this for initialization
    void Awake () {

        //	Gets a reference to the Game Controller
        GameObject gameControllerObject = GameObject.FindWithTag("GameController");
        if (gameControllerObject != null)
        {
            gameController = gameControllerObject.GetComponent<GameController>();
        }
        if (gameController == null)
        {
            Debug.LogError("Cannot Find Game Controller");
        }

        button.onClick.AddListener(() => {
            LaunchToolTip();
            AudioManager.instance.PlayButtonClickGame();
        });

    }
    public void SetColors(float percentComplete, bool isComplete, bool isActive = true)
    {
        this.isComplete = isComplete;
        // The complete group also appears for partial progress so the fill mask can show it; for
        // example, 0.4 with isComplete false leaves both groups active and fills the mask to 0.4.
        this.completeGroup.SetActive(isComplete || percentComplete > 0);
        this.incompleteGroup.SetActive(!isComplete);

        if (isComplete)
        {
            this.iconImage.color = ColorPalette.blue;
        }
        else
        {
            this.iconImage.color = ColorPalette.lightGray;
        }

        this.completeImageMask.fillAmount = percentComplete;
        
        // Passing isActive false hides the whole star after its state has been updated, so the
        // values are ready when it is shown again.
        gameObject.SetActive(isActive);
    }

    public void LaunchToolTip()
    {
        float offsetY = 0;
        string content = "Objective Coming Soon!";

        // The tooltip text is chosen by the exact names "Network Star" and "Clean Air Star"; any
        // other name gets the energy capacity text. The offsets of -45 and 45 are passed as the
        // tooltip's vertical offset.
        if(button.name == "Network Star")
        {
            offsetY = -45;
            content = "Build a Micro Grid that Connects the Goal Areas!";
        }
        else if (button.name == "Clean Air Star")
        {
            content = "Clean the air! Plant Bamboo Fields to earn at least " + gameController.map.capsNeeded.ToString("N0") + " Clean Air Points (CAPs)! Currently have " + gameController.caps.ToString("N0") + " CAPs";
        } else //Energy Capacity
        {
            offsetY = 45;
            // Capacity is recomputed through RecalculateEnergyCapacity each time the tooltip
            // opens, not read from a cached value.
            content = "Build " + gameController.map.energyCapacityNeeded.ToString("N0") + " energy storage capacity! Currently have " + gameController.RecalculateEnergyCapacity().ToString("N0") + " storage capacity";
        }

        gameController.uiController.LaunchToolTip(content, offsetY, -130f, 250f, 75f, -1f);
    }

}
