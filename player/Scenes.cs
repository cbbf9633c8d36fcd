// The scenes and Resources prefabs of the game, built in their plainest working form: only the objects
// and components that the scripts look up, with blank placeholder art.
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	public const string First = "main_menu";

	public static void Register()
	{
		EngineHost.RegisterScene(First, MainMenu);
	}

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		return go;
	}

	static Text Label(GameObject parent, string name, string text)
	{
		var t = Child(parent, name).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static void MainMenu()
	{
		new GameObject("Main Camera").AddComponent<Camera>().orthographic = true;
		var canvas = Child(null, "Canvas");
		canvas.AddComponent<Canvas>();
		var main = Child(canvas, "MainPanel");
		Label(main, "Title", "Main menu");
		var settings = Child(canvas, "SettingsPanel");
		Label(settings, "Title", "Settings");
		var swapper = canvas.AddComponent<CYEUISwapper>();
		swapper.Panels = new[] { main, settings };
		swapper.SetActivePanel("MainPanel");
		settings.SetActive(false);
	}
}
