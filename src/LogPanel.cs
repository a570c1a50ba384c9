/*
 * Fills one row of a simulation log from a SimulationResultDTO. The attack flag picks whose name
 * and which background color appear; the stats are formatted into text fields, and one child panel
 * is created per enemy-used entry. The row then shows either a replay button or a status label.
 * Awake must find the GameController first, because the enemy prefab, cloud services and UI
 * controller are all reached through it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LogPanel : MonoBehaviour {
    //UI
    public Text aliasText;
    public Text destroyedText;
    public Text energyText;
    public Text creditsText;
    public Text timeText;
    public Text mapText;
    public Text noReplayText;
    public Button replayButton;
    public Transform enemyGridTransform;

    //data
    private bool isAttack;
    private string replayLink;
    private SimulationResultDTO simResult;
    private GameController gameController;

    void Awake () {
        GameObject gcGO = GameObject.FindWithTag("GameController");
        if (gcGO != null) {
            gameController = gcGO.GetComponent<GameController>();
        }
        if (gameController == null) {
            Debug.Log("Cannot Find Game Controller");
        }
    }

    public void InitLogPanel(SimulationResultDTO sr, bool attack) {
        isAttack = attack;
        simResult = sr;

        if (attack) {
            aliasText.text = sr.defending_user_name;
            GetComponent<Image>().color = ColorPalette.orange;
        } else {
            aliasText.text = sr.simulating_user_name;
            GetComponent<Image>().color = ColorPalette.blue;
        }

        // "N0" rounds to a whole number with group separators, so 87.6 shows as "88%".
        destroyedText.text = sr.percent_grid_destroyed.ToString("N0") + "%";
        energyText.text = sr.energy_collected.ToString("N0");
        creditsText.text = sr.credits_earned.ToString("N0");
        // Elapsed time is measured in UTC, so sr.timestamp is compared as a UTC value.
        timeText.text = Utils.FormatSecondsToTimeRemaining(DateTime.UtcNow - sr.timestamp) + " ago";
        // Takes the two characters that begin 12 from the end of sim_id; for a 20-character id
        // that is indexes 8 and 9. An id shorter than 12 characters makes Substring throw.
        mapText.text = "MAP " + sr.sim_id.Substring(sr.sim_id.Length - 12, 2);
                
        // A null list adds no enemy panels; an empty one likewise creates none.
        if (sr.enemiesUsed != null) {
            foreach (EnemiesUsedDTO euDTO in sr.enemiesUsed) {
                CreateEnemiesUsedPanel(euDTO);
            }
        }

        SetupReplayButton();
    }

    private void CreateEnemiesUsedPanel(EnemiesUsedDTO euDTO) {
        // The panel is created at the prefab's own pose and then reparented with
        // worldPositionStays false, so its prefab values become local to the grid.
        GameObject createdPrefab = Instantiate(gameController.enemiesUsedPrefab, gameController.enemiesUsedPrefab.transform.position, gameController.enemiesUsedPrefab.transform.rotation);
        createdPrefab.transform.SetParent(enemyGridTransform, false);
        EnemiesUsedPanel euPanel = createdPrefab.GetComponent<EnemiesUsedPanel>();
        euPanel.InitPanel(euDTO.numLoaded, euDTO.numDestroyed, euDTO.type);
    }

    public void SetupReplayButton() {
        // The label text doubles as state: "NA" means a replay is available, and both the
        // visibility lines below and ShowModalReplayLocked read it back.
        noReplayText.text = "NA";
        noReplayText.color = ColorPalette.white;
        if (isAttack) {
            if (simResult.replay_link == "null") {
                noReplayText.text = "Replay Not Shared";
            }
        } else {
            //for some reason, when replay link is not shared, the string literal is "null," as in the actual word 'null'
            if (simResult.replay_link == "null") {
                noReplayText.text = "Replay Not Shared";
            } else if (gameController.cloudServices.canViewReplays != "true") {
                noReplayText.text = "Replay Locked";
                noReplayText.color = ColorPalette.orange;
            }
        }
        // Exactly one of the button and the label is active at a time.
        replayButton.gameObject.SetActive(noReplayText.text == "NA");
        noReplayText.gameObject.SetActive(noReplayText.text != "NA");
    }

    public void LaunchReplay() {
        EveryplayManager.instance.PlayVideo(simResult.replay_link);
    }

    public void ShowModalReplayLocked() {
        // Chooses the message by comparing against the text set in SetupReplayButton, so any other
        // text, such as "Replay Locked", goes to the confirm modal.
        if (noReplayText.text == "Replay Not Shared") {
            gameController.uiController.LaunchToolTip("Hmmm...the cameras must have gone down while this attack was going on. The replay of this attack isn't available.", 0f, 0f, 200f, 100f, -1f);
        } else {
            gameController.uiController.modalPanelGenerator.GenericConfirm("Replay is locked. Share the replay of your next simulation to unlock!");
        }

    }
}
