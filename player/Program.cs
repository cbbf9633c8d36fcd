// The start: Unity is this code's host and can't be had here, so this program does the host's part and
// no more. It registers the prefabs that the scripts load from Resources, builds each scene they load by
// name (Scenes.cs), then runs the frame loop, reading the device from standard input, one line a step.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	public static int Main(string[] args)
	{
		string platform = Environment.GetEnvironmentVariable("GAME_PLATFORM");
		if (!string.IsNullOrEmpty(platform))
			EngineHost.Platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform, true);
		Scenes.Register();
		SceneManagerLoadFirst();
		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			try
			{
				Step(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e);
			}
		}
		if (!EngineHost.QuitRequested)
			EngineHost.Quit();
		return 0;
	}

	static void SceneManagerLoadFirst()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.First);
		EngineHost.Frame();
	}

	static void Step(string[] w)
	{
		switch (w[0])
		{
		case "frames":
			EngineHost.Frames(int.Parse(w[1]));
			return;
		case "key":
			var key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
			if (w.Length < 3 || w[2] == "down")
				EngineHost.KeyDown(key);
			EngineHost.Frame();
			if (w.Length < 3 || w[2] == "up")
				EngineHost.KeyUp(key);
			break;
		case "mouse":
			EngineHost.SetMouse(new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0), 0, w.Length > 3 ? w[3] == "down" : Input.GetMouseButton(0));
			break;
		case "click":
			Click(string.Join(" ", w.Skip(1)));
			break;
		case "pad":
			Pad(int.Parse(w[1]), w[2], w.Length > 3 ? float.Parse(w[3]) : 1f);
			return;
		case "touch":
			var phase = w.Length > 3 ? (TouchPhase)Enum.Parse(typeof(TouchPhase), w[3], true) : TouchPhase.Began;
			var touch = new Touch { fingerId = 0, position = new Vector2(float.Parse(w[1]), float.Parse(w[2])), phase = phase, tapCount = 1 };
			EngineHost.SetTouches(touch);
			EngineHost.Frame();
			if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
				EngineHost.SetTouches();
			return;
		case "show":
			foreach (GameObject root in EngineHost.RootObjects())
				Show(root.transform, 0);
			return;
		case "quit":
			EngineHost.Quit();
			return;
		default:
			Console.WriteLine("unknown line: " + w[0]);
			return;
		}
		EngineHost.Frame();
	}

	// A pad line presses a button (or sets an axis to the given value) for one frame, on Rewired's pad
	// and on the Input Manager's "P<n>_<name>" button and axis.
	static void Pad(int pad, string name, float value)
	{
		string inputName = "P" + pad + "_" + name;
		Rewired.ReInput.Host.SetButton(pad - 1, name, value != 0);
		Rewired.ReInput.Host.SetAxis(pad - 1, name, value);
		EngineHost.SetButton(inputName, value != 0);
		EngineHost.SetAxis(inputName, value);
		EngineHost.Frame();
		Rewired.ReInput.Host.SetButton(pad - 1, name, false);
		Rewired.ReInput.Host.SetAxis(pad - 1, name, 0);
		EngineHost.SetButton(inputName, false);
		EngineHost.SetAxis(inputName, 0);
	}

	static void Click(string path)
	{
		GameObject go = GameObject.Find(path);
		if (go == null)
		{
			Console.WriteLine("no active object at " + path);
			return;
		}
		var data = new PointerEventData(EventSystem.current);
		ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
		ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
	}

	static void Show(Transform t, int depth)
	{
		if (!t.gameObject.activeSelf)
			return;
		string line = new string(' ', depth * 2) + t.name;
		Text text = t.GetComponent<Text>();
		if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
			line += " \"" + text.text.Replace("\n", "\\n") + "\"";
		Console.WriteLine(line);
		for (int i = 0; i < t.childCount; i++)
			Show(t.GetChild(i), depth + 1);
	}
}
