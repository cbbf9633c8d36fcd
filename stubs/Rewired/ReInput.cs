// Stands in for the Rewired input plug-in: ReInput.players.GetPlayer(id) gives a Player whose actions
// (ButtonA, AxisLSX, ...) are set from outside through ReInput.Host (the player's `pad N BUTTON` lines).
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		public static readonly PlayerHelper players = new PlayerHelper();

		static ReInput() { EngineHost.Resetting += Host.Reset; }

		public sealed class PlayerHelper
		{
			internal readonly Dictionary<int, Player> all = new Dictionary<int, Player>();

			public Player GetPlayer(int playerId)
			{
				Player p;
				if (!all.TryGetValue(playerId, out p))
				{
					p = new Player(playerId);
					all[playerId] = p;
				}
				return p;
			}
		}

		// Host side: the start sets pad state between frames; GetButtonDown/Up are true for one frame.
		public static class Host
		{
			public static void SetButton(int playerId, string action, bool down) { players.GetPlayer(playerId).Set(action, down); }
			public static void SetAxis(int playerId, string action, float v) { players.GetPlayer(playerId).axes[action] = v; }
			public static Joystick GetJoystick(int playerId) { return players.GetPlayer(playerId).controllers.Joysticks[0]; }
			public static void Reset() { players.all.Clear(); }
		}
	}

	public class Player
	{
		class Button { public bool down; public bool pending; public int edgeFrame = -1; }

		public readonly int id;
		public readonly ControllerHelper controllers = new ControllerHelper();
		internal readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();

		internal Player(int id) { this.id = id; }

		internal void Set(string action, bool down)
		{
			Button b = Get(action);
			if (b.down == down) return;
			b.down = down;
			b.pending = true;
		}

		Button Get(string action)
		{
			Button b;
			if (!buttons.TryGetValue(action, out b)) buttons[action] = b = new Button();
			// the first frame that looks after a change is the frame of the edge
			if (b.pending) { b.pending = false; b.edgeFrame = Time.frameCount; }
			return b;
		}

		public bool GetButton(string action) { return Get(action).down; }
		public bool GetButtonDown(string action) { Button b = Get(action); return b.down && b.edgeFrame == Time.frameCount; }
		public bool GetButtonUp(string action) { Button b = Get(action); return !b.down && b.edgeFrame == Time.frameCount; }
		public float GetAxis(string action) { float v; return axes.TryGetValue(action, out v) ? v : 0f; }
		public override string ToString() { return "Player" + id; }

		public sealed class ControllerHelper
		{
			public readonly List<Joystick> Joysticks = new List<Joystick> { new Joystick() };
		}
	}

	// Rumble is only recorded: the last levels and durations set, and how many times.
	public class Joystick
	{
		public bool supportsVibration = true;
		public int vibrationMotorCount = 2;
		public float LeftLevel, RightLevel, LeftDuration, RightDuration;
		public int VibrationCount;

		public void SetVibration(float leftMotorLevel, float rightMotorLevel, float leftMotorDuration, float rightMotorDuration)
		{
			LeftLevel = leftMotorLevel;
			RightLevel = rightMotorLevel;
			LeftDuration = leftMotorDuration;
			RightDuration = rightMotorDuration;
			VibrationCount++;
		}
	}
}
