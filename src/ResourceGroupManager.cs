/*
 * Animates an on-screen resource count toward a new value. SetNewAmount records the target and a
 * start time, and Update eases the shown number toward it for one second, then snaps to the
 * target. A start time of -2 marks that no change is in progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceGroupManager : MonoBehaviour {

    private GameController gameController;

    [AlertIfNull]
    public Button button;

    [AlertIfNull]
    public Text amountText;

    float currentAmount;
    float newAmount;
    float newAmountTime = -2f;
    
	// Use this for initialization
	void Awake () {
        GameObject gcObject = GameObject.FindWithTag("GameController");
        if (gcObject != null) {
            gameController = gcObject.GetComponent<GameController>();
        }
        if (gameController == null) {
            Debug.LogError("Cannot Find Game Controller");
        }
    }

    void OnEnable() {
        //check if a number change call happened while being inactive
        if (newAmountTime != -2f) {
            newAmountTime = Time.time;
        }
    }

    void Update() {
        if (newAmountTime != -2f) {
            // The easing starts from the current shown value each frame with t = elapsed / 3, so t
            // is at most about 1/3 before the one-second snap.
            currentAmount = Mathf.Lerp(currentAmount, newAmount, (Time.time - newAmountTime) / 3f);
            if (Time.time - newAmountTime >= 1f) {
                newAmountTime = -2f;
                currentAmount = newAmount;
            }
            amountText.text = currentAmount.ToString("N0");
        }
    }

    public void SetNewAmount(float amount) {
        newAmount = amount;
        newAmountTime = Time.time;
    }
}
