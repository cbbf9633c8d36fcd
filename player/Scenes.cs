// The scenes and Resources prefabs of the game, built in their plainest working form: only the objects
// and components that the scripts look up, with blank placeholder art.
using UnityEngine;

public static class Scenes
{
	public const string First = "main_menu";

	public static void Register()
	{
		Prefabs.Register();
		BattlePrefabs.Register();
		EngineHost.RegisterScene(First, MainMenuScene.Build);
		StoryMapScene.Register();
		BattleScene.Register();
	}
}
