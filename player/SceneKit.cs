// Small builders the scenes and prefabs of the start share: named objects, UI elements and the objects
// that every scene of the game holds (camera, event system, canvas, the game's configuration).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class SceneKit
{
	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	// A prefab asset, kept under its name for the scenes and the configuration to reference.
	public static GameObject NewPrefab(string name)
	{
		GameObject go = EngineHost.NewPrefab(name);
		prefabs[name] = go;
		return go;
	}

	public static GameObject Prefab(string name)
	{
		GameObject go;
		prefabs.TryGetValue(name, out go);
		return go;
	}

	public static GameObject Child(GameObject parent, string name, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		go.SetActive(active);
		return go;
	}

	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	public static Text Label(GameObject parent, string name, string text = "")
	{
		var t = Add<Text>(parent, name);
		t.text = text;
		return t;
	}

	public static Button Button(GameObject parent, string name, string text = null)
	{
		var go = Child(parent, name);
		go.AddComponent<Image>();
		var b = go.AddComponent<Button>();
		if (text != null)
			Label(go, "Text", text);
		return b;
	}

	public static Image Image(GameObject parent, string name)
	{
		return Add<Image>(parent, name);
	}

	// A blank placeholder picture.
	public static Sprite Blank(string name)
	{
		Sprite s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
		s.name = name;
		return s;
	}

	// The objects every scene holds: the main camera, the event system, the configuration and a
	// screen-sized canvas, which is returned.
	public static GameObject Common()
	{
		var cam = Child(null, "Main Camera");
		cam.tag = "MainCamera";
		var camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 5;
		cam.transform.position = new Vector3(0, 0, -10);

		Child(null, "EventSystem").AddComponent<EventSystem>();

		var config = Child(null, "MainConfig").AddComponent<ELVONEXMainConfig>();
		config.InputSettings.GenericMessageBox = Prefab("GenericMessageBox");
		config.InputSettings.GenericMessageBoxNoHeader = Prefab("GenericMessageBoxNoHeader");
		config.InputSettings.LineDrawerPrefab = Prefab("LineDrawer");
		config.InputSettings.GeneriaLineDrawerPrefab = Prefab("GeneriaLineDrawer");
		config.GameplaySettings.SquadFlagPrefab = Prefab("SquadFlag");
		config.GameplaySettings.BuildingBannerPrefab = Prefab("BuildingBanner");
		config.GameplaySettings.PortalPrefab = Prefab("Portal");

		var canvas = Child(null, "Canvas");
		var rect = canvas.AddComponent<RectTransform>();
		rect.sizeDelta = new Vector2(Screen.width, Screen.height);
		rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		canvas.AddComponent<Canvas>();
		canvas.AddComponent<GraphicRaycaster>();
		return canvas;
	}
}
