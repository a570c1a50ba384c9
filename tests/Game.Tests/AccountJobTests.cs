// Account and cloud job through the scene as the host builds it: create, log in, passwords, log out,
// device mismatch, come back, frenemies and settings. Each "device" is a data folder and a device id on one server.
using System;
using System.IO;
using System.Linq;
using GameHost;
using ThirdParty.Json.LitJson;
using UnityEngine;
using Xunit;

/// <summary>
/// Each device is a data folder under one temporary folder, and every device shares the same server
/// folder, so accounts and grids written after one Start are read after the next.
/// </summary>
public class AccountJobTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own empty folder and its own
	/// server files.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "account-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// The device id is read at construction, before any Start overwrites the static value, so
	/// Dispose can put it back.
	/// </summary>
	readonly string device = SystemInfo.deviceUniqueIdentifier;

	public void Dispose()
	{
		// Dispose undoes the static world and settings that Start changed. Only IOException is
		// swallowed, so a folder still in use is left behind.
		Engine.Reset();
		SystemInfo.deviceUniqueIdentifier = device;
		GameServer.Backend.path = null;
		try { Directory.Delete(dir, true); } catch (IOException) { }
	}

	GameController Start(string player, string deviceId = "device-A")
	{
		// Start simulates a launch: a fresh static world, the device id, the player's own data
		// folder and the shared server, then three seconds of game time. Calling it again with the
		// same player relaunches on that folder, and a new player name is a fresh install.
		Engine.Reset();
		SystemInfo.deviceUniqueIdentifier = deviceId;
		Engine.DataPath = Path.Combine(dir, player);
		GameServer.Backend.path = Path.Combine(dir, "server");
		SceneBuilder.Build();
		Program.Run(3f);
		return UnityEngine.Object.FindObjectOfType<GameController>();
	}

	static string Cmd(string line)
	{
		// The command must reply null, or report a click, a typing or a toggle state (" is on" / "
		// is off"). Otherwise the test fails, naming the command and its reply.
		string r = Program.Command(line);
		Assert.True(r == null || r.StartsWith("clicked") || r.StartsWith("typed") || r.Contains(" is o"), line + ": " + r);
		return r;
	}

	static void Register(string email, string password)
	{
		// Register closes the modal that follows registering with its second button, then waits
		// four seconds for the server round trip. Success is left for the caller to check.
		Cmd("click Settings Button"); Cmd("click Settings Panel/Register Button");
		Cmd("type Login Panel/Email Input " + email); Cmd("type Login Panel/Password Input " + password);
		Cmd("click Register Submit Button"); Cmd("click Modal Panel/Button2");
		Program.Run(4f);
	}

	static void Login(string email, string password)
	{
		Cmd("click Quick Login Button");
		Cmd("type Login Panel/Email Input " + email); Cmd("type Login Panel/Password Input " + password);
		Cmd("click Login Submit Button");
		Program.Run(2f);
	}

	/// <summary>
	/// Account reads the server's account file directly. Info has to parse a second time because
	/// playerInfo is stored as a JSON string inside the account.
	/// </summary>
	JsonData Account(string email) => JsonMapper.ToObject(File.ReadAllText(Path.Combine(dir, "server", "accounts.json")))[email];
	JsonData Info(string email) => JsonMapper.ToObject((string)Account(email)["playerInfo"]);
	static string Hash(string pw, string email) => SHA1Util.SHA512HashStringForUTF8String(pw + email);

	[Fact]
	public void CreateAccountHashesThePasswordWithTheEmailAndSyncs()
	{
		var gc = Start("a");
		Register("a@x.com", "secret1");
		Assert.True(gc.cloudServices.isLoggedIn);
		// The server keeps this hash, not the password.
		Assert.Equal(Hash("secret1", "a@x.com"), (string)Account("a@x.com")["loginHash"]);
		Assert.Equal(gc.cloudServices.GetAlias(), (string)Info("a@x.com")["alias"]);
		Cmd("click Settings Button");
		Assert.Equal("Logged in as a@x.com", gc.uiController.settingsPanelManager.loginText.text);
	}

	[Fact]
	public void LoginOnAFreshFolderBringsBackThePlayersData()
	{
		Start("a"); Register("a@x.com", "secret1");
		string alias = Info("a@x.com")["alias"].ToString();
		var gc = Start("b", "device-B");
		// Device B starts with its own new alias, and logging in brings back A's alias.
		Assert.NotEqual(alias, gc.cloudServices.GetAlias());
		Login("a@x.com", "wrong");
		Assert.Equal("Invalid email or password", gc.uiController.loginPanelManager.errorText.text);
		Assert.False(gc.cloudServices.isLoggedIn);
		// The email input still holds the address typed by Login, so only the password is typed
		// again.
		Cmd("type Login Panel/Password Input secret1"); Cmd("click Login Submit Button"); Program.Run(2f);
		Assert.True(gc.cloudServices.isLoggedIn);
		Assert.Equal(alias, gc.cloudServices.GetAlias());
		Assert.Equal("a@x.com", gc.cloudServices.gridDataSet.Get("loginEmail"));
	}

	[Fact]
	public void ChangeAndResetPassword()
	{
		Start("a"); Register("a@x.com", "secret1");
		Cmd("click Settings Button"); Cmd("click Settings Panel/Change Password Button");
		// Changing the password needs the current password in the first field and the new one in
		// the second.
		Cmd("type Login Panel/Password Input secret1"); Cmd("type Login Panel/New Password Input secret2");
		Cmd("click Change Password Submit Button"); Program.Run(1f);
		Assert.Equal(Hash("secret2", "a@x.com"), (string)Account("a@x.com")["loginHash"]);

		var gc = Start("b");
		Cmd("click Quick Login Button"); Cmd("type Login Panel/Email Input nobody@x.com"); Cmd("click Reset Password Button"); Program.Run(1f);
		Assert.StartsWith("Error resetting account password.", gc.uiController.loginPanelManager.errorText.text);
		Cmd("type Login Panel/Email Input a@x.com"); Cmd("click Reset Password Button"); Program.Run(1f);
		Assert.Equal("Reset instructions sent to a@x.com", gc.uiController.toolTipText.text);
		// The reset code is read from the mail file the server writes: GRID followed by six
		// capitals or digits.
		string code = System.Text.RegularExpressions.Regex.Match(File.ReadAllText(Path.Combine(dir, "server", "mail", "a@x.com.txt")), "GRID[A-Z0-9]{6}").Value;
		Login("a@x.com", code);
		var lp = gc.uiController.loginPanelManager;
		// Logging in with the code does not finish the login. The panel asks for a new password
		// instead.
		Assert.Equal("change-after-reset", lp.state);
		Assert.True(lp.newPasswordInput.gameObject.activeInHierarchy);
		Cmd("type Login Panel/Password Input secret3"); Cmd("type Login Panel/New Password Input secret3");
		Cmd("click Change Password Submit Button"); Program.Run(2f);
		Assert.Equal(Hash("secret3", "a@x.com"), (string)Account("a@x.com")["loginHash"]);
		Assert.True(gc.cloudServices.isLoggedIn);
	}

	[Fact]
	public void LogOutWipesTheDataAndAnotherDeviceIsRefused()
	{
		var gc = Start("a"); Register("a@x.com", "secret1");
		gc.AdjustSparqs(100, true);
		Cmd("click Settings Button"); Cmd("click Log Out Button"); Cmd("click Modal Panel/Button2"); Program.Run(1f);
		Assert.False(gc.cloudServices.isLoggedIn);
		Assert.Null(gc.cloudServices.gridDataSet.Get("loginEmail"));
		// Logging out also wipes local progress: sparqs go to zero and the tutorial restarts at
		// step 00.
		Assert.Equal(0, gc.sparqs);
		Assert.Equal("00", gc.uiController.tutorialManager.currentStep);

		gc = Start("b"); Register("b@x.com", "pw");
		// Device B now logs in to b's account from its own folder c.
		Start("c", "device-B"); Login("b@x.com", "pw"); // the account now lives on device B
		gc = Start("b");
		var lp = gc.uiController.loginPanelManager;
		// Relaunching folder b on device A forces a login instead of loading the data, and it
		// offers a new game.
		Assert.Equal("login-force", lp.state);
		Assert.Equal("device-mismatch", lp.errorText.text);
		Assert.True(lp.newGameButton.gameObject.activeInHierarchy);

		gc = Start("c", "device-B");
		// This logs in as device A directly on the server, behind the running game on device B.
		// The next sync, started by a settings toggle, is refused and logs B out.
		GameServer.Backend.Invoke("developerAuth", "{\"loginEmail\":\"b@x.com\",\"loginHash\":\"" + Hash("pw", "b@x.com") + "\",\"code\":\"\",\"deviceId\":\"device-A\"}");
		Cmd("click Settings Button"); Cmd("toggle Sound Toggle"); Program.Run(4f);
		Assert.StartsWith("Hmmm...were you just using a different device?", gc.uiController.modalPanelGenerator.modalPanel.questionText.text);
		Assert.Null(gc.cloudServices.gridDataSet.Get("loginEmail"));
	}

	[Fact]
	public void ComeBackRebuildsTheGridAddsEnergyMadeWhileAwayAndResumesTheTutorial()
	{
		var gc = Start("a");
		// A grid's user_id is the player's hashId followed by the map number 01.
		string id = gc.cloudServices.hashId + "01";
		gc.cloudServices.gridDataSet.Put("hashId", gc.cloudServices.hashId);
		gc.cloudServices.gridDataSet.Put("energy", "2850");
		gc.cloudServices.UpdateDialogInfo("level01", "06");
		string S(string type, float x) => "{\"type\":\"" + type + "\",\"level\":\"1\",\"x_position\":" + x + ",\"z_position\":1.5,\"energy_in_storage\":0,\"network\":1,\"health\":100}";
		// The grid's timestamp is one day old, so the relaunch must account for a day away.
		GameServer.Backend.Invoke("syncGrid", "{\"isSimulationGrid\":false,\"user_id\":\"" + id + "\",\"user_name\":\"me\",\"map\":\"01\",\"epoc_time\":0,\"cloak_duration\":6,\"cloaked_until\":\"2000-01-01T00:00:00Z\",\"timestamp\":\"" +
			DateTime.UtcNow.AddDays(-1).ToString("O") + "\",\"structures\":[" + S("solarField", -0.5f) + "," + S("connector", 1) + "," + S("battery", 2) + "]}");

		gc = Start("a");
		var structures = UnityEngine.Object.FindObjectsOfType<StructureClass>();
		Assert.Equal(new[] { "battery", "connector", "solarField" }, structures.Select(s => s.structureType).OrderBy(t => t));
		var battery = structures.Single(s => s.structureType == "battery");
		// The battery should hold one day of the solar field's output: its rate per second times
		// 86400 seconds, within 5% either way.
		double perDay = structures.Single(s => s.structureType == "solarField").energyGenerationRate * 86400;
		Assert.InRange(battery.energyInStorage, perDay * 0.95, perDay * 1.05);
		// Energy comes back as saved in the data set and is not raised by the time away.
		Assert.Equal(2850f, gc.energy);
		Assert.Equal("01", gc.uiController.tutorialManager.currentTutorial);
		Assert.Equal("06", gc.uiController.tutorialManager.currentStep);
	}

	[Fact]
	public void FrenemiesRequestAcceptClaimAndDetail()
	{
		Start("a"); Register("a@x.com", "pw");
		var gc = Start("b"); Register("b@x.com", "pw");
		string aliasB = gc.cloudServices.GetAlias();
		// The frenemy panel is opened by activating it rather than by a button, and one second
		// lets it load.
		gc.uiController.frenemyPanelManager.gameObject.SetActive(true); Program.Run(1f);
		Cmd("type Email Input Field nobody@x.com"); Cmd("click Send Request Button"); Program.Run(1f);
		Assert.Equal("Error sending frenemy request! Try again later!", gc.uiController.frenemyPanelManager.errorText.text);
		Cmd("type Email Input Field a@x.com"); Cmd("click Send Request Button"); Program.Run(1f);
		Assert.Contains("Frenemy Request Sent To a@x.com!", gc.uiController.frenemyPanelManager.errorText.text);

		gc = Start("a");
		var fp = gc.uiController.frenemyPanelManager;
		fp.gameObject.SetActive(true); Program.Run(1f);
		// An incoming request shows as a potential friend. Once accepted it shows as a new friend
		// until its reward is claimed.
		Assert.True(fp.frenemyDictionary["b@x.com"].isPotentialFriend);
		Cmd("click b@x.com/Frenemy Button"); Program.Run(1f);
		Assert.Equal(aliasB, fp.detailTitleText.text);
		Assert.StartsWith("Last Active", fp.detailLastActiveText.text);
		Cmd("click Accept Request Button"); Program.Run(1f);
		Assert.True(fp.frenemyDictionary["b@x.com"].isNewFriend);
		Cmd("click b@x.com/Frenemy Button"); Program.Run(1f);
		int sparqs = gc.sparqs;
		Cmd("click Claim Reward Button"); Program.Run(1f);
		Assert.Equal("Frenemy SPARQ Reward Claimed!", gc.uiController.modalPanelGenerator.modalPanel.questionText.text);
		Cmd("click Modal Panel/Button1"); Program.Run(1f);
		Assert.True(gc.sparqs > sparqs);
		Assert.False(fp.frenemyDictionary["b@x.com"].isNewFriend);
	}

	[Fact]
	public void SettingsAreKeptAndSyncedAliasChangesAndBugsAreReported()
	{
		var gc = Start("a"); Register("a@x.com", "pw");
		Cmd("click Settings Button");
		// Each toggle starts on, so one toggle turns it off.
		foreach (var t in new[] { "Neon", "Sound", "Music", "Notifications" }) Assert.EndsWith(" is off", Cmd("toggle " + t + " Toggle"));
		// Reopening the panel before the sync must still show the toggles off.
		Cmd("click Settings Panel/Close Button"); Cmd("click Settings Button"); // reopened before the sync
		Assert.False(gc.uiController.settingsPanelManager.neonToggle.isOn);
		Cmd("type Settings Panel/Alias Input Zed"); Program.Run(4f);
		var info = Info("a@x.com");
		Assert.Equal("Zed", (string)info["alias"]);
		// The server stores the settings as the string "false", under names other than the
		// toggles' (neon is stored as bloom).
		foreach (var k in new[] { "bloom", "soundFx", "music", "allowNotifications" }) Assert.Equal("false", (string)info[k]);

		// With the bug input still empty, the first press only shows a hint.
		Cmd("click Report Bug Button");
		Assert.Equal("Describe the bug, then tap Report Bug!", gc.uiController.toolTipText.text);
		Cmd("type Bug Report Input the map flickers"); Cmd("click Report Bug Button"); Program.Run(1f);
		// The report reaches the server log with its spaces encoded as '+'.
		Assert.Contains("the+map+flickers", File.ReadAllText(Path.Combine(dir, "server", "bugs.log")));
		Cmd("click Email Bug Button");
		Assert.StartsWith("mailto:", Application.OpenedUrls.Last());

		gc = Start("a");
		var sp = gc.uiController.settingsPanelManager;
		// After the relaunch every setting comes back off, and bloom is disabled on the camera.
		Assert.False(sp.neonToggle.isOn || sp.soundToggle.isOn || sp.musicToggle.isOn || sp.notificationsToggle.isOn);
		Assert.False(CameraManager.instance.fastBloom.enabled);
		Assert.Equal("Zed", gc.cloudServices.GetAlias());
	}

	[Fact]
	public void RegisterFormErrorsAndFieldsAfterOtherForms()
	{
		var gc = Start("a"); Register("a@x.com", "pw");
		// Registering an email that already exists fails from another folder and leaves the player
		// logged out.
		gc = Start("b"); Register("a@x.com", "pw");
		var lp = gc.uiController.loginPanelManager;
		Assert.False(gc.cloudServices.isLoggedIn);
		Assert.StartsWith("Error registering account.", lp.errorText.text);

		// Init switches the form directly. The change form hides the email field, and the Register
		// button brings it back without the new-password field.
		lp.Init("change");
		Assert.False(lp.emailInput.gameObject.activeInHierarchy);
		Cmd("click Login Panel/Register Button");
		Assert.True(lp.emailInput.gameObject.activeInHierarchy);
		Assert.False(lp.newPasswordInput.gameObject.activeInHierarchy);

		lp.Init("change-after-reset");
		Cmd("type Login Panel/Password Input one"); Cmd("type Login Panel/New Password Input two");
		Cmd("click Change Password Submit Button");
		Assert.Equal("Passwords must match!", lp.errorText.text);
		// The trailing space types an empty text. With the new field empty, the empty-field
		// message replaces the mismatch message.
		Cmd("type Login Panel/New Password Input "); Cmd("click Change Password Submit Button");
		Assert.Equal("Both Password fields required!", lp.errorText.text);
	}
}
