// Rules carried by the panel classes: the cloak, the trivia reward and the ZB memory shown before an attack.
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PanelRulesTests
{
	/// <summary>
	/// Builds a fresh GameObject with a RectTransform and adds T to it, so each UI part the panels
	/// need gets its own object.
	/// </summary>
	static T Make<T>(string name) where T : Component
	{
		return new GameObject(name, typeof(RectTransform)).AddComponent<T>();
	}

	[Fact]
	public void CloakLastsItsHoursAndDropsAfterOurAttack()
	{
		Engine.Reset();
		// The object stays inactive while its fields are wired, because Unity does not run a
		// component's Awake on an inactive object, so the component's callbacks run only after
		// cloakText, button and uiController are set.
		var go = new GameObject("Cloak", typeof(RectTransform));
		go.SetActive(false);
		var cloak = go.AddComponent<CloakManager>();
		cloak.cloakText = Make<Text>("Cloak Text");
		cloak.button = Make<Button>("Cloak Button");
		var gcObject = new GameObject("GameController");
		// Kept inactive for the whole test, so the GameController's own callbacks do not run.
		gcObject.SetActive(false);
		cloak.uiController = Make<UIController>("UI");
		cloak.uiController.gameController = gcObject.AddComponent<GameController>();
		go.SetActive(true);

		cloak.SetCloakedDuration(6);
		cloak.SetCloakedTime(DateTime.UtcNow.AddHours(cloak.cloakDuration));
		Engine.Frame();
		// The ticks that pass between setting six hours and drawing the frame leave just under six
		// hours, so the hour figure reads 5h.
		Assert.StartsWith("CLOAKED 5h", cloak.cloakText.text);

		// With resetCloak set, the next SetCloakedTime clears the flag and ends the cloak instead
		// of applying the six hours it was given.
		cloak.resetCloak = true;
		cloak.SetCloakedTime(DateTime.UtcNow.AddHours(6));
		Assert.False(cloak.resetCloak);
		Assert.True(cloak.cloakedUntil <= DateTime.UtcNow);
		Engine.Frame();
		Assert.Equal("NOT CLOAKED", cloak.cloakText.text);

		// Once the flag is cleared, a new time is taken as given again.
		cloak.SetCloakedTime(DateTime.UtcNow.AddHours(2));
		Assert.True(cloak.cloakedUntil > DateTime.UtcNow.AddHours(1.9));
	}

	[Fact]
	public void EachRightTriviaAnswerRaisesTheNextReward()
	{
		Engine.Reset();
		var trivia = Make<TriviaManager>("Trivia");
		// Both cases fit 15 × (streak + 1): a streak of 0 gives 15 and a streak of 2 gives 45.
		Assert.Equal(15, trivia.Reward());
		trivia.streak = 2;
		Assert.Equal(45, trivia.Reward());
	}

	[Fact]
	public void AttackStartsOnlyWithLoadedTroops()
	{
		Engine.Reset();
		var gcObject = new GameObject("GameController");
		gcObject.SetActive(false);
		var ui = Make<UIController>("UI");
		ui.gameController = gcObject.AddComponent<GameController>();
		ui.gameController.purgo = new PurgoClass("00000000000000", ui.gameController);
		var psmObject = new GameObject("Program Simulation", typeof(RectTransform));
		// Inactive, so RefreshZbText is the only code that draws the bars.
		psmObject.SetActive(false);
		var psm = psmObject.AddComponent<ProgramSimulationManager>();
		psm.uiController = ui;
		psm.zbText = Make<Text>("ZB Text");
		psm.zbLoadedFillImage = Make<Image>("ZB Loaded");
		psm.zbQueuedFillImage = Make<Image>("ZB Queued");
		psm.startSimulationButton = Make<Button>("Start");

		ui.gameController.purgo.zbCurrent = 20;
		psm.RefreshZbText();
		// With 20 of 100 ZBs queued, the queued bar fills 0.2, the loaded bar stays empty and the
		// start button stays disabled.
		Assert.Equal("20/100 ZBs", psm.zbText.text);
		Assert.Equal(0f, psm.zbLoadedFillImage.fillAmount);
		Assert.Equal(0.2f, psm.zbQueuedFillImage.fillAmount, 3);
		Assert.False(psm.startSimulationButton.interactable);

		// Loading 10 ZBs fills the loaded bar to 0.1, which is enough to enable the start button.
		ui.gameController.purgo.zbLoaded = 10;
		psm.RefreshZbText();
		Assert.Equal(0.1f, psm.zbLoadedFillImage.fillAmount, 3);
		Assert.True(psm.startSimulationButton.interactable);
	}
}
