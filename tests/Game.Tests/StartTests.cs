// The start as the host does it: SceneBuilder.Build on an empty data folder, then engine frames.
using System;
using System.IO;
using GameHost;
using UnityEngine;
using Xunit;

public class StartTests
{
	static GameController Start(string dir, string serverVersion)
	{
		// Clears engine state left by earlier tests before the data and server paths are pointed
		// into this test's folder.
		Engine.Reset();
		Engine.DataPath = Path.Combine(dir, "player");
		GameServer.Backend.path = Path.Combine(dir, "server");
		// The server reports the version given here, so passing Application.version lets start-up
		// go on, while any other value should stop it with the update dialog.
		Environment.SetEnvironmentVariable("GAME_SERVER_VERSION", serverVersion);
		SceneBuilder.Build();
		// Three seconds of engine frames give start-up time to finish before the returned
		// controller is inspected.
		Engine.Run(3f);
		return UnityEngine.Object.FindObjectOfType<GameController>();
	}

	/// <summary>
	/// Undoes each global setting that Start changed; an IOException from deleting the folder is
	/// swallowed so cleanup cannot fail the test.
	/// </summary>
	static void Clean(string dir)
	{
		Engine.Reset();
		Environment.SetEnvironmentVariable("GAME_SERVER_VERSION", null);
		GameServer.Backend.path = null;
		try { Directory.Delete(dir, true); } catch (IOException) { }
	}

	[Fact]
	public void NewGameStartsTutorial01WithItsFirstDialog()
	{
		// A GUID in "N" form gives every run its own empty temp folder, so start-up always sees a
		// brand new player.
		string dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
		try
		{
			var gc = Start(dir, Application.version);
			// With no earlier save in the folder, start-up must write the player file itself.
			Assert.True(File.Exists(Path.Combine(dir, "player", "gpi.dat")));
			Assert.Equal("01", gc.map.level);
			Assert.Equal("01", gc.cloudServices.GetCurrentMap());
			var ui = gc.uiController;
			Assert.True(ui.tutorialManager.CurrentlyInTutorial());
			Assert.Equal("01", ui.tutorialManager.currentTutorial);
			Assert.True(ui.dialogPanel.gameObject.activeInHierarchy);
			Assert.StartsWith("Fantastic you're conscious!", ui.dialogPanel.text.text);
			Assert.False(ui.modalPanelGenerator.modalPanel.gameObject.activeSelf);
			Assert.False(ui.titleLoadingPanel.activeSelf);
			Assert.Empty(Engine.Errors);

			// Press must report success, and one frame is enough to move the dialog to its next
			// line.
			Assert.True(ui.dialogPanel.button.Press());
			Engine.Frame();
			Assert.StartsWith("You must have a lot of questions", ui.dialogPanel.text.text);
		}
		finally { Clean(dir); }
	}

	[Fact]
	public void StartChecksTheVersionWithTheBackEnd()
	{
		string dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
		try
		{
			// "999.0.0" differs from the app's version, so the back end's check should raise the
			// blocking modal.
			var gc = Start(dir, "999.0.0");
			var modal = gc.uiController.modalPanelGenerator.modalPanel;
			Assert.True(modal.gameObject.activeSelf);
			Assert.StartsWith("Game update required", modal.questionText.text);
		}
		finally { Clean(dir); }
	}
}
