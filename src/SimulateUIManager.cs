/*
 * Drives the simulation screen's energy readouts and its button for moving to another grid. Awake
 * wires the button to OnChangeGridButtonClick, and OnEnable blanks the labels and switches the map
 * to simulation mode. SetEnergyAvailable and SetEnergyDestroyed rewrite the energy text and fill
 * bar from the game controller's energyAvailable and energyCollected. Changing grid spends energy
 * when there is enough; otherwise it opens a confirmation modal offering to pay the shortfall in
 * sparqs.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimulateUIManager : MonoBehaviour
{
    [AlertIfNull]
    public UIController uiController;
    [AlertIfNull]
    public ClockManager clockManager;

    [AlertIfNull]
    public Text usernameText;
    [AlertIfNull]
    public Text simEnergyText;
    [AlertIfNull]
    public Text simEnergyLabelText;
    [AlertIfNull]
    public Text energyRemainingLabelText;

    [AlertIfNull]
    public Button nextGridButton;
    [AlertIfNull]
    public Button endSimulationButton;
    [AlertIfNull]
    public Image destroyedBarImage;

    [AlertIfNull]
    public Text energyCollectedResultText;
    [AlertIfNull]
    public Text gridDestroyedResultText;
    [AlertIfNull]
    public Text creditsEarnedText;

    void Awake()
    {
        nextGridButton.onClick.AddListener(() => { OnChangeGridButtonClick(); });
    }

    void OnEnable()
    {
        usernameText.text = string.Empty;
        simEnergyText.text = "0";
        simEnergyLabelText.text = string.Empty;
        energyRemainingLabelText.text = string.Empty;

        // OnEnable runs each time the panel becomes active, so the map re-enters simulation mode
        // on every activation, not only the first.
        uiController.gameController.map.TransitionToSimulationMode();
    }

    public void SetEnergyDestroyed()
    {
        // The bar shows the collected share of available energy; for example, 250 collected of
        // 1000 available fills it to 0.25.
        destroyedBarImage.fillAmount = (uiController.gameController.energyCollected / uiController.gameController.energyAvailable);
        simEnergyText.text = uiController.gameController.energyCollected.ToString("N0");
        simEnergyLabelText.text = ColorPalette.SetTextOrange("DESTROYED");
        // Remaining is available minus collected, so 1000 available and 250 collected reads "750
        // REMAINING"; "N0" adds thousands separators and drops decimals.
        energyRemainingLabelText.text = ColorPalette.SetTextBlue((uiController.gameController.energyAvailable - uiController.gameController.energyCollected).ToString("N0") + " REMAINING");
    }

    public void SetEnergyAvailable()
    {
        // The bar is reset to empty, but the remaining label keeps whatever text it last held.
        destroyedBarImage.fillAmount = 0;
        simEnergyText.text = uiController.gameController.energyAvailable.ToString("N0");
        simEnergyLabelText.text = ColorPalette.SetTextBlue("AVAILABLE");
    }

    public void OnChangeGridButtonClick()
    {
        AudioManager.instance.PlayButtonClickGame();

        // The paid path hides the button, deducts the full cost and then rebuilds the simulation,
        // in that order.
        if (uiController.gameController.energy >= Utils.CHANGE_GRID_ENERGY_COST)
        {
            nextGridButton.gameObject.SetActive(false);
            uiController.gameController.AdjustEnergy(-Utils.CHANGE_GRID_ENERGY_COST);
            uiController.gameController.SetupSimulation();
        }
        else
        {
            // The shortfall is converted to sparqs through the ratio and passed to CeilToInt; for
            // example, cost 100, energy 40 and ratio 10 give a shortfall of 60 and 6 sparqs.
            int sparqCost = Mathf.CeilToInt((Utils.CHANGE_GRID_ENERGY_COST - uiController.gameController.energy) / Utils.ENERGY_SPARQ_RATIO);

            // The purchase runs only if the player confirms in the modal; sparqCost is captured at
            // click time.
            var yesFunction = new UnityEngine.Events.UnityAction(() =>
            {
                if (uiController.gameController.PurchaseWithSparqs(sparqCost))
                {
                    nextGridButton.gameObject.SetActive(false);
                    // Sparqs have covered the shortfall, so the energy is drained to zero instead
                    // of the full cost being subtracted.
                    uiController.gameController.AdjustEnergy(-uiController.gameController.energy);
                    uiController.gameController.SetupSimulation();
                }
                else
                {
                    // If the purchase fails, the button is shown again so the player can retry.
                    nextGridButton.gameObject.SetActive(true);
                }
            });

            uiController.modalPanelGenerator.ConfirmUseSparqs("Not enough energy to change grid! Use sparqs to complete action?", sparqCost, yesFunction);
        }
    }
}
