/*
 * Drives the rival panel. Each time the panel is enabled it clears the scroll list, adds a
 * request-new-rival option and asks the cloud service for the rival list. LoadFrenemies then takes
 * a JSON array of rivals, fills frenemyDictionary and adds one button per rival. Clicking a rival
 * asks for its details, which LoadFrenemyDetail or UnknownFrenemyDetail later write into the
 * panel. The dictionary and button list are recreated by InitPanel, so LoadFrenemies only works
 * after InitPanel has run. The send, accept and claim actions pass an email to the cloud service.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ThirdParty.Json.LitJson;


/// <summary>
/// Handles the FrenemyPanel gui
/// </summary>
public class FrenemyPanelManager : MonoBehaviour {
    
    [AlertIfNull] public Text detailTitleText;
    [AlertIfNull] public Text emailAddressText;
    [AlertIfNull] public Text detailDateAcceptedText;
    [AlertIfNull] public Text detailLastActiveText;
    [AlertIfNull] public Text detailSparqAmount;
    [AlertIfNull] public Text errorText;
    [AlertIfNull] public Text loadingFrenemiesText;

    [AlertIfNull] public InputField emailInputField;
    
    [AlertIfNull] public GameObject existingFrenemyElements;
    [AlertIfNull] public GameObject requestFrenemyElements;

    [AlertIfNull] public Button acceptRequestButton;

    [AlertIfNull] public Button claimRewardButton;
    [AlertIfNull] public Text claimRewardSparqText;

    [AlertIfNull] public Transform frenemyScrollPanelTransform;
    [AlertIfNull] public GameObject frenemyButtonPrefab;

    [AlertIfNull] public GameController gameController;

    /// <summary>
    /// Keyed by email. Add throws on a duplicate email, and the catch in LoadFrenemies swallows it,
    /// so any entries after a duplicate in the same array are dropped.
    /// </summary>
    public Dictionary<string, Frenemy> frenemyDictionary;
    List<FrenemyButtonManager> frenemyButtonManagers;

    void Awake() {
        existingFrenemyElements.SetActive(false);
        requestFrenemyElements.SetActive(true);
    }

    void OnEnable() {
        InitPanel();
    }

    public void InitPanel() {

        errorText.text = string.Empty;
        loadingFrenemiesText.gameObject.SetActive(true);
        gameController.cloudServices.lambdaServices.GetFrenemies();

        //Destroy frenemy buttons from previous iteration of the frenemy list
        for (int i = frenemyScrollPanelTransform.childCount - 1; i >= 0; i--) {
            // Walks backward from the last child so each index stays valid while the children are
            // removed.
            Destroy(frenemyScrollPanelTransform.GetChild(i).gameObject);
        }
        // Fresh collections on every enable, so reopening the panel never shows a rival twice.
        frenemyDictionary = new Dictionary<string, Frenemy>();
        frenemyButtonManagers = new List<FrenemyButtonManager>();

        // Request New Frenemy Option
        GameObject newOB = Instantiate(frenemyButtonPrefab, frenemyScrollPanelTransform);
        // Forces the new button to unit local scale, whatever the prefab carried.
        newOB.transform.localScale = new Vector3(1, 1, 1);
        FrenemyButtonManager requestfbm = newOB.GetComponent<FrenemyButtonManager>();
        // A null rival marks this button as the request option rather than a rival entry.
        requestfbm.InitOptionButton(null);
        // Unhighlights every button before highlighting this one. In the reverse order
        // ResetAllButtonColors would clear the new highlight.
        requestfbm.frenemyButton.onClick.AddListener(() => {
            SetupDetailPanel("REQUEST");
            ResetAllButtonColors();
            AudioManager.instance.PlayButtonClickGame();
            requestfbm.SetActive(true);
        });
        frenemyButtonManagers.Add(requestfbm);
        requestfbm.SetActive(true);
    }

    /// <summary>
    /// When clicking different frenemy's button, display the correct inforamtion iin the detail panel.
    /// </summary>
    /// <param name="frenemyEmail">the id of the clicked the frenemy</param>
    public void SetupDetailPanel(string frenemyEmail) {
        // "REQUEST" selects the request form. Any other value must be a key in frenemyDictionary,
        // or the indexer throws KeyNotFoundException.
        existingFrenemyElements.SetActive(frenemyEmail != "REQUEST");
        requestFrenemyElements.SetActive(frenemyEmail == "REQUEST");

        //Display Request new frenemy UI
        if (frenemyEmail == "REQUEST") {
            detailTitleText.text = "REQUEST NEW FRENEMY";
        } else { //Display frenemy detail
            emailAddressText.text = frenemyDictionary[frenemyEmail].email;
            // A positive date_accepted means the request was accepted. Otherwise the text shows
            // the time elapsed since date_requested, formatted as "Request Sent … ago".
            if (frenemyDictionary[frenemyEmail].date_accepted > 0) {
                detailDateAcceptedText.text = "Frenemies Since " + Utils.GetDateFromEpochTime(frenemyDictionary[frenemyEmail].date_accepted).ToString("yyyy/M/d");
            } else {
                detailDateAcceptedText.text = "Request Sent " + Utils.FormatSecondsToTimeRemaining(System.DateTime.UtcNow - Utils.GetDateFromEpochTime(frenemyDictionary[frenemyEmail].date_requested)) + " ago";
            }
            // Hides the whole reward-amount row, the text's parent, for new or pending rivals. It
            // shows only for established ones.
            detailSparqAmount.gameObject.transform.parent.gameObject.SetActive(!frenemyDictionary[frenemyEmail].isNewFriend && !frenemyDictionary[frenemyEmail].isPotentialFriend);
            detailSparqAmount.text = frenemyDictionary[frenemyEmail].sparq_amount.ToString();
            // Placeholders, overwritten when LoadFrenemyDetail or UnknownFrenemyDetail runs.
            detailTitleText.text = "Loading...";
            detailLastActiveText.text = "Loading...";

            // Only pending rivals get an accept button, and only new rivals get a claim button.
            acceptRequestButton.gameObject.SetActive(frenemyDictionary[frenemyEmail].isPotentialFriend);
            claimRewardButton.gameObject.SetActive(frenemyDictionary[frenemyEmail].isNewFriend);
            claimRewardSparqText.text = frenemyDictionary[frenemyEmail].sparq_amount.ToString();
        }
    }

    /// <summary>
    /// Reset button color to normal.
    /// </summary>
    void ResetAllButtonColors() {
        // SetActive(false) on each manager removes its highlight, including the request option's.
        for (int i = 0; i < frenemyButtonManagers.Count; i++) {
            frenemyButtonManagers[i].SetActive(false);
        }
    }


    public void LoadFrenemies(string jsonArray) {
        // Hidden before parsing, so the loading text disappears even when the JSON is bad.
        loadingFrenemiesText.gameObject.SetActive(false);

        // A parse or duplicate-key failure is ignored. Buttons are still built for whatever
        // reached the dictionary before the exception.
        try {
            var frenemies = JsonMapper.ToObject<List<Frenemy>>(jsonArray);
            foreach (Frenemy fm in frenemies) {
                frenemyDictionary.Add(fm.email, fm);
            }
        } catch (System.Exception) {
        }

        foreach (var frenemy in frenemyDictionary) {

            GameObject newOB = Instantiate(frenemyButtonPrefab, frenemyScrollPanelTransform);
            newOB.transform.localScale = new Vector3(1, 1, 1);
            FrenemyButtonManager fbm = newOB.GetComponent<FrenemyButtonManager>();
            fbm.InitOptionButton(frenemy.Value);
            // Each iteration has its own fbm, so every handler fetches and shows the rival of its
            // own button.
            fbm.frenemyButton.onClick.AddListener(() => {
                GetFrenemyDetail(fbm.frenemy.email);
                SetupDetailPanel(fbm.frenemy.email);
                ResetAllButtonColors();
                AudioManager.instance.PlayButtonClickGame();
                fbm.SetActive(true);
            });
            frenemyButtonManagers.Add(fbm);
            
            fbm.SetActive(false);
        }
        // Leaves the request form showing, which matches the request button that InitPanel
        // highlighted.
        SetupDetailPanel("REQUEST");
    }

    public void GetFrenemyDetail(string email) {
        gameController.cloudServices.lambdaServices.GetFrenemyDetail(email);
    }

    public void LoadFrenemyDetail(string email, JsonData json) {
        // A reply for a rival that is no longer the selected one is dropped.
        if (email != emailAddressText.text) { return; }
        // An empty alias is shown as "Unknown".
        detailTitleText.text = string.IsNullOrEmpty(json["alias"].ToString()) ? "Unknown" : json["alias"].ToString();
        // last_active must be an integer epoch value in text form, or int.Parse throws. The
        // elapsed time from then until now is shown as "Last Active … ago".
        detailLastActiveText.text = "Last Active " + Utils.FormatSecondsToTimeRemaining(System.DateTime.UtcNow - 
            Utils.GetDateFromEpochTime(int.Parse(json["last_active"].ToString()))) + " ago";
    }

    public void UnknownFrenemyDetail() {
        // Fallback text for both fields when a rival's details can't be shown.
        detailTitleText.text = "Unknown";
        detailLastActiveText.text = "Unknown";
    }

    public void SendFrenemyRequest() {
        // Sends the typed text as is. No email check happens here.
        gameController.cloudServices.lambdaServices.NewFrenemyRequest(emailInputField.text);
    }

    public void AcceptFrenemyRequest() {
        // Uses the email last shown by SetupDetailPanel, which is the currently selected rival.
        gameController.cloudServices.lambdaServices.AcceptFrenemyRequest(emailAddressText.text);
    }

    public void ClaimFrenemyReward() {
        // Targets the selected rival in the same way as the accept action.
        gameController.cloudServices.lambdaServices.ClaimNewFrenemyReward(emailAddressText.text);
    }

}
