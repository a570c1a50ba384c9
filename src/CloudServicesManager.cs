/*
 * Handles the game's cloud persistence. It lazily builds Cognito credentials, a DynamoDB client
 * and a DataModel context, and it keeps player settings and progress as string key-value pairs in
 * a GridDataSet. Grid saves and loads go through LambdaServices. Start runs a version check and
 * then LoadDataSets, which creates the data set and asks it to load. SetupPlayerInfo reads those
 * keys back into the game and then either starts the map 01 tutorial or requests the player's
 * grid, whose success handler finishes initialisation. playerGrid holds the player's own grid and
 * simGrid the opponent grid in a simulation, and both are refilled from live structures before
 * each save. Simulation results and logs go straight to the "Simulations" table, and failures are
 * reported to mobile analytics.
 */
using UnityEngine;
using System.Collections.Generic;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.CognitoSync.SyncManager;
using Amazon.MobileAnalytics;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.Model;

/// <summary>
/// Stores and loads the player's data set, grids and simulation records, and applies loaded values
/// to GameController, UIController and AudioManager.
/// </summary>
public class CloudServicesManager : MonoBehaviour
{
    [ReadOnly] public GameController gameController;
    [ReadOnly] public UIController uiController;
    public LambdaServices lambdaServices;
    public EmailService emailService;
    /// <summary>
    /// Read only when Credentials is first built. Because the credentials are cached, changing this
    /// afterwards has no effect on this instance.
    /// </summary>
    public string IdentityPoolId = "";

    /// <summary>
    /// Kept as a system-name string. _Region converts it to a RegionEndpoint on every access.
    /// </summary>
    public string Region = RegionEndpoint.USEast1.SystemName;
    /// <summary>
    /// The player's own grid for the current map. CloudSyncGrid overwrites its id, name, endpoint,
    /// map, times, cloak fields and structures before sending. HandleNoGridFound and the new-game
    /// path in SetupPlayerInfo replace it with a fresh instance.
    /// </summary>
    public GridsDynamoDTO playerGrid;
    public GridDataSet gridDataSet;
    /// <summary>
    /// Starts as an empty DTO, so GetDefendingGridUsername, GetDefendingGridZone and the user_id
    /// read in LoadNextSimGrid work on a non-null object before any opponent grid is loaded.
    /// </summary>
    public GridsDynamoDTO simGrid = new GridsDynamoDTO();
    [ReadOnly] public bool isLoggedIn;
    /// <summary>
    /// Set by CloudSyncGrid. This class clears it only when CloudSyncGrid skips the sync, so while
    /// it stays true every further CloudSyncGrid call returns at once.
    /// </summary>
    public bool isSyncingGrid;
    /// <summary>
    /// True only when the data set holds neither "energy" nor "credits". This forces
    /// SetupPlayerInfo into the tutorial branch.
    /// </summary>
    private bool newGame;
    /// <summary>
    /// Player id used as a key prefix. Grid and defending ids are hashId plus the map code, for
    /// example hashId + "02".
    /// </summary>
    [ReadOnly] public string hashId;
    /// <summary>
    /// Kept as the string "true" or "false" because it is stored in the data set as text.
    /// OnSimulationComplete sets it to "false".
    /// </summary>
    [ReadOnly] public string canViewReplays;
    [ReadOnly] public bool isOnline = true;
    /// <summary>
    /// Seconds since the epoch. UpdateSimulationDefenseBadgeCount counts only defences whose
    /// epoc_time is greater than this value.
    /// </summary>
    public long viewedLogDate;

    private CognitoAWSCredentials _credentials;
    /// <summary>
    /// Static, so one client is shared by every instance and outlives scene reloads such as
    /// ResetAll. It keeps the credentials of whichever instance built it first.
    /// </summary>
    private static IAmazonDynamoDB _ddbClient;
    private DynamoDBContext _context;

    /// <summary>
    /// Resolves the region from the Region string on every access instead of caching it.
    /// </summary>
    public RegionEndpoint _Region
    {
        get { return RegionEndpoint.GetBySystemName(Region); }
    }

    /// <summary>
    /// Built on first use from IdentityPoolId and the region, then reused by Client.
    /// </summary>
    private CognitoAWSCredentials Credentials
    {
        get
        {
            if (_credentials == null)
            {
                _credentials = new CognitoAWSCredentials(IdentityPoolId, _Region);
            }
            return _credentials;
        }
    }

    /// <summary>
    /// Created once from Credentials. GetSimulationLog and UpdateSimulationDefenseBadgeCount use it
    /// for low-level queries.
    /// </summary>
    private IAmazonDynamoDB Client
    {
        get
        {
            if (_ddbClient == null)
            {
                _ddbClient = new AmazonDynamoDBClient(Credentials, _Region);
            }
            return _ddbClient;
        }
    }

    /// <summary>
    /// Object-persistence wrapper over Client, created on first use. It saves and loads
    /// SimulationResultDTO records by their mapped table.
    /// </summary>
    public DynamoDBContext Context
    {
        get
        {
            if (_context == null)
            {
                _context = new DynamoDBContext(Client);
            }
            return _context;
        }
    }


    /// <summary>
    /// Runs before Start. It must find both controllers because almost every other method
    /// dereferences gameController or uiController without checking; a missing tag is only logged.
    /// </summary>
    private void Awake()
    {
        // Attaches the AWS SDK's Unity initializer to this object before any SDK call, so the
        // SDK's asynchronous callbacks can be delivered.
        Amazon.UnityInitializer.AttachToGameObject(this.gameObject);


        GameObject g = GameObject.FindWithTag("GameController");
        if (g != null)
        {
            gameController = g.GetComponent<GameController>();
        }
        if (gameController == null)
        {
            Debug.LogError("Cannot Find Game Controller");
        }

        GameObject ui = GameObject.FindWithTag("UiController");
        if (ui != null)
        {
            uiController = ui.GetComponent<UIController>();
        }
        if (uiController == null)
        {
            Debug.LogError("Cannot Find UI Controller");
        }
    }

    /// <summary>
    /// Runs after every Awake in the scene, so the controllers found there are available. Loading
    /// begins immediately after the version request is issued.
    /// </summary>
    void Start()
    {
        lambdaServices.CheckVersion(1);
        LoadDataSets();
    }

    /// <summary>
    /// Also called by LogOut. It resets the simulation UI, shows the loading objects, moves the bar
    /// from 5% to 20%, and replaces gridDataSet with a new instance bound to this manager before
    /// loading it.
    /// </summary>
    public void LoadDataSets()
    {
        uiController.ResetSimulationUiComponents();
        uiController.SetInitializationGameObjectsActive(true);
        uiController.SetLoadingBar(0.05f);
        gridDataSet = new GridDataSet(this);
        uiController.SetLoadingBar(0.2f);
        gridDataSet.LoadData();
    }

    /// <summary>
    /// With update true, it writes every setting, resource and enemy-option state into the data set
    /// as text before syncing. With update false, it only syncs whatever the data set already
    /// holds.
    /// </summary>
    public void CloudSyncPlayerInfo(bool update)
    {
        if (update)
        {
            // Writes the id only when it exists, so an empty hashId never overwrites a stored one.
            if (!string.IsNullOrEmpty(hashId))
            {
                gridDataSet.Put("hashId", hashId);
            }
            gridDataSet.Put("deviceId", SystemInfo.deviceUniqueIdentifier);
            // Booleans are stored as lowercase "true"/"false", which is exactly what
            // SetupPlayerInfo compares against when it reloads them.
            gridDataSet.Put("bloom", uiController.settingsPanelManager.neonToggle.isOn ? "true" : "false");
            gridDataSet.Put("soundFx", AudioManager.instance.soundFx ? "true" : "false");
            gridDataSet.Put("music", AudioManager.instance.music ? "true" : "false");
            gridDataSet.Put("allowNotifications", gameController.notificationManager.allowNotifications ? "true" : "false");

            gridDataSet.Put("purgoUpgradeData", gameController.purgo.upgradeData);
            gridDataSet.Put("energy", gameController.energy + "");
            gridDataSet.Put("credits", gameController.credits + "");
            gridDataSet.Put("sparqs", gameController.sparqs + "");
            gridDataSet.Put("sparqInstances", SparqInstancesToString());
            gridDataSet.Put("canViewReplays", canViewReplays + "");
            gridDataSet.Put("lastViewedLog", viewedLogDate + "");
            // Stored as "method:endpoint" when notifications are allowed, otherwise as an empty
            // string. This is the same format CloudSyncGrid puts in playerGrid.arn_endpoint.
            gridDataSet.Put("snsEndpoint", gameController.notificationManager.allowNotifications ? gameController.notificationManager.method + ":" + gameController.notificationManager.endpoint : string.Empty);
            gridDataSet.Put("gameCenter", viewedLogDate + "");
            gridDataSet.Put("bBots", gameController.purgo.GetBuilderBotsDBString());

            foreach (KeyValuePair<string, EnemyOption> kvp in gameController.enemyOptionManager.dictionary)
            {
                // Each enemy option is stored under its type as
                // "level|amountQueued|timeNextCompleted|amountLoaded", with the time in round-trip
                // "O" format. For example, level 2 with 3 queued and 1 loaded becomes
                // "2|3|<time>|1".
                gridDataSet.Put(kvp.Value.type, kvp.Value.level + "|" + kvp.Value.amountQueued + "|" + kvp.Value.timeNextCompleted.ToString("O") + "|" + kvp.Value.amountLoaded);
            }
            gameController.notificationManager.ResetAllNotifications();
        }
        gridDataSet.SyncData();
    }

    //map
    public string GetCurrentMap()
    {
        // Returns an empty string before LoadDataSets has created the data set, and "01" when no
        // map has been stored yet.
        if (gridDataSet == null) { return string.Empty; }
        return string.IsNullOrEmpty(gridDataSet.Get("currentLevel")) ? "01" : gridDataSet.Get("currentLevel");
    }
    /// <summary>
    /// Rejects null or empty codes, returning false and leaving the stored map unchanged.
    /// </summary>
    public bool SetCurrentMap(string newLevel)
    {
        if (!string.IsNullOrEmpty(newLevel))
        {
            gridDataSet.Put("currentLevel", newLevel);
            return true;
        }
        return false;
    }

    public string GetUnlockedMap()
    {
        // Uses the same defaults as GetCurrentMap: empty without a data set, "01" when unset.
        if (gridDataSet == null) { return string.Empty; }
        return string.IsNullOrEmpty(gridDataSet.Get("unlockedLevel")) ? "01" : gridDataSet.Get("unlockedLevel");
    }
    /// <summary>
    /// Only lets the unlocked map stay the same or move forward, by string comparison of
    /// zero-padded codes. With "02" unlocked, "03" is stored and returns true, "02" rewrites and
    /// returns true, and "01" is rejected with false.
    /// </summary>
    public bool SetUnlockedMap(string newLevel)
    {
        if (!string.IsNullOrEmpty(newLevel) && string.Compare(GetUnlockedMap(), newLevel) < 1)
        {
            gridDataSet.Put("unlockedLevel", newLevel);
            return true;
        }
        return false;
    }
    /// <summary>
    /// True when the map code sorts at or below the unlocked one. With nothing stored, "01" counts
    /// as unlocked. Without a data set, the unlocked value is empty and every non-empty code
    /// compares greater, giving false.
    /// </summary>
    public bool MapIsUnlocked(string map)
    {
        return string.Compare(map, GetUnlockedMap()) <= 0;
    }


    // alias
    public string GetAlias()
    {
        // Returns an empty string when no alias is stored.
        return string.IsNullOrEmpty(gridDataSet.Get("alias")) ? string.Empty : gridDataSet.Get("alias");
    }
    /// <summary>
    /// A non-empty alias updates the settings input, the stored value and the displayed name, then
    /// puts the alias at the front of Utils.BLUE_WORDS. andSync false, as used by SetupPlayerInfo,
    /// skips the full player-info sync.
    /// </summary>
    public bool SetAlias(string newAlias, bool andSync = true)
    {
        if (!string.IsNullOrEmpty(newAlias))
        {
            uiController.settingsPanelManager.aliasInput.text = newAlias;
            gridDataSet.Put("alias", newAlias);
            gameController.uiController.purgoUIManager.SetPurgoName();
            // GetAlias rereads the value that was just stored, so the inserted word equals
            // newAlias.
            Utils.BLUE_WORDS.Insert(0, GetAlias());
            if (andSync)
            {
                CloudSyncPlayerInfo(true);
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Syncs straight away, together with any other pending changes in the data set, instead of
    /// waiting for a player-info sync.
    /// </summary>
    public void UpdateDialogInfo(string key, string value)
    {
        gridDataSet.Put(key, value);
        gridDataSet.SyncData();
    }
    /// <summary>
    /// Only the exact value "complete" counts; any other stored value, or none, returns false.
    /// </summary>
    public bool AlreadyCompletedDialog(string key)
    {
        if (string.IsNullOrEmpty(gridDataSet.Get(key))) { return false; }
        return gridDataSet.Get(key) == "complete";
    }
    /// <summary>
    /// Applies the change locally and then asks GameController for a delayed player-info sync. The
    /// stored "bloom" value is read from the settings panel's neon toggle, not from fastBloom.
    /// </summary>
    public void ToggleBloomAndSync(bool isOn)
    {
        CameraManager.instance.fastBloom.enabled = isOn;
        gameController.DelayCloudSyncPlayerInfo();
        AudioManager.instance.PlayStructureMoveClick();
    }

    /// <summary>
    /// The new value reaches the cloud when the delayed sync runs CloudSyncPlayerInfo, which reads
    /// AudioManager.instance.soundFx.
    /// </summary>
    public void ToggleSoundFxAndSync(bool isOn)
    {
        AudioManager.instance.soundFx = isOn;
        gameController.DelayCloudSyncPlayerInfo();
        AudioManager.instance.PlayStructureMoveClick();
    }

    /// <summary>
    /// Starts or stops playback immediately, in addition to scheduling the sync.
    /// </summary>
    public void ToggleMusicAndSync(bool isOn)
    {
        AudioManager.instance.music = isOn;
        gameController.DelayCloudSyncPlayerInfo();
        AudioManager.instance.PlayStructureMoveClick();
        if (isOn) { AudioManager.instance.PlayMusic(); }
        else { AudioManager.instance.StopMusic(); }
    }

    /// <summary>
    /// Registers or unregisters the device before setting the flag. CloudSyncPlayerInfo then stores
    /// both the flag and, when it is true, the "method:endpoint" string.
    /// </summary>
    public void ToggleNotificationsAndSync(bool isOn)
    {
        if (isOn)
        {
            gameController.notificationManager.RegisterDevice();
        }
        else
        {
            gameController.notificationManager.Unregister();
        }
        gameController.notificationManager.allowNotifications = isOn;
        gameController.DelayCloudSyncPlayerInfo();
        AudioManager.instance.PlayStructureMoveClick();
    }

    /// <summary>
    /// Returns the field of simGrid, which is only default-valued until an opponent grid is loaded.
    /// </summary>
    public string GetDefendingGridUsername()
    {
        return simGrid.user_name;
    }
    public string GetDefendingGridZone()
    {
        return simGrid.map;
    }

    /// <summary>
    /// Saves the player's grid only when the scene's map matches the stored current map. An empty
    /// scene level also counts when the current map is "01". For example, a scene on "02" with
    /// current map "01" is skipped, and the busy flag is cleared again.
    /// </summary>
    public void CloudSyncGrid(bool active)
    {
        if (isSyncingGrid) { return; }

        isSyncingGrid = true;

        if ((gameController.map.level == string.Empty && GetCurrentMap() == "01") || gameController.map.level == GetCurrentMap())
        {
            // The grid's key is hashId followed by the map code, so each map has its own
            // server-side record.
            playerGrid.user_id = hashId + GetCurrentMap();

            playerGrid.user_name = GetAlias();
            playerGrid.arn_endpoint = (gameController.notificationManager.allowNotifications ? gameController.notificationManager.method + ":" + gameController.notificationManager.endpoint : string.Empty);
            playerGrid.map = GetCurrentMap();


            playerGrid.timestamp = System.DateTime.UtcNow;
            playerGrid.epoc_time = Utils.GetSecondsSinceEpoch(System.DateTime.UtcNow);
            // The cloak end time comes from the cloak manager's timer and the duration from
            // purgo's upgrades, so a save keeps the current cloak state.
            playerGrid.cloaked_until = uiController.cloakManager.cloakedUntil;
            playerGrid.cloak_duration = gameController.purgo.cloakDuration;
            playerGrid.structures = StructuresToDTO();

            // isSyncingGrid is left set after this request is made.
            lambdaServices.SyncGrid(false, false, 1);
        }
        else
        {
            isSyncingGrid = false;
        }
    }

    /// <summary>
    /// Saves the opponent's grid after an attack, but never the built-in "tutorial1" grid.
    /// under_attack is reset to 0 on every save.
    /// </summary>
    public void CloudSyncDefendingGrid()
    {
        if (simGrid.user_id != "tutorial1")
        {
            simGrid.timestamp = System.DateTime.UtcNow;
            simGrid.epoc_time = Utils.GetSecondsSinceEpoch(System.DateTime.UtcNow);
            simGrid.under_attack = 0;
            // The defender is cloaked when more than half of the available energy was collected or
            // at least 60% of the grid was destroyed. For example, 300 of 500 energy gives 0.6, so
            // the cloak applies.
            if ((gameController.energyCollected / gameController.energyAvailable) > 0.5f || gameController.gridDestroyedPercent >= 60f)
            {
                // Moves epoc_time forward by the cloak length in seconds. For example, an 8-hour
                // cloak adds 28,800.
                simGrid.epoc_time += simGrid.cloak_duration * 60 * 60;//3600 seconds in an hour
                simGrid.cloaked_until = System.DateTime.UtcNow.AddHours(simGrid.cloak_duration);
            }
            simGrid.structures = StructuresToDTO();
            lambdaServices.SyncGrid(true, false, 0);
        }
    }
    /// <summary>
    /// Stores the level as the current map before requesting it, so GetCurrentMap returns that
    /// level in OnMyGridSyncSuccess and HandleNoGridFound.
    /// </summary>
    public void LoadMyGrid(string level)
    {
        SetCurrentMap(level);
        lambdaServices.SyncGrid(false, true, 1);
    }
    /// <summary>
    /// With firstLoad true, it builds the scene from playerGrid, refreshes the defence badge and
    /// cloak timer, hides the loading objects, schedules a grid save and starts the tutorial.
    /// Otherwise it only appends a saved notice to the info text.
    /// </summary>
    public void OnMyGridSyncSuccess(bool firstLoad)
    {
        if (firstLoad)
        {
            gameController.LoadGrid(playerGrid, false);
            UpdateSimulationDefenseBadgeCount();
            uiController.cloakManager.SetCloakedTime(playerGrid.cloaked_until.ToUniversalTime());
            uiController.SetInitializationGameObjectsActive(false);
            uiController.mapUIManager.Init();
            gameController.DelayCloudSyncGrid();
            // Tutorial progress is stored per map under "level" plus the code, for example
            // "level02". "00" is used when no progress is stored.
            uiController.tutorialManager.InitTutorial(GetCurrentMap(), string.IsNullOrEmpty(gridDataSet.Get("level" + GetCurrentMap())) ? "00" : gridDataSet.Get("level" + GetCurrentMap()));
            gameController.RandomChusterSparqs();
            FailRestartManager.instance.ResetRestarts();
        }
        else
        {
            gameController.infoText.text += "grid saved " + System.DateTime.UtcNow.ToString();
        }
        Extensions.eInfo(this, "Syncing Player Grid Complete " + System.DateTime.UtcNow.ToShortTimeString());
    }

    /// <summary>
    /// Called when the server has no grid for the current map. If the map's progress is already
    /// "complete", a missing grid is treated as load error GL004 and the game exits through the
    /// error modal.
    /// </summary>
    public void HandleNoGridFound()
    {
        if (gridDataSet.Get("level" + GetCurrentMap()) == "complete")
        {
            uiController.modalPanelGenerator.ErrorExit("Uh oh...the game didn't load properly.", "GL004");
            gameController.mobileAnalyticsManager.EventErrorOccured("Uh oh...the game didn't load properly.", "GL004", hashId + GetCurrentMap());
        }
        else
        {
            playerGrid = new GridsDynamoDTO { map = GetCurrentMap(), structures = new List<StructureDynamoDTO>() };
            OnMyGridSyncSuccess(true); // an empty grid; its DelayCloudSyncGrid creates it on the server
        }
    }

    /// <summary>
    /// Order of steps: replays are locked, the defender's grid is saved, the result is stored, and
    /// the defender is notified with their endpoint and map, the attacker's alias and the energy
    /// taken.
    /// </summary>
    public void OnSimulationComplete(SimulationResultDTO sr)
    {
        canViewReplays = "false";
        CloudSyncDefendingGrid();
        CloudSyncSimulationResult(sr);
        lambdaServices.SendAttackedSNS(simGrid.arn_endpoint, simGrid.map, GetAlias(), gameController.energyCollected);
    }

    /// <summary>
    /// The analytics event is sent before the save is attempted. The end-screen text is updated in
    /// both callback branches, so the flow continues even when the save fails.
    /// </summary>
    public void CloudSyncSimulationResult(SimulationResultDTO sr)
    {
        gameController.mobileAnalyticsManager.EventSimulationComplete(sr);
        Extensions.eLog(this, "CloudSyncSimulationResult " + System.DateTime.UtcNow.ToString("O"));
        Context.SaveAsync(sr, (result) =>
        {
            if (result.Exception == null)
            {
                Extensions.eInfo(this, "CloudSyncSimulationResult Saved " + System.DateTime.UtcNow.ToString("O"));
            }
            else
            {
                Debug.LogError(result.Exception);
                gameController.mobileAnalyticsManager.EventErrorOccured("NA", "CS001", result.Exception.Message);
            }
            uiController.endSimulationManager.uploadingDataText.text = "Upload simulation data complete, receiving rewards from The ARC...";
        });
    }
    /// <summary>
    /// Load-modify-save of one simulation record. The save is nested in the load callback, so it
    /// only runs after a successful load. Errors are reported as SR001 for the load and SR002 for
    /// the save.
    /// </summary>
    public void UpdateSimulationReplayUrl(string simId, string videoId)
    {
        SimulationResultDTO simResult = null;
        Context.LoadAsync<SimulationResultDTO>(simId, (result) =>
        {
            if (result.Exception == null)
            {
                simResult = result.Result;
                simResult.replay_link = videoId;
                Context.SaveAsync<SimulationResultDTO>(simResult, (res) =>
                {
                    if (res.Exception == null)
                    {
                        gameController.infoText.text += "URL updated";
                    }
                    else
                    {
                        gameController.infoText.text = "DOUBLE LAME. " + res.Exception;
                        gameController.mobileAnalyticsManager.EventErrorOccured("NA", "SR002", res.Exception.Message);
                    }
                });
            }
            else
            {
                Debug.LogError(result.Exception);
                gameController.infoText.text = "LAME. " + result.Exception;
                gameController.mobileAnalyticsManager.EventErrorOccured("NA", "SR001", result.Exception.Message);
            }
        });
    }

    /// <summary>
    /// Writes and syncs player info first, then attempts the grid save, which may be skipped by
    /// CloudSyncGrid's own checks.
    /// </summary>
    public void CloudSyncAll(bool active)
    {
        CloudSyncPlayerInfo(true);
        CloudSyncGrid(active);
    }

    /// <summary>
    /// Deletes the local data set and reloads the "main" scene. The static DynamoDB client survives
    /// the reload.
    /// </summary>
    public void ResetAll()
    {
        gameController.ClearAllStructures();
        gridDataSet.DeleteLocalData();
        UnityEngine.SceneManagement.SceneManager.LoadScene("main");
    }

    /// <summary>
    /// Takes opponent ids from the front of potentialSimulationGridIds. An empty list or an empty
    /// first id falls back to gameController.SetupSimulation. "tutorial1" loads the built-in grid
    /// without a request.
    /// </summary>
    public void LoadNextSimGrid()
    {
        if (gameController.potentialSimulationGridIds.Count == 0 || string.IsNullOrEmpty(gameController.potentialSimulationGridIds[0]))
        {
            gameController.SetupSimulation();
        }
        else
        {
            string potentialSimulationGridId = string.Empty + gameController.potentialSimulationGridIds[0];

            if (potentialSimulationGridId == "tutorial1")
            {
                simGrid = GridsDynamoDTO.GetTutorialGrid();
                gameController.LoadGrid(simGrid, true);
                // Returns before the RemoveAt below, so "tutorial1" stays at the front of the
                // list.
                return;
            }
            // A response containing "errorMessage", or one that fails to parse or load, counts as
            // a failure. Each failure calls LoadNextSimGrid again, reports an analytics code and
            // hides the loading panel.
            UnityEngine.Events.UnityAction<string> callback = (jsonString) =>
            {
                try
                {
                    if (jsonString.Contains("errorMessage"))
                    {
                        LoadNextSimGrid();
                        gameController.mobileAnalyticsManager.EventErrorOccured("NA", "GSG007", jsonString);
                        LoadingPanelManager.instance.Hide();
                    }
                    else
                    {
                        simGrid = GridsDynamoDTO.JsonToGrid(jsonString);
                        gameController.LoadGrid(simGrid, true);
                    }
                }
                catch (System.Exception ex)
                {
                    LoadNextSimGrid();
                    gameController.mobileAnalyticsManager.EventErrorOccured("NA", "GSG008", ex.ToString());
                    LoadingPanelManager.instance.Hide();
                }
            };

            // A transport-level failure takes the same path: try again from the list, report
            // GSG009 and hide the loading panel.
            UnityEngine.Events.UnityAction<string> errorCallback = (responseString) =>
            {
                LoadNextSimGrid();
                gameController.mobileAnalyticsManager.EventErrorOccured("NA", "GSG009", responseString);
                LoadingPanelManager.instance.Hide();
            };
            // Sends the current simGrid's user_id together with the candidate id. The candidate is
            // removed from the list right after the request is made.
            lambdaServices.GetSimulationGrid(simGrid.user_id, gameController.potentialSimulationGridIds[0], null, callback, errorCallback);
            gameController.potentialSimulationGridIds.RemoveAt(0);
        }
    }

    /// <summary>
    /// attack true queries records where this player attacked, keyed by hashId alone on
    /// simulating_user_id. attack false queries defences of the current map, keyed by hashId plus
    /// map level on defending_user_id. For example, hashId "h" on "02" uses "h02".
    /// </summary>
    public void GetSimulationLog(bool attack)
    {
        AttributeValue idToCheck = new AttributeValue { S = hashId + (attack ? string.Empty : gameController.map.level) };
        AttributeValue epoch = new AttributeValue { N = "0" };

        string keyName = "defending_user_id";
        if (attack) { keyName = "simulating_user_id"; }
        // The index name follows the key, for example "defending_user_id-epoc_time-index". Both
        // indexes use epoc_time as the range key.
        string indexName = keyName + "-epoc_time-index";

        Dictionary<string, Condition> keys = new Dictionary<string, Condition> {
            {  keyName, new Condition {ComparisonOperator = "EQ", AttributeValueList = new List<AttributeValue>{ idToCheck } } }
            ,{ "epoc_time", new Condition { ComparisonOperator = "GT", AttributeValueList = new List<AttributeValue>{ epoch } } }
         };

        // epoc_time > 0 with a descending scan and Limit 10 returns at most the ten newest
        // records.
        QueryRequest queryRequest = new QueryRequest
        {
            TableName = "Simulations",
            IndexName = indexName,
            KeyConditions = keys,
            ScanIndexForward = false,
            Limit = 10
        };

        Client.QueryAsync(queryRequest, (result) =>
        {
            if (result.Exception == null)
            {
                List<SimulationResultDTO> logs = new List<SimulationResultDTO>();
                foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
                {
                    SimulationResultDTO log = new SimulationResultDTO();
                    // Every attribute is optional. Missing numbers become 0 (an enemy's level
                    // becomes 1), a missing defender name becomes "Unknown", and other missing
                    // strings become empty.
                    log.credits_earned = item.ContainsKey("credits_earned") ? System.Int32.Parse(item["credits_earned"].N) : 0;
                    log.defending_user_id = item.ContainsKey("defending_user_id") ? item["defending_user_id"].S : string.Empty;
                    log.defending_user_name = item.ContainsKey("defending_user_name") ? item["defending_user_name"].S : "Unknown";
                    if (item.ContainsKey("enemies"))
                    {
                        log.enemiesUsed = new List<EnemiesUsedDTO>();
                        foreach (AttributeValue eu in item["enemies"].L)
                        {
                            EnemiesUsedDTO enemiesUsed = new EnemiesUsedDTO
                            {
                                level = eu.M.ContainsKey("level") ? System.Int32.Parse(eu.M["level"].N) : 1,
                                numDestroyed = eu.M.ContainsKey("numDestroyed") ? System.Int32.Parse(eu.M["numDestroyed"].N) : 0,
                                numLoaded = eu.M.ContainsKey("numLoaded") ? System.Int32.Parse(eu.M["numLoaded"].N) : 0,
                                type = eu.M.ContainsKey("type") ? eu.M["type"].S : string.Empty,
                            };
                            log.enemiesUsed.Add(enemiesUsed);
                        }
                    }
                    // Floats are parsed with the invariant culture so the decimal point from
                    // DynamoDB's number text is read the same on every device.
                    log.energy_collected = item.ContainsKey("energy_collected") ? System.Single.Parse(item["energy_collected"].N, System.Globalization.CultureInfo.InvariantCulture) : 0;
                    log.epoc_time = item.ContainsKey("epoc_time") ? System.Int32.Parse(item["epoc_time"].N) : 0;
                    log.percent_grid_destroyed = item.ContainsKey("percent_grid_destroyed") ? System.Single.Parse(item["percent_grid_destroyed"].N, System.Globalization.CultureInfo.InvariantCulture) : 0;
                    log.replay_link = item.ContainsKey("replay_link") ? item["replay_link"].S : string.Empty;
                    log.sim_id = item.ContainsKey("sim_id") ? item["sim_id"].S : string.Empty;
                    log.simulating_user_id = item.ContainsKey("simulating_user_id") ? item["simulating_user_id"].S : string.Empty;
                    log.simulating_user_name = item.ContainsKey("simulating_user_name") ? item["simulating_user_name"].S : string.Empty;
                    // Timestamps are stored as strings, parsed and then converted to UTC. A
                    // missing timestamp becomes the current time.
                    log.timestamp = item.ContainsKey("timestamp") ? System.DateTime.Parse(item["timestamp"].S).ToUniversalTime() : System.DateTime.UtcNow;
                    logs.Add(log);
                }
                uiController.systemLogsPanel.ResultsLoaded(logs, attack);
            }
            else
            {
                Debug.LogError(result.Exception);
            }
        });
    }

    /// <summary>
    /// Counts defences of the current map that are newer than viewedLogDate. Because of Limit 10,
    /// the badge shows at most 10. On failure the badge is set to 0 and SL001 is reported.
    /// </summary>
    public void UpdateSimulationDefenseBadgeCount()
    {
        AttributeValue idToCheck = new AttributeValue { S = hashId + gameController.map.level };
        AttributeValue epoch = new AttributeValue { N = viewedLogDate.ToString() };

        Dictionary<string, Condition> keys = new Dictionary<string, Condition> {
            {  "defending_user_id", new Condition {ComparisonOperator = "EQ", AttributeValueList = new List<AttributeValue>{ idToCheck } } }
            ,{ "epoc_time", new Condition { ComparisonOperator = "GT", AttributeValueList = new List<AttributeValue>{ epoch } } }
         };

        QueryRequest queryRequest = new QueryRequest
        {
            TableName = "Simulations",
            IndexName = "defending_user_id-epoc_time-index",
            KeyConditions = keys,
            ScanIndexForward = false,
            Limit = 10
        };

        Client.QueryAsync(queryRequest, (result) =>
        {
            if (result.Exception == null)
            {
                uiController.SetDefenseBadge(result.Response.Items.Count);
            }
            else
            {
                uiController.SetDefenseBadge(0);
                gameController.mobileAnalyticsManager.EventErrorOccured("Sim Defense Count", "SL001", result.Exception.ToString());
            }
        });
    }


    /// <summary>
    /// Builds one DTO per entry in gameController.allStructures. Each entry needs both a
    /// StructureClass and a HealthScript component. Only x and z of the world position are kept,
    /// and build times are converted to UTC.
    /// </summary>
    List<StructureDynamoDTO> StructuresToDTO()
    {
        List<StructureDynamoDTO> listStructures = new List<StructureDynamoDTO>();
        for (int i = 0; i < gameController.allStructures.Length; i++)
        {
            StructureClass structureClass = gameController.allStructures[i].GetComponent<StructureClass>();
            listStructures.Add(new StructureDynamoDTO()
            {
                type = structureClass.structureType,
                level = structureClass.structureLevel,
                x_position = structureClass.gameObject.transform.position.x,
                z_position = structureClass.gameObject.transform.position.z,
                energy_in_storage = structureClass.energyInStorage,
                network = structureClass.network,
                health = structureClass.GetComponent<HealthScript>().currentHealth,
                upgradingTo = structureClass.upgradingTo,
                upgradeNotificationID = structureClass.upgradeNotificationID,
                buildCompletedTime = structureClass.buildCompletedTime.ToUniversalTime(),
                upgradingBot = structureClass.upgradingBot
            });
        }
        return listStructures;
    }

    /// <summary>
    /// Returns the dictionary's values in its enumeration order.
    /// </summary>
    public List<EnemiesUsedDTO> EnemiesToDTO()
    {
        List<EnemiesUsedDTO> enemiesUsedList = new List<EnemiesUsedDTO>();
        foreach (KeyValuePair<string, EnemiesUsedDTO> kvp in gameController.enemiesUsedDictionary)
        {
            enemiesUsedList.Add(kvp.Value);
        }
        return enemiesUsedList;
    }

    /// <summary>
    /// Encodes each sparq position as "x|z:", with a trailing colon after every entry. For example,
    /// sparqs at (1.5, 2) and (3, 4) give "1.5|2:3|4:".
    /// </summary>
    string SparqInstancesToString()
    {
        string sparqString = string.Empty;
        for (int i = 0; i < gameController.sparqInstances.Count; i++)
        {
            sparqString = sparqString + gameController.sparqInstances[i].transform.position.x + "|" + gameController.sparqInstances[i].transform.position.z + ":";
        }
        return sparqString;
    }

    /// <summary>
    /// Applies the loaded data set to the game in dependency order: enemy options, then purgo, then
    /// resources, then identity, settings and map. step records the last stage reached, so any
    /// exception shows up in the HS004 report.
    /// </summary>
    public void SetupPlayerInfo()
    {
        uiController.SetLoadingBar(0.7f);
        int step = 0;
        try
        {
            // Uses null, not empty, to detect absent keys. A new game requires both keys to be
            // missing.
            if (gridDataSet.Get("energy") == null && gridDataSet.Get("credits") == null)
            {
                newGame = true;
            }
            else
            {
                newGame = false;
            }

            // *** Set Panel Loading Bars
            step = 29;
            uiController.programSimulationManager.SetLoadPanelsActive();

            // *** Enemy Options
            step = 24;
            // Built from the data set, reading each enemy type's stored "level|queued|time|loaded"
            // string.
            gameController.enemyOptionManager = new EnemyOptionManager(gridDataSet);

            // *** Purgo Player data
            step = 30;
            uiController.programSimulationManager.SetLoadPanelBars();
            step = 1;
            // The default is a string of 14 zeros when nothing is stored.
            string upgradeData = string.IsNullOrEmpty(gridDataSet.Get("purgoUpgradeData")) ? "00000000000000" : gridDataSet.Get("purgoUpgradeData");
            step = 2;
            // Created before the cloak duration, builder bots, shop info and Zb recalculation
            // below, all of which read gameController.purgo.
            gameController.purgo = new PurgoClass(upgradeData, gameController);
            step = 34;
            gameController.purgo.InitBuilderBots(gridDataSet.Get("bBots"));

            // *** Purgo Player data
            step = 3;
            // Each resource is zeroed and then raised by the stored amount, with false as the
            // second argument. For example, stored credits "250" gives 0 and then
            // AdjustCredits(250, false).
            gameController.energy = 0;
            gameController.AdjustEnergy(System.Single.Parse((string.IsNullOrEmpty(gridDataSet.Get("energy")) ? "0" : gridDataSet.Get("energy"))), false);
            step = 4;
            gameController.credits = 0;
            gameController.AdjustCredits(System.Int32.Parse(string.IsNullOrEmpty(gridDataSet.Get("credits")) ? "0" : gridDataSet.Get("credits")), false);
            step = 5;
            gameController.sparqs = 0;
            gameController.AdjustSparqs(System.Int32.Parse(string.IsNullOrEmpty(gridDataSet.Get("sparqs")) ? "0" : gridDataSet.Get("sparqs")), false);
            step = 6;
            uiController.cloakManager.SetCloakedDuration(gameController.purgo.cloakDuration);
            step = 7;

            step = 8;
            gameController.LoadSparqInstances(string.IsNullOrEmpty(gridDataSet.Get("sparqInstances")) ? string.Empty : gridDataSet.Get("sparqInstances"), gridDataSet.Get("sparqInstanceLastCreatedOn"));
            step = 9;
            gameController.RecalculatePurgoZbs();

            step = 10;
            uiController.SetLoadingBar(0.75f);
            // With no stored id, a new one is hashed from the device id and the current UTC time.
            // It is written to the data set on the next CloudSyncPlayerInfo(true).
            hashId = string.IsNullOrEmpty(gridDataSet.Get("hashId")) ? SHA1Util.SHA1HashStringForUTF8String(SystemInfo.deviceUniqueIdentifier + System.DateTime.UtcNow.ToString()) : gridDataSet.Get("hashId");
            step = 31;
            uiController.mapUIManager.Init();
            step = 12;
            // The default alias is "PURGO-" plus characters 2–4 and 10–14 of hashId in upper case.
            // For example, "0123456789abcdef…" gives "PURGO-234ABCDE". hashId must have at least
            // 15 characters, or Substring throws and step 12 is reported.
            SetAlias(string.IsNullOrEmpty(gridDataSet.Get("alias")) ? "PURGO-" + hashId.Substring(2, 3).ToUpper() + hashId.Substring(10, 5).ToUpper() : gridDataSet.Get("alias"), false);

            step = 32;
            uiController.purgoUIManager.Init();
            step = 14;
            canViewReplays = string.IsNullOrEmpty(gridDataSet.Get("canViewReplays")) ? "false" : gridDataSet.Get("canViewReplays");

            step = 15;
            // Sound, music and notifications all default to on when no value is stored.
            AudioManager.instance.soundFx = (string.IsNullOrEmpty(gridDataSet.Get("soundFx")) ? "true" : gridDataSet.Get("soundFx")) == "true";
            step = 16;
            AudioManager.instance.music = (string.IsNullOrEmpty(gridDataSet.Get("music")) ? "true" : gridDataSet.Get("music")) == "true";
            step = 17;
            if (AudioManager.instance.music) { AudioManager.instance.PlayMusic(); }
            else { AudioManager.instance.StopMusic(); }

            step = 19;
            viewedLogDate = string.IsNullOrEmpty(gridDataSet.Get("lastViewedLog")) ? 1470000000 : System.Convert.ToInt64(gridDataSet.Get("lastViewedLog")); // 1470000000 ~ Aug 1 2016

            step = 20;
            // Registration below follows the loaded flag, so the device's state matches the stored
            // preference on every start.
            gameController.notificationManager.allowNotifications = (string.IsNullOrEmpty(gridDataSet.Get("allowNotifications")) ? "true" : gridDataSet.Get("allowNotifications")) == "true";
            step = 25;
            if (gameController.notificationManager.allowNotifications)
            {
                gameController.notificationManager.RegisterDevice();
            }
            else
            {
                gameController.notificationManager.Unregister();
            }
            uiController.SetLoadingBar(0.8f);
            step = 21;
            uiController.novisShopManager.SetPurgoUpgradeInfo();
            step = 22;
            uiController.settingsPanelManager.Init(false);
            step = 33;
            uiController.worldMapManager.SetUnlocked();
            step = 23;
            uiController.SetupGridUI(GetCurrentMap());
            step = 27;


            step = 28;
            uiController.SetLoadingBar(0.9f);
            // A new game, or map 01 progress that is absent, "00" or "01", starts the map 01
            // tutorial on a fresh empty playerGrid without requesting a grid from the server.
            if ((newGame) || gridDataSet.Get("level01") == null || gridDataSet.Get("level01") == "00" || gridDataSet.Get("level01") == "01")
            {
                step = 35;
                uiController.tutorialManager.InitTutorial("01", "00");
                step = 36;
                gameController.map.InitMap("01");
                step = 37;
                playerGrid = new GridsDynamoDTO();
                step = 38;
                uiController.SetInitializationGameObjectsActive(false);
            }
            else
            {
                try
                {
                    // With "02" unlocked but its progress at "00", map 01 is loaded instead of the
                    // stored current map.
                    if (GetUnlockedMap() == "02" && gridDataSet.Get("level02") == "00")
                    {
                        LoadMyGrid("01");
                    }
                    else
                    {
                        LoadMyGrid(GetCurrentMap());
                    }
                }
                catch
                {
                    Debug.LogError("Aw shiznit. Game Load failed");
                    gameController.infoText.text = "Game Failed to Load E9401";
                    uiController.modalPanelGenerator.ErrorExit("Uh oh...the game didn't load properly. Try again later!", "E9401");
                    gameController.mobileAnalyticsManager.EventErrorOccured("Uh oh...the game didn't load properly. Try again later!", "E9401", "NA");
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex);
            uiController.modalPanelGenerator.ErrorExit("Uh oh...the game didn't load properly. Try again later!" + "[" + step + "]", "HS004");
            gameController.mobileAnalyticsManager.EventErrorOccured("Uh oh...the game didn't load properly. Try again later!", "HS004", step + "||" + ex);
        }
    }

    public void SignIntoGooglePlayGames()
    {
    }
    public void SignOutGameCenter()
    {
    }

    public void ShowAchievements()
    {
    }


    /// <summary>
    /// Returns to the loading flow without reloading the scene. Data is cleared first, then the
    /// camera is recentred, then LoadDataSets builds a new data set.
    /// </summary>
    public void LogOut()
    {
        ResetData();
        HandleTouch.instance.CenterCamera();
        LoadDataSets();
    }

    /// <summary>
    /// Empties the existing data set object. LoadDataSets replaces it with a new instance
    /// afterwards when called through LogOut.
    /// </summary>
    public void ResetData()
    {
        isLoggedIn = false;
        gameController.ClearAllStructures();
        gridDataSet.CreateEmptyDataSet();
    }
}
