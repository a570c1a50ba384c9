/*
 * Sends the game's requests to named AWS Lambda functions and applies the replies to shared game
 * state. The requests cover sign-up, login, password reset and change, version checks, grid sync,
 * simulation-grid lookup, trivia, error and bug reports, frenemies and supply packs. One client is
 * built lazily from Cognito identity-pool credentials taken from the shared CloudServicesManager,
 * and every method uses it. Each method builds a JSON payload by string concatenation through
 * JsonEscape and invokes a function, usually with a qualifier. In the callback it decodes the
 * UTF-8 payload, mostly treats a present errorMessage as failure, and updates cloudServices, its
 * UI or caller-supplied delegates. Several methods retry by calling themselves with a higher try
 * count.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using System;
using System.Collections.Generic;
using System.Text;

using Amazon.Runtime;
using Amazon.CognitoIdentity;
using Amazon.Lambda;
using Amazon.Lambda.Model;

using ThirdParty.Json.LitJson;

/// <summary>
/// A MonoBehaviour, so it lives on a scene object. Its only state is the shared cloudServices
/// reference and the two lazily created AWS objects. Each public method fires one asynchronous
/// invoke and returns at once, and all results arrive in the callbacks.
/// </summary>
public class LambdaServices : MonoBehaviour {

	#region INIT AND PROPERTIES
	/// <summary>
	/// Must be assigned before the first Lambda call, because the credentials and client are built
	/// from its IdentityPoolId and _Region. Every callback also reaches the UI, the data set and
	/// the game controller through it.
	/// </summary>
	public CloudServicesManager cloudServices;
	/// <summary>
	/// Backing field for LambdaCredentials. It stays null until first use and is then kept for the
	/// component's lifetime.
	/// </summary>
	private AWSCredentials _lambdaCredentials;
	/// <summary>
	/// Backing field for LambdaClient. It is created once and reused by every invoke in this class.
	/// </summary>
	private IAmazonLambda _lambdaClient;
	/// <summary>
	/// Lazily creates Cognito identity credentials from the configured pool and region. Reading it
	/// before cloudServices is set would dereference null.
	/// </summary>
	private AWSCredentials LambdaCredentials {
		get {
			if (_lambdaCredentials == null)
			{
				// Only the first access constructs the credentials. Later reads return the same
				// instance, so identity state is shared by all calls.
				_lambdaCredentials = new CognitoAWSCredentials(cloudServices.IdentityPoolId, cloudServices._Region);
			}
			return _lambdaCredentials;
		}
	}
	/// <summary>
	/// Single entry point used by every method here. The first read builds the AmazonLambdaClient
	/// with the shared credentials and region, and later reads return that same client.
	/// </summary>
	public IAmazonLambda LambdaClient {
		get {
			if (_lambdaClient == null)
			{
				_lambdaClient = new AmazonLambdaClient(LambdaCredentials, cloudServices._Region);
			}
			return _lambdaClient;
		}
	}
	internal static string JsonEscape(string value) {
		if (string.IsNullOrEmpty(value)) { return string.Empty; }
		// Sized to the input length as a starting capacity. Escapes can only make the output
		// longer.
		StringBuilder sb = new StringBuilder(value.Length);
		foreach (char c in value) {
			switch (c) {
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				default:
					if (c < 0x20) { sb.Append("\\u").Append(((int)c).ToString("x4")); }
					else { sb.Append(c); }
					break;
			}
		}
		return sb.ToString();
	}
	#endregion

	#region SNS
	/// <summary>
	/// Asks the testLambdaToSNS function to push an "attacked" notification. arn_endpoint is split
	/// on ':' and only the first two pieces are used: index 0 is sent as method and index 1 as
	/// device. Example: "x:y" sends method "x" and device "y", and any pieces after a second colon
	/// are dropped.
	/// </summary>
	public void SendAttackedSNS(string arn_endpoint, string map, string attackerAlias, float energyCollected) {
		// Skips the send for null, empty or very short values (three characters or fewer) and logs
		// a warning instead. Values of four characters or more go ahead.
		if (!string.IsNullOrEmpty(arn_endpoint) && arn_endpoint.Length > 3) {
			this.eLog("Sending Attacked SNS "+DateTime.UtcNow.ToString("O"));
			char[] delimiters = { ':' };
			string[] arn_and_endpoint = arn_endpoint.Split(delimiters);
			// The subject and message text are built from the map name, the attacker alias and the
			// energy amount. The energy is rounded to a whole number by the F0 format, so 12.6 is
			// shown as "13".
			LambdaClient.InvokeAsync(new InvokeRequest()
			{
				FunctionName = "testLambdaToSNS",
				Payload = "{\"method\" : \""+JsonEscape(arn_and_endpoint[0])+"\",\"device\" : \""+JsonEscape(arn_and_endpoint[1])+"\",\"subject\" : \"MAP "+ JsonEscape(map) + " GRID ATTACKED\",\"message\" : \""+JsonEscape(attackerAlias)+" destroyed "+energyCollected.ToString("F0")+" energy!\"}",
				Qualifier = "production"
			}, (responseObject) =>
			{
				// Only a transport-level exception is checked. The reply payload is not inspected,
				// so a function-side error still logs as sent.
				if (responseObject.Exception == null) 
				{ 
					this.eInfo("Sent Attacked SNS "+DateTime.UtcNow.ToString("O"));
				}
				else 
				{ 
					Debug.LogError(responseObject.Exception.ToString()); 
				}
			});
		} else {
			this.eWarn("Not Sending Attacked SNS "+DateTime.UtcNow.ToString("O"));
		}
	}
	#endregion

	#region CHECK VERSION
	/// <summary>
	/// Asks checkVersionNumber whether Application.version is current. The optional tryCount gives
	/// at most one automatic retry: the default 1 retries as 2, and 2 stops. No qualifier is set,
	/// so the call goes to the function's default version.
	/// </summary>
	public void CheckVersion(int tryCount = 1) {
		this.eLog("Checking Version "+DateTime.UtcNow.ToString("O"));
		LambdaClient.InvokeAsync(new InvokeRequest()
		{
			FunctionName = "checkVersionNumber",
			Payload = "{\"os\" : \"android\",\"version\" : \""+Application.version+"\"}"
		}, (response) =>
		{			
			// A usable reply must have no exception, a response and a payload. Anything else goes
			// to the retry branch.
			if (response.Exception == null && response.Response != null && response.Response.Payload != null)
			{
				// Only the exact decoded text true counts as current. Any other payload, such as
				// false or a quoted "true", opens the update prompt with VersionUpdate(true).
				if ("true" != Encoding.UTF8.GetString(response.Response.Payload.ToArray())) {
					cloudServices.uiController.modalPanelGenerator.VersionUpdate(true);
				} else {
					this.eInfo("Checked Version OK "+DateTime.UtcNow.ToString("O"));
				}
			}
			else
			{
				// The first failure re-invokes with tryCount 2 and returns, so the second callback
				// decides. A second failure logs the response and calls VersionUpdate(false).
				if (tryCount < 2) { CheckVersion(tryCount+1); return; }
				Debug.LogError(response.Response);
				cloudServices.uiController.modalPanelGenerator.VersionUpdate(false);
			}
		});
	}
	#endregion

	#region CREATE ACCOUNT
	/// <summary>
	/// Registers an account through createAccount with the email, the hash and this device's
	/// identifier. On success it stores the credentials locally, marks the player logged in and
	/// schedules a full cloud sync.
	/// </summary>
	public void CreateAccount(String email, string hash) {
		this.eLog("Creating Account "+DateTime.UtcNow.ToString("O"));
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "createAccount",
			Payload = "{\"loginEmail\" : \""+JsonEscape(email)+"\",\"loginHash\" : \""+JsonEscape(hash)+"\",\"deviceId\" : \""+JsonEscape(SystemInfo.deviceUniqueIdentifier)+"\"}",
			Qualifier = "production"
		}, (response) =>
		{			
			// The loading panel is hidden first in every outcome. This assumes the caller showed
			// it before calling.
			LoadingPanelManager.instance.Hide();
			// Success is decided by a substring search for the errorMessage key in the raw
			// payload, not by parsing. Any reply text containing that quoted key counts as
			// failure.
			if (response.Exception == null && response.Response != null && response.Response.Payload != null && !Encoding.UTF8.GetString(response.Response.Payload.ToArray()).Contains("\"errorMessage\""))
			{
				this.eInfo("Create Account Complete "+DateTime.UtcNow.ToString("O"));
				cloudServices.uiController.LaunchToolTip("Account created, check your email to validate!");
				// These stored values are read back later as loginEmail and loginHash by the
				// frenemy calls, and are replaced by ChangePassword.
				cloudServices.gridDataSet.Put("loginEmail",email);
				cloudServices.gridDataSet.Put("loginHash",hash);
				cloudServices.isLoggedIn = true;
				cloudServices.uiController.loginPanelManager.gameObject.SetActive(false);
				cloudServices.uiController.settingsPanelManager.gameObject.SetActive(false);
				// Cloud sync is requested only after the login flag and stored credentials are
				// set.
				cloudServices.gameController.DelayCloudSyncAll();
			}
			else
			{
				Debug.LogError(response.Exception);
				Debug.LogError(response.Response);
				cloudServices.uiController.loginPanelManager.errorText.text = "Error registering account. Our servers may be down or the email address may already be registered.";
			}
		});
	}
	#endregion

	#region RESET PASSWORD
	/// <summary>
	/// Triggers resetPassword for an email and sends device identity details with it. Success shows
	/// a tooltip, and failure reopens the login panel in "login" mode with an error.
	/// </summary>
	public void ResetAccountPassword(String email) {
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "resetPassword",
			Payload = "{\"loginEmail\" : \""+JsonEscape(email)+"\",\"deviceId\" : \""+JsonEscape(SystemInfo.deviceUniqueIdentifier)+"\",\"deviceModel\" : \""+JsonEscape(SystemInfo.deviceModel)+"\",\"deviceType\" : \""+JsonEscape(SystemInfo.deviceType.ToString())+"\",\"deviceName\" : \""+JsonEscape(SystemInfo.deviceName)+"\"}",
			Qualifier = "production"
		}, (response) =>
		{			
			LoadingPanelManager.instance.Hide();
			if (response.Exception == null && response.Response != null && response.Response.Payload != null && !Encoding.UTF8.GetString(response.Response.Payload.ToArray()).Contains("\"errorMessage\""))
			{
				cloudServices.uiController.LaunchToolTip("Reset instructions sent to "+email);
				// While the title loading panel is visible, a BringToFront component is added to
				// the tooltip so the message is not hidden behind that panel.
				if (cloudServices.uiController.titleLoadingPanel.activeSelf) { cloudServices.uiController.toolTipPanel.gameObject.AddComponent<BringToFront>(); }
			}
			else
			{
				cloudServices.uiController.loginPanelManager.Init("login","Error resetting account password. Our servers may be down or the email address may be invalid.");
			}
		});
	}
	#endregion

	#region DEVELOPER AUTH
	/// <summary>
	/// Logs in through developerAuth. When manuallyEnteredInfo is true the payload is built from
	/// the given email, hash and reset code. Otherwise the locally stored data set is resent with
	/// the device id added. Success loads player info into the data set and then branches on flags
	/// in the reply. Errors reopen the login panel, in "login" mode for manual entry and
	/// "login-force" otherwise.
	/// </summary>
	public void DeveloperAuth(bool manuallyEnteredInfo, string enteredEmail = "", string resetCode = "", string enteredHash = "") {
		this.eLog("Developer Auth Started "+DateTime.UtcNow.ToString("O"));
		// The sync indicator is set to started before the call. Every outcome path in the callback
		// sets it to complete, na or error, except the reset-password branch.
		cloudServices.uiController.purgoUIManager.SetSyncingStatus("started");
		string payload = string.Empty;
		if (manuallyEnteredInfo) {
			payload = "{\"loginEmail\" : \""+JsonEscape(enteredEmail)+"\",\"loginHash\" : \""+JsonEscape(enteredHash)+"\",\"code\" : \""+JsonEscape(resetCode)+"\",\"deviceId\" : \""+JsonEscape(SystemInfo.deviceUniqueIdentifier)+"\"}";
		} else {
			// Turns the data set's JSON object into the payload by dropping its last character,
			// assumed to be the closing brace, and appending the device id. Example: {"a":"b"}
			// becomes {"a":"b","deviceId" : "D"} for device id D.
			payload = cloudServices.gridDataSet.ToJSONString();
			payload = payload.Remove(payload.Length - 1)+",\"deviceId\" : \""+JsonEscape(SystemInfo.deviceUniqueIdentifier)+"\"}";
		}
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "developerAuth",
			Payload = payload,
			Qualifier = "production1_0_4"
		}, (response) =>
		{			
			// Runs before any outcome check, so the loading bar advances to 0.6 even when the call
			// fails.
			cloudServices.uiController.SetLoadingBar(0.6f);
			LoadingPanelManager.instance.Hide();
			if (response.Exception == null && response.Response != null && response.Response.Payload != null)
			{
				string responseString = Encoding.UTF8.GetString(response.Response.Payload.ToArray());
				try {
					JsonData responseData = JsonMapper.ToObject(responseString);
					// A null errorMessage entry is treated as success. The player info is then
					// written into local data before any flag is examined.
					if (responseData["errorMessage"] == null) {
						this.eInfo("Developer Auth No Errors "+DateTime.UtcNow.ToString("O"));
						// Appending "" turns the JsonData into its text form, and that text is
						// handed to the data set to merge.
						cloudServices.gridDataSet.UpdateLocalDataFromJsonString(responseData["playerInfo"]+"");
						cloudServices.isLoggedIn = true;
						cloudServices.uiController.settingsPanelManager.UpdateLoginButtonsAndText();
						if (manuallyEnteredInfo) {
							// Writing a JsonData into a string this way gives a JSON boolean true
							// as "True", so these comparisons match a true flag. A reset login
							// opens the change-password screen and keeps the temporary password
							// the server returned.
							if ((responseData["justResetPassword"]+"") == "True") {
								cloudServices.uiController.loginPanelManager.Init("change-after-reset");
								cloudServices.uiController.loginPanelManager.tempResetPassword = responseData["tempPassword"]+"";
							} else if ((responseData["hasPlayerInfo"]+"") == "True") {
								cloudServices.uiController.purgoUIManager.SetSyncingStatus("complete");
								// Existing structures are cleared before LoadDataSets, so the
								// server's data replaces what is in the scene rather than merging
								// with it.
								cloudServices.gameController.ClearAllStructures();
								cloudServices.LoadDataSets();
							} else {
								cloudServices.uiController.purgoUIManager.SetSyncingStatus("na");
								Debug.Log("Not loading data sets because hasPlayerInfo="+responseData["hasPlayerInfo"]);
							}
						} else {
							// For automatic logins the stored data is already local, so only
							// SetupPlayerInfo runs, with no flag checks.
							cloudServices.uiController.purgoUIManager.SetSyncingStatus("complete");
							cloudServices.SetupPlayerInfo();
						}
					} else {
						cloudServices.uiController.purgoUIManager.SetSyncingStatus("error");
						// The server's errorMessage text is shown on the login panel as it is.
						cloudServices.uiController.loginPanelManager.Init(manuallyEnteredInfo ? "login" : "login-force",responseData["errorMessage"]+"");
					}
				} catch (Exception ex) {
					// A reply that cannot be parsed only marks the sync as error. The login panel
					// is not reopened on this path.
					cloudServices.uiController.purgoUIManager.SetSyncingStatus("error");
				}
			}
			else
			{
				cloudServices.uiController.purgoUIManager.SetSyncingStatus("error");
				cloudServices.uiController.loginPanelManager.Init(manuallyEnteredInfo ? "login" : "login-force","Error logging in. Our servers may be down or the email password combination is invalid.");
			}
		});
	}
	#endregion
	#region UPDATE PLAYER DYNAMO INFO
	/// <summary>
	/// Pushes the whole local data set to updatePlayerInfo. On success it applies a server-supplied
	/// alias and marks the sync complete. On a device-mismatch error it blocks the game and resets
	/// local data.
	/// </summary>
	public void UpdatePlayerDynamoInfo() {
		cloudServices.uiController.purgoUIManager.SetSyncingStatus("started");
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "updatePlayerInfo",
			Payload = cloudServices.gridDataSet.ToJSONString(),
			Qualifier = "production"
		}, (response) =>
		{			
			if (response.Exception == null && response.Response != null && response.Response.Payload != null)
			{
				string responseString = Encoding.UTF8.GetString(response.Response.Payload.ToArray());
				try {
					JsonData responseData = JsonMapper.ToObject(responseString);
					if (responseData["errorMessage"] == null) {
						this.eInfo("CloudSyncPlayerInfo Complete "+DateTime.UtcNow.ToString("O"));
						if (responseData["alias"] != null) {
							// The false argument is passed to SetAlias together with the server's
							// alias text.
							cloudServices.SetAlias(responseData["alias"]+"",false);
						}
						cloudServices.uiController.purgoUIManager.SetSyncingStatus("complete");
					} else {
						// device-mismatch means the account is in use elsewhere. The loading panel
						// is shown with no Hide on this path, a modal explains it, analytics logs
						// code DM001, and ResetData runs.
						if (responseData["errorMessage"]+"" == "device-mismatch") {
							cloudServices.uiController.purgoUIManager.SetSyncingStatus("error");
							LoadingPanelManager.instance.Show("Device Mismatch");
							cloudServices.uiController.modalPanelGenerator.GenericNoChoice("Hmmm...were you just using a different device? You can't be logged into 2 devices at the same time. If you think this message is in error, please close the app and try logging in again.");
							cloudServices.gameController.mobileAnalyticsManager.EventErrorOccured("Device Mismatch","DM001");
							cloudServices.ResetData();
						} else {
							cloudServices.uiController.purgoUIManager.SetSyncingStatus("error");
							// Any other server error is written into the login panel's error text,
							// even if that panel is not open.
							cloudServices.uiController.loginPanelManager.errorText.text = responseData["errorMessage"]+"";
						}
					}
				} catch (Exception ex) {
					cloudServices.uiController.purgoUIManager.SetSyncingStatus("error");
				}
			}
			else
			{
				cloudServices.uiController.purgoUIManager.SetSyncingStatus("error");
			}
		});
	}
	#endregion
	#region CHANGE PASSWORD
	/// <summary>
	/// Changes the stored password hash through changePassword. On success it saves newHash locally
	/// and either logs in again with it (reAuth) or saves the data set to disk. Device mismatch is
	/// handled like in UpdatePlayerDynamoInfo but logged as DM002.
	/// </summary>
	public void ChangePassword(String email, string hash, string newHash, bool reAuth) {
		this.eLog("Change Password Began "+DateTime.UtcNow.ToString("O"));
		// Shows a loading panel here. The callback hides it first, and the mismatch branch then
		// shows it again.
		LoadingPanelManager.instance.Show("Attempting to change password...");
		string payload = "{\"loginEmail\" : \""+JsonEscape(email)+"\",\"loginHashOld\" : \""+JsonEscape(hash)+"\",\"loginHashNew\" : \""+JsonEscape(newHash)+"\",\"deviceId\" : \""+JsonEscape(SystemInfo.deviceUniqueIdentifier)+"\"}";
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "changePassword",
			Payload = payload,
			Qualifier = "production"			
		}, (response) =>
		{			
			LoadingPanelManager.instance.Hide();
			if (response.Exception == null && response.Response != null && response.Response.Payload != null)
			{
				string responseString = Encoding.UTF8.GetString(response.Response.Payload.ToArray());
				try {
					JsonData responseData = JsonMapper.ToObject(responseString);
					if (responseData["errorMessage"] == null) {
						this.eInfo("**Change Password Successful "+DateTime.UtcNow.ToString("O"));
						// The new hash is stored before the optional re-login, so later calls that
						// read loginHash use the new value.
						cloudServices.gridDataSet.Put("loginHash",newHash);
						cloudServices.uiController.LaunchToolTip("Password changed succesfully!", 0, -125, 300, 75, -1);
						cloudServices.uiController.loginPanelManager.gameObject.SetActive(false);
						if (reAuth) {
							// Re-login goes through the manual path with an empty reset code and
							// the new hash. That path saves the data it gets from the server.
							DeveloperAuth(true,email,string.Empty,newHash);
						} else {
							cloudServices.gridDataSet.SaveDataLocally();
						}
					} else if (responseData["errorMessage"]+"" == "device-mismatch") {
						LoadingPanelManager.instance.Show("Device Mismatch");
						cloudServices.uiController.modalPanelGenerator.GenericNoChoice("Hmmm...were you just using a different device? You can't be logged into 2 devices at the same time. If you think this message is in error, please close the app and try logging in again.");
						cloudServices.gameController.mobileAnalyticsManager.EventErrorOccured("Device Mismatch","DM002");
						cloudServices.ResetData();
					} else {
						cloudServices.uiController.loginPanelManager.errorText.text = responseData["errorMessage"]+"";
					}
				} catch (Exception ex) {
					cloudServices.uiController.loginPanelManager.errorText.text = "Error changing password. Please try again later.";
				}
			}
			else
			{
				cloudServices.uiController.loginPanelManager.errorText.text = "Error changing password. Please try again later.";
			}
		});
	}
	#endregion





	#region GET POTENTIAL SIMULATION GRIDS
	/// <summary>
	/// Fills gameController.potentialSimulationGridIds with candidate grid ids for a map,
	/// optionally loads the next one, and reports through the two delegates. Retries continue while
	/// tryCount is below 2, so a start value of 0 allows two retries and 1 allows one. The network
	/// path calls successAction and errorAction without a null check, so callers that reach it must
	/// supply both.
	/// </summary>
	public void GetPotentialSimulationGrids(string map, bool andLoadNext, int tryCount, UnityAction successAction, UnityAction errorAction) {
		// Tutorial shortcut: on map "01" before level01 is marked complete, no call is made. Four
		// "tutorial1" ids are appended to the existing list, not replacing it, and only this path
		// checks successAction for null.
		if (cloudServices.GetCurrentMap() == "01" && cloudServices.gridDataSet.Get("level01") != "complete") {
			cloudServices.gameController.potentialSimulationGridIds.AddRange((new List<string>(){"tutorial1","tutorial1","tutorial1","tutorial1"}));
			if (andLoadNext) { cloudServices.LoadNextSimGrid(); }
			if (successAction != null) { successAction(); }
			return;
		}

		this.eLog("Getting Potential Sim Grids "+DateTime.UtcNow.ToString("O"));
		// An empty map falls back to the current map. The user_id field is hashId followed by the
		// map, for example "abc" and "02" give "abc02".
		if (string.IsNullOrEmpty(map)) { map = cloudServices.GetCurrentMap(); }
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "getPotentialSimulationGridList",
			Payload = "{\"map\" : \""+JsonEscape(map)+"\",\"user_id\" : \""+JsonEscape(cloudServices.hashId+map)+"\"}",
			Qualifier = "release_0-4-0"
		}, (response) =>
		{			
			if (response.Exception == null && response.Response != null && response.Response.Payload != null)
			{
				string responseString = Encoding.UTF8.GetString(response.Response.Payload.ToArray());
				// An empty or literal null reply is retried, with analytics code PSG001, while
				// tryCount is below 2. After that it is logged as PSG002 and errorAction runs.
				if (string.IsNullOrEmpty(responseString) || responseString == "null") { 
					if (tryCount < 2) { GetPotentialSimulationGrids(map,andLoadNext,++tryCount,successAction,errorAction); cloudServices.gameController.mobileAnalyticsManager.EventErrorOccured("NA","PSG001","JSON string `"+responseString+"` for potential grids list"); } 
					else { cloudServices.gameController.mobileAnalyticsManager.EventErrorOccured("NA","PSG002","JSON string `"+responseString+"` for potential grids list"); errorAction(); }
					return; 
				}
				// An empty JSON array is a valid answer with no grids. The list is replaced with
				// an empty one and errorAction runs without any retry.
				if (responseString == "[]") {
					cloudServices.gameController.potentialSimulationGridIds = new List<string>();
					errorAction();
					return;
				}
				try {
					// Replaces the list wholesale with the parsed ids. A null parse result becomes
					// an empty list, so later readers never see null from this path.
					cloudServices.gameController.potentialSimulationGridIds = JsonMapper.ToObject<List<string>>(responseString);
					if (cloudServices.gameController.potentialSimulationGridIds == null) {
						cloudServices.gameController.potentialSimulationGridIds = new List<string>();
					}
					this.eInfo("GetPotentialSimulationGrids Complete "+DateTime.UtcNow.ToString("O"));
					if (andLoadNext) { cloudServices.LoadNextSimGrid(); }
					successAction();
				} catch (Exception ex) { 
					// Parse failures retry like empty replies but use codes PSG003 and PSG004. The
					// exception text goes to analytics.
					if (tryCount < 2) { GetPotentialSimulationGrids(map,andLoadNext,++tryCount,successAction,errorAction); cloudServices.gameController.mobileAnalyticsManager.EventErrorOccured("NA","PSG003",ex.ToString()); }
					else { cloudServices.gameController.mobileAnalyticsManager.EventErrorOccured("NA","PSG004",ex.ToString());  errorAction(); }
				}
			}
			else
			{					
				// Transport failures follow the same retry rule, with codes PSG005 and PSG006.
				if (tryCount < 2) { GetPotentialSimulationGrids(map,andLoadNext,++tryCount,successAction,errorAction); cloudServices.gameController.mobileAnalyticsManager.EventErrorOccured("NA","PSG005",response.Exception.ToString()); }
				else { cloudServices.gameController.mobileAnalyticsManager.EventErrorOccured("NA","PSG006",response.Exception.ToString());  errorAction(); }
			}
		});
	}
	#endregion


	#region GET SIM GRID
	/// <summary>
	/// Tells getSimulationGrid to flag or unflag the current simulation grid as under attack,
	/// except for the tutorial grid, which never reaches the server. The grid's user id goes in the
	/// underAttack slot when attacked and the notUnderAttack slot otherwise. underReview is left
	/// null and so is sent as an empty string.
	/// </summary>
	public void SetSimGridUnderAttack(bool isUnderAttack) {
		if (cloudServices.simGrid.user_id != "tutorial1") {
			// The reply is not needed here, so success does nothing.
			UnityAction<string> successAction = delegate( string jsonString) {
			};
			UnityAction<string> errorAction = delegate (string responseString) {
				// Only errors with a real message are reported, as GSG010. Empty or literal null
				// text is dropped.
				if (!string.IsNullOrEmpty(responseString) && responseString != "null") { 
					cloudServices.gameController.mobileAnalyticsManager.EventErrorOccured("NA","GSG010",responseString);
				}
			};
			if (isUnderAttack) {
				GetSimulationGrid(null,null,cloudServices.simGrid.user_id,successAction,errorAction);
			} else {
				GetSimulationGrid(cloudServices.simGrid.user_id,null,null,successAction,errorAction);
			}
		}
	}
	/// <summary>
	/// Calls getSimulationGrid for the current player's map, identified as hashId plus the current
	/// map. It passes the three optional grid ids, where null becomes "". The raw reply text goes
	/// to successAction without checking errorMessage, so callers must inspect it themselves.
	/// </summary>
	public void GetSimulationGrid(string notUnderAttackId, string underReviewId, string underAttackId, UnityAction<string> successAction, UnityAction<string> errorAction) {
		this.eLog("Getting Sim Grid "+DateTime.UtcNow.ToString("O"));
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "getSimulationGrid",
			Payload = "{\"simulatingUserId\" : \""+JsonEscape(cloudServices.hashId+cloudServices.GetCurrentMap())+"\",\"notUnderAttack\" : \""+JsonEscape(notUnderAttackId)+"\",\"underReview\" : \""+JsonEscape(underReviewId)+"\",\"underAttack\" : \""+JsonEscape(underAttackId)+"\"}",
			Qualifier = "production"
		}, (response) =>
		{			
			if (response.Exception == null && response.Response != null && response.Response.Payload != null)
			{
				string responseString = Encoding.UTF8.GetString(response.Response.Payload.ToArray());
				this.eInfo("GetSimulationGrid Complete "+DateTime.UtcNow.ToString("O"));
				successAction(responseString);
			}
			else
			{
				// On failure the exception text is passed on. If there is no exception but the
				// response or payload is missing, Exception is null here.
				errorAction(response.Exception.ToString());
			}
		});
	}
	#endregion

	#region SYNC GRID
	/// <summary>
	/// Sends a grid to syncGrid. A simulation grid is pushed, a player grid is pushed, or on the
	/// player's first load only fetched (justGet). It clears cloudServices.isSyncingGrid when
	/// finished on most paths. Server errors and unparsable replies are retried while tryCount is
	/// below 1. Transport failures are retried while it is below 2. After that the scene is
	/// reloaded through FailRestartManager or an exit error is shown.
	/// </summary>
	public void SyncGrid(bool isSimulationGrid, bool isFirstLoad, int tryCount) {
		// The tutorial simulation grid is never synced. The busy flag is cleared so callers
		// waiting on it can continue.
		if (isSimulationGrid && cloudServices != null && cloudServices.simGrid != null && cloudServices.simGrid.user_id == "tutorial1") {
			cloudServices.isSyncingGrid = false;
			return;
		}
			
		string payload = "{\"isSimulationGrid\":";
		if (isSimulationGrid) {
			payload += "true,";
			// The grid JSON loses its first character, assumed to be the opening brace, so its
			// fields join the payload object. Example: {"user_id":"u"} gives
			// {"isSimulationGrid":true,"user_id":"u"}.
			payload += cloudServices.simGrid.GetJsonString().Remove(0,1);
		} else {
			payload += "false,";
			if (isFirstLoad) {
				// A first load sends only the owner id, hashId plus the current map, and the
				// server's reply becomes the player grid.
				payload += "\"justGet\":true,\"user_id\":\""+JsonEscape(cloudServices.hashId+cloudServices.GetCurrentMap())+"\"}";
			} else {
				payload += cloudServices.playerGrid.GetJsonString().Remove(0,1);
			}
		}

		this.eLog((isFirstLoad ? "Getting " : "Syncing ")+(isSimulationGrid ? "Sim" : "Player")+" Grid "+DateTime.UtcNow.ToShortTimeString());
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "syncGrid",
			Payload = payload,
			Qualifier = "release_0-7-0"
		}, (response) =>
		{			
			if (response.Exception == null && response.Response != null && response.Response.Payload != null)
			{
				string responseString = Encoding.UTF8.GetString(response.Response.Payload.ToArray());
				try {
					JsonData responseData = JsonMapper.ToObject(responseString);
					if (responseData["errorMessage"] == null) {
						cloudServices.isSyncingGrid = false;
						if (isSimulationGrid) {
							this.eInfo("Sim SyncGrid Complete "+DateTime.UtcNow.ToString("O"));
						} else {
							if (isFirstLoad) {
								// Only a first load replaces playerGrid, which is rebuilt from the
								// full reply text. Pushes keep the local grid.
								cloudServices.playerGrid = GridsDynamoDTO.JsonToGrid(responseString);
							}
							// Called for both fetches and pushes of the player grid, with
							// isFirstLoad passed through.
							cloudServices.OnMyGridSyncSuccess(isFirstLoad);
						}
					} else {
						// underAttack1 and underAttack2 only show a modal, and no retry is made.
						if (responseData["errorMessage"]+"" == "underAttack1") {
							cloudServices.uiController.modalPanelGenerator.GenericNoChoice("Uh oh...the enemy is plotting their attack! Lay low for now, and try logging back in later on.");
						} else if (responseData["errorMessage"]+"" == "underAttack2") {
							cloudServices.uiController.modalPanelGenerator.GenericNoChoice("Uh oh...our grid is under attack! Lay low for now, and try logging back in later on.");
						} else if (responseData["errorMessage"]+"" == "noGridFound") {
							// noGridFound is acted on only for the player grid, where
							// HandleNoGridFound takes over. For a simulation grid nothing happens.
							if (!isSimulationGrid) {
								cloudServices.isSyncingGrid = false;
								cloudServices.HandleNoGridFound();
							}
						} else {
							// Unknown server errors get one retry when starting from 0, logged as
							// SG001.
							if (tryCount < 1) { SyncGrid(isSimulationGrid,isFirstLoad,++tryCount); cloudServices.gameController.mobileAnalyticsManager.EventErrorOccured("NA","SG001",responseData["errorMessage"]+""); }
							else { 
								cloudServices.isSyncingGrid = false; 
								UnityAction successAction = delegate() { cloudServices.gameController.mobileAnalyticsManager.EventErrorOccured("NA - Restarted From Failure","SG002",responseData["errorMessage"]+"" + UnityEngine.StackTraceUtility.ExtractStackTrace()); };
								UnityAction failAction = delegate() { cloudServices.uiController.modalPanelGenerator.ErrorExit("Uh oh...the grid failed to sync!","SG002"); cloudServices.gameController.mobileAnalyticsManager.EventErrorOccured("NA","SG002",responseData["errorMessage"]+"" + UnityEngine.StackTraceUtility.ExtractStackTrace()); };
								// Reloads the scene. The success delegate logs SG002 as a
								// recovered failure, and the fail delegate shows an exit error and
								// logs SG002 with the stack trace.
								FailRestartManager.instance.ReloadSceneAfterFailure(successAction,failAction);
							}

						}
					}
				} catch (Exception ex) {
					// Unparsable replies follow the same retry-then-reload pattern under SG003 and
					// SG004. Here isSyncingGrid is cleared only inside the fail delegate.
					if (tryCount < 1) { SyncGrid(isSimulationGrid,isFirstLoad,++tryCount); cloudServices.gameController.mobileAnalyticsManager.EventErrorOccured("NA","SG003",ex.ToString()); }
					else { 
						UnityAction successAction = delegate() { cloudServices.gameController.mobileAnalyticsManager.EventErrorOccured("NA - Restarted From Failure","SG004",ex.ToString()); };
						UnityAction failAction = delegate() { cloudServices.isSyncingGrid = false; cloudServices.uiController.modalPanelGenerator.ErrorExit("Uh oh...the grid failed to sync!","SG004"); cloudServices.gameController.mobileAnalyticsManager.EventErrorOccured("NA","SG004",ex.ToString()); };
						FailRestartManager.instance.ReloadSceneAfterFailure(successAction,failAction);
					}
				}
			}
			else
			{
				// Transport failures allow up to two retries from 0 (SG005). After that, no reload
				// is tried: the flag is cleared and an exit error (SG006) is shown.
				if (tryCount < 2) { SyncGrid(isSimulationGrid,isFirstLoad,++tryCount); cloudServices.gameController.mobileAnalyticsManager.EventErrorOccured("NA","SG005",response.Exception.ToString()); }
				else { 
					cloudServices.isSyncingGrid = false; 
					cloudServices.uiController.modalPanelGenerator.ErrorExit("Uh oh...the grid failed to sync!","SG006"); 
					cloudServices.gameController.mobileAnalyticsManager.EventErrorOccured("NA","SG006",response.Exception.ToString()); 
				}
			}
		});
	}
	#endregion


	#region TRIVIAL
	/// <summary>
	/// Calls getTriviaQuestion with the last question id and whether it was answered correctly. The
	/// two bools are inserted as unquoted values. When returnNewQuestion is false the request is
	/// still sent but the reply is ignored.
	/// </summary>
	public void GetTriviaQuestion(bool returnNewQuestion, string lastQuestionId = null, bool answeredCorrectly = false) {
		this.eLog("Getting Trivia Question "+DateTime.UtcNow.ToString("O"));
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "getTriviaQuestion",
			Payload = "{\"os\" : \"android\",\"getNewQuestion\" : "+returnNewQuestion.ToLowerString()+",\"answeredCorrectly\" : "+answeredCorrectly.ToLowerString()+",\"lastQuestionId\" : \""+JsonEscape(lastQuestionId)+"\"}"
		}, (response) =>
		{			
			// Nothing happens in the callback unless a new question was asked for.
			if (!returnNewQuestion) { return; }
			if (response.Exception == null && response.Response != null && response.Response.Payload != null)
			{
				string responseString = Encoding.UTF8.GetString(response.Response.Payload.ToArray());
				try {
					JsonData responseData = JsonMapper.ToObject(responseString);
					// A reply with errorMessage, a failed call and a parse error all end silently
					// with no question loaded.
					if (responseData["errorMessage"] == null) {
						this.eInfo("Got Trivia Question "+DateTime.UtcNow.ToString("O"));
						// The same text is parsed a second time, now into a TriviaQuestion, which
						// is handed to the trivia UI.
						TriviaQuestion q = JsonMapper.ToObject<TriviaQuestion>(responseString);
						cloudServices.uiController.triviaManager.LoadQuestion(q);
					}
				} catch (Exception ex) {
				}
			}
		});
	}
	#endregion


	#region ERROR REPORTER
	public void RecordError(string message, string errorCode) {
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "errorRecorder",
			Payload = "{\"os\" : \"android\",\"alias\" : \""+JsonEscape(cloudServices.GetAlias())+"\",\"version\" : \""+JsonEscape(Application.version)+"\",\"deviceModel\" : \""+JsonEscape(SystemInfo.deviceModel)+"\",\"osDetail\" : \""+JsonEscape(SystemInfo.operatingSystem)+"\",\"version\" : \""+JsonEscape(Application.version)+"\",\"errorCode\" : \""+JsonEscape(errorCode)+"\",\"message\" : \""+WWW.EscapeURL(message)+"\"}"
		}, (response) =>
		{			
		});
	}
	#endregion


	#region BUG REPORTER
	/// <summary>
	/// Sends a bug report to bugReporter with player and device details, with the message
	/// URL-encoded. The thank-you tooltip appears for any payload received, without checking
	/// errorMessage.
	/// </summary>
	public void ReportBug(string message) {
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "bugReporter",
			Payload = "{\"os\" : \"android\",\"alias\" : \""+JsonEscape(cloudServices.GetAlias())+"\",\"version\" : \""+JsonEscape(Application.version)+"\",\"deviceModel\" : \""+JsonEscape(SystemInfo.deviceModel)+"\",\"osDetail\" : \""+JsonEscape(SystemInfo.operatingSystem)+"\",\"deviceName\" : \""+JsonEscape(SystemInfo.deviceName)+"\",\"message\" : \""+WWW.EscapeURL(message)+"\"}"
		}, (response) =>
		{			
			if (response.Exception == null && response.Response != null && response.Response.Payload != null)
			{
				cloudServices.uiController.LaunchToolTip("Thanks for reporting a bug! These reports will help us make the game better for you!", 0, 0, 335, 100, 4);
			}
		});
	}
	#endregion


	#region FRENEMY
	/// <summary>
	/// Sends a frenemy request for another email through frenemyRequest. It authenticates with the
	/// loginEmail and loginHash stored in the data set by login, sign-up or password change.
	/// Success clears the input and shows a blue confirmation, and failure shows an error in the
	/// same text field.
	/// </summary>
	public void NewFrenemyRequest(string potentialFrenemyEmail) {
		this.eLog("Sending Frenemy Request "+DateTime.UtcNow.ToString("O"));
		LoadingPanelManager.instance.Show("Sending Request...");
		string payload = "{\"loginEmail\" : \""+JsonEscape(cloudServices.gridDataSet.Get("loginEmail"))+"\",\"loginHash\" : \""+JsonEscape(cloudServices.gridDataSet.Get("loginHash"))+"\",\"deviceId\" : \""+JsonEscape(SystemInfo.deviceUniqueIdentifier)+"\",\"potentialFrenemyEmail\" : \""+JsonEscape(potentialFrenemyEmail)+"\"}";
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "frenemyRequest",
			Payload = payload,
			Qualifier = "production"
		}, (response) =>
		{			
			LoadingPanelManager.instance.Hide();
			// Success uses the same raw substring test for the errorMessage key as CreateAccount.
			if (response.Exception == null && response.Response != null && response.Response.Payload != null && !Encoding.UTF8.GetString(response.Response.Payload.ToArray()).Contains("\"errorMessage\""))
			{
				this.eInfo("Frenemy Request Sent "+DateTime.UtcNow.ToString("O"));
				cloudServices.uiController.frenemyPanelManager.emailInputField.text = string.Empty;
				cloudServices.uiController.frenemyPanelManager.errorText.text = ColorPalette.SetTextBlue("Frenemy Request Sent To "+potentialFrenemyEmail+"!");
			}
			else
			{
				cloudServices.uiController.frenemyPanelManager.errorText.text = "Error sending frenemy request! Try again later!";
			}
		});
	}
	/// <summary>
	/// Accepts a pending frenemy request with the stored credentials. Success rebuilds the frenemy
	/// panel, and failure shows a confirm modal.
	/// </summary>
	public void AcceptFrenemyRequest(string potentialFrenemyEmail) {
		this.eLog("Accepting Frenemy Request "+DateTime.UtcNow.ToString("O"));
		LoadingPanelManager.instance.Show("Accepting Request...");
		string payload = "{\"loginEmail\" : \""+JsonEscape(cloudServices.gridDataSet.Get("loginEmail"))+"\",\"loginHash\" : \""+JsonEscape(cloudServices.gridDataSet.Get("loginHash"))+"\",\"deviceId\" : \""+JsonEscape(SystemInfo.deviceUniqueIdentifier)+"\",\"potentialFrenemyEmail\" : \""+JsonEscape(potentialFrenemyEmail)+"\"}";
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "acceptFrenemyRequest",
			Payload = payload,
			Qualifier = "productionBonus1000"
		}, (response) =>
		{			
			LoadingPanelManager.instance.Hide();
			if (response.Exception == null && response.Response != null && response.Response.Payload != null && !Encoding.UTF8.GetString(response.Response.Payload.ToArray()).Contains("\"errorMessage\""))
			{
				this.eInfo("Frenemy Request Accepted "+DateTime.UtcNow.ToString("O"));
				cloudServices.uiController.frenemyPanelManager.InitPanel();
			}
			else
			{
				cloudServices.gameController.uiController.modalPanelGenerator.GenericConfirm("Whoops, there was an error accepting the frenemy request...Try again later!");
			}
		});
	}
	/// <summary>
	/// Claims the reward for a new frenemy. Any received payload refreshes the frenemy panel, and
	/// the SPARQ amount in the reply is then shown in a reward modal.
	/// </summary>
	public void ClaimNewFrenemyReward(string potentialFrenemyEmail) {
		this.eLog("Claiming Frenemy Reward "+DateTime.UtcNow.ToString("O"));
		LoadingPanelManager.instance.Show("Claiming Reward...");
		string payload = "{\"loginEmail\" : \""+JsonEscape(cloudServices.gridDataSet.Get("loginEmail"))+"\",\"loginHash\" : \""+JsonEscape(cloudServices.gridDataSet.Get("loginHash"))+"\",\"deviceId\" : \""+JsonEscape(SystemInfo.deviceUniqueIdentifier)+"\",\"potentialFrenemyEmail\" : \""+JsonEscape(potentialFrenemyEmail)+"\"}";
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "claimNewFrenemyReward",
			Payload = payload,
			Qualifier = "production"
		}, (response) =>
		{			
			LoadingPanelManager.instance.Hide();
			if (response.Exception == null && response.Response != null && response.Response.Payload != null)
			{
				string responseString = Encoding.UTF8.GetString(response.Response.Payload.ToArray());
				// The panel is refreshed before the reply is parsed, so it updates even when the
				// claim reports an error.
				cloudServices.uiController.frenemyPanelManager.InitPanel();
				try {
					JsonData responseData = JsonMapper.ToObject(responseString);
					if (responseData["errorMessage"] == null) {
						this.eInfo("Claimed Frenemy Reward "+DateTime.UtcNow.ToString("O"));
						// A missing or non-integer sparqs value is replaced with 5. Example: a
						// reply without sparqs shows a reward of 5.
						if (responseData["sparqs"] == null || !responseData["sparqs"].IsInt) { responseData["sparqs"] = 5; }
						// int.Parse reads the value's text form, which after the line above is
						// always an integer.
						cloudServices.gameController.uiController.modalPanelGenerator.ConfirmSparqReward("Frenemy SPARQ Reward Claimed!",int.Parse(responseData["sparqs"]+""));
					} else {
						cloudServices.gameController.uiController.modalPanelGenerator.GenericConfirm("Whoops, there was an error claiming the sparq reward...Try again later!");
					}
				} catch (Exception ex) {
					cloudServices.gameController.uiController.modalPanelGenerator.GenericConfirm("Whoops, there was an error claiming the sparq reward...Try again later!");
				}
			}
			else
			{
				cloudServices.gameController.uiController.modalPanelGenerator.GenericConfirm("Whoops, there was an error claiming the sparq reward...Try again later!");
			}
		});
	}
	/// <summary>
	/// Fetches the frenemy list with the stored credentials and passes the raw JSON array text to
	/// the panel. Every non-array outcome, whether empty, literal null, [], an error object, a
	/// parse failure or a transport failure, shows "No Frenemies Found".
	/// </summary>
	public void GetFrenemies() {
		this.eLog("Getting Frenemies "+DateTime.UtcNow.ToString("O"));
		string payload = "{\"loginEmail\" : \""+JsonEscape(cloudServices.gridDataSet.Get("loginEmail"))+"\",\"loginHash\" : \""+JsonEscape(cloudServices.gridDataSet.Get("loginHash"))+"\",\"deviceId\" : \""+JsonEscape(SystemInfo.deviceUniqueIdentifier)+"\"}";
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "getFrenemies",
			Payload = payload,
			Qualifier = "production"
		}, (response) =>
		{			
			// Hide is called here although this method does not call Show, so it closes whatever
			// loading panel the caller opened.
			LoadingPanelManager.instance.Hide();
			if (response.Exception == null && response.Response != null && response.Response.Payload != null)
			{
				string responseString = Encoding.UTF8.GetString(response.Response.Payload.ToArray());
				if (string.IsNullOrEmpty(responseString) || responseString == "null") { 
					cloudServices.uiController.frenemyPanelManager.loadingFrenemiesText.text = "No Frenemies Found";
					return; 
				}
				if (responseString == "[]") {
					cloudServices.uiController.frenemyPanelManager.loadingFrenemiesText.text = "No Frenemies Found";
					return;
				}
				try {
					var responseData = JsonMapper.ToObject(responseString);
					// Only a JSON array is treated as a list. An errorMessage object is not an
					// array and falls to the "not found" text.
					if (responseData.IsArray) {
						this.eInfo("Got Frenemies "+DateTime.UtcNow.ToString("O"));
						cloudServices.uiController.frenemyPanelManager.LoadFrenemies(responseString);
					} else {
						cloudServices.uiController.frenemyPanelManager.loadingFrenemiesText.text = "No Frenemies Found";
					}
				} catch (Exception ex) {
					cloudServices.uiController.frenemyPanelManager.loadingFrenemiesText.text = "No Frenemies Found";
				}
			}
			else
			{
				cloudServices.uiController.frenemyPanelManager.loadingFrenemiesText.text = "No Frenemies Found";
			}
		});
	}






	/// <summary>
	/// Fetches one frenemy's detail and passes the parsed JsonData, together with the requested
	/// email, to the panel. Empty, literal null, error, unparsable or failed replies all show the
	/// unknown-detail state.
	/// </summary>
	public void GetFrenemyDetail(string frenemyEmail) {
		this.eLog("Getting Frenemy Detail "+DateTime.UtcNow.ToString("O"));
		string payload = "{\"loginEmail\" : \""+JsonEscape(cloudServices.gridDataSet.Get("loginEmail"))+"\",\"loginHash\" : \""+JsonEscape(cloudServices.gridDataSet.Get("loginHash"))+"\",\"deviceId\" : \""+JsonEscape(SystemInfo.deviceUniqueIdentifier)+"\",\"frenemyEmail\" : \""+JsonEscape(frenemyEmail)+"\"}";
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "getFrenemyDetail",
			Payload = payload,
			Qualifier = "production"
		}, (response) =>
		{			
			if (response.Exception == null && response.Response != null && response.Response.Payload != null)
			{
				string responseString = Encoding.UTF8.GetString(response.Response.Payload.ToArray());
				if (string.IsNullOrEmpty(responseString) || responseString == "null") { 
					cloudServices.uiController.frenemyPanelManager.UnknownFrenemyDetail();
					return; 
				}
				try {
					var responseData = JsonMapper.ToObject(responseString);
					if (responseData["errorMessage"] == null) {
						this.eInfo("Got Frenemy Detail "+DateTime.UtcNow.ToString("O"));
						cloudServices.uiController.frenemyPanelManager.LoadFrenemyDetail(frenemyEmail,responseData);
					} else {
						cloudServices.uiController.frenemyPanelManager.UnknownFrenemyDetail();
					}
				} catch (Exception ex) {
					cloudServices.uiController.frenemyPanelManager.UnknownFrenemyDetail();
				}
			}
			else
			{
				cloudServices.uiController.frenemyPanelManager.UnknownFrenemyDetail();
			}
		});
	}


	/// <summary>
	/// Asks checkGridStatus about a frenemy's grid on a map. Parsed data with no errorMessage goes
	/// to successAction. The server error nogrid becomes "Grid Does Not Exist", and every other
	/// failure becomes "Grid Unavailable".
	/// </summary>
	public void CheckGridStatus(string frenemyEmail, string map, UnityAction<JsonData> successAction, UnityAction<string> errorAction) {
		this.eLog("Checking Grid Status "+DateTime.UtcNow.ToString("O"));
		string payload = "{\"loginEmail\" : \""+JsonEscape(cloudServices.gridDataSet.Get("loginEmail"))+"\",\"loginHash\" : \""+JsonEscape(cloudServices.gridDataSet.Get("loginHash"))+"\",\"deviceId\" : \""+JsonEscape(SystemInfo.deviceUniqueIdentifier)+"\",\"map\" : \""+JsonEscape(map)+"\",\"frenemyEmail\" : \""+JsonEscape(frenemyEmail)+"\"}";
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "checkGridStatus",
			Payload = payload,
			Qualifier = "production"
		}, (response) =>
		{			
			if (response.Exception == null && response.Response != null && response.Response.Payload != null)
			{
				string responseString = Encoding.UTF8.GetString(response.Response.Payload.ToArray());
				this.eLog("Checked Grid Status "+DateTime.UtcNow.ToString("O"));
				try {
					var responseData = JsonMapper.ToObject(responseString);
					if (responseData["errorMessage"] == null) {
						successAction(responseData);
					} else {
						if (responseData["errorMessage"]+"" == "nogrid") {
							errorAction("Grid Does Not Exist");
						} else {
							errorAction("Grid Unavailable");
						}
					}
				} catch (Exception ex) {
					errorAction("Grid Unavailable");
				}
			}
			else
			{
				errorAction("Grid Unavailable");
			}
		});
	}
	#endregion
	#region SUPPLY PACKS	
	/// <summary>
	/// Fetches the supply pack types with an empty JSON object as payload. On success the raw reply
	/// text goes to successAction, and any failure, including a reply containing errorMessage,
	/// calls errorAction with "Lambda Exception".
	/// </summary>
	public void GetSupplyPacks(UnityAction<string> successAction, UnityAction<string> errorAction) {
		this.eLog("Getting Supply Packs "+DateTime.UtcNow.ToString("O"));
		string payload = "{}";
		LambdaClient.InvokeAsync(new InvokeRequest() 
		{
			FunctionName = "getSupplyPackTypes",
			Payload = payload,
			Qualifier = "production"
		}, (response) =>
		{			
			// The payload is decoded once for this substring test and again on the next line for
			// the success value.
			if (response.Exception == null && response.Response != null && response.Response.Payload != null && !Encoding.UTF8.GetString(response.Response.Payload.ToArray()).Contains("\"errorMessage\""))
			{
				string responseString = Encoding.UTF8.GetString(response.Response.Payload.ToArray());
				this.eInfo("Got Supply Packs "+DateTime.UtcNow.ToString("O"));
				successAction(responseString);
			}
			else
			{
				errorAction("Lambda Exception");
			}
		});
	}
	#endregion
}
