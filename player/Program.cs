// The start: Unity is this code's host and can't be had here, so this program does the host's part and
// no more. It registers the prefabs that the scripts load from Resources, builds each scene they load by
// name (Scenes.cs), then runs the frame loop, reading the device from standard input, one line a step.
using System;
using System.IO;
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
		string language = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
		if (!string.IsNullOrEmpty(language))
			EngineHost.Language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), language, true);
		UnityEngine.Advertisements.Advertisement.ready = Environment.GetEnvironmentVariable("GAME_ADS_READY") == "1";
		// .NET reports no user data or documents folder while it doesn't exist, and the save would land
		// in the working directory.
		Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify));
		Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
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
		case "type":
			InputField field = EventSystem.current.currentSelectedGameObject ? EventSystem.current.currentSelectedGameObject.GetComponent<InputField>() : null;
			if (field != null && field.isFocused)
				field.text += string.Join(" ", w.Skip(1));
			else
				Console.WriteLine("no focused input field");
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
		case "net":
			Net(w);
			break;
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

	// The opponent's side of an online match, through the Photon stand-in: it joins the room (this
	// side is master client unless "guest"), instantiates a networked prefab as the master, sends an
	// RPC with text arguments, or leaves the room.
	static void Net(string[] w)
	{
		if (w[1] == "join")
			PhotonNetwork.Host.JoinRoom(w.Length < 3 || w[2] != "guest");
		else if (w[1] == "rpc")
			PhotonNetwork.Host.DeliverRpc(w[2], w.Skip(3).Cast<object>().ToArray());
		else if (w[1] == "instantiate")
			PhotonNetwork.Host.Instantiate(w[2]);
		else if (w[1] == "leave")
			PhotonNetwork.Host.OpponentLeaves();
		else
			Console.WriteLine("unknown net line: " + w[1]);
	}

	// PATH may end in #N: the N-th active object of that name under its parent, counted from 1.
	static void Click(string path)
	{
		GameObject go = GameObject.Find(path);
		int hash = path.LastIndexOf('#');
		if (hash > 0)
		{
			int slash = path.LastIndexOf('/');
			string name = path.Substring(slash + 1, hash - slash - 1);
			GameObject parent = slash > 0 ? GameObject.Find(path.Substring(0, slash)) : null;
			var found = parent == null ? Enumerable.Empty<Transform>() : parent.transform.Cast<Transform>().Where(c => c.name == name && c.gameObject.activeInHierarchy);
			go = found.Skip(int.Parse(path.Substring(hash + 1)) - 1).Select(c => c.gameObject).FirstOrDefault();
		}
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
		TextMesh mesh = t.GetComponent<TextMesh>();
		string shown = text != null && text.enabled ? text.text : mesh != null ? mesh.text : null;
		if (!string.IsNullOrEmpty(shown))
			line += " \"" + shown.Replace("\n", "\\n") + "\"";
		ELVONEXTileController tile = t.GetComponent<ELVONEXTileController>();
		if (tile != null)
			line += " [" + tile.Player + "]";
		ELVONEXSquadController squad = t.GetComponent<ELVONEXSquadController>();
		if (squad != null)
			line += " [" + squad.Player + ", " + squad.People.Count + " people]" + (squad.SquadTile ? " on " + squad.SquadTile.name : "");
		Console.WriteLine(line);
		for (int i = 0; i < t.childCount; i++)
			Show(t.GetChild(i), depth + 1);
	}
}
