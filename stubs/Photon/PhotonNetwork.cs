// Stands in for Photon Unity Networking (classic), the game server client. Offline mode by default.
// For online play the start's device script stands in for the opponent through PhotonNetwork.Host:
// it joins the room (2 players), instantiates its networked prefabs here as the master client does,
// and delivers the opponent's RPCs to the PhotonView objects. The RPCs
// this side sends are printed as `RPC <method> <args...>`; All/AllBuffered/... also run here, as Photon does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public class Room
{
	public int playerCount;
}

public static class PhotonNetwork
{
	static bool queueRunning = true;
	static readonly List<KeyValuePair<string, object[]>> pending = new List<KeyValuePair<string, object[]>>();
	static bool master = true;

	static PhotonNetwork() { EngineHost.Resetting += Host.Reset; }

	public static bool offlineMode = true;
	public static bool connected { get; private set; }
	public static Room room { get; private set; }
	public static bool isMasterClient { get { return offlineMode || master; } }
	public static double time { get { return Time.realtimeSinceStartup; } }

	// While stopped, the opponent's RPCs wait and are delivered when it runs again.
	public static bool isMessageQueueRunning
	{
		get { return queueRunning; }
		set
		{
			queueRunning = value;
			while (queueRunning && pending.Count > 0)
			{
				KeyValuePair<string, object[]> rpc = pending[0];
				pending.RemoveAt(0);
				Host.DeliverRpc(rpc.Key, rpc.Value);
			}
		}
	}

	public static void Disconnect()
	{
		connected = false;
		room = null;
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		return UnityEngine.Object.Instantiate(Resources.Load(prefabName), position, rotation) as GameObject;
	}

	internal static void Invoke(GameObject target, string method, object[] args)
	{
		foreach (MonoBehaviour c in target.GetComponents<MonoBehaviour>())
		{
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null) continue;
			ParameterInfo[] ps = m.GetParameters();
			object[] a = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++) a[i] = Convert(args[i], ps[i].ParameterType);
			m.Invoke(c, a);
		}
	}

	// The device script passes text: "3", "1.5", "true", "PLAYER2", "1,2,0" (Vector3).
	static object Convert(object v, Type t)
	{
		string s = v as string;
		if (s == null || t == typeof(string)) return v;
		if (t.IsEnum) return Enum.Parse(t, s);
		if (t == typeof(Vector3))
		{
			string[] p = s.Split(',');
			return new Vector3(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture), p.Length > 2 ? float.Parse(p[2], CultureInfo.InvariantCulture) : 0f);
		}
		return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	internal static string Format(object v)
	{
		if (v is Vector3)
		{
			Vector3 p = (Vector3)v;
			return Format(p.x) + "," + Format(p.y) + "," + Format(p.z);
		}
		if (v is string && (string)v == string.Empty) return "\"\"";
		return v is IFormattable ? ((IFormattable)v).ToString(null, CultureInfo.InvariantCulture) : v + "";
	}

	public static class Host
	{
		// The opponent joins: the room has 2 players; this side is master client unless told otherwise.
		public static void JoinRoom(bool thisSideIsMaster = true)
		{
			offlineMode = false;
			connected = true;
			master = thisSideIsMaster;
			room = new Room { playerCount = 2 };
		}

		// The opponent, as master client, instantiates a networked prefab: Photon creates it here too.
		public static GameObject Instantiate(string prefabName)
		{
			return PhotonNetwork.Instantiate(prefabName, Vector3.zero, Quaternion.identity, 0);
		}

		public static void OpponentLeaves()
		{
			if (room != null) room.playerCount = 1;
		}

		// Runs the opponent's RPC by name on the components of every PhotonView's object.
		public static void DeliverRpc(string method, params object[] args)
		{
			if (!queueRunning)
			{
				pending.Add(new KeyValuePair<string, object[]>(method, args));
				return;
			}
			foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>()) Invoke(view.gameObject, method, args);
		}

		public static void Reset()
		{
			offlineMode = true;
			master = true;
			queueRunning = true;
			pending.Clear();
			Disconnect();
		}
	}
}

public class PhotonView : MonoBehaviour
{
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!PhotonNetwork.offlineMode)
		{
			List<string> text = new List<string> { "RPC", methodName };
			foreach (object p in parameters) text.Add(PhotonNetwork.Format(p));
			Console.WriteLine(string.Join(" ", text));
		}
		bool here = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.AllViaServer
			|| target == PhotonTargets.AllBufferedViaServer || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient);
		if (here) PhotonNetwork.Invoke(gameObject, methodName, parameters);
	}
}

public static class GameObjectExtensions
{
	public static bool GetActive(this GameObject target) { return target.activeSelf; }
}
