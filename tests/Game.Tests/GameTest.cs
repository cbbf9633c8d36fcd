/*
 * Base for the engine tests: the constructor resets the engine host, points three data-folder
 * environment variables at a per-test temporary folder, clears two static controller flags by
 * reflection and registers the scenes, and Dispose resets the host and deletes that folder.
 * Helpers load scenes, open the campaign map and send clicks.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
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
		// Static fields outlive a test instance, so both are set back to false before each test.
		foreach (string flag in new[] { "WasDestroy", "WasCheckIsAndroidTV" })
			typeof(ELVONEXGameStateController).GetField(flag, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		Scenes.Register();
	}

	protected static void Load(string scene, int frames = 2)
	{
		SceneManager.LoadScene(scene);
		EngineHost.Frames(frames);
	}

	// The first campaign's map as the game opens it once its first battle is won.
	protected static ELVONEXCampaignState EnterMap()
	{
		Load("main_menu");
		ELVONEXGameStateController gsc = ELVONEXGameStateController.Get();
		gsc.UpdateCurrentCampaign("campaign_part1");
		// The won battle is recorded before LoadCampaign, so the map opens past it.
		gsc.CurrentCampaign.VisitedBattles.Add(new ELVONEXBattleState { NameID = "battle_1", WasWon = true });
		gsc.LoadCampaign("campaign_part1");
		EngineHost.Frames(60);
		return gsc.CurrentCampaign;
	}

	protected static void Click(GameObject go)
	{
		ExecuteEvents.ExecuteHierarchy(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
	}

	protected static void Click(string path)
	{
		Click(GameObject.Find(path));
		// One frame after the click lets its effects appear before the test checks them.
		EngineHost.Frame();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		if (Directory.Exists(SaveRoot))
			Directory.Delete(SaveRoot, true);
	}
}
