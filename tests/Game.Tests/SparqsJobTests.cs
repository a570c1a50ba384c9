// Job "SPARQs and shops" through the scene the host builds: More SPARQs options and cooldowns, Purgo upgrades, supply packs.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using GameHost;
using UnityEngine;
using UnityEngine.Purchasing;
using VoxelBusters.NativePlugins;
using Xunit;

public class SparqsJobTests : SceneTests
{
	/// <summary>
	/// The default store, kept so Dispose can put it back after a test swaps in PaidStore.
	/// </summary>
	static readonly IStore unpaid = StandardPurchasingModule.store;
	MoreSparqsManager msm => ui.moreSparqsManager;
	GridDataSet ds => gc.cloudServices.gridDataSet;

	public override void Dispose()
	{
		base.Dispose();
		// NPBinding and the purchasing store are static and would carry over into the next test,
		// so they are reset here.
		NPBinding.CameraImage = null;
		NPBinding.UserCancelsPick = false;
		StandardPurchasingModule.store = unpaid;
	}

	protected override void Start()
	{
		SceneBuilder.VisionUrl = GameStubs.GoogleVisionStandIn.Start();
		base.Start();
	}

	// A player past tutorial 01 comes back; with an email, logged in to an account that has bob@x.com as frenemy.
	void Veteran(int energy = 10000, int credits = 5000, int sparqs = 500, string email = null)
	{
		// The first start creates the hashId and the data set that the saved state below is
		// written into.
		Start();
		var grid = new GridsDynamoDTO { user_id = gc.cloudServices.hashId + "01", user_name = "P", map = "01", cloaked_until = DateTime.UtcNow.AddDays(-1),
			timestamp = DateTime.UtcNow, structures = new System.Collections.Generic.List<StructureDynamoDTO>() };
		// Remove(0, 1) drops the grid JSON's opening brace, so isSimulationGrid becomes the first
		// field of the same object.
		GameServer.Backend.Invoke("syncGrid", "{\"isSimulationGrid\":false," + grid.GetJsonString().Remove(0, 1));
		ds.Put("hashId", gc.cloudServices.hashId); ds.Put("level01", "complete"); ds.Put("energy", energy.ToString()); ds.Put("credits", credits.ToString()); ds.Put("sparqs", sparqs.ToString());
		if (email != null)
		{
			// Acc leaves the object open; callers add fields and the closing brace.
			string Acc(string e) => "{\"loginEmail\":\"" + e + "\",\"loginHash\":\"h" + e + "\",\"deviceId\":\"" + SystemInfo.deviceUniqueIdentifier + "\"";
			GameServer.Backend.Invoke("createAccount", Acc("bob@x.com") + "}");
			GameServer.Backend.Invoke("createAccount", Acc(email) + "}");
			// bob sends a frenemy request and the new account accepts it, so the two are
			// frenemies.
			GameServer.Backend.Invoke("frenemyRequest", Acc("bob@x.com") + ",\"potentialFrenemyEmail\":\"" + email + "\"}");
			GameServer.Backend.Invoke("acceptFrenemyRequest", Acc(email) + ",\"potentialFrenemyEmail\":\"bob@x.com\"}");
			ds.Put("loginEmail", email); ds.Put("loginHash", "h" + email);
		}
		ds.SaveDataLocally();
		// The second start loads the saved values as a returning player would.
		Start();
		Assert.Equal(sparqs, gc.sparqs);
		Assert.False(ModalUp);
	}

	/// <summary>
	/// Program.Command returns text; clicks that reach a button answer starting with "clicked".
	/// </summary>
	static string C(string command) => Program.Command(command);

	/// <summary>
	/// Opens the SPARQs panel and then one option by its path.
	/// </summary>
	void Open(string option) { C("click SPARQs Button"); Assert.StartsWith("clicked", C("click " + option + "/Option Button")); }

	bool ModalUp => ui.modalPanelGenerator.modalPanel.gameObject.activeSelf;
	string ModalText => ui.modalPanelGenerator.modalPanel.questionText.text;

	// The camera "takes" a photo described by text; frames run with short sleeps until the Vision stand-in answered.
	void Photo(string description)
	{
		string file = Path.Combine(dir, "photo.txt");
		File.WriteAllText(file, description);
		NPBinding.CameraImage = file;
		Assert.StartsWith("clicked", C("click Option Action Button"));
		// Up to 300 frames, 10 ms apart (about three seconds), until the result modal appears.
		for (int i = 0; i < 300 && !ModalUp; i++) { Thread.Sleep(10); Engine.Frame(); }
		Assert.True(ModalUp);
		Assert.False(LoadingPanelManager.instance.gameObject.activeSelf);
	}

	/// <summary>
	/// Reads a saved timestamp from the data set as UTC.
	/// </summary>
	DateTime Saved(string key) => DateTime.Parse(ds.Get(key)).ToUniversalTime();

	[Fact]
	public void RewardedAdPaysAndStartsItsCooldown()
	{
		Veteran();
		Open("unityAds");
		C("click Option Action Button");
		// 500 + 15 for the ad.
		Assert.Equal(515, gc.sparqs);
		Assert.True((DateTime.UtcNow - Saved("lastViewedAd")).TotalMinutes < 1);
		Assert.False(msm.optionActionButton.gameObject.activeSelf);
		Assert.True(msm.rechargeButton.gameObject.activeSelf);
		// One hour of cooldown, minus the seconds already gone, reads 59m.
		Assert.StartsWith("Watch another in 59m", msm.optionTimeEnabledText.text);
		Assert.StartsWith("clicked", C("click trivia/Option Button")); // the hidden action button's label is still set
		Assert.Equal("Start", msm.optionActionButton.GetComponentInChildren<UnityEngine.UI.Text>(true).text);
	}

	[Fact]
	public void TriviaQuestionFromTheBackEndPaysARightAnswerOnly()
	{
		Veteran();
		Open("trivia");
		C("click Option Action Button");
		var tm = ui.triviaManager;
		Assert.True(tm.gameObject.activeSelf);
		Assert.False(LoadingPanelManager.instance.gameObject.activeSelf);
		Assert.StartsWith("Play again in", msm.optionTimeEnabledText.text);
		string first = tm.question.question;
		// Answers are clicked 1-based while correctAnswer is an index, hence the + 1.
		C("click Answer " + (tm.question.correctAnswer + 1));
		Assert.StartsWith("Correct! 15 SPARQs", ModalText);
		C("click Modal Panel/Button1");
		Assert.Equal(515, gc.sparqs);
		Assert.NotEqual(first, tm.question.question);
		// After one right answer the next reward shown is 30.
		Assert.Equal("30", tm.rewardText.text);
		// (c + 1) % n + 1 is the button after the right one, wrapping round: with the right index
		// 3 of 4 it clicks Answer 1, so it is wrong in every case.
		C("click Answer " + ((tm.question.correctAnswer + 1) % tm.question.answers.Length + 1));
		Assert.StartsWith("Wrong!", ModalText);
		C("click Modal Panel/Button1");
		Assert.Equal(515, gc.sparqs);
	}

	[Fact]
	public void SolarOrWindPhotoPaysOnlyForSolarPanelsOrWindTurbines()
	{
		Veteran();
		Open("solarOrWindPhoto");
		C("click Option Action Button"); // no camera: a failed pick frees the panel
		Assert.False(LoadingPanelManager.instance.gameObject.activeSelf);
		Assert.True(msm.optionActionButton.IsInteractable());
		Photo("cat, grass");
		Assert.StartsWith("Scan does not match", ModalText);
		C("click Modal Panel/Button1");
		// A photo that does not match pays nothing and leaves the button usable.
		Assert.Equal(500, gc.sparqs);
		Assert.True(msm.optionActionButton.IsInteractable());
		Photo("solar panel, roof");
		Assert.StartsWith("Solar Panel scanned for 100", ModalText);
		C("click Modal Panel/Button1");
		Assert.Equal(600, gc.sparqs);
		Assert.False(msm.optionActionButton.gameObject.activeSelf);
		// The 24-hour cooldown reads 23h once it has started.
		Assert.StartsWith("Take another in 23h", msm.optionTimeEnabledText.text);
	}

	[Fact]
	public void FrenemyCodeShowsMineAndAFrenemysCodePaysOncePerCooldown()
	{
		Veteran(email: "al@x.com");
		Open("frenemyCode");
		// Half a second of frames, so the code text is drawn.
		Program.Run(0.5f);
		string mine = msm.GetFrenemyCodeFromDateTime("al@x.com", DateTime.UtcNow);
		// The code depends on the email and the time; spaces and line breaks are stripped from the
		// displayed text before comparing.
		Assert.Equal(mine, msm.frenemyCodeText.text.Replace(" ", "").Replace("\n", ""));
		Assert.Single(ui.frenemyPanelManager.frenemyDictionary);
		// Scanning your own code pays nothing.
		Photo(mine);
		Assert.StartsWith("Code scanned does not match", ModalText);
		C("click Modal Panel/Button1");
		double ms = Utils.GetMilliSecondsSinceEpoch(DateTime.UtcNow) % 30000;
		// Codes change every 30 000 ms; near the end of a window the test waits until just after
		// the next one starts, e.g. at 29 000 it sleeps 1 100 ms.
		if (ms > 28000) Thread.Sleep(30100 - (int)ms); // the code must not turn over during the scan
		Photo(msm.GetFrenemyCodeFromDateTime("bob@x.com", DateTime.UtcNow));
		Assert.StartsWith("Code scanned for 50", ModalText);
		C("click Modal Panel/Button1");
		// 500 + 50 for bob's code.
		Assert.Equal(550, gc.sparqs);
		Assert.False(msm.optionActionButton.gameObject.activeSelf);
		Assert.StartsWith("Scan again in 23h", msm.optionTimeEnabledText.text);
	}

	[Fact]
	public void AddFrenemyOpensTheFrenemyPanelOnlyWithAnAccount()
	{
		Veteran();
		Open("addFrenemy");
		C("click Option Action Button");
		Assert.StartsWith("Not logged in!", ModalText);
		Assert.False(ui.frenemyPanelManager.gameObject.activeSelf);
		// The same player again, now with an account.
		Veteran(email: "al@x.com");
		Open("addFrenemy");
		C("click Option Action Button");
		Assert.False(msm.gameObject.activeSelf);
		Assert.True(ui.frenemyPanelManager.gameObject.activeSelf);
	}

	/// <summary>
	/// A store that approves every payment.
	/// </summary>
	class PaidStore : IStore { public bool Pay(Product product) => true; }

	[Fact]
	public void SparqPackIsNotPaidByTheStoreUnlessTheStorePays()
	{
		Veteran();
		Open("sparqs_500");
		C("click Option Action Button");
		// The default store refuses, so no SPARQs are added.
		Assert.StartsWith("Purchase failed", ModalText);
		Assert.Equal(500, gc.sparqs);
		C("click Modal Panel/Button1");
		StandardPurchasingModule.store = new PaidStore();
		C("click Option Action Button");
		Assert.StartsWith("Purchase complete! 500", ModalText);
		// 500 + 500 from the pack.
		Assert.Equal(1000, gc.sparqs);
	}

	[Fact]
	public void RechargeWithEnergyFullyOrInPart()
	{
		Veteran(energy: 2000);
		Open("unityAds");
		C("click Option Action Button");
		C("click Recharge Button");
		// The asserts fit 10 energy per minute of cooldown: the hour left on the ad costs about
		// 600 of the 2000.
		Assert.InRange(gc.energy, 1399, 1401);
		Assert.True(msm.optionActionButton.gameObject.activeSelf);
		Open("solarOrWindPhoto");
		Photo("wind turbine");
		C("click Modal Panel/Button1");
		C("click Recharge Button");
		Assert.StartsWith("Not enough energy to fully recharge!", ModalText);
		DateTime before = Saved("lastTookSolarPhoto");
		// The partial recharge spends the remaining 1400 energy, which moves the photo time back
		// about 140 minutes and leaves about 21h of the 24.
		C("click Modal Panel/Button2");
		Assert.Equal(0, gc.energy);
		Assert.InRange((before - Saved("lastTookSolarPhoto")).TotalMinutes, 139, 141);
		Assert.StartsWith("Take another in 21h", msm.optionTimeEnabledText.text);
		C("click Recharge Button");
		Assert.StartsWith("No energy available", ModalText);
	}

	[Fact]
	public void FrenemyCodeScanWithoutAccountLeavesTheActionButtonUsable()
	{
		Veteran();
		Open("frenemyCode");
		C("click Option Action Button");
		Assert.StartsWith("Not logged in!", ModalText);
		// Without an account the action button stays usable and the loading panel is down.
		Assert.True(msm.optionActionButton.IsInteractable());
		Assert.False(LoadingPanelManager.instance.gameObject.activeSelf);
	}

	[Fact]
	public void CancelledPhotoTakesTheLoadingPanelDown()
	{
		Veteran(email: "al@x.com");
		NPBinding.CameraImage = Path.Combine(dir, "player", "gpi.dat");
		// The picker gets an image but reports a cancel; each option must put the panel back as it
		// was.
		NPBinding.UserCancelsPick = true;
		foreach (string option in new[] { "solarOrWindPhoto", "frenemyCode" })
		{
			Open(option);
			C("click Option Action Button");
			Assert.False(LoadingPanelManager.instance.gameObject.activeSelf);
			Assert.True(msm.optionActionButton.IsInteractable());
			Assert.False(ModalUp);
		}
	}

	[Fact]
	public void VisionWithoutKeyAnswersOnceWithAnError()
	{
		Veteran();
		Open("solarOrWindPhoto");
		var gv = msm.googleVisionApiManager;
		gv.apiKey = null;
		gv.texture2D = new Texture2D(2, 2);
		gv.texture2D.LoadImage(System.Text.Encoding.UTF8.GetBytes("solar panel"));
		int ok = 0, err = 0;
		msm.StartCoroutine(gv.AnalyzePhoto(r => ok++, r => err++));
		for (int i = 0; i < 100 && !gv.captionText.text.Contains("here4"); i++) { Thread.Sleep(10); Engine.Frame(); } // here4: a reply came
		// With no key, the analysis makes exactly one error callback and no success callback.
		Assert.Equal((0, 1), (ok, err));
	}

	[Fact]
	public void PurgoUpgradesBuyWithCreditsOrSparqsTakeEffectAndAreSaved()
	{
		Veteran(credits: 2000, sparqs: 3000);
		C("click Novis Shop Button");
		// A purchase short of credits raises a modal, which Button3 accepts, paying the rest in
		// SPARQs.
		void Buy(int pos) { C("click Upgrade " + pos + "/Main Panel Button"); C("click Novis Shop/Purchase Button"); if (ModalUp) C("click Modal Panel/Button3"); }
		Buy(0); Buy(1); Buy(3);
		// Upgrades 0, 1 and 3 spend all 2000 credits.
		Assert.Equal((12500, 15, 8, 0), (gc.purgo.energyStorage, Mathf.RoundToInt(gc.purgo.recycleAmount * 100), gc.purgo.cloakDuration, gc.credits));
		Assert.Equal(2950, gc.sparqs); // the missing 500 credits of upgrade 3
		C("click Upgrade 9/Main Panel Button");
		Assert.False(ui.novisShopManager.purchaseButton.gameObject.activeSelf); // locked until tier 4
		Buy(2); Buy(4); Buy(6); Buy(9);
		// The upgrades give two builder bots, and the cloak duration of 8 also reaches
		// CloakManager.
		Assert.Equal(2, gc.purgo.builderBots.Length);
		Assert.Equal(8, ui.cloakManager.cloakDuration);
		Start();
		// One digit per upgrade position: positions 0, 1, 2, 3, 4, 6 and 9 are 1.
		Assert.Equal("11111010010000", ds.Get("purgoUpgradeData"));
		Assert.Equal((35000, 15, 8, 2, 2), (gc.purgo.energyStorage, Mathf.RoundToInt(gc.purgo.recycleAmount * 100), gc.purgo.cloakDuration, gc.purgo.builderBotCount, gc.purgo.builderBots.Length));
		Assert.Equal(900, gc.sparqs);
		Program.Run(1f);
		// A second of frames after the restart must log no NullReferenceException.
		Assert.DoesNotContain(Engine.Errors, e => e.Contains("NullReferenceException"));
		ds.Put("bBots", ""); ds.SaveDataLocally(); // two bots, none saved yet
		Start();
		// With no saved bots, none is in use and the first free index is 0.
		Assert.Equal((0, 0), (gc.purgo.GetBotsInUse(), gc.purgo.GetAvailableBotIndex()));
	}

	[Fact]
	public void SupplyPacksListedFromTheBackEndAndSelectingOneShowsItsDescription()
	{
		Veteran();
		C("click Novis Shop Button");
		C("click Supply Packs Button");
		var spm = ui.GetComponentInChildren<SupplyPacksManager>(true);
		Assert.StartsWith("Here are the packs", spm.noviText.text);
		var shown = spm.scrollPanelTransform.GetComponentsInChildren<SupplyPackPanelManager>().ToList();
		// The back end lists four packs in this order, and BP has three content entries.
		Assert.Equal(new[] { "SP", "BP", "AP", "MP" }, shown.Select(p => p.supplyPack.abbreviation));
		Assert.Equal(3, shown[1].packContentsGridTransform.GetComponentsInChildren<PackContentsPanelManager>().Length);
		C("click BP/Select Button");
		Assert.Equal(shown[1].supplyPack.description, spm.noviText.text);
		C("click Supply Packs Panel/Close Button");
		C("click Supply Packs Button");
		// Reopening keeps the selected description and adds no second set of panels.
		Assert.Equal(shown[1].supplyPack.description, spm.noviText.text);
		Assert.Equal(4, spm.supPackPanelDict.Count);
	}

	[Fact]
	public void SupplyPacksFailingOnTheBackEndShowSorryAndNoPack()
	{
		Veteran();
		// Truncated JSON in the back end's pack file makes the request fail.
		File.WriteAllText(Path.Combine(GameServer.Backend.path, "supply_packs.json"), "[{\"name\": \"Broken Pack\", \"abbreviation\": ");
		C("click Novis Shop Button");
		C("click Supply Packs Button");
		var spm = ui.GetComponentInChildren<SupplyPacksManager>(true);
		Assert.Equal("Sorry, I can't sell packs right now. Try again later!", spm.noviText.text);
		Assert.Empty(spm.scrollPanelTransform.GetComponentsInChildren<SupplyPackPanelManager>());
	}
}
