using UnityEngine;
using UnityEngine.UI;

public class SettingsPanelManager : MonoBehaviour {

	[AlertIfNull]
	public UIController uiController;

	[AlertIfNull]
	public Toggle neonToggle, soundToggle, musicToggle, notificationsToggle;

	[AlertIfNull]
	public InputField aliasInput, bugReportInput;

	[AlertIfNull]
	public Button reportBugButton, loginButton, registerButton, changePasswordButton, logOutButton;

	[AlertIfNull]
	public Text loginText;

	bool settingToggles;

	void Awake(){
		neonToggle.onValueChanged.AddListener ((isOn) => { if(!settingToggles) CloudServices ().ToggleBloomAndSync (isOn); });
		soundToggle.onValueChanged.AddListener ((isOn) => { if(!settingToggles) CloudServices ().ToggleSoundFxAndSync (isOn); });
		musicToggle.onValueChanged.AddListener ((isOn) => { if(!settingToggles) CloudServices ().ToggleMusicAndSync (isOn); });
		notificationsToggle.onValueChanged.AddListener ((isOn) => { if(!settingToggles) CloudServices ().ToggleNotificationsAndSync (isOn); });
		aliasInput.onEndEdit.AddListener ((alias) => {
			if(!CloudServices ().SetAlias (alias)){
				aliasInput.text = CloudServices ().GetAlias ();
			}
		});
		reportBugButton.onClick.AddListener (ReportBug);
		loginButton.onClick.AddListener (() => { uiController.loginPanelManager.Init ("login"); });
		registerButton.onClick.AddListener (() => { uiController.loginPanelManager.Init ("register"); });
		changePasswordButton.onClick.AddListener (() => { uiController.loginPanelManager.Init ("change"); });
		logOutButton.onClick.AddListener (() => {
			uiController.modalPanelGenerator.GenericAction ("Log out? This device's progress is cleared and a new game starts.", () => {
				gameObject.SetActive (false);
				CloudServices ().LogOut ();
			});
		});
	}

	CloudServicesManager CloudServices(){
		return uiController.gameController.cloudServices;
	}

	//shows the live settings (the stored bloom on the load); shows the panel when asked (awake either way, so its buttons work)
	public void Init(bool show){
		gameObject.SetActive (true);
		settingToggles = true;
		if(!show){
			neonToggle.isOn = CloudServices ().gridDataSet.Get ("bloom") != "false";
		}
		soundToggle.isOn = AudioManager.instance.soundFx;
		musicToggle.isOn = AudioManager.instance.music;
		notificationsToggle.isOn = uiController.gameController.notificationManager.allowNotifications;
		settingToggles = false;
		if(CameraManager.instance != null){
			CameraManager.instance.fastBloom.enabled = neonToggle.isOn;
		}
		aliasInput.text = CloudServices ().GetAlias ();
		UpdateLoginButtonsAndText ();
		gameObject.SetActive (show);
	}

	public void UpdateLoginButtonsAndText(){
		bool loggedIn = CloudServices ().isLoggedIn;
		loginText.text = loggedIn ? "Logged in as " + CloudServices ().gridDataSet.Get ("loginEmail") : "Not logged in. Create an account to save your progress!";
		loginButton.gameObject.SetActive (!loggedIn);
		registerButton.gameObject.SetActive (!loggedIn);
		changePasswordButton.gameObject.SetActive (loggedIn);
		logOutButton.gameObject.SetActive (loggedIn);
	}

	public void ReportBug(){
		if(string.IsNullOrEmpty (bugReportInput.text)){
			gameObject.SetActive (true);
			uiController.LaunchToolTip ("Describe the bug, then tap Report Bug!", 0f, 0f, 250f, 75f, 3f);
			return;
		}
		CloudServices ().lambdaServices.ReportBug (bugReportInput.text);
		bugReportInput.text = string.Empty;
	}
}
