// Rules carried by UIController: the tutorial tooltip queue and the attack result it builds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiRulesTests
{
	/// <summary>
	/// Builds a UI-style object with a RectTransform, optionally parents it without moving its
	/// local position, and returns the new component of type T.
	/// </summary>
	static T Make<T>(string name, Transform parent = null) where T : Component
	{
		var go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	static UIController MakeUi()
	{
		// The GameController object is deactivated before its component is added, so Unity's
		// lifecycle callbacks for the controller are held back.
		var gcObject = new GameObject("GameController");
		gcObject.SetActive(false);
		var ui = new GameObject("UI", typeof(RectTransform)).AddComponent<UIController>();
		ui.gameController = gcObject.AddComponent<GameController>();
		ui.toolTipPanel = new GameObject("ToolTip", typeof(RectTransform));
		ui.toolTipText = ui.toolTipPanel.AddComponent<Text>();
		ui.toolTipPanel.SetActive(false);
		return ui;
	}

	[Fact]
	public void TutorialToolTipsAreConsumedInOrder()
	{
		Engine.Reset();
		var ui = MakeUi();
		var done = new List<string>();
		var trigger = Make<Button>("Trigger");
		UnityIntEvent ev = new UnityIntEvent();
		// The first entry is empty; A waits for the trigger button, B for the int event, and C has
		// no trigger; only A and B carry completion callbacks.
		var tips = new List<ToolTipObject> {
			new ToolTipObject(),
			new ToolTipObject("A", new Vector3(-320f, -50f, 100f), new Vector2(150f, 85f), trigger, () => done.Add("A")),
			new ToolTipObject("B", new Vector3(0f, -180f, 100f), new Vector2(250f, 70f), null, ref ev, () => done.Add("B")),
			new ToolTipObject("C", new Vector3(0f, -130f, 100f), new Vector2(250f, 85f)),
		};
		ui.tutorialManager.tutorialStepList = new List<TutorialStep> { new TutorialStep(null, tips) };
		// Beginning the step shows A straight away, so the empty first entry is passed over.
		ui.tutorialManager.BeginStepDialog();

		var rt = ui.toolTipPanel.GetComponent<RectTransform>();
		Assert.Equal("A", ui.toolTipText.text);
		Assert.Equal(new Vector2(150f, 85f), rt.sizeDelta);
		Assert.Equal(-320f, rt.localPosition.x);
		// The event belongs to B, so firing it while A is showing leaves A in place.
		ev.Invoke(0);
		Assert.Equal("A", ui.toolTipText.text);
		trigger.onClick.Invoke();
		Assert.Equal("B", ui.toolTipText.text);
		// A second click comes after A is done and must not skip B; HideToolTip also leaves a
		// tutorial tip on screen.
		trigger.onClick.Invoke();
		ui.HideToolTip();
		Assert.Equal("B", ui.toolTipText.text);
		Assert.True(ui.toolTipPanel.activeSelf);
		ev.Invoke(0);
		Assert.Equal("C", ui.toolTipText.text);

		// A timed message takes over the panel, and after 2.2 seconds of frames the tutorial tip C
		// comes back with the panel still shown.
		ui.LaunchToolTip("Can't build structure there!", 0, -170, 300, 75, 2);
		Assert.Equal("Can't build structure there!", ui.toolTipText.text);
		Engine.Run(2.2f);
		Assert.Equal("C", ui.toolTipText.text);
		Assert.True(ui.toolTipPanel.activeSelf);

		// Because C has no trigger, hiding it finishes the queue, hides the panel and ends the
		// tutorial; done holds only A and B, since C has no callback.
		ui.HideToolTip();
		Assert.False(ui.toolTipPanel.activeSelf);
		Assert.False(ui.tutorialManager.CurrentlyInTutorial());
		Assert.Equal(new[] { "A", "B" }, done);
	}

	[Fact]
	public void SimulationCompleteBuildsTheResult()
	{
		Engine.Reset();
		Engine.DataPath = Path.Combine(Path.GetTempPath(), "ui-rules-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Engine.DataPath);
		var ui = MakeUi();
		var gc = ui.gameController;
		var cloudObject = new GameObject("Cloud");
		// Kept inactive for the same reason as the GameController object, so the test wires its
		// fields by hand.
		cloudObject.SetActive(false);
		var cloud = cloudObject.AddComponent<CloudServicesManager>();
		gc.cloudServices = cloud;
		cloud.gameController = gc;
		cloud.uiController = ui;
		cloud.hashId = "abc123";
		cloud.simGrid = new GridsDynamoDTO { user_id = "def45603", user_name = "Defender", map = "03" };
		cloud.gridDataSet = new GridDataSet(cloud);
		// Round-trip ("O") UTC timestamp placed inside each enemy entry of the grid data below.
		string t = DateTime.UtcNow.ToString("O");
		// The trailing field of each entry matches the loaded amounts checked later: 3 for grunt
		// and 1 for hatcher.
		cloud.gridDataSet.UpdateLocalDataFromJsonString("{\"alias\":\"Attacker\",\"grunt\":\"1|0|" + t + "|3\",\"hatcher\":\"1|0|" + t + "|1\"}");
		gc.enemyOptionManager = new EnemyOptionManager(cloud.gridDataSet);
		// Only grunt gets a prefab, but a button is still built for crawler, and it must stay
		// inactive.
		gc.enemyPrefabDictionary["grunt"] = new GameObject("Grunt");

		var spawnPrefab = new GameObject("Spawn Button", typeof(RectTransform));
		spawnPrefab.AddComponent<Button>();
		var esbPrefab = spawnPrefab.AddComponent<EnemySpawnButton>();
		esbPrefab.amountQueuedText = Make<Text>("Queued", spawnPrefab.transform);
		esbPrefab.amountLoadedText = Make<Text>("Loaded", spawnPrefab.transform);
		esbPrefab.enemySpriteImage = Make<Image>("Sprite", spawnPrefab.transform);
		esbPrefab.enemySpriteImage2 = Make<Image>("Sprite2", spawnPrefab.transform);
		esbPrefab.backgroundBorderImage = Make<Image>("Border", spawnPrefab.transform);
		esbPrefab.backgroundTextureImage = Make<Image>("Texture", spawnPrefab.transform);
		// The button template stays inactive; the UI is expected to clone it into the spawn panel
		// once for each enemy type.
		spawnPrefab.SetActive(false);
		ui.enemySpawnButtonPrefab = spawnPrefab;
		ui.enemySpawnPanel = new GameObject("Spawn Panel", typeof(RectTransform)).transform;

		var rowPrefab = Make<EnemiesUsedPanel>("Enemies Used");
		rowPrefab.availableText = Make<Text>("Available", rowPrefab.transform);
		rowPrefab.destroyedText = Make<Text>("Destroyed", rowPrefab.transform);
		rowPrefab.enemyImage = Make<Image>("Image", rowPrefab.transform);
		rowPrefab.enemyImage2 = Make<Image>("Image2", rowPrefab.transform);
		gc.enemiesUsedPrefab = rowPrefab.gameObject;

		var endObject = new GameObject("End Simulation", typeof(RectTransform));
		endObject.SetActive(false);
		var end = endObject.AddComponent<EndSimulationManager>();
		end.uiController = ui;
		end.uploadingDataText = Make<Text>("Uploading", endObject.transform);
		end.energyFountain = Make<ParticleSystem>("Energy Fountain", endObject.transform);
		end.creditsFountain = Make<ParticleSystem>("Credits Fountain", endObject.transform);
		end.okButton = Make<Button>("OK", endObject.transform);
		end.destroyedText = Make<Text>("Destroyed", endObject.transform);
		end.energyText = Make<Text>("Energy", endObject.transform);
		end.creditsText = Make<Text>("Credits", endObject.transform);
		end.enemiesUsedGridTransform = Make<Image>("Grid", endObject.transform).transform;
		ui.endSimulationManager = end;

		gc.simulationMode = true;
		// Turning on simulation mode and running one frame is what builds the spawn buttons
		// checked next.
		Engine.Frame();
		Assert.True(ui.enemySpawnButtonDictionary["grunt"].gameObject.activeSelf);
		Assert.False(ui.enemySpawnButtonDictionary["crawler"].gameObject.activeSelf);
		Assert.Equal("3", ui.enemySpawnButtonDictionary["grunt"].amountLoadedText.text);

		// Two grunts lost here become the "LOST  2" text in the grunt row below.
		gc.enemiesUsedDictionary["grunt"].numDestroyed += 2;
		gc.gridDestroyedPercent = 50f;
		gc.energyCollected = 120f;
		gc.creditsEarned = 300;
		int ended = 0;
		gc.endSimulationEvent = new UnityIntEvent();
		gc.endSimulationEvent.AddListener(_ => ended++);
		ui.ShowSimulationCompleteDialog();
		// The second call must not raise the end event again, so ended stays at 1.
		ui.ShowSimulationCompleteDialog();
		Assert.Equal(1, ended);

		Assert.Empty(gc.lastSimulationId); // no attack underway: nothing sent
		// Four seconds of frames let the end dialog fill in its figures, for example 50f shown as
		// "50%".
		Engine.Run(4f);
		Assert.Equal("50%", end.destroyedText.text);
		Assert.Equal("120", end.energyText.text);
		Assert.Equal("300", end.creditsText.text);
		// Inactive rows are included, and sorting makes the order fixed: hatcher's row has an
		// empty lost text, while grunt's shows 3 loaded and 2 lost.
		var rows = end.enemiesUsedGridTransform.GetComponentsInChildren<EnemiesUsedPanel>(true)
			.Select(r => r.availableText.text + "|" + r.destroyedText.text).OrderBy(s => s);
		Assert.Equal(new[] { "LOADED  1|", "LOADED  3|LOST  2" }, rows);
	}
}
