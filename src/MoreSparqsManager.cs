/*
 * Runs the panel that offers ways to earn Sparqs, with one option shown at a time.
 * SetupOptionPanel is the hub: it fills the texts from the option dictionary, rewires the action
 * and recharge buttons, and then applies that option's cooldown, which it reads from a timestamp
 * stored in gridDataSet. Update redraws the rotating frenemy code and, while a cooldown is
 * pending, recalculates the energy cost of skipping it; once that cost reaches zero it calls
 * SetupOptionPanel again. The photo options send a camera image to GoogleVisionApiManager and
 * grant the reward only if the returned text matches. Recharging spends energy by moving the
 * stored timestamp back in time.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class MoreSparqsManager : MonoBehaviour
{
    [AlertIfNull] public GameObject frenemyCodeGroup;
    [AlertIfNull] public Text frenemyCodeText;
    [AlertIfNull] public Image frenemyCodeCircleImage;
    [AlertIfNull] public RawImage rawImage;
    [AlertIfNull] public Text noCameraIconText;
    [AlertIfNull] public Text noPhotoDescriptionText;
    [AlertIfNull] public Text optionTitleText;
    [AlertIfNull] public Text optionInfoText;
    [AlertIfNull] public Text optionSparqAmount;
    [AlertIfNull] public Text optionTimeEnabledText;
    [AlertIfNull] public Button optionActionButton;
    [AlertIfNull] public Button rechargeButton;
    [AlertIfNull] public Text rechargeCostText;
    [AlertIfNull] public GoogleVisionApiManager googleVisionApiManager;
    [AlertIfNull] public Transform optionScrollPanelTransform;
    [AlertIfNull] public GameObject optionButtonPrefab;

    /// <summary>
    /// Found by tag in Awake. Most methods go through it to reach cloud data, the UI panels and
    /// energy.
    /// </summary>
    private GameController gameController;
    /// <summary>
    /// Keyed by option id, such as "unityAds" or an IAP product id. SetupOptionPanel reads texts
    /// and reward amounts from it.
    /// </summary>
    private Dictionary<string, MoreSparqsOption> msOptionDictionary;
    /// <summary>
    /// Has the same keys as msOptionDictionary, because SetupOptionDictionary builds both from the
    /// same entries. SetupOptionPanel indexes it, so each option it shows needs a button here.
    /// </summary>
    private Dictionary<string, MoreSparqsOptionButtonManager> optionButtonManagers;
    /// <summary>
    /// Hold the frenemy code group's offsets from before ToggleFullScreenCode stretched it, so a
    /// second toggle can restore them.
    /// </summary>
    private Vector2 originalFrenemyCodeMin;
    private Vector2 originalFrenemyCodeMax;
    /// <summary>
    /// The moment the current option's cooldown ends. DateTime.MinValue means no cooldown is
    /// pending, and Update then skips the cost recalculation.
    /// </summary>
    private DateTime optionRechargeDate;
    /// <summary>
    /// Energy needed to end the current cooldown now, derived by RecalculateRechargeCost.
    /// </summary>
    private float optionRechargeCost;
    /// <summary>
    /// Set when a photo comes back. CodeIsLegit uses it to pick the 30-second code window to
    /// compare against.
    /// </summary>
    private DateTime pictureTakenDate;
    /// <summary>
    /// The option shown last. OnEnable reopens it, Update checks it to draw the frenemy code, and
    /// recharge reloads it.
    /// </summary>
    private string lastLookedAt = "unityAds";

    void Awake()
    {
        GameObject controllerObject = GameObject.FindWithTag("GameController");
        if (controllerObject != null)
        {
            gameController = controllerObject.GetComponent<GameController>();
        }

        if (gameController == null)
        {
            Debug.Log("Cannot Find Game Controller");
        }

        // This runs in Awake, which comes before OnEnable, so both dictionaries exist before
        // OnEnable's first SetupOptionPanel call.
        SetupOptionDictionary();
    }

    void Update()
    {
        // The code rotates every 30 seconds, so it and its countdown ring are redrawn every frame
        // while the scan option is open.
        if (lastLookedAt == "frenemyCode")
        {
            UpdateFrenemyCode();
        }

        // Recalculating every frame makes the countdown text tick down. When the cost reaches
        // zero, RecalculateRechargeCost reruns setup, which sets this date back to MinValue.
        if (optionRechargeDate != DateTime.MinValue)
        {
            RecalculateRechargeCost();
        }
    }

    void OnEnable()
    {
        SetupOptionPanel(this.lastLookedAt);
    }

    /// <summary>
    /// Called on enable, from each option button, after actions and after recharges. Every call
    /// first resets the shared UI, so calls can repeat without stacking state.
    /// </summary>
    public void SetupOptionPanel(string optionName)
    {
        lastLookedAt = optionName;
        // Clears any cooldown from the previous option. Only the branches below that find an
        // active cooldown set it again.
        optionRechargeDate = DateTime.MinValue;
        googleVisionApiManager.gameObject.SetActive(false);
        frenemyCodeGroup.SetActive(false);
        rechargeButton.gameObject.SetActive(false);

        // The dictionary indexer throws KeyNotFoundException for an id that was never registered.
        optionTitleText.text = msOptionDictionary[optionName].title;
        optionInfoText.text = msOptionDictionary[optionName].description;
        optionActionButton.GetComponentInChildren<Text>(true).text = msOptionDictionary[optionName].buttonLabel;
        optionSparqAmount.text = msOptionDictionary[optionName].sparqAmount.ToString("N0");

        // Listeners are removed because this method runs again and again. Without this step, each
        // call would add another handler, and one click would fire the action several times.
        optionActionButton.onClick.RemoveAllListeners();
        rechargeButton.onClick.RemoveAllListeners();

        switch (optionName)
        {
            case "unityAds":
                // The stored value is a round-trip ("O") timestamp. When it is missing, a fixed
                // date far in the past is parsed instead, so the option counts as available.
                DateTime lastViewedAdDateTime = DateTime.Parse(String.IsNullOrEmpty(gameController.cloudServices.gridDataSet.Get("lastViewedAd")) ?
                    "4/4/2000" :
                    gameController.cloudServices.gridDataSet.Get("lastViewedAd")).ToUniversalTime();

                // CompareTo is greater than 0 only when now is strictly past the end of the
                // cooldown. At the exact end moment, the recharge branch runs with a zero cost.
                if (DateTime.UtcNow.CompareTo(lastViewedAdDateTime.AddHours(Utils.HOURS_BETWEEN_AD_VIEWS)) > 0)
                {
                    optionActionButton.gameObject.SetActive(true);
                    optionTimeEnabledText.text = string.Empty;
                    optionTimeEnabledText.gameObject.SetActive(false);

                    optionActionButton.onClick.AddListener(() =>
                    {
                        AudioManager.instance.PlayButtonClickGame();
                        // This method does not write "lastViewedAd" itself. The next line rereads
                        // whatever value is stored by then.
                        gameController.unityAdsManager.ShowAdPlacement(msOptionDictionary[optionName].sparqAmount);
                        SetupOptionPanel(optionName);
                    });
                }
                else
                {
                    optionActionButton.gameObject.SetActive(false);
                    optionTimeEnabledText.gameObject.SetActive(true);

                    // Each recharge handler passes the gridDataSet key whose timestamp
                    // RechargeOption rewinds.
                    rechargeButton.onClick.AddListener(() =>
                    {
                        RechargeOption("lastViewedAd");
                    });
                    rechargeButton.gameObject.SetActive(true);

                    // The cost is cleared before the end date is set, and RecalculateRechargeCost
                    // derives the real cost and the countdown text from that date.
                    optionRechargeCost = 0;
                    optionRechargeDate = lastViewedAdDateTime.AddHours(Utils.HOURS_BETWEEN_AD_VIEWS);
                    RecalculateRechargeCost();
                }
                break;
            case "trivia":
                DateTime lastTriviaDateTime = DateTime.Parse(String.IsNullOrEmpty(gameController.cloudServices.gridDataSet.Get("lastPlayedTrivia"))
                ? "4/4/2000"
                    : gameController.cloudServices.gridDataSet.Get("lastPlayedTrivia")).ToUniversalTime();

                if (DateTime.UtcNow.CompareTo(lastTriviaDateTime.AddHours(Utils.HOURS_BETWEEN_TRIVIA_TRYS)) > 0)
                {
                    optionActionButton.gameObject.SetActive(true);
                    optionTimeEnabledText.text = string.Empty;
                    optionTimeEnabledText.gameObject.SetActive(false);

                    optionActionButton.onClick.AddListener(() =>
                    {
                        LoadingPanelManager.instance.Show("Loading...");
                        AudioManager.instance.PlayBuildStructureBegin();
                        gameController.uiController.triviaManager.InitTrivia();
                        // The timestamp is saved when trivia launches, not when it ends, so the
                        // cooldown starts at the click.
                        gameController.cloudServices.gridDataSet.Put("lastPlayedTrivia", DateTime.UtcNow.ToString("O"));

                        SetupOptionPanel(optionName);
                    });
                }
                else
                {
                    optionActionButton.gameObject.SetActive(false);
                    optionTimeEnabledText.gameObject.SetActive(true);

                    rechargeButton.onClick.AddListener(() =>
                    {
                        RechargeOption("lastPlayedTrivia");
                    });
                    rechargeButton.gameObject.SetActive(true);

                    optionRechargeCost = 0;
                    optionRechargeDate = lastTriviaDateTime.AddHours(Utils.HOURS_BETWEEN_TRIVIA_TRYS);
                    RecalculateRechargeCost();
                }
                break;
            // The two frenemy options share one handler and have no cooldown. They only need
            // stored login info.
            case "firstFrenemy":
            case "addFrenemy":
                optionActionButton.gameObject.SetActive(true);
                optionTimeEnabledText.text = string.Empty;
                optionTimeEnabledText.gameObject.SetActive(false);
                optionActionButton.onClick.AddListener(() =>
                {
                    if (gameController.cloudServices.gridDataSet.HasLoginInfoStored())
                    {
                        AudioManager.instance.PlayButtonClickGame();
                        // Hides this panel before opening the frenemy panel in its place.
                        gameObject.SetActive(false);

                        gameController.uiController.frenemyPanelManager.gameObject.SetActive(true);
                    }
                    else
                    {
                        AudioManager.instance.PlayButtonClickGame();
                        gameController.uiController.modalPanelGenerator.LoginAsk("Not logged in!");
                    }
                });
                break;
            case "frenemyCode":
                DateTime lastScannedDateTime = DateTime.Parse(String.IsNullOrEmpty(gameController.cloudServices.gridDataSet.Get("lastScannedCode"))
                ? "4/4/2000"
                    : gameController.cloudServices.gridDataSet.Get("lastScannedCode")).ToUniversalTime();

                // The timer text is hidden before the cooldown check. The cooldown branch turns it
                // back on.
                optionTimeEnabledText.text = string.Empty;
                optionTimeEnabledText.gameObject.SetActive(false);

                // Text detection is chosen so the OCR output can be searched for the 0/1 code. The
                // code group stays visible even during a cooldown, so the player can still show
                // their own code.
                googleVisionApiManager.gameObject.SetActive(true);
                googleVisionApiManager.featureType = GoogleVisionApiManager.FeatureType.TEXT_DETECTION;
                frenemyCodeGroup.SetActive(true);
                ResetCameraAvailability();
                // Loads the frenemy list ahead of time, because CodeIsLegit walks it when a scan
                // comes back.
                LoadFrenemies();

                if (DateTime.UtcNow.CompareTo(lastScannedDateTime.AddHours(Utils.HOURS_BETWEEN_FRENEMY_CODE_SCANS)) > 0)
                {
                    optionActionButton.gameObject.SetActive(true);

                    optionActionButton.onClick.AddListener(() =>
                    {
                        AudioManager.instance.PlayButtonClickGame();
                        if (gameController.cloudServices.gridDataSet.HasLoginInfoStored())
                        {
                            // Disabled so a second camera request cannot start. The photo callback
                            // turns it back on.
                            optionActionButton.interactable = false;
                            LoadingPanelManager.instance.Show("Setting Image...");
                            googleVisionApiManager.OpenCamera(TakeFrenemyCodePhotoFinished);
                        }
                        else
                        {
                            gameController.uiController.modalPanelGenerator.LoginAsk("Not logged in!");
                        }
                    });
                }
                else
                {
                    optionActionButton.gameObject.SetActive(false);
                    optionTimeEnabledText.gameObject.SetActive(true);

                    rechargeButton.onClick.AddListener(() =>
                    {
                        RechargeOption("lastScannedCode");
                    });
                    rechargeButton.gameObject.SetActive(true);

                    optionRechargeCost = 0;
                    optionRechargeDate = lastScannedDateTime.AddHours(Utils.HOURS_BETWEEN_FRENEMY_CODE_SCANS);
                    RecalculateRechargeCost();
                }
                break;
            case "solarOrWindPhoto":
                DateTime lastPhotoDateTime = DateTime.Parse(String.IsNullOrEmpty(gameController.cloudServices.gridDataSet.Get("lastTookSolarPhoto")) ?
                    "4/4/2000" :
                    gameController.cloudServices.gridDataSet.Get("lastTookSolarPhoto")).ToUniversalTime();

                optionActionButton.gameObject.SetActive(true);
                optionTimeEnabledText.text = string.Empty;
                optionTimeEnabledText.gameObject.SetActive(false);
                googleVisionApiManager.gameObject.SetActive(true);
                // Label detection returns image labels, which the callback searches for
                // "windturbine" or "solar".
                googleVisionApiManager.featureType = GoogleVisionApiManager.FeatureType.LABEL_DETECTION;
                frenemyCodeGroup.SetActive(false);
                ResetCameraAvailability();

                // This cooldown is measured in days, unlike the other options, which use hours.
                if (DateTime.UtcNow.CompareTo(lastPhotoDateTime.AddDays(Utils.DAYS_BETWEEN_SOLAR_PHOTOS)) > 0)
                {
                    optionActionButton.onClick.AddListener(() =>
                    {
                        optionActionButton.interactable = false;
                        AudioManager.instance.PlayButtonClickGame();
                        LoadingPanelManager.instance.Show("Setting Image...");

                        googleVisionApiManager.OpenCamera(TakeSolarWindPhotoFinished);
                    });
                }
                else
                {
                    optionActionButton.gameObject.SetActive(false);
                    optionTimeEnabledText.gameObject.SetActive(true);

                    rechargeButton.onClick.AddListener(() =>
                    {
                        RechargeOption("lastTookSolarPhoto");
                    });
                    rechargeButton.gameObject.SetActive(true);

                    optionRechargeCost = 0;
                    optionRechargeDate = lastPhotoDateTime.AddDays(Utils.DAYS_BETWEEN_SOLAR_PHOTOS);
                    RecalculateRechargeCost();
                }
                break;
            default:
                // Any other id is expected to be an IAP product id, because the option generator
                // adds one entry per product.
                if (UnityIAPManager.productDictionary.ContainsKey(optionName))
                {
                    optionActionButton.gameObject.SetActive(true);
                    optionTimeEnabledText.text = string.Empty;
                    optionTimeEnabledText.gameObject.SetActive(false);
                    optionActionButton.onClick.AddListener(() =>
                    {
                        AudioManager.instance.PlayButtonClickGame();
                        UnityIAPManager.instance.BuyProductID(optionName);
                    });
                }
                else
                {
                    Debug.LogError("Could not detect option type!");
                }
                break;
        }


        // Unhighlights every option button, then highlights only the one now shown.
        ResetAllButtonColors();
        optionButtonManagers[optionName].SetActive(true);
    }

    private void SetupOptionDictionary()
    {
        // Clears the scroll panel and builds one button per option, in the dictionary's
        // enumeration order.
        msOptionDictionary = MoreSparqsOptionGenerator.CreateSparqsOptionDictionary();
        optionButtonManagers = new Dictionary<string, MoreSparqsOptionButtonManager>();

        // Destroys any buttons already in the scroll panel before new ones are added.
        for (int i = optionScrollPanelTransform.childCount - 1; i >= 0; i--)
        {
            Destroy(optionScrollPanelTransform.GetChild(i).gameObject);
        }

        bool buttonActive = true;
        foreach (KeyValuePair<string, MoreSparqsOption> pair in msOptionDictionary)
        {
            GameObject newOptionButton = Instantiate(optionButtonPrefab, optionScrollPanelTransform);
            newOptionButton.transform.localScale = new Vector3(1, 1, 1);

            MoreSparqsOptionButtonManager msobm = newOptionButton.GetComponent<MoreSparqsOptionButtonManager>();
            // Login state is read once, here, so the "requires account" label shows the state at
            // build time.
            msobm.InitOptionButton(pair.Key, pair.Value, gameController.cloudServices.isLoggedIn);
            // msobm is declared inside the loop body, so each closure captures its own button and
            // reopens that button's option.
            msobm.optionButton.onClick.AddListener(() =>
            {
                SetupOptionPanel(msobm.id);
                AudioManager.instance.PlayButtonClickGame();
            });
            // Registered under msobm.id, which InitOptionButton set to pair.Key, so the keys match
            // msOptionDictionary.
            optionButtonManagers.Add(msobm.id, msobm);

            // Only the first enumerated button starts highlighted, and buttonActive is false for
            // every later one.
            msobm.SetActive(buttonActive);
            buttonActive = false;
        }
    }

    private void ResetAllButtonColors()
    {
        foreach (KeyValuePair<string, MoreSparqsOptionButtonManager> pair in optionButtonManagers)
        {
            pair.Value.SetActive(false);
        }
    }

    /// <summary>
    /// Draws the player's current code and a ring that drains as its 30-second window runs out.
    /// </summary>
    private void UpdateFrenemyCode()
    {
        double milliseconds = Utils.GetMilliSecondsSinceEpoch(DateTime.UtcNow);
        // Index of the current 30-second window since the epoch, the same value
        // GetFrenemyCodeFromDateTime hashes.
        double minCodeTime = Math.Floor(milliseconds / 30000d);
        string frenemyCode = GetFrenemyCodeFromDateTime(gameController.cloudServices.gridDataSet.Get("loginEmail"), DateTime.UtcNow);

        double maxCodeTimeInMilliSeconds = (minCodeTime + 1) * 30000d;
        // Fraction of the window still left. For example, 12000 ms into a window gives (30000 -
        // 12000) / 30000 = 0.6.
        float maxCodeTimeRatio = (float)((maxCodeTimeInMilliSeconds - milliseconds) / 30000d);

        string displayedCode = string.Empty;
        // Lays out the 16 bits as four rows of four, with spaces between bits and a newline after
        // every fourth. The last bit (index 15) gets no separator. Setting i to the length ends
        // the loop at 16 characters.
        for (int i = 0; i < frenemyCode.Length; i++)
        {
            if (i >= 16)
            {
                i = frenemyCode.Length;
            }
            else if (i == 15)
            {
                displayedCode += frenemyCode.Substring(i, 1);
            }
            else if ((i + 1) % 4 == 0)
            {
                displayedCode += frenemyCode.Substring(i, 1) + "\n";
            }
            else
            {
                displayedCode += frenemyCode.Substring(i, 1) + " ";
            }
        }

        frenemyCodeCircleImage.fillAmount = maxCodeTimeRatio;
        frenemyCodeText.text = displayedCode;
    }

    /// <summary>
    /// Builds a 16-character binary code from the email and the 30-second window that dateTime
    /// falls in. Any two times in the same window give the same code, and that lets a scan be
    /// checked against the time the photo came back.
    /// </summary>
    public string GetFrenemyCodeFromDateTime(string email, DateTime dateTime)
    {
        double milliseconds = Utils.GetMilliSecondsSinceEpoch(dateTime);
        double minCodeTime = Math.Floor(milliseconds / 30000d);
        // Hashes the email joined to the window index, and keeps the first 11 characters of the
        // hash string.
        string partialCode = SHA1Util.SHA1HashStringForUTF8String(email + minCodeTime.ToString()).Substring(0, 11);

        string completeCode = string.Empty;

        for (int i = 0; i < partialCode.Length; i++)
        {
            // Takes the character's code point, not its hex value. Convert.ToString(x, 2) gives
            // unpadded binary, so '0' (code 48) adds "110000".
            int currentDigit = partialCode[i];
            completeCode += Convert.ToString(currentDigit, 2);
        }

        // Characters with code 32 or higher add at least 6 bits each, so 11 of them give at least
        // 66 bits before the string is cut to the first 16.
        return completeCode.Substring(0, 16);
    }

    public void LoadFrenemies()
    {
        // Loads the list only once. If the frenemy panel already holds a dictionary, it is not
        // loaded again.
        if (gameController.cloudServices.gridDataSet.HasLoginInfoStored() && gameController.uiController.frenemyPanelManager.frenemyDictionary == null)
        {
            gameController.uiController.frenemyPanelManager.InitPanel();
        }
    }

    /// <summary>
    /// Checks OCR text against the codes of the player's confirmed frenemies. It relies on
    /// frenemyDictionary being loaded, which LoadFrenemies does when login info is stored.
    /// </summary>
    private bool CodeIsLegit(string scannedCode)
    {
        // Drops everything except 0 and 1, including the spaces and newlines of the displayed
        // layout. For example, "1 0 1 1\n0 0 1 0" becomes "10110010".
        scannedCode = Regex.Replace(scannedCode, "[^0-1]", string.Empty);
        foreach (KeyValuePair<string, Frenemy> frenemy in gameController.uiController.frenemyPanelManager.frenemyDictionary)
        {
            // Skips entries marked isPotentialFriend. A match is a substring test, so extra digits
            // picked up around the code do not block it. The window used is the one at
            // pictureTakenDate.
            if (!frenemy.Value.isPotentialFriend && scannedCode.Contains(GetFrenemyCodeFromDateTime(frenemy.Value.email, pictureTakenDate)))
            {
                return true;
            }
        }

        return false;
    }

    public void TakeSolarWindPhotoFinished(ePickImageFinishReason _reason, Texture2D _image)
    {
        // The button and loader are reset for every finish reason. Only a selected image goes on
        // to analysis.
        optionActionButton.interactable = true;
        LoadingPanelManager.instance.Hide();
        googleVisionApiManager.captionText.text = "Pick Image Finished" + _reason.ToString();
        if (_reason == ePickImageFinishReason.SELECTED)
        {
            LoadingPanelManager.instance.Show("Analyzing Image...");
            rawImage.texture = _image;
            rawImage.gameObject.SetActive(true);
            googleVisionApiManager.texture2D = _image;

            // Records when the image arrived.
            pictureTakenDate = DateTime.UtcNow;

            // AnalyzePhoto runs as a coroutine with a success callback and a failure callback.
            StartCoroutine(googleVisionApiManager.AnalyzePhoto((string response) =>
            {
                LoadingPanelManager.instance.Hide();
                // Wind turbine is checked first. The check is a plain substring search of the
                // response.
                if (response.Contains("windturbine"))
                {
                    gameController.uiController.modalPanelGenerator.ConfirmSparqReward("Wind Turbine scanned for " + msOptionDictionary["solarOrWindPhoto"].sparqAmount.ToString("N0") + " Sparq reward!",
                        msOptionDictionary["solarOrWindPhoto"].sparqAmount);
                    // The timestamp is saved only on a match, and the setup call then shows the
                    // new cooldown. A failed match stores nothing, so the player can retry at
                    // once.
                    gameController.cloudServices.gridDataSet.Put("lastTookSolarPhoto", DateTime.UtcNow.ToString("O"));
                    SetupOptionPanel("solarOrWindPhoto");
                }
                else if (response.Contains("solar"))
                {
                    gameController.uiController.modalPanelGenerator.ConfirmSparqReward("Solar Panel scanned for " + msOptionDictionary["solarOrWindPhoto"].sparqAmount.ToString("N0") + " Sparq reward!",
                        msOptionDictionary["solarOrWindPhoto"].sparqAmount);
                    gameController.cloudServices.gridDataSet.Put("lastTookSolarPhoto", DateTime.UtcNow.ToString("O"));
                    SetupOptionPanel("solarOrWindPhoto");
                }
                else
                {
                    gameController.uiController.modalPanelGenerator.GenericConfirm("Scan does not match Solar Panel or Wind Turbine. Please make sure the image is in focus and try again.");
                    gameController.mobileAnalyticsManager.EventErrorOccured("Solar Photo Failure: No Match", "SCAN03", response);
                }
            }, (string response) =>
            {
                LoadingPanelManager.instance.Hide();
                gameController.uiController.modalPanelGenerator.GenericConfirm("Scan currupted. Please try again.");
                gameController.mobileAnalyticsManager.EventErrorOccured("Solar Photo Failure: Endpoint failed", "SCAN04", response);
            }));
        }
    }

    public void TakeFrenemyCodePhotoFinished(ePickImageFinishReason _reason, Texture2D _image)
    {
        optionActionButton.interactable = true;
        LoadingPanelManager.instance.Hide();
        googleVisionApiManager.captionText.text = "Pick Image Finished" + _reason.ToString();
        if (_reason == ePickImageFinishReason.SELECTED)
        {
            LoadingPanelManager.instance.Show("Analyzing Image...");
            rawImage.texture = _image;
            rawImage.gameObject.SetActive(true);
            googleVisionApiManager.texture2D = _image;

            // Pins the code window that CodeIsLegit compares against. The code being scanned has
            // to belong to this same 30-second window.
            pictureTakenDate = DateTime.UtcNow;

            StartCoroutine(googleVisionApiManager.AnalyzePhoto((string response) =>
            {
                LoadingPanelManager.instance.Hide();
                if (CodeIsLegit(response))
                {
                    gameController.uiController.modalPanelGenerator.ConfirmSparqReward("Code scanned for " + msOptionDictionary["frenemyCode"].sparqAmount.ToString("N0") + " Sparq reward!",
                        msOptionDictionary["frenemyCode"].sparqAmount);
                    // Starts the scan cooldown. A failed match leaves the old timestamp, so
                    // another scan is allowed right away.
                    gameController.cloudServices.gridDataSet.Put("lastScannedCode", DateTime.UtcNow.ToString("O"));
                    SetupOptionPanel("frenemyCode");
                }
                else
                {
                    gameController.uiController.modalPanelGenerator.GenericConfirm("Code scanned does not match current frenemy. Please make sure the code is in focus and upright, then try again.");
                    gameController.mobileAnalyticsManager.EventErrorOccured("Frenemy Code Failure: No Match", "SCAN01", response);
                }
            }, (string response) =>
            {
                LoadingPanelManager.instance.Hide();
                gameController.uiController.modalPanelGenerator.GenericConfirm("Scan currupted. Please try again.");
                gameController.mobileAnalyticsManager.EventErrorOccured("Frenemy Code Failure: Endpoint Failure", "SCAN02", response);
            }));
        }
    }

    /// <summary>
    /// Shows the "no camera" icon and message when the device has no camera. It also hides any
    /// earlier photo preview.
    /// </summary>
    public void ResetCameraAvailability()
    {
        bool cameraIsActive = NPBinding.MediaLibrary.IsCameraSupported();
        noCameraIconText.gameObject.SetActive(!cameraIsActive);
        noPhotoDescriptionText.text = (cameraIsActive) ? "No Image Taken" : "Camera Not Available";

        rawImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Switches the code group between its layout offsets and zero offsets, which stretch it over
    /// its anchor area. Zero offsetMin is taken as the full-screen state. If the group's offsetMin
    /// already starts at zero, the first call takes the restore branch, and the saved vectors are
    /// still zero.
    /// </summary>
    public void ToggleFullScreenCode()
    {
        RectTransform rt = frenemyCodeGroup.GetComponent<RectTransform>();
        if (rt != null)
        {
            if (rt.offsetMin != new Vector2(0f, 0f))
            {
                originalFrenemyCodeMin = rt.offsetMin;
                originalFrenemyCodeMax = rt.offsetMax;

                rt.offsetMin = new Vector2(0f, 0f);
                rt.offsetMax = new Vector2(0f, 0f);
            }
            else
            {
                rt.offsetMin = originalFrenemyCodeMin;
                rt.offsetMax = originalFrenemyCodeMax;
            }
        }
    }

    public void RechargeOption(string optionSavedName)
    {
        if (gameController.energy >= optionRechargeCost)
        {
            // Moving the timestamp 99 days back puts it past every hour-based or day-based
            // cooldown, so the option opens on the next setup.
            gameController.cloudServices.gridDataSet.Put(optionSavedName, DateTime.UtcNow.AddDays(-99).ToString("O"));
            gameController.AdjustEnergy(-optionRechargeCost);
            SetupOptionPanel(lastLookedAt);

            AudioManager.instance.PlayStructureComplete();
        }
        else if (gameController.energy > 0)
        {
            // A partial recharge runs only if the player confirms in the modal, and it spends all
            // the energy the player has.
            UnityEngine.Events.UnityAction rechargeAction = new UnityEngine.Events.UnityAction(() =>
            {
                // This inverts the cost formula, where minutes times RECHARGE_TIME_RATIO gives
                // energy. With 40 minutes left and energy worth only 10 minutes, the timestamp
                // moves back 10 minutes, and 30 minutes remain.
                double minutesToSubtract = Convert.ToDouble(gameController.energy / Utils.RECHARGE_TIME_RATIO);
                // Reads the stored timestamp with the same fallback as setup, so a missing value
                // is parsed as the old default date before it is shifted.
                DateTime dt = DateTime.Parse(String.IsNullOrEmpty(gameController.cloudServices.gridDataSet.Get(optionSavedName)) ?
                        "4/4/2000" :
                        gameController.cloudServices.gridDataSet.Get(optionSavedName)).ToUniversalTime();
                gameController.cloudServices.gridDataSet.Put(optionSavedName, dt.AddMinutes(-minutesToSubtract).ToString("O"));
                gameController.AdjustEnergy(-gameController.energy);
                SetupOptionPanel(lastLookedAt);
                AudioManager.instance.PlayStructureComplete();
            });
            gameController.uiController.modalPanelGenerator.GenericAction("Not enough energy to fully recharge! Want to do a partial recharge for " +
                                                                          gameController.energy.ToString("N0") + " energy?", rechargeAction);
        }
        else
        {
            gameController.uiController.modalPanelGenerator.GenericConfirm("No energy available to recharge! Try completing simulations or waiting for your structures to generate energy!");
        }
    }

    public void RecalculateRechargeCost()
    {
        // Cost is the remaining minutes times RECHARGE_TIME_RATIO. For example, 90 minutes left
        // costs 90 × RECHARGE_TIME_RATIO energy. It turns zero or negative once the end date
        // passes.
        optionRechargeCost = (float)(optionRechargeDate - DateTime.UtcNow).TotalMinutes * Utils.RECHARGE_TIME_RATIO;

        if (optionRechargeCost <= 0)
        {
            // When the cooldown is over, setup is rerun, and that clears optionRechargeDate, so
            // Update stops calling this method.
            SetupOptionPanel(lastLookedAt);
        }
        else
        {
            rechargeCostText.text = optionRechargeCost.ToString("N0");
            // Only the wording differs between options. Each message shows the same time left
            // until optionRechargeDate.
            switch (lastLookedAt)
            {
                case "unityAds":
                    optionTimeEnabledText.text = "Watch another in " + Utils.FormatSecondsToTimeRemaining(optionRechargeDate - DateTime.UtcNow) + ", or Recharge to watch now!";
                    break;
                case "trivia":
                    optionTimeEnabledText.text = "Play again in " + Utils.FormatSecondsToTimeRemaining(optionRechargeDate - DateTime.UtcNow) + ", or Recharge to play now!";
                    break;
                case "frenemyCode":
                    optionTimeEnabledText.text = "Scan again in " + Utils.FormatSecondsToTimeRemaining(optionRechargeDate - DateTime.UtcNow) + ", or Recharge to scan now!";
                    break;
                case "solarOrWindPhoto":
                    optionTimeEnabledText.text = "Take another in " + Utils.FormatSecondsToTimeRemaining(optionRechargeDate - DateTime.UtcNow) + ", or Recharge!";
                    break;
                default:
                    optionTimeEnabledText.text = "Try again in " + Utils.FormatSecondsToTimeRemaining(optionRechargeDate - DateTime.UtcNow) + ", or Recharge to try now!";
                    break;
            }
        }
    }
}
