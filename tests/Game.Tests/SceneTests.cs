// Starts the scene as the host does, on data and server folders of the test's own; the job tests derive from it.
using System;
using System.IO;
using GameHost;
using UnityEngine;

public abstract class SceneTests : IDisposable
{
	protected readonly string dir = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
	protected GameController gc;
	protected UIController ui => gc.uiController;

	public virtual void Dispose()
	{
		Engine.Reset();
		GameServer.Backend.path = null;
		try { Directory.Delete(dir, true); } catch (IOException) { }
	}

	protected virtual void Start()
	{
		Engine.Reset();
		Engine.DataPath = Path.Combine(dir, "player");
		GameServer.Backend.path = Path.Combine(dir, "server");
		SceneBuilder.Build();
		Program.Run(3f);
		gc = UnityEngine.Object.FindObjectOfType<GameController>();
	}

	protected string ServerFile(string name) => File.ReadAllText(Path.Combine(dir, "server", name));
}
