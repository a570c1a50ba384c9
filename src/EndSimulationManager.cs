/*
 * Shows the end-of-attack results panel and animates its three totals one after another: percent
 * destroyed, then energy collected, then credits earned, each counting up over about one second.
 * ShowEndSimulation stores the target values and starts the first phase. Update runs whichever
 * phase has a nonzero start time, and when that phase finishes it stamps the next phase's start
 * time, so the three timestamps form a chain. Particle fountains fire as the energy and credits
 * phases begin, the OK button appears only after credits finish, and a grid of per-unit-type
 * panels is rebuilt on each showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndSimulationManager : MonoBehaviour
{
    [AlertIfNull] public UIController uiController;
    [AlertIfNull] public Text uploadingDataText;
    [AlertIfNull] public ParticleSystem energyFountain;
    [AlertIfNull] public ParticleSystem creditsFountain;
    [AlertIfNull] public Button okButton;
    [AlertIfNull] public Text destroyedText;
    [AlertIfNull] public Text energyText;
    [AlertIfNull] public Text creditsText;
    [AlertIfNull] public Transform enemiesUsedGridTransform;

    /// <summary>
    /// Displayed values move toward the matching new* targets, and an *UpdatedTime of zero means
    /// that phase is not running.
    /// </summary>
    float percentDestroyed;
    float energyCollected;
    float creditsEarned;
    float newPercentDestroyed;
    float newEnergyCollected;
    float newCreditsEarned;
    float percentUpdatedTime;
    float energyUpdatedTime;
    float creditsUpdatedTime;

    void Awake()
    {
        ResetStats();

        // When Everyplay recording is supported, the button opens the replay share dialog;
        // otherwise replays are flagged as unavailable and the simulation ends.
        okButton.onClick.AddListener(() => 
        {
            if (Everyplay.IsRecordingSupported ())
            {
                uiController.modalPanelGenerator.ShareReplay ();
            }
            else
            {
                // Use fallback system
                uiController.gameController.cloudServices.canViewReplays = "false";
                uiController.gameController.EndSimulation (true); // Return to base
            }
        });
    }

    // Update is called once per frame
    void Update()
    {
        // Only one phase runs per frame, checked in order, so energy and credits wait until the
        // previous phase clears its own timestamp and sets theirs.
        if (percentUpdatedTime != 0)
        {
            if (Time.time - percentUpdatedTime < 1.0f)
            {
                // The lerp starts from the current value rather than from zero, so each frame
                // closes a growing fraction of the remaining gap: half a second in, the value
                // moves halfway from where it is to the target, and after one second it snaps to
                // the target.
                percentDestroyed = Mathf.Lerp(percentDestroyed, newPercentDestroyed, (Time.time - percentUpdatedTime));
            }
            else
            {
                percentDestroyed = newPercentDestroyed;
                percentUpdatedTime = 0;
                energyUpdatedTime = Time.time;
            }

            destroyedText.text = percentDestroyed.ToString("N0") + "%";
            // Color.Lerp clamps its factor, so 0% shows white, 100% shows orange and 50% shows a
            // midway blend.
            destroyedText.color = Color.Lerp(ColorPalette.white, ColorPalette.orange, (percentDestroyed / 100));
        }
        else if (energyUpdatedTime != 0)
        {
            // This runs every frame of the phase, but the fountain only launches while it is
            // inactive, and it stays active for three seconds, longer than the one-second phase,
            // so it bursts once.
            LaunchEnergyFountain();

            if (Time.time - energyUpdatedTime < 1.0f)
            {
                energyCollected = Mathf.Lerp(energyCollected, newEnergyCollected, (Time.time - energyUpdatedTime));
            }
            else
            {
                energyCollected = newEnergyCollected;
                energyUpdatedTime = 0;
                creditsUpdatedTime = Time.time;
            }

            energyText.text = (energyCollected.ToString("N0"));
        }
        else if (creditsUpdatedTime != 0)
        {
            LaunchCreditsFountain();

            if (Time.time - creditsUpdatedTime < 1.0f)
            {
                creditsEarned = Mathf.Lerp(creditsEarned, newCreditsEarned, (Time.time - creditsUpdatedTime));
            }
            else
            {
                creditsEarned = newCreditsEarned;
                creditsUpdatedTime = 0;
                // The button is revealed only here, so the panel can't be dismissed before all
                // three counts have finished.
                okButton.gameObject.SetActive(true);
            }

            creditsText.text = (creditsEarned.ToString("N0"));
        }
    }

    /// <summary>
    /// Zeroing all timestamps stops every phase in Update, and hiding the button and fountains
    /// restores the state ShowEndSimulation expects before a new count starts.
    /// </summary>
    void ResetStats()
    {
        okButton.gameObject.SetActive(false);
        energyFountain.gameObject.SetActive(false);
        creditsFountain.gameObject.SetActive(false);
        newPercentDestroyed = 0;
        newEnergyCollected = 0;
        newCreditsEarned = 0;
        percentUpdatedTime = 0;
        energyUpdatedTime = 0;
        creditsUpdatedTime = 0;

        percentDestroyed = 0;
        energyCollected = 0;
        creditsEarned = 0;

        destroyedText.text = string.Empty;
        energyText.text = string.Empty;
        creditsText.text = string.Empty;
    }

    void LaunchEnergyFountain()
    {
        // The burst holds one icon per ENERGY_PER_COLLECTION_ICONS units, rounded up and clamped
        // to 1..100; for example, a quotient of 250.2 rounds up to 251 and is clamped to 100,
        // while maxParticles takes the unclamped ceiling.
        if (!energyFountain.gameObject.activeSelf)
        {
            // Trigger Fountain
            var burstCount = (short)Mathf.Clamp(Mathf.CeilToInt(newEnergyCollected / Utils.ENERGY_PER_COLLECTION_ICONS), 1, 100);
            energyFountain.maxParticles = Mathf.CeilToInt(newEnergyCollected / Utils.ENERGY_PER_COLLECTION_ICONS);
            energyFountain.emission.SetBursts(new ParticleSystem.Burst[]{
                new ParticleSystem.Burst(0.0f, burstCount)
            });

            energyFountain.gameObject.SetActive(true);
            Invoke("HideEnergyFountain", 3.0f); // Energy fountain gets hidden in 3 seconds
        }
    }

    void LaunchCreditsFountain()
    {
        // Sized the same way as the energy fountain, using CREDITS_PER_COLLECTION_ICONS, and
        // hidden after four seconds instead of three.
        if (!creditsFountain.gameObject.activeSelf)
        {
            // Trigger Fountain
            var burstCount = (short)Mathf.Clamp(Mathf.CeilToInt(newCreditsEarned / Utils.CREDITS_PER_COLLECTION_ICONS), 1, 100);
            creditsFountain.maxParticles = Mathf.CeilToInt(newCreditsEarned / Utils.CREDITS_PER_COLLECTION_ICONS);
            creditsFountain.emission.SetBursts(new ParticleSystem.Burst[]{
                new ParticleSystem.Burst(0.0f, burstCount)
            });

            creditsFountain.gameObject.SetActive(true);
            Invoke("HideCreditsFountain", 4.0f); // Credits fountain gets hidden in 4 seconds
        }
    }

    void HideEnergyFountain()
    {
        energyFountain.gameObject.SetActive(false);
    }

    void HideCreditsFountain()
    {
        creditsFountain.gameObject.SetActive(false);
    }

    public void ShowEndSimulation(SimulationResultDTO sr)
    {
        // The old panels are collected before the new ones are instantiated, so only the previous
        // attack's panels are removed, even though Destroy waits until the end of the frame.
        DestroyEnemyUsedPanels();

        uploadingDataText.text = "Uploading simulation data to The ARC...";
        ResetStats();
        gameObject.SetActive(true);

        // Begins Animations for the popup panel
        newPercentDestroyed = sr.percent_grid_destroyed;
        newEnergyCollected = sr.energy_collected;
        newCreditsEarned = sr.credits_earned;
        // Setting this timestamp starts the percent phase, which then chains into the energy and
        // credits phases.
        percentUpdatedTime = Time.time;

        CreateEnemyUsedPanels(sr);
    }

    void CreateEnemyUsedPanels(SimulationResultDTO sr)
    {
        foreach(var euDTO in sr.enemiesUsed)
        {
            CreateEnemyUsedPanel(euDTO);
        }
    }

    void CreateEnemyUsedPanel(EnemiesUsedDTO euDTO)
    {
        var go = Instantiate(uiController.gameController.enemiesUsedPrefab,
        uiController.gameController.enemiesUsedPrefab.transform.position, 
        uiController.gameController.enemiesUsedPrefab.transform.rotation);

        // Passing worldPositionStays as false keeps the prefab's local layout under the grid
        // instead of its world placement.
        go.transform.SetParent(enemiesUsedGridTransform, false);

        var euScript = go.GetComponent<EnemiesUsedPanel>();
        euScript.InitPanel(euDTO.numLoaded, euDTO.numDestroyed, euDTO.type);
    }

    void DestroyEnemyUsedPanels()
    {
        var eups = enemiesUsedGridTransform.gameObject.GetComponentsInChildren<EnemiesUsedPanel>(true);
        foreach(var eup in eups)
        {
            Destroy(eup.gameObject);
        }
    }
}
