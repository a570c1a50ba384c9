/*
 * Singleton-style text panel that other code reaches through the static instance to show a message
 * while work is pending and to hide it afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanelManager : MonoBehaviour {
    public static LoadingPanelManager instance;
    public Text loadingText;
    
    public LoadingPanelManager() {
        // The condition holds whenever instance is not already this object, so each newly
        // constructed panel replaces the earlier one as instance.
        if (instance == null || instance != this) {
            instance = this;
        }
    }
    
    public void Show(string newText = "Loading...") {
        loadingText.text = newText;
        gameObject.SetActive(true);
    }

    public void Hide() {
        loadingText.text = string.Empty;
        gameObject.SetActive(false);
    }
}
