using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// Each test starts from a fresh engine with the start's scenes and prefabs registered, and its own
// save folder.
public abstract class GameTest : IDisposable
{
	protected readonly string SaveRoot = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveRoot);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", SaveRoot);
		Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", SaveRoot);
		Directory.CreateDirectory(SaveRoot);
		typeof(ELVONEXGameStateController).GetField("WasDestroy", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		Scenes.Register();
	}

	protected static void Load(string scene, int frames = 2)
	{
		SceneManager.LoadScene(scene);
		EngineHost.Frames(frames);
	}

	public void Dispose()
	{
		EngineHost.Reset();
		if (Directory.Exists(SaveRoot))
			Directory.Delete(SaveRoot, true);
	}
}
