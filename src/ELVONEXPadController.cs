/*
 * Turns one player's gamepad input into UI actions and a screen-space pad cursor. It reads through
 * a Rewired player when one was found for the pad id, and otherwise through Input Manager names
 * built from InputPrefix plus a string chosen by GamepadType. Ini sets up both sources, and
 * GetAxis, GetButtonString and the GetButton wrappers read through them. Each frame, Update lets
 * the topmost open overlay take the input (and usually returns early), then runs menu selection,
 * back handling and directional navigation, and finally saves the previous axis values and
 * advances the repeat timers. UpdateVirtualCursorPosition steers, clamps, jumps and tile-snaps the
 * cursor, and the escape helpers share WasEscape, which LateUpdate clears once per frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;

public class ELVONEXPadController : ELVONEXInputController
{
	/// <summary>
	/// Logical buttons that GetButtonString turns into a name for the active source and gamepad
	/// type. A value with no case in the chosen table yields an empty string, which the GetButton
	/// wrappers treat as not pressed. Under Rewired only the first ten values, A through RS, have
	/// names.
	/// </summary>
	public enum PAD_BUTTON
	{
		A,
		B,
		X,
		Y,
		LB,
		RB,
		BACK,
		START,
		LS,
		RS,
		SELECT,
		B0,
		B1,
		B2,
		B3,
		B4,
		B5,
		B6,
		B7,
		B8,
		B9,
		B10,
		B11,
		B12,
		B13,
		B14,
		B15,
		B16,
		B17,
		B18,
		B19
	}

	/// <summary>
	/// Logical axes resolved by GetAxis. Under Rewired, TRIGGERS always reads 0. Without Rewired,
	/// each gamepad type maps these to its own Input Manager axis names.
	/// </summary>
	public enum PAD_AXIS
	{
		LS_X_AXIS,
		LS_Y_AXIS,
		RS_X_AXIS,
		RS_Y_AXIS,
		D_X_AXIS,
		D_Y_AXIS,
		LT,
		RT,
		TRIGGERS
	}

	/// <summary>
	/// Set by Ini from the connected joystick's name. It only matters while RewiredPlayer is null,
	/// where it selects the name tables that GetAxis and GetButtonString use.
	/// </summary>
	public enum EGamepadType
	{
		GENERIC,
		XBOX360,
		AMAZON_TV,
		NVIDIA_SHIELD,
		OTHER
	}
	
	/// <summary>
	/// Fetched lazily from ELVONEXIngameUI the first time Update reaches the in-world item
	/// shortcuts, then reused for later frames.
	/// </summary>
	private ELVONEXItemsController MyItemsController;

	/// <summary>
	/// Together with WasFirstDefultSelection, makes Update try a default main-menu selection once
	/// at start and once after each change of the current panel, not every frame.
	/// </summary>
	private GameObject LastMainMenuPanel = null;
	/// <summary>
	/// Reset to null at the top of every Update and set after a non-toggle Selectable is activated,
	/// so the several A-handling blocks cannot activate the same element twice in one frame.
	/// </summary>
	private Selectable LastInvokedSelectable = null;
	private bool WasFirstDefultSelection = false;
	
	/// <summary>
	/// Start compares x against -666 to tell that no position has been assigned yet. Holds pixel
	/// coordinates, not world units.
	/// </summary>
	Vector2 VirtualCursorPosition = new Vector2(-666.0f, -666.0f);
	/// <summary>
	/// Per-frame stick offset, reshaped and then converted into screen pixels in
	/// UpdateVirtualCursorPosition before being added to the cursor.
	/// </summary>
	Vector2 CursorOffset = Vector2.zero;
	/// <summary>
	/// The last tile-snapped screen position that was copied back into VirtualCursorPosition on a
	/// frame without stick motion.
	/// </summary>
	Vector2 LastSnappedCursorPosition = Vector2.zero;
	/// <summary>
	/// Acceleration ramp for continuous cursor motion. It is 0 while the stick is idle, clamped to
	/// 0..1 while moving, and scales each frame's step.
	/// </summary>
	private float TimeOfMove = 0.0f;
	/// <summary>
	/// Stick magnitude from the previous cursor update. A value of 0 means the stick was idle, so
	/// the next push starts with a fixed-size jump.
	/// </summary>
	private float PrevMagnitude = 0.0f;
	
	/// <summary>
	/// Previous-frame axis values used for edge detection. They are written only when Update
	/// reaches its end, so after a frame that returned early they still hold an older reading.
	/// </summary>
	private float PrevDPadXAxis    = 0.0f;
	private float PrevDPadYAxis    = 0.0f;
	private float PrevLSPadXAxis   = 0.0f;
	private float PrevLSPadYAxis   = 0.0f;
	
	/// <summary>
	/// Unscaled-time accumulator. Each time it passes RepeatButtonHoldTime it drops by that amount
	/// and DoRepeatInput is set for that frame. For example, this steps whole-number sliders about
	/// every 0.15 s.
	/// </summary>
	private float MoveByInputTickTime = 0.0f;
	
	/// <summary>
	/// True only on the frame the D-pad Y value goes from zero or below to above zero. Update uses
	/// it to press FasterButton.
	/// </summary>
	[HideInInspector]
	public bool IsDPadUp = false;
	[HideInInspector]
	public bool IsDPadDown = false;
	
	/// <summary>
	/// Period in seconds shared by both repeat timers, MoveByInputTickTime and
	/// RepeatButtonHoldTimer.
	/// </summary>
	private float RepeatButtonHoldTime = 0.15f;
	/// <summary>
	/// Set at the end of Update and read by the next frame's navigation. The timer is forced to
	/// -0.25 while the left stick is centred, so a held push first repeats after about 0.4 s (0.25
	/// + 0.15), then every 0.15 s.
	/// </summary>
	private bool DoRepeatButton = false;
	private float RepeatButtonHoldTimer = 0.0f;
	
	/// <summary>
	/// Previous frame's thresholded LT/RT state. It lets IsLTPressed and IsRTPressed be true only
	/// on the frame an axis first exceeds 0.2.
	/// </summary>
	private bool WasDownAxisLT = false;
	private bool WasDownAxisRT = false;
	[HideInInspector]
	public bool IsLTPressed = false;
	[HideInInspector]
	public bool IsRTPressed = false;
	
	/// <summary>
	/// Prepended to every Input Manager name. SetPadID rebuilds it as "P" + (id + 1) + "_", so id 1
	/// gives "P2_".
	/// </summary>
	public string InputPrefix = "P1_";
	public int PadID = 0; // 0 -> 1P, 1 -> 2P, ...
	/// <summary>
	/// Null until Ini. When it is non-null, every axis and button read goes through it and
	/// GamepadType is ignored.
	/// </summary>
	private Player RewiredPlayer = null;
	
	//----------------------------------------------------------
	//-- CURSOR
	public GameObject PadCursor;
	/// <summary>
	/// Cached by UpdatePadCursor from the PadCursor object. Update drives its Click trigger and
	/// Hold flag from A.
	/// </summary>
	public Animator PadCursorAnimator;
	
	/// <summary>
	/// Screen position last written to PadCursor after tile snapping. Start, OnEnable and
	/// SetVirtualCursorPosition also assign it directly.
	/// </summary>
	[HideInInspector]
	public Vector2 SnappedCursorPosition;
	
	/// <summary>
	/// While set, Update calls OnEnable again each frame so PadCursor is looked up. It is cleared
	/// only when an Update runs to its end.
	/// </summary>
	private bool IsFirstUpdate = true;
	[HideInInspector]
	public bool WasFirstPadMove = false;
	/// <summary>
	/// Ensures the story-map cursor is switched on automatically only once.
	/// </summary>
	private bool WasFirstCursorActivate = false;
	
	//----------------------------------------------------------
	//-- INPUT CODES
	private bool WasLTOnMacIni = false;
	private bool WasRTOnMacIni = false;
	/// <summary>
	/// Defaults to GENERIC and keeps its last value when Ini finds no joystick name at this pad's
	/// index.
	/// </summary>
	public EGamepadType GamepadType = EGamepadType.GENERIC;
	
	/// <summary>
	/// Places the virtual cursor before base.Start runs. It uses this player's saved squad position
	/// from the game input mode if one exists, otherwise the screen centre while still unset.
	/// </summary>
	private void Start()
	{
		ELVONEXInputModeGame mode = GetInputMode(CYEINPUTMODE.GAME) as ELVONEXInputModeGame;
		// Picks the P2 or P1 saved squad position by Player, and treats an x of -666 as nothing
		// saved.
		if(mode != null && (Player == ELVONEX_PLAYER.PLAYER2 ? mode.MyLastP2SquadPosition.x != -666.0f : mode.MyLastP1SquadPosition.x != -666.0f))
		{
			// WorldToScreenPoint yields pixels, so the cursor is kept in screen space from here
			// on.
			Vector3 squadScreenPos = Camera.main.WorldToScreenPoint(mode.MyLastP1SquadPosition);
			if(Player == ELVONEX_PLAYER.PLAYER2)
			{
				squadScreenPos = Camera.main.WorldToScreenPoint(mode.MyLastP2SquadPosition);
			}
			VirtualCursorPosition.x = squadScreenPos.x;
			VirtualCursorPosition.y = squadScreenPos.y;
			if(ELVONEXMainConfig.Get().DebugSettings.DebugGamePadInputs)Debug.LogError(VirtualCursorPosition.x);
		}
		else
		{
			if(VirtualCursorPosition.x == -666.0f)
			{
				// Centring is skipped while a story map controller exists but is not initialized.
				// In that case the unset -666 position remains and SnappedCursorPosition copies
				// it.
				if(ELVONEXWorldController.Get() == null || ELVONEXWorldController.Get().StoryMapController == null || ELVONEXWorldController.Get().StoryMapController.IsInitialized())
				{
					VirtualCursorPosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f);
				}
			}
		}
		SnappedCursorPosition = VirtualCursorPosition;
		
		base.Start();
		
		// Asks ELVONEXForGamePadObjectsActivator, when one exists, to force an update. OnDestroy
		// repeats the call when this controller goes away.
		if(ELVONEXForGamePadObjectsActivator.Get() != null)
		{
			ELVONEXForGamePadObjectsActivator.Get().DoForceUpdate();
		}
	}
	
	private void OnDestroy()
	{
		if(ELVONEXForGamePadObjectsActivator.Get() != null)
		{
			ELVONEXForGamePadObjectsActivator.Get().DoForceUpdate();
		}
	}
	
	/// <summary>
	/// Keeps the Rewired player index and the Input Manager prefix in step. Ini then re-derives
	/// GamepadType from the joystick name at the same index.
	/// </summary>
	public void SetPadID(int id)
	{
		PadID = id;
		InputPrefix = "P" + (PadID + 1).ToString() + "_";
		Ini(PadID);
	}
	
	// 0 - 1, 0 - 1, 0.0 - inf
	public void Vibrate(float leftLevel = 1.0f, float rightLevel = 1.0f, float duration = 0.4f)
	{
		// Sets the same levels on every Rewired joystick of this player that supports vibration
		// and has at least one motor, using the duration for both motors. Without a Rewired player
		// nothing vibrates.
		if(RewiredPlayer != null)
		{
			foreach(Rewired.Joystick j in RewiredPlayer.controllers.Joysticks)
			{
				if(!j.supportsVibration)
				{
					continue;
				}
				
				if(j.vibrationMotorCount > 0)
				{
					j.SetVibration(leftLevel, rightLevel, duration, duration);
				}
			}
		}
	}
	
	/// <summary>
	/// Pans vibration by where the source is relative to the camera. difference = (camX - srcX) /
	/// half the world width. With world width 40, camera x 10 and source x 0, difference is 0.5, so
	/// right becomes 0.5 and left stays 1. Only the exact ELVONEXPadController type counts.
	/// </summary>
	public static void VibrateController(ELVONEX_PLAYER player, Vector3 source_pos, float duration = 0.5f)
	{
		if(ELVONEXWorldController.Get() != null)
		{
			ELVONEXHumanArmyController army = ELVONEXWorldController.Get().GetHumanArmyController(player);
			
			// Exact type comparison, so subclasses of this controller are not vibrated.
			if(army != null && army.InputController != null && army.InputController.GetType() == typeof(ELVONEXPadController))
			{
				// Divides by half the GlobalBounds width, so a source at the camera's x gives 0
				// and leaves both levels at 1.
				float difference = (Camera.main.transform.position.x - source_pos.x) / (ELVONEXWorldController.Get().GlobalBounds.size.x * 0.5f);
				float left = 1.0f;
				float right = 1.0f;
				
				if(difference > 0.0f)
				{
					right = 1.0f - difference;
				}
				
				// A negative difference, meaning the source is to the right of the camera, lowers
				// left instead. For example, -0.25 gives left 0.75 and right 1.
				if(difference < 0.0f)
				{
					left = 1.0f - (-difference);
				}
				
				Debug.Log("Left: " + left + " Right: " + right);
				
				(army.InputController as ELVONEXPadController).Vibrate(left, right, duration);
			}
		}
	}
	
	public void Ini(int joystickID)
	{
		// Cleared first, then set to whatever Rewired returns for this index.
		RewiredPlayer = null;
		RewiredPlayer = Rewired.ReInput.players.GetPlayer(joystickID);
		
		if(ELVONEXMainConfig.Get().DebugSettings.DebugGamePadInputs)Debug.Log("RewiredPlayer: " + RewiredPlayer);
		
		// Collects only non-empty joystick names and stops after two, so the index counts
		// non-empty names rather than Unity's joystick slots. For example, names "", "P", "Q"
		// become the list P, Q, and id 0 selects P. Ids of 2 or more never match, leaving
		// GamepadType unchanged.
		List<string> joysticks = new List<string>();
		string inputPrefix = string.Empty;
		for(int i = 0; i < Input.GetJoystickNames().Length; i++)
		{
			if(Input.GetJoystickNames()[i].Length > 0)
			{
				joysticks.Add(Input.GetJoystickNames()[i]);
			}
			if(joysticks.Count >= 2)
			{
				break;
			}
		}
		
		if(joystickID >= 0 && joystickID < joysticks.Count)
		{
			Debug.Log(joysticks[joystickID]);
			// The lowercased name is matched against fixed substrings in order, and the first
			// match sets the type. The first test only applies on Android mobile. The GENERIC test
			// needs two substrings together, and a name that matches none becomes OTHER.
			if(Application.platform == RuntimePlatform.Android && Application.isMobilePlatform && joysticks[joystickID].ToLower().Contains("amazon"))
			{
				GamepadType = EGamepadType.AMAZON_TV;
			}
			else
			{
				if(joysticks[joystickID].ToLower().Contains("xbox") || joysticks[joystickID].ToLower().Contains("x-box"))
				{
					GamepadType = EGamepadType.XBOX360;
				}
				else if(joysticks[joystickID].ToLower().Contains("nvidia") || joysticks[joystickID].ToLower().Contains("shield"))
				{
					GamepadType = EGamepadType.NVIDIA_SHIELD;
				}
				else if(joysticks[joystickID].ToLower().Contains("generic") && joysticks[joystickID].ToLower().Contains("joystick"))
				{
					GamepadType = EGamepadType.GENERIC;
				}
				else
				{
					GamepadType = EGamepadType.OTHER;
				}
			}
		}
	}
	
	/// <summary>
	/// Sets the raw and snapped positions together, so the next cursor update starts from exactly
	/// this point.
	/// </summary>
	public void SetVirtualCursorPosition(Vector3 newPos)
	{
		SnappedCursorPosition = VirtualCursorPosition = newPos;
	}
	
	private void OnEnable()
	{
		// Finds the cursor object on first enable. Because Update calls OnEnable while
		// IsFirstUpdate is set, this lookup also repeats each frame until an Update completes.
		if(IsFirstUpdate)
		{
			UpdatePadCursor();
		}
		
		if(PadCursor != null && ELVONEXWorldController.Get() != null)
		{
			// Shows the cursor automatically only outside the story map. There,
			// UpdateVirtualCursorPosition activates it after the first pad move.
			if(!PadCursor.GetActive() && ELVONEXWorldController.Get().StoryMapController == null)
			{
				PadCursor.SetActive(true);
			}
			// Re-syncs the snapped position with wherever the cursor object currently is.
			SnappedCursorPosition = PadCursor.transform.position;
		}
	}
	
	private void OnDisable()
	{
		// Update can switch navigation events off during setup, so disabling this controller turns
		// them back on before hiding the cursor.
		if(EventSystem.current != null)
		{
			EventSystem.current.sendNavigationEvents = true;
		}
		
		if(PadCursor != null)
		{
			if(PadCursor.GetActive())
			{
				PadCursor.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Picks the cursor object from the story map UI, from the in-game UI per player, or from the
	/// main menu UI, then caches its Animator. If none of these UIs exists, PadCursor keeps its
	/// inspector value.
	/// </summary>
	private void UpdatePadCursor()
	{
		if(ELVONEXWorldController.Get() != null)
		{
			if(ELVONEXWorldController.IsStoryMap)
			{
				PadCursor = ELVONEXStoryMapUI.Get().PadCursor;
			}
			else
			{
				if(Player == ELVONEX_PLAYER.PLAYER2)
				{
					PadCursor = ELVONEXIngameUI.Get().P2PadCursor;
				}
				else
				{
					PadCursor = ELVONEXIngameUI.Get().P1PadCursor;
				}
			}
		}
		else if(ELVONEXMainMenuUI.Get() != null)
		{
			PadCursor = ELVONEXMainMenuUI.Get().PadCursor;
		}
		
		if(PadCursor != null)
		{
			PadCursorAnimator = PadCursor.GetComponent<Animator>();
		}
	}
	
	/// <summary>
	/// True when either in-world human army, or either main menu player, uses exactly
	/// ELVONEXPadController.
	/// </summary>
	public static bool IsSomeGamePad()
	{
		ELVONEXHumanArmyController army = null;
		// Checks the leading player first and then the opponent. If neither uses this exact class,
		// it still falls through to the main-menu players when a main menu UI exists.
		if(ELVONEXWorldController.Get() != null)
		{
			army = ELVONEXWorldController.Get().GetHumanArmyController(ELVONEXWorldController.Get().GetLeadingPlayer());
			if(army != null && army.InputController != null && army.InputController.GetType() == typeof(ELVONEXPadController))
			{
				return true;
			}
			
			army = ELVONEXWorldController.Get().GetHumanArmyController(ELVONEXWorldController.Get().GetOpponentPlayer());
			if(army != null && army.InputController != null && army.InputController.GetType() == typeof(ELVONEXPadController))
			{
				return true;
			}
		}
		if(ELVONEXMainMenuUI.Get() != null)
		{
			army = ELVONEXMainMenuUI.Get().HumanArmyControllerPlayer1;
			if(army == null || army.InputController == null || army.InputController.GetType() != typeof(ELVONEXPadController))
			{
				army = ELVONEXMainMenuUI.Get().HumanArmyControllerPlayer2;
				if(army == null || army.InputController == null || army.InputController.GetType() != typeof(ELVONEXPadController))
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}
	
	public float GetAxis(PAD_AXIS axis)
	{
		// Multiplier for the final Input Manager read. Only some D_Y_AXIS mappings set it to -1,
		// flipping that axis's sign.
		float finalValue = 1.0f;
		
		string s = string.Empty;
		
		if(RewiredPlayer != null)
		{
			switch(axis)
			{
				case PAD_AXIS.LS_X_AXIS: s = "AxisLSX"; break;
				case PAD_AXIS.LS_Y_AXIS: s = "AxisLSY"; break;
				case PAD_AXIS.RS_X_AXIS: s = "AxisRSX"; break;
				case PAD_AXIS.RS_Y_AXIS: s = "AxisRSY"; break;
				// Under Rewired, the digital D-pad actions take precedence over the analog DPadX
				// action. With both held, right wins and 1 is returned.
				case PAD_AXIS.D_X_AXIS:
					if(RewiredPlayer.GetButton("DPadRight")) return 1.0f;
					if(RewiredPlayer.GetButton("DPadLeft")) return -1.0f;
					s = "DPadX";
					break;
				case PAD_AXIS.D_Y_AXIS:
					if(RewiredPlayer.GetButton("DPadUp")) return 1.0f;
					if(RewiredPlayer.GetButton("DPadDown")) return -1.0f;
					s = "DPadY";
					break;
				case PAD_AXIS.LT: s = "AxisLT"; break;
				case PAD_AXIS.RT: s = "AxisRT"; break;
				case PAD_AXIS.TRIGGERS: return 0.0f;
			}
			// The Rewired path returns here, so finalValue and the Input Manager read below never
			// apply to it.
			return RewiredPlayer.GetAxis(s);
		}
		else
		{
			// Without Rewired, each GamepadType, and for XBOX360 also the platform, maps logical
			// axes to its own Input Manager axis names, which are used exactly as listed.
			if(GamepadType == EGamepadType.AMAZON_TV)
			{
				switch(axis)
				{
					case PAD_AXIS.LS_X_AXIS: s = "LS X Axis"; break;
					case PAD_AXIS.LS_Y_AXIS: s = "LS Y Axis"; break;
					case PAD_AXIS.RS_X_AXIS: s = "Triggers"; break;
					case PAD_AXIS.RS_Y_AXIS: s = "RS X Axis"; break;
					case PAD_AXIS.D_X_AXIS: s = "RS Y Axis"; break;
					case PAD_AXIS.D_Y_AXIS: s = "D-Pad X Axis"; finalValue = -1.0f; break;
					case PAD_AXIS.LT: s = "LT"; break;
					case PAD_AXIS.RT: s = "RT"; break;
					case PAD_AXIS.TRIGGERS: s = "Triggers"; break;
				}
			}
			else if(GamepadType == EGamepadType.XBOX360)
			{
				if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
				{
					switch(axis)
					{
						case PAD_AXIS.LS_X_AXIS: s = "LS X Axis"; break;
						case PAD_AXIS.LS_Y_AXIS: s = "LS Y Axis"; break;
						case PAD_AXIS.RS_X_AXIS: s = "Triggers"; break;
						// Maps the raw reading r from -1..1 to 0..1 as (1 + r) / 2, so r = 0.5
						// gives 0.75. Until a reading other than 0 or 0.5 arrives, those two
						// values return 0. Once the latch is set, they are rescaled too, so r = 0
						// then gives 0.5.
						case PAD_AXIS.LT:
							float lt = Input.GetAxis(InputPrefix + "RS Y Axis");
							if(lt == 0.0f || lt == 0.5f)if(!WasLTOnMacIni)return 0.0f;
							WasLTOnMacIni = true;
							lt = (1.0f + lt) / 2.0f;
							return lt;
						case PAD_AXIS.RT:
							float rt = Input.GetAxis(InputPrefix + "D-Pad X Axis");
							if(rt == 0.0f || rt == 0.5f)if(!WasRTOnMacIni)return 0.0f;
							WasRTOnMacIni = true;
							rt = (1.0f + rt) / 2.0f;
							return rt;
						case PAD_AXIS.RS_Y_AXIS: s = "RS X Axis"; break;
						// On this path D-pad X is rebuilt from two button names. Holding both
						// cancels to 0, "Start" alone gives -1 and "LS" alone gives 1.
						case PAD_AXIS.D_X_AXIS:
							bool right = Input.GetButton(InputPrefix + "Start");
							bool left = Input.GetButton(InputPrefix + "LS");
							if(right && left) return 0.0f;
							if(right) return -1.0f;
							if(left) return 1.0f;
							return 0.0f;
						// D-pad Y is likewise rebuilt from two button names: "RB" gives 1, "Back"
						// gives -1 and both together give 0.
						case PAD_AXIS.D_Y_AXIS:
							bool top = Input.GetButton(InputPrefix + "RB");
							bool bottom = Input.GetButton(InputPrefix + "Back");
							if(top && bottom) return 0.0f;
							if(top) return 1.0f;
							if(bottom) return -1.0f;
							return 0.0f;
						case PAD_AXIS.TRIGGERS: return 0.0f;
					}
				}
				else if(Application.platform == RuntimePlatform.Android)
				{
					switch(axis)
					{
						case PAD_AXIS.LS_X_AXIS: s = "0 Axis"; break;
						case PAD_AXIS.LS_Y_AXIS: s = "1 Axis"; break;
						case PAD_AXIS.RS_X_AXIS: s = "2 Axis"; break;
						case PAD_AXIS.RS_Y_AXIS: s = "3 Axis"; break;
						case PAD_AXIS.D_X_AXIS: s = "4 Axis"; break;
						case PAD_AXIS.D_Y_AXIS: s = "5 Axis"; finalValue = -1.0f; break;
						case PAD_AXIS.LT: s = "LT"; break;
						case PAD_AXIS.RT: s = "RT"; break;
						case PAD_AXIS.TRIGGERS: s = "6 Axis"; break;
					}
				}
				else
				{
					switch(axis)
					{
						case PAD_AXIS.LS_X_AXIS: s = "LS X Axis"; break;
						case PAD_AXIS.LS_Y_AXIS: s = "LS Y Axis"; break;
						case PAD_AXIS.RS_X_AXIS: s = "RS X Axis"; break;
						case PAD_AXIS.RS_Y_AXIS: s = "RS Y Axis"; break;
						case PAD_AXIS.D_X_AXIS: s = "D-Pad X Axis"; break;
						case PAD_AXIS.D_Y_AXIS: s = "D-Pad Y Axis"; break;
						case PAD_AXIS.LT: s = "LT"; break;
						case PAD_AXIS.RT: s = "RT"; break;
						case PAD_AXIS.TRIGGERS: s = "Triggers"; break;
					}
				}
			}
			else if(GamepadType == EGamepadType.GENERIC)
			{
				switch(axis)
				{
					case PAD_AXIS.LS_X_AXIS: s = "LS X Axis"; break;
					case PAD_AXIS.LS_Y_AXIS: s = "LS Y Axis"; break;
					case PAD_AXIS.RS_X_AXIS: s = "Triggers"; break;
					case PAD_AXIS.RS_Y_AXIS: s = "RS Y Axis"; break;
					case PAD_AXIS.D_X_AXIS: s = "D-Pad X Axis"; break;
					case PAD_AXIS.D_Y_AXIS: s = "D-Pad Y Axis"; break;
					// For this type LT and RT are digital, reading 1 while the prefixed "LB" or
					// "RB" button is held and 0 otherwise. This still clears the 0.2 threshold
					// that Update applies.
					case PAD_AXIS.LT:
						if(Input.GetButton(InputPrefix + "LB"))
						{
							return 1.0f;
						}
						return 0.0f;
					case PAD_AXIS.RT:
						if(Input.GetButton(InputPrefix + "RB"))
						{
							return 1.0f;
						}
						return 0.0f;
					case PAD_AXIS.TRIGGERS: s = "RS X Axis"; break;
				}
			}
			else if(GamepadType == EGamepadType.NVIDIA_SHIELD)
			{
				switch(axis)
				{
					case PAD_AXIS.LS_X_AXIS: s = "0 Axis"; break;
					case PAD_AXIS.LS_Y_AXIS: s = "1 Axis"; break;
					case PAD_AXIS.RS_X_AXIS: s = "2 Axis"; break;
					case PAD_AXIS.RS_Y_AXIS: s = "3 Axis"; break;
					case PAD_AXIS.D_X_AXIS: s = "4 Axis"; break;
					case PAD_AXIS.D_Y_AXIS: s = "5 Axis"; finalValue = -1.0f; break;
					case PAD_AXIS.LT: s = "6 Axis"; break;
					case PAD_AXIS.RT: s = "7 Axis"; break;
					case PAD_AXIS.TRIGGERS: s = "8 Axis"; break;
				}
			}
			else if(GamepadType == EGamepadType.OTHER)
			{
				switch(axis)
				{
					case PAD_AXIS.LS_X_AXIS: s = "LS X Axis"; break;
					case PAD_AXIS.LS_Y_AXIS: s = "LS Y Axis"; break;
					case PAD_AXIS.RS_X_AXIS: s = "Triggers"; break;
					case PAD_AXIS.RS_Y_AXIS: s = "RS X Axis"; break;
					case PAD_AXIS.D_X_AXIS: s = "RS Y Axis"; break;
					case PAD_AXIS.D_Y_AXIS: s = "D-Pad X Axis"; break;
					case PAD_AXIS.LT: s = "LS"; break;
					case PAD_AXIS.RT: s = "RS"; break;
					case PAD_AXIS.TRIGGERS: s = "D-Pad Y Axis"; break;
				}
			}
		}
		
		// An empty name occurs only when the table had no case for the axis. The method then
		// returns 0 and logs the axis in debug mode.
		if(s.Length > 0)
		{
			return Input.GetAxis(InputPrefix + s) * finalValue;
		}
		else
		{
			if(ELVONEXMainConfig.Get().DebugSettings.DebugGamePadInputs)Debug.LogError(axis);
		}
		return 0.0f;
	}
	
	public string GetButtonString(PAD_BUTTON button)
	{
		string s = string.Empty;
		
		// Under Rewired the result is an action name read straight from the player. Values past RS
		// return an empty string.
		if(RewiredPlayer != null)
		{
			switch(button)
			{
				case PAD_BUTTON.A: s = "ButtonA"; break;
				case PAD_BUTTON.B: s = "ButtonB"; break;
				case PAD_BUTTON.X: s = "ButtonX"; break;
				case PAD_BUTTON.Y: s = "ButtonY"; break;
				case PAD_BUTTON.LB: s = "ButtonLB"; break;
				case PAD_BUTTON.RB: s = "ButtonRB"; break;
				case PAD_BUTTON.BACK: s = "ButtonBack"; break;
				case PAD_BUTTON.START: s = "ButtonStart"; break;
				case PAD_BUTTON.LS: s = "ButtonLS"; break;
				case PAD_BUTTON.RS: s = "ButtonRS"; break;
			}
			return s;
		}
		else
		{
			// Without Rewired, the strings are Input Manager button names that later get
			// InputPrefix. Several logical buttons can share one name; for example, under
			// AMAZON_TV both START and SELECT give "7", so one press reports both.
			if(GamepadType == EGamepadType.AMAZON_TV)
			{
				switch(button)
				{
					case PAD_BUTTON.A: s = "0"; break;
					case PAD_BUTTON.B: s = "1"; break;
					case PAD_BUTTON.X: s = "2"; break;
					case PAD_BUTTON.Y: s = "3"; break;
					case PAD_BUTTON.LB: s = "4"; break;
					case PAD_BUTTON.RB: s = "5"; break;
					case PAD_BUTTON.BACK: s = "6"; break;
					case PAD_BUTTON.START: s = "7"; break;
					case PAD_BUTTON.LS: s = "8"; break;
					case PAD_BUTTON.RS: s = "9"; break;
					case PAD_BUTTON.SELECT: s = "7"; break;
					case PAD_BUTTON.B11: s = "11"; break;
					case PAD_BUTTON.B12: s = "12"; break;
					case PAD_BUTTON.B13: s = "13"; break;
					case PAD_BUTTON.B14: s = "14"; break;
					case PAD_BUTTON.B15: s = "15"; break;
					case PAD_BUTTON.B16: s = "16"; break;
					case PAD_BUTTON.B17: s = "17"; break;
					case PAD_BUTTON.B18: s = "18"; break;
					case PAD_BUTTON.B19: s = "19"; break;
				}
			}
			else if(GamepadType == EGamepadType.XBOX360)
			{
				if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
				{
					switch(button)
					{
						case PAD_BUTTON.A: s = "16"; break;
						case PAD_BUTTON.B: s = "17"; break;
						case PAD_BUTTON.X: s = "18"; break;
						case PAD_BUTTON.Y: s = "19"; break;
						case PAD_BUTTON.LB: s = "13"; break;
						case PAD_BUTTON.RB: s = "14"; break;
						case PAD_BUTTON.BACK: s = "Select"; break;
						case PAD_BUTTON.START: s = "RS"; break;
						case PAD_BUTTON.LS: s = "11"; break;
						case PAD_BUTTON.RS: s = "12"; break;
						case PAD_BUTTON.SELECT: s = "Select"; break;
						case PAD_BUTTON.B11: s = "11"; break;
						case PAD_BUTTON.B12: s = "12"; break;
						case PAD_BUTTON.B13: s = "13"; break;
						case PAD_BUTTON.B14: s = "14"; break;
						case PAD_BUTTON.B15: s = "15"; break;
						case PAD_BUTTON.B16: s = "16"; break;
						case PAD_BUTTON.B17: s = "17"; break;
						case PAD_BUTTON.B18: s = "18"; break;
						case PAD_BUTTON.B19: s = "19"; break;
					}
				}
				else
				{
					switch(button)
					{
						case PAD_BUTTON.A: s = "A"; break;
						case PAD_BUTTON.B: s = "B"; break;
						case PAD_BUTTON.X: s = "X"; break;
						case PAD_BUTTON.Y: s = "Y"; break;
						case PAD_BUTTON.LB: s = "LB"; break;
						case PAD_BUTTON.RB: s = "RB"; break;
						case PAD_BUTTON.BACK: s = "Back"; break;
						// On Android this type uses different names for START and SELECT than on
						// other platforms.
						case PAD_BUTTON.START: s = Application.platform == RuntimePlatform.Android ? "10" : "Start"; break;
						case PAD_BUTTON.LS: s = "LS"; break;
						case PAD_BUTTON.RS: s = "RS"; break;
						case PAD_BUTTON.SELECT: s = Application.platform == RuntimePlatform.Android ? "7" : "Select"; break;
						case PAD_BUTTON.B11: s = "11"; break;
						case PAD_BUTTON.B12: s = "12"; break;
						case PAD_BUTTON.B13: s = "13"; break;
						case PAD_BUTTON.B14: s = "14"; break;
						case PAD_BUTTON.B15: s = "15"; break;
						case PAD_BUTTON.B16: s = "16"; break;
						case PAD_BUTTON.B17: s = "17"; break;
						case PAD_BUTTON.B18: s = "18"; break;
						case PAD_BUTTON.B19: s = "19"; break;
					}
				}
			}
			else if(GamepadType == EGamepadType.NVIDIA_SHIELD)
			{
				switch(button)
				{
					case PAD_BUTTON.A: s = "0"; break;
					case PAD_BUTTON.B: s = "1"; break;
					case PAD_BUTTON.X: s = "2"; break;
					case PAD_BUTTON.Y: s = "3"; break;
					case PAD_BUTTON.LB: s = "4"; break;
					case PAD_BUTTON.RB: s = "5"; break;
					case PAD_BUTTON.BACK: s = "11"; break;
					case PAD_BUTTON.START: s = "10"; break;
					case PAD_BUTTON.LS: s = "8"; break;
					case PAD_BUTTON.RS: s = "9"; break;
					case PAD_BUTTON.SELECT: s = "6"; break;
					case PAD_BUTTON.B11: s = "11"; break;
					case PAD_BUTTON.B12: s = "12"; break;
					case PAD_BUTTON.B13: s = "13"; break;
					case PAD_BUTTON.B14: s = "14"; break;
					case PAD_BUTTON.B15: s = "15"; break;
					case PAD_BUTTON.B16: s = "16"; break;
					case PAD_BUTTON.B17: s = "17"; break;
					case PAD_BUTTON.B18: s = "18"; break;
					case PAD_BUTTON.B19: s = "19"; break;
				}
			}
			else if(GamepadType == EGamepadType.GENERIC)
			{
				switch(button)
				{
					case PAD_BUTTON.A: s = "2"; break;
					case PAD_BUTTON.B: s = "1"; break;
					case PAD_BUTTON.X: s = "3"; break;
					case PAD_BUTTON.Y: s = "0"; break;
					case PAD_BUTTON.LB: s = "6"; break;
					case PAD_BUTTON.RB: s = "7"; break;
					case PAD_BUTTON.BACK: s = "8"; break;
					case PAD_BUTTON.START: s = "9"; break;
					case PAD_BUTTON.LS: s = "10"; break;
					case PAD_BUTTON.RS: s = "11"; break;
					case PAD_BUTTON.SELECT: s = "LT"; break;
					case PAD_BUTTON.B11: s = "RT"; break;
					case PAD_BUTTON.B12: s = "12"; break;
					case PAD_BUTTON.B13: s = "13"; break;
					case PAD_BUTTON.B14: s = "14"; break;
					case PAD_BUTTON.B15: s = "15"; break;
					case PAD_BUTTON.B16: s = "16"; break;
					case PAD_BUTTON.B17: s = "17"; break;
					case PAD_BUTTON.B18: s = "18"; break;
					case PAD_BUTTON.B19: s = "19"; break;
				}
			}
			else if(GamepadType == EGamepadType.OTHER)
			{
				switch(button)
				{
					case PAD_BUTTON.A: s = "A"; break;
					case PAD_BUTTON.B: s = "B"; break;
					case PAD_BUTTON.X: s = "Y"; break;
					case PAD_BUTTON.Y: s = "LB"; break;
					case PAD_BUTTON.LB: s = "Back"; break;
					case PAD_BUTTON.RB: s = "Start"; break;
					case PAD_BUTTON.BACK: s = "Select"; break;
					case PAD_BUTTON.START: s = "11"; break;
					case PAD_BUTTON.LS: s = "13"; break;
					case PAD_BUTTON.RS: s = "14"; break;
					case PAD_BUTTON.SELECT: s = "Select"; break;
					case PAD_BUTTON.B11: s = "11"; break;
					case PAD_BUTTON.B12: s = "12"; break;
					case PAD_BUTTON.B13: s = "13"; break;
					case PAD_BUTTON.B14: s = "14"; break;
					case PAD_BUTTON.B15: s = "15"; break;
					case PAD_BUTTON.B16: s = "16"; break;
					case PAD_BUTTON.B17: s = "17"; break;
					case PAD_BUTTON.B18: s = "18"; break;
					case PAD_BUTTON.B19: s = "19"; break;
				}
			}
		}
		return s;
	}
	
	/// <summary>
	/// Rewired action names are read directly, while Input Manager names get InputPrefix. An empty
	/// name from an unmapped button always reads false.
	/// </summary>
	public bool GetButton(PAD_BUTTON button)
	{
		string s = GetButtonString(button);
		if(s.Length > 0)
		{
			if(RewiredPlayer != null)
			{
				return RewiredPlayer.GetButton(s);
			}
			return Input.GetButton(InputPrefix + s);
		}
		return false;
	}
	
	/// <summary>
	/// True only on the frame of the press, so every GetButtonDown check within one Update sees the
	/// same press.
	/// </summary>
	public bool GetButtonDown(PAD_BUTTON button)
	{
		string s = GetButtonString(button);
		if(s.Length > 0)
		{
			if(RewiredPlayer != null)
			{
				return RewiredPlayer.GetButtonDown(s);
			}
			return Input.GetButtonDown(InputPrefix + s);
		}
		return false;
	}
	
	/// <summary>
	/// True only on the frame of release. Update uses it to clear the cursor's Hold animation flag.
	/// </summary>
	public bool GetButtonUp(PAD_BUTTON button)
	{
		string s = GetButtonString(button);
		if(s.Length > 0)
		{
			if(RewiredPlayer != null)
			{
				return RewiredPlayer.GetButtonUp(s);
			}
			return Input.GetButtonUp(InputPrefix + s);
		}
		return false;
	}
	
	/// <summary>
	/// Debug helper that logs a raw prefixed Input Manager button on its press frame. It is used
	/// only by the debug dump in Update.
	/// </summary>
	private void DebugIfButton(string button)
	{
		if(Input.GetButtonDown(InputPrefix + button))
		{
			Debug.Log(button);
		}
	}
	
	/// <summary>
	/// Debug helper that logs a raw prefixed Input Manager axis whenever it is non-zero.
	/// </summary>
	private void DebugIfAxis(string axis)
	{
		float value = Input.GetAxis(InputPrefix + axis);
		if(value != 0.0f)
		{
			Debug.Log(axis + ": " + value);
		}
	}
	
	/// <summary>
	/// Called after a handler has acted on an escape or back press, so later IsEscape checks in the
	/// same frame return false.
	/// </summary>
	private void UpdateEscape(bool canBeBackButton = true)
	{
		if(Input.GetKeyDown(KeyCode.Escape) || (canBeBackButton && GetButtonDown(PAD_BUTTON.BACK)))
		{
			WasEscape = true;
		}
	}
	
	/// <summary>
	/// With the nested ifs, this returns true for the Escape key or a BACK press only while
	/// WasEscape is still false. Passing false excludes BACK and leaves only the keyboard key.
	/// </summary>
	private bool IsEscape(bool canBeBackButton = true)
	{
		if(!WasEscape)
		if(Input.GetKeyDown(KeyCode.Escape) || (canBeBackButton && GetButtonDown(PAD_BUTTON.BACK)))
		{
			return true;
		}
		return false;
	}
	
	private void LateUpdate()
	{
		// Runs after all Update calls of the frame, so a consumed escape press stays blocked for
		// exactly one frame.
		WasEscape = false;
		base.LateUpdate();
	}
	
	private void Update()
	{
		// Debug dump: logs raw axes "0 Axis" to "19 Axis" and buttons "0" to "29" with the prefix,
		// then every logical axis and button through the mappings.
		if(ELVONEXMainConfig.Get().DebugSettings.DebugGamePadInputs)
		{
			for(int i = 0; i < 20; i++)
			{
				DebugIfAxis(i + " Axis");
			}
			
			for(int i = 0; i < 30; i++)
			{
				DebugIfButton("" + (i));
			}
			
			if(GetAxis(PAD_AXIS.LS_X_AXIS) != 0)Debug.Log("LS_X_AXIS " + GetAxis(PAD_AXIS.LS_X_AXIS));
			if(GetAxis(PAD_AXIS.LS_Y_AXIS) != 0)Debug.Log("LS_Y_AXIS " + GetAxis(PAD_AXIS.LS_Y_AXIS));
			if(GetAxis(PAD_AXIS.RS_X_AXIS) != 0)Debug.Log("RS_X_AXIS " + GetAxis(PAD_AXIS.RS_X_AXIS));
			if(GetAxis(PAD_AXIS.RS_Y_AXIS) != 0)Debug.Log("RS_Y_AXIS " + GetAxis(PAD_AXIS.RS_Y_AXIS));
			if(GetAxis(PAD_AXIS.D_X_AXIS) != 0)Debug.Log("D_X_AXIS " + GetAxis(PAD_AXIS.D_X_AXIS));
			if(GetAxis(PAD_AXIS.D_Y_AXIS) != 0)Debug.Log("D_Y_AXIS " + GetAxis(PAD_AXIS.D_Y_AXIS));
			if(GetAxis(PAD_AXIS.LT) != 0)Debug.Log("LT " + GetAxis(PAD_AXIS.LT));
			if(GetAxis(PAD_AXIS.RT) != 0)Debug.Log("RT " + GetAxis(PAD_AXIS.RT));
			if(GetAxis(PAD_AXIS.TRIGGERS) != 0)Debug.Log("TRIGGERS " + GetAxis(PAD_AXIS.TRIGGERS));
			
			if(GetButtonDown(PAD_BUTTON.A))Debug.Log("A");
			if(GetButtonDown(PAD_BUTTON.B))Debug.Log("B");
			if(GetButtonDown(PAD_BUTTON.X))Debug.Log("X");
			if(GetButtonDown(PAD_BUTTON.Y))Debug.Log("Y");
			if(GetButtonDown(PAD_BUTTON.LB))Debug.Log("LB");
			if(GetButtonDown(PAD_BUTTON.RB))Debug.Log("RB");
			if(GetButtonDown(PAD_BUTTON.BACK))Debug.Log("Back");
			if(GetButtonDown(PAD_BUTTON.START))Debug.Log("Start");
			if(GetButtonDown(PAD_BUTTON.LS))Debug.Log("LS");
			if(GetButtonDown(PAD_BUTTON.RS))Debug.Log("RS");
			if(GetButtonDown(PAD_BUTTON.SELECT))Debug.Log("Select");
			if(GetButtonDown(PAD_BUTTON.B0))Debug.Log("B0");
			if(GetButtonDown(PAD_BUTTON.B1))Debug.Log("B1");
			if(GetButtonDown(PAD_BUTTON.B2))Debug.Log("B2");
			if(GetButtonDown(PAD_BUTTON.B3))Debug.Log("B3");
			if(GetButtonDown(PAD_BUTTON.B4))Debug.Log("B4");
			if(GetButtonDown(PAD_BUTTON.B5))Debug.Log("B5");
			if(GetButtonDown(PAD_BUTTON.B6))Debug.Log("B6");
			if(GetButtonDown(PAD_BUTTON.B7))Debug.Log("B7");
			if(GetButtonDown(PAD_BUTTON.B8))Debug.Log("B8");
			if(GetButtonDown(PAD_BUTTON.B9))Debug.Log("B9");
			if(GetButtonDown(PAD_BUTTON.B10))Debug.Log("B10");
			if(GetButtonDown(PAD_BUTTON.B11))Debug.Log("B11");
			if(GetButtonDown(PAD_BUTTON.B12))Debug.Log("B12");
			if(GetButtonDown(PAD_BUTTON.B13))Debug.Log("B13");
			if(GetButtonDown(PAD_BUTTON.B14))Debug.Log("B14");
			if(GetButtonDown(PAD_BUTTON.B15))Debug.Log("B15");
			if(GetButtonDown(PAD_BUTTON.B16))Debug.Log("B16");
			if(GetButtonDown(PAD_BUTTON.B17))Debug.Log("B17");
			if(GetButtonDown(PAD_BUTTON.B18))Debug.Log("B18");
			if(GetButtonDown(PAD_BUTTON.B19))Debug.Log("B19");
			
			if(Input.GetKeyDown(KeyCode.Escape))Debug.Log("KeyCode.Escape");
			if(Input.GetKeyDown(KeyCode.Menu))Debug.Log("KeyCode.Menu");
		}
		
		//---------------------------------------------------------------
		//-- INIT
		bool isSubmit = Input.GetButton("Submit") || Input.GetButton("SubmitUI") || (RewiredPlayer != null && RewiredPlayer.GetButtonDown("Submit"));
		
		// Repeats the cursor lookup until the first full Update.
		if(IsFirstUpdate) OnEnable();
		
		// During the setup phase, before the game starts, only the player whose turn it is gets
		// selection and navigation input. Overlays below are still handled for both players.
		bool IsPlayerTurn = true;
		if(ELVONEXMainSetupPhaseController.Get() != null && !ELVONEXMainSetupPhaseController.Get().IsGameStarted && ELVONEXMainSetupPhaseController.Get().CurrentPlayer != Player)
		{
			IsPlayerTurn = false;
		}
		
		// Cleared every frame, so the guard only prevents double activation within the current
		// frame.
		LastInvokedSelectable = null;
		// Hides the cursor while time is stopped, after the game has finished, or when a visible
		// mouse cursor is present outside VersusHuman mode.
		if(Time.timeScale <= 0.0f || (ELVONEXWorldController.Get() != null && ELVONEXWorldController.Get().FinishedGame) || (Input.mousePresent && Cursor.visible && (ELVONEXGameStateController.LocalMultiplayerState != ELVONEXGameStateController.LocalMultiplayerStates.VersusHuman)))
		{
			if(PadCursor.GetActive())
			{
				PadCursor.SetActive(false);
			}
		}
		
		if(ELVONEXStoryMapUI.Get() != null && ELVONEXStoryMapUI.Get().IsBattlePanelActive())
		{
			PadCursor.SetActive(false);
		}
		
		// On mobile, a focused InputField owns the input. Update returns before anything else,
		// including saving the previous axis values.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if(EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
			{
				InputField inputField = EventSystem.current.currentSelectedGameObject.GetComponent<InputField>();
				if(inputField != null)
				{
					if(inputField.isFocused)
					{
						return;
					}
				}
			}
		}
		
		if(IsPlayerTurn && EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
		{
			Dropdown dropdown = EventSystem.current.currentSelectedGameObject.GetComponent<Dropdown>();
			Toggle toggle = EventSystem.current.currentSelectedGameObject.GetComponent<Toggle>();
			
			if(GetButtonDown(PAD_BUTTON.A))
			{
				// Since && binds tighter than ||, this reads as "not Android TV and not Android",
				// or "a Dropdown or Toggle is selected", or "no submit". The inner test then
				// narrows it to no submit, or a Dropdown or Toggle.
				if(!ELVONEXGameStateController.CheckIsAndroidTV() && Application.platform != RuntimePlatform.Android || (dropdown != null || toggle != null || !isSubmit))
				{
					if(!isSubmit || dropdown != null || toggle != null)
					{
						Selectable sel = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
						
						if(sel != null && sel.enabled && sel.interactable && sel.gameObject.activeInHierarchy && sel != LastInvokedSelectable)
						{
							if(ELVONEXMainConfig.Get().DebugSettings.DebugGamePadInputs)Debug.Log("sel.onClick.Invoke() " + sel + (sel.transform.parent != null ? (sel.transform.parent.name) : (string.Empty)));
							
							Button b = sel.GetComponent<Button>();
							// A Button is clicked and the frame ends here. Otherwise a Dropdown
							// opens or a Toggle flips.
							if(b != null && !isSubmit)
							{
								b.onClick.Invoke();
								return;
							}
							else
							{
								if(dropdown != null)
								{
									dropdown.Show();
								}
								else if(toggle != null)
								{
									toggle.isOn = !toggle.isOn;
								}
							}
							// Only non-toggle elements are remembered as invoked this frame.
							if(toggle == null)
							{
								LastInvokedSelectable = sel;
							}
						}
					}
				}
			}
		}
		
		// Each frame that gets this far sets this player's TimeToHide cursor value on the in-game
		// UI to 2.
		if(ELVONEXIngameUI.Get() != null)
		{
			if(Player == ELVONEX_PLAYER.PLAYER2)
			{
				ELVONEXIngameUI.Get().TimeToHideP2PadCursor = 2.0f;
			}
			else
			{
				ELVONEXIngameUI.Get().TimeToHideP1PadCursor = 2.0f;
			}
		}
		
		//---------------------------------------------------------------
		//-- INPUT AXIS
		bool DoRepeatInput = false;
		
		// Uses unscaled time, so repeat ticks keep running while timeScale is 0 in menus.
		MoveByInputTickTime += Time.unscaledDeltaTime;
		
		if(	MoveByInputTickTime > RepeatButtonHoldTime)
		{
			MoveByInputTickTime -= RepeatButtonHoldTime;
			DoRepeatInput = true;
		}
		
		// LT/RT count as down above 0.2. The Pressed flags fire only on the frame the state
		// changes from up to down.
		bool isDownAxisLT = GetAxis(PAD_AXIS.LT) > 0.2f;
		bool isDownAxisRT = GetAxis(PAD_AXIS.RT) > 0.2f;
		
		IsLTPressed = isDownAxisLT && !WasDownAxisLT;
		IsRTPressed = isDownAxisRT && !WasDownAxisRT;
		
		WasDownAxisLT = isDownAxisLT;
		WasDownAxisRT = isDownAxisRT;
		
		float lsXAxis = GetAxis(PAD_AXIS.LS_X_AXIS);
		float lsYAxis = -GetAxis(PAD_AXIS.LS_Y_AXIS); // North -> 1.0f
		float rsXAxis = GetAxis(PAD_AXIS.RS_X_AXIS);
		// Negated like the left stick's Y, so pushing up is positive. The D-pad Y read is used as
		// returned.
		float rsYAxis = -GetAxis(PAD_AXIS.RS_Y_AXIS);
		float dPadXAxis = GetAxis(PAD_AXIS.D_X_AXIS);
		float dPadYAxis = GetAxis(PAD_AXIS.D_Y_AXIS);
		
		// The D-pad edges are taken before the overlay checks, so IsDPadUp and IsDPadDown are
		// current even on frames that return early.
		IsDPadUp = PrevDPadYAxis <= 0.0f && dPadYAxis > 0.0f;
		IsDPadDown = PrevDPadYAxis >= 0.0f && dPadYAxis < 0.0f;
		
		// Overlays are checked in priority order, and the first one found active takes the frame
		// and returns. While a loading fade runs, selection is cleared and nothing else reacts.
		if(ELVONEXLoadingScreenUI.Get() != null && ELVONEXLoadingScreenUI.Get().IsFading())
		{
			EventSystem.current.SetSelectedGameObject(null);
			return;
		}
		else if(ELVONEXPremiumSummaryMessage.Get() != null && ELVONEXPremiumSummaryMessage.Get().gameObject.GetActive())
		{
			// While the premium summary is shown, selection is cleared every frame. B or escape
			// presses NoButton if visible. Otherwise X, Y and RB press Restore, Buy and NextPage
			// when visible, and LB calls ShowPrevPage; at most one of these runs per frame.
			var summary = ELVONEXPremiumSummaryMessage.Get();
			
			EventSystem.current.SetSelectedGameObject(null);
			
			if(GetButtonDown(PAD_BUTTON.B) || IsEscape())
			{
				if(summary.NoButton != null && summary.NoButton.gameObject.activeInHierarchy)
				{
					summary.NoButton.onClick.Invoke();
					// Marks the escape as consumed before returning.
					UpdateEscape();
					return;
				}
			}
			
			if(GetButtonDown(PAD_BUTTON.X) && summary.RestoreButton != null && summary.RestoreButton.gameObject.activeInHierarchy)
			{
				summary.RestoreButton.onClick.Invoke();
			}
			else if(GetButtonDown(PAD_BUTTON.Y) && summary.BuyButton != null && summary.BuyButton.gameObject.activeInHierarchy)
			{
				summary.BuyButton.onClick.Invoke();
			}
			else if(GetButtonDown(PAD_BUTTON.RB) && summary.NextPageButton != null && summary.NextPageButton.gameObject.activeInHierarchy)
			{
				summary.NextPageButton.onClick.Invoke();
			}
			else if(GetButtonDown(PAD_BUTTON.LB))
			{
				summary.ShowPrevPage();
			}
			return;
		}
		else if(ELVONEXGenericUILocker.GetCurrentUILocker(false) != null)
		{
			EventSystem.current.SetSelectedGameObject(null);
			
			ELVONEXGenericUILocker genericUILocker = ELVONEXGenericUILocker.GetCurrentUILocker(false);
			if(genericUILocker.IsInitialized() && GetButtonDown(PAD_BUTTON.B))
			{
				genericUILocker.OnClick();
			}
			return;
		}
		else if(ELVONEXGenericMessageBox.GetCurrentMessageBox() != null)
		{
			EventSystem.current.SetSelectedGameObject(null);
			
			ELVONEXGenericMessageBox messageBox = ELVONEXGenericMessageBox.GetCurrentMessageBox();
			if(messageBox.IsInitialized())
			{
				bool isClick = false;
				bool isExitOnlyButtons = false;
				Selectable button = null;
				// B maps to NoButton first, then A to YesButton, then Y to CustomButton, and the
				// first match wins. The chosen element is selected and then activated by
				// component: a Button is clicked, a Dropdown is shown, or a Toggle is flipped.
				if(messageBox.NoButton != null && messageBox.NoButton.gameObject.GetActive())
				{
					isExitOnlyButtons = true;
					if(GetButtonDown(PAD_BUTTON.B))
					{
						button = messageBox.NoButton;
						isClick = true;
					}
				}
				if(!isClick && GetButtonDown(PAD_BUTTON.A))
				{
					if(messageBox.YesButton != null && messageBox.YesButton.gameObject.GetActive())
					{
						button = messageBox.YesButton;
						isClick = true;
					}
				}
				if(!isClick && GetButtonDown(PAD_BUTTON.Y))
				{
					if(messageBox.CustomButton != null && messageBox.CustomButton.gameObject.GetActive())
					{
						button = messageBox.CustomButton;
						isClick = true;
					}
				}
				if(button != null && button.interactable && button.gameObject.GetActive())
				{
					EventSystem.current.SetSelectedGameObject(button.gameObject);
					
					Selectable sel = button.GetComponent<Selectable>();
					
					if(sel != null && sel != LastInvokedSelectable)
					{
						if(ELVONEXMainConfig.Get().DebugSettings.DebugGamePadInputs)Debug.Log("sel.onClick.Invoke() " + sel + (sel.transform.parent != null ? (sel.transform.parent.name) : (string.Empty)));
						
						Button b = sel.GetComponent<Button>();
						if(b != null)
						{
							b.onClick.Invoke();
						}
						else
						{
							Dropdown d = sel.GetComponent<Dropdown>();
							if(d != null)
							{
								d.Show();
							}
							else
							{
								Toggle t = sel.GetComponent<Toggle>();
								if(t != null)
								{
									t.isOn = !t.isOn;
								}
							}
						}
						// As above, Toggles are not remembered as invoked.
						if(sel.GetComponent<Toggle>() == null)
						{
							LastInvokedSelectable = sel;
						}
					}
				}
			}
			return;
		}
		else if(ELVONEXHintBox.GetCurrentHintBox() != null && ELVONEXHintBox.GetCurrentHintBox().IGetItButton != null && ELVONEXHintBox.GetCurrentHintBox().IGetItButton.gameObject.GetActive() && ELVONEXHintBox.GetCurrentHintBox().IsHintBoxActive())
		{
			if(IsEscape() || Input.GetKeyDown(KeyCode.Menu) || GetButtonDown(PAD_BUTTON.START))
			{
				EventSystem.current.SetSelectedGameObject(null);
				ELVONEXHintBox.GetCurrentHintBox().IGetItButton.onClick.Invoke();
				UpdateEscape();
				return;
			}
		}
		
		if(ELVONEXDialogueUI.Get() != null && ELVONEXDialogueUI.Get().IsDialoguePanelActive())
		{
			EventSystem.current.SetSelectedGameObject(null);
			
			// In dialogue, X presses a visible BuyButton. Otherwise B or escape press CloseButton
			// when it is visible and interactable, and that ends the frame.
			if(GetButtonDown(PAD_BUTTON.X) && ELVONEXDialogueUI.Get().BuyButton != null && ELVONEXDialogueUI.Get().BuyButton.gameObject.activeInHierarchy)
			{
				ELVONEXDialogueUI.Get().BuyButton.onClick.Invoke();
			}
			else
			{
				if(GetButtonDown(PAD_BUTTON.B) || IsEscape())
				{
					if(ELVONEXDialogueUI.Get().CloseButton != null && ELVONEXDialogueUI.Get().CloseButton.gameObject.activeInHierarchy && ELVONEXDialogueUI.Get().CloseButton.interactable)
					{
						ELVONEXDialogueUI.Get().CloseButton.onClick.Invoke();
						UpdateEscape();
						return;
					}
				}
				// When IUnderstandButton is shown, Y or escape confirms it. Otherwise A advances
				// the panel, and B or escape use the back actions below.
				if(ELVONEXDialogueUI.Get().IUnderstandButton.gameObject.activeInHierarchy)
				{
					if(GetButtonDown(PAD_BUTTON.Y) || IsEscape())
					{
						ELVONEXDialogueUI.Get().OnIUnderstandClick();
						UpdateEscape();
					}
				}
				else
				{
					if(GetButtonDown(PAD_BUTTON.A))
					{
						ELVONEXDialogueUI.Get().OnPanelClick();
					}
					
					// For B or escape: press SkipButton if shown; else escape alone calls
					// OnPanelClick; else B finishes the text with FinishWriting. IsEscape is still
					// true here because UpdateEscape has not run yet this frame.
					if(GetButtonDown(PAD_BUTTON.B) || IsEscape())
					{
						if(ELVONEXDialogueUI.Get().SkipButton != null && ELVONEXDialogueUI.Get().SkipButton.gameObject.activeInHierarchy)
						{
							ELVONEXDialogueUI.Get().SkipButton.onClick.Invoke();
						}
						else if(IsEscape())
						{
							ELVONEXDialogueUI.Get().OnPanelClick();
						}
						else
						{
							ELVONEXDialogueUI.Get().FinishWriting();
						}
						UpdateEscape();
					}
				}
			}
			return;
		}
		else if(ELVONEXWorldController.Get() != null)
		{
			if(ELVONEXIngameUI.Get() != null)
			{
				// In the in-game UI, B closes the first of these that is open: the prepare splash,
				// the success or failure splash, or the pause panel. The pause panel only closes
				// while the game is not finished.
				if(GetButtonDown(PAD_BUTTON.B))
				{
					if(ELVONEXIngameUI.Get().IsPrepareSplashPanelActive())
					{
						ELVONEXIngameUI.Get().OnPrepareSplashButtonThingyClick();
					}
					else if(ELVONEXIngameUI.Get().IsSuccessSplashActive() || ELVONEXIngameUI.Get().IsFailureSplashPanelActive())
					{
						ELVONEXIngameUI.Get().OnCloseSplashButtonClick();
					}
					else if(ELVONEXIngameUI.Get().IsPausePanelActive())
					{
						if(!ELVONEXWorldController.Get().FinishedGame)
						{
							ELVONEXIngameUI.Get().SetPausePanelActive(false);
							ELVONEXIngameUI.Get().OnIngameMenuHide();
							ELVONEXIngameUI.Get().SetGamePanelActive(true);
						}
					}
				}
				else if(GetButtonDown(PAD_BUTTON.START) || Input.GetKeyDown(KeyCode.Menu))
				{
					if(!ELVONEXWorldController.Get().FinishedGame && !ELVONEXIngameUI.Get().IsPrepareSplashPanelActive())
					{
						// Without a ELVONEXNetArmyController, Start tries the exit button, then the
						// pause button, then closes an open pause panel. With one, only the exit
						// button reacts.
						if(ELVONEXNetArmyController.Get() == null)
						{
							if(ELVONEXIngameUI.Get().ExitButton.activeInHierarchy)
							{
								Button quitButton = ELVONEXIngameUI.Get().ExitButton.GetComponent<Button>();
								if(quitButton != null)
								{
									quitButton.onClick.Invoke();
								}
							}
							else if(ELVONEXIngameUI.Get().PauseButton.activeInHierarchy)
							{
								Button pauseButton = ELVONEXIngameUI.Get().PauseButton.GetComponent<Button>();
								if(pauseButton != null)
								{
									pauseButton.onClick.Invoke();
								}
							}
							else if(ELVONEXIngameUI.Get().IsPausePanelActive())
							{
								ELVONEXIngameUI.Get().SetPausePanelActive(false);
								ELVONEXIngameUI.Get().OnIngameMenuHide();
								ELVONEXIngameUI.Get().SetGamePanelActive(true);
							}
						}
						else if(ELVONEXIngameUI.Get().ExitButton.activeInHierarchy)
						{
							Button quitButton = ELVONEXIngameUI.Get().ExitButton.GetComponent<Button>();
							if(quitButton != null)
							{
								quitButton.onClick.Invoke();
							}
						}
					}
				}
			}
			else if(ELVONEXWorldController.Get() != null && ELVONEXWorldController.Get().StoryMapController != null && ELVONEXStoryMapUI.Get() != null)
			{
				// On the story map, an active UI-locking object absorbs all input. START, the Menu
				// key or B hide it, and every path returns.
				GameObject uiLocker = ELVONEXStoryMapUI.Get().GetUILockingObject();
				if(uiLocker != null)
				{
					if(GetButtonDown(PAD_BUTTON.START) || Input.GetKeyDown(KeyCode.Menu) || GetButtonDown(PAD_BUTTON.B))
					{
						uiLocker.SetActive(false);
					}
					return;
				}
				
				// The epilogue and credits screens form a chain. The first press hides the
				// epilogue and shows the credits, and the next press hides the credits.
				if((ELVONEXStoryMapUI.Get().EpilogueScreen != null && ELVONEXStoryMapUI.Get().EpilogueScreen.GetActive()) || (ELVONEXStoryMapUI.Get().CredtitsScreen != null && ELVONEXStoryMapUI.Get().CredtitsScreen.GetActive()))
				{
					if(GetButtonDown(PAD_BUTTON.START) || Input.GetKeyDown(KeyCode.Menu) || GetButtonDown(PAD_BUTTON.B))
					{
						if(ELVONEXStoryMapUI.Get().EpilogueScreen != null && ELVONEXStoryMapUI.Get().EpilogueScreen.GetActive())
						{
							ELVONEXStoryMapUI.Get().EpilogueScreen.SetActive(false);
							if(ELVONEXStoryMapUI.Get().CredtitsScreen != null)
							{
								ELVONEXStoryMapUI.Get().CredtitsScreen.SetActive(true);
							}
						}
						else if(ELVONEXStoryMapUI.Get().CredtitsScreen != null && ELVONEXStoryMapUI.Get().CredtitsScreen.GetActive())
						{
							ELVONEXStoryMapUI.Get().CredtitsScreen.SetActive(false);
						}
					}
					return;
				}
				
				// START or the Menu key toggle the pause panel. Opening it also requires the game
				// panel to be active.
				if(GetButtonDown(PAD_BUTTON.START) || Input.GetKeyDown(KeyCode.Menu))
				{
					if(!ELVONEXStoryMapUI.Get().IsPausePanelActive())
					{
						if(ELVONEXStoryMapUI.Get().IsGamePanelActive())
						{
							ELVONEXStoryMapUI.Get().SetPausePanelActive(true);
							ELVONEXStoryMapUI.Get().OnInStoryMapMenuShow();
							ELVONEXStoryMapUI.Get().SetGamePanelActive(false);
						}
					}
					else
					{
						ELVONEXStoryMapUI.Get().SetGamePanelActive(true);
						ELVONEXStoryMapUI.Get().OnInStoryMapMenuHide();
						ELVONEXStoryMapUI.Get().SetPausePanelActive(false);
					}
				}
				else if(GetButtonDown(PAD_BUTTON.X))
				{
					// X presses the shop's buy button only while the shop panel is open and that
					// button is visible and interactable.
					if(ELVONEXStoryMapUI.Get().IsShopPanelActive() && ELVONEXShopUI.Get() != null && ELVONEXShopUI.Get().BuyingPanelBuyButton != null && ELVONEXShopUI.Get().BuyingPanelBuyButton.gameObject.activeInHierarchy && ELVONEXShopUI.Get().BuyingPanelBuyButton.interactable)
					{
						Button buyButton = ELVONEXShopUI.Get().BuyingPanelBuyButton.GetComponent<Button>();
						if(buyButton != null)
						{
							buyButton.onClick.Invoke();
						}
					}
				}
				else if(GetButtonDown(PAD_BUTTON.B) || IsEscape())
				{
					// B or escape close the first open panel among pause, battle, shop and
					// almanach. On Android TV, an escape while paused goes to the main menu
					// instead.
					if(ELVONEXStoryMapUI.Get().IsPausePanelActive())
					{
						if(IsEscape() && ELVONEXGameStateController.CheckIsAndroidTV())
						{
							ELVONEXStoryMapUI.Get().OnMainMenu();
							UpdateEscape();
							return;
						}
						ELVONEXStoryMapUI.Get().SetGamePanelActive(true);
						ELVONEXStoryMapUI.Get().OnInStoryMapMenuHide();
						ELVONEXStoryMapUI.Get().SetPausePanelActive(false);
						UpdateEscape();
					}
					else if(ELVONEXStoryMapUI.Get().IsBattlePanelActive())
					{
						ELVONEXStoryMapUI.Get().OnInStoryMapMenuHide();
						ELVONEXStoryMapUI.Get().HideBattlePanel();
						ELVONEXStoryMapUI.Get().SetGamePanelActive(true);
						UpdateEscape();
					}
					else if(ELVONEXStoryMapUI.Get().IsShopPanelActive())
					{
						ELVONEXStoryMapUI.Get().OnCloseShopButtonClick();
						UpdateEscape();
					}
					else if(ELVONEXAlmanachUI.Get() != null && ELVONEXAlmanachUI.Get().IsAlmanachPanelActive())
					{
						ELVONEXAlmanachUI.Get().OnCloseClick();
						UpdateEscape();
					}
				}
				else if(ELVONEXStoryMapUI.Get().IsBattlePanelActive() && !ELVONEXStoryMapUI.Get().NotEnoughRespect.GetActive() && EventSystem.current != null)
				{
					// While the battle panel is open with nothing active selected, selecting
					// BP_LetsFightButton gives navigation a starting element.
					if(EventSystem.current.currentSelectedGameObject == null || !EventSystem.current.currentSelectedGameObject.activeInHierarchy)
					{
						EventSystem.current.SetSelectedGameObject(ELVONEXStoryMapUI.Get().BP_LetsFightButton);
					}
				}
			}
		}
		
		if(ELVONEXMainMenuUI.Get() != null)
		{
			if(ELVONEXMainMenuUI.Get().IsCreditsPanelActive())
			{
				if(EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
				{
					EventSystem.current.SetSelectedGameObject(null);
				}
			}
			else
			{
				// On MultiChooseBattlePanel, LB and RB press the previous and next battle buttons
				// when they are visible and interactable.
				if(ELVONEXMainMenuUI.Get().CurrentPanel == ELVONEXMainMenuUI.Get().MultiChooseBattlePanel)
				{
					if(ELVONEXMainMenuUI.Get().MCBP_PrevBattleButton != null && ELVONEXMainMenuUI.Get().MCBP_PrevBattleButton.gameObject.activeInHierarchy && ELVONEXMainMenuUI.Get().MCBP_PrevBattleButton.interactable)
					{
						if(GetButtonDown(PAD_BUTTON.LB))
						{
							ELVONEXMainMenuUI.Get().MCBP_PrevBattleButton.onClick.Invoke();
						}
					}
					if(ELVONEXMainMenuUI.Get().MCBP_NextBattleButton != null && ELVONEXMainMenuUI.Get().MCBP_NextBattleButton.gameObject.activeInHierarchy && ELVONEXMainMenuUI.Get().MCBP_NextBattleButton.interactable)
					{
						if(GetButtonDown(PAD_BUTTON.RB))
						{
							ELVONEXMainMenuUI.Get().MCBP_NextBattleButton.onClick.Invoke();
						}
					}
				}
				
				// When the current panel changes, or on the first pass, GetDefaultElement is
				// selected if nothing active is selected, it is interactable, and it is not a
				// focused input field. The flags update even when nothing was selected, so the
				// attempt is not retried on that panel.
				if(ELVONEXMainMenuUI.Get().CurrentPanel != LastMainMenuPanel || !WasFirstDefultSelection)
				{
					Button defaultButton = null;
					if(EventSystem.current != null && (EventSystem.current.currentSelectedGameObject == null || !EventSystem.current.currentSelectedGameObject.activeInHierarchy))
					{
						Selectable defaultElement = ELVONEXMainMenuUI.Get().GetDefaultElement();
						if(defaultElement != null && defaultElement.interactable)
						{
							InputField inputField = defaultElement.GetComponent<InputField>();
							if(inputField == null || !inputField.isFocused)
							{
								EventSystem.current.SetSelectedGameObject(defaultElement.gameObject);
								if(ELVONEXMainConfig.Get().DebugSettings.DebugGamePadInputs)Debug.Log("SetSelectedGameObject " + defaultElement + (defaultElement.transform.parent != null ? (defaultElement.transform.parent.name) : (string.Empty)));
							}
						}
					}
					WasFirstDefultSelection = true;
					LastMainMenuPanel = ELVONEXMainMenuUI.Get().CurrentPanel;
				}
			}
		}
		
		if(ELVONEXMainMenuUI.Get() != null)
		{
			// Back on the main menu first hides a selected Dropdown, or the Dropdown above a
			// selected Toggle, when it has a ScrollRect among its children. Otherwise it tries
			// TryBackInMenu on the current panel, or else closes credits.
			if(GetButtonDown(PAD_BUTTON.B) || IsEscape())
			{
				Dropdown dropdown = null;
				if(EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
				{
					dropdown = EventSystem.current.currentSelectedGameObject.GetComponent<Dropdown>();
					if(dropdown == null)
					{
						Toggle toggle = EventSystem.current.currentSelectedGameObject.GetComponent<Toggle>();
						if(toggle != null)
						{
							dropdown = toggle.GetComponentInParent<Dropdown>();
						}
					}
				}
				if(dropdown != null && dropdown.GetComponentInChildren<ScrollRect>() != null)
				{
					dropdown.Hide();
					UpdateEscape();
				}
				else if(ELVONEXMainMenuUI.Get().CurrentPanel != null)
				{
					if(ELVONEXMainMenuUI.Get().TryBackInMenu())
					{
						UpdateEscape();
					}
				}
				else if(ELVONEXMainMenuUI.Get().IsCreditsPanelActive())
				{
					ELVONEXMainMenuUI.Get().SetCreditsPanelActive(false);
					UpdateEscape();
				}
			}
		}
		
		if(EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
		{
			Selectable sel = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
			// Deselects a non-interactable element whose navigation mode is None, unless it is a
			// focused input field, so directional navigation can fall back to searching all
			// Selectables.
			if(sel != null && !sel.interactable)
			{
				if(sel.navigation.mode == Navigation.Mode.None)
				{
					InputField inputField = sel.GetComponent<InputField>();
					if(inputField == null || !inputField.isFocused)
					{
						EventSystem.current.SetSelectedGameObject(null);
						if(ELVONEXMainConfig.Get().DebugSettings.DebugGamePadInputs)Debug.LogError("SetSelectedGameObject(null) 1");
					}
				}
			}
		}
		
		// Android fallback: without submit, A clicks the selected active, enabled, interactable
		// Button and ends the frame.
		if(IsPlayerTurn && Application.platform == RuntimePlatform.Android && GetButtonDown(PAD_BUTTON.A) && !isSubmit)
		{
			GameObject curSel = EventSystem.current.currentSelectedGameObject;
			
			if(curSel != null && curSel.activeInHierarchy)
			{
				Button b = curSel.GetComponent<Button>();
				if(b != null && b.enabled && b.interactable)
				{
					Debug.Log("b.onClick.Invoke() " + b + (b.transform.parent != null ? (b.transform.parent.name) : (string.Empty)));
					
					b.onClick.Invoke();
					return;
				}
			}
		}
		
		// An upward D-pad edge on the in-game game panel presses FasterButton whenever it is
		// active.
		if(ELVONEXIngameUI.Get() != null && ELVONEXIngameUI.Get().IsGamePanelActive() && IsDPadUp && ELVONEXIngameUI.Get().FasterButton != null && ELVONEXIngameUI.Get().FasterButton.GetActive())
		{
			ELVONEXIngameUI.Get().FasterButtonOnClick();
		}
		
		if(IsPlayerTurn)
		{
			// Any stick or D-pad deflection, or any of the listed presses, sets TimeToHideCursor
			// to 0.
			if(dPadXAxis != 0.0f || dPadYAxis != 0.0f || lsXAxis != 0.0f || lsYAxis != 0.0f || GetButtonDown(PAD_BUTTON.START) || Input.GetKeyDown(KeyCode.Menu) || GetButtonDown(PAD_BUTTON.BACK) || GetButtonDown(PAD_BUTTON.A) || GetButtonDown(PAD_BUTTON.B) || GetButtonDown(PAD_BUTTON.X) || GetButtonDown(PAD_BUTTON.Y) || GetButtonDown(PAD_BUTTON.LB) || GetButtonDown(PAD_BUTTON.RB) || GetButtonDown(PAD_BUTTON.LS) || GetButtonDown(PAD_BUTTON.RS))
			{
				ELVONEXMainConfig.Get().TimeToHideCursor = 0.0f;
			}
			
			// This is false only when the world and setup controller both exist, the setup panel
			// is active, and a main menu UI exists with credits active. In every other case the
			// last term is already true.
			bool mustUpdateNavigationMode = ELVONEXWorldController.Get() == null || ELVONEXMainSetupPhaseController.Get() == null || !ELVONEXMainSetupPhaseController.Get().SetupPhasePanel.GetActive() || (ELVONEXMainMenuUI.Get() == null || !ELVONEXMainMenuUI.Get().IsCreditsPanelActive());
			bool WasNOTSomeNavigatorUsage = false;
			
			if(EventSystem.current != null)
			{
				// Event-system navigation follows the flag for this frame.
				if(mustUpdateNavigationMode)
				{
					EventSystem.current.sendNavigationEvents = true;
				}
				else
				{
					EventSystem.current.sendNavigationEvents = false;
				}
			}
			
			// When the flag is false, it is turned back on for the player whose setup turn it is.
			// Navigation events still stay off for this frame.
			if(!mustUpdateNavigationMode)
			{
				if(ELVONEXWorldController.Get() == null || ELVONEXMainSetupPhaseController.Get().CurrentPlayer == Player)
				{
					mustUpdateNavigationMode = true;
					WasNOTSomeNavigatorUsage = true;
				}
			}
			
			// On the story map game panel, a held D-pad right opens the shop and a held D-pad up
			// opens the almanach. Each opens only if not already open.
			if(ELVONEXStoryMapUI.Get() != null && ELVONEXStoryMapUI.Get().IsGamePanelActive() && Time.timeScale > 0.0f)
			{
				if(dPadXAxis > 0.0f)
				{
					if(ELVONEXStoryMapUI.Get() != null && !ELVONEXStoryMapUI.Get().IsShopPanelActive())
					{
						ELVONEXStoryMapUI.Get().OnShopButtonClick();
					}
				}
				else if(dPadYAxis > 0.0f)
				{
					if(ELVONEXAlmanachUI.Get() != null && !ELVONEXAlmanachUI.Get().IsAlmanachPanelActive())
					{
						ELVONEXAlmanachUI.Get().ShowAlmanach(string.Empty);
					}
				}
			}
			
			// The right stick scrolls open views by setting velocity from (rsX, -rsY): ×800 for
			// the almanach and ×100 for settings, multi-mode and the shop. For example, rsY 0.5
			// with rsX 0 gives (0, -400) in the almanach. This only runs while rsY is non-zero.
			if(rsYAxis != 0)
			{
				if(ELVONEXStoryMapUI.Get() != null && ELVONEXAlmanachUI.Get() != null && ELVONEXAlmanachUI.Get().IsAlmanachPanelActive())
				{
					ELVONEXAlmanachUI.Get().ContentScrollView.velocity = new Vector2(rsXAxis, -rsYAxis) * 800.0f;
				}
				if(ELVONEXMainMenuUI.Get() != null && ELVONEXMainMenuUI.Get().IsSettingsPanelActive() && ELVONEXMainMenuUI.Get().SettingsContentScrollView != null)
				{
					ELVONEXMainMenuUI.Get().SettingsContentScrollView.velocity = new Vector2(rsXAxis, -rsYAxis) * 100.0f;
				}
				if(ELVONEXMainMenuUI.Get() != null && ELVONEXMainMenuUI.Get().IsMultiChooseModePanelActive() && ELVONEXMainMenuUI.Get().MultiChooseModeContentScrollView != null)
				{
					ELVONEXMainMenuUI.Get().MultiChooseModeContentScrollView.velocity = new Vector2(rsXAxis, -rsYAxis) * 100.0f;
				}
				if(ELVONEXShopUI.Get() != null && ELVONEXShopUI.Get().PagesScrollRect != null && ELVONEXShopUI.Get().PagesScrollRect.verticalScrollbar != null && ELVONEXShopUI.Get().PagesScrollRect.verticalScrollbar.IsActive())
				{
					ELVONEXShopUI.Get().PagesScrollRect.velocity = new Vector2(rsXAxis, -rsYAxis) * 100.0f;
				}
			}
			
			if(rsXAxis != 0 && EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
			{
				Slider s = EventSystem.current.currentSelectedGameObject.GetComponent<Slider>();
				if(s != null)
				{
					// Whole-number sliders step ±1 once per repeat tick. Other sliders move rsX ×
					// 0.5 every frame, so rsX 0.6 adds 0.3 per frame, and the result is clamped to
					// the slider's range.
					if(s.wholeNumbers)
					{
						if(DoRepeatInput)
							s.value += rsXAxis > 0.0f ? 1 : -1;
					}
					else
					{
						s.value += rsXAxis * 0.5f;
					}
					s.value = Mathf.Clamp(s.value, s.minValue, s.maxValue);
				}
			}
			
			// Directional UI navigation runs only outside a world, while time is stopped, after
			// the game has finished, or with the story map battle panel open. Otherwise the
			// in-world item shortcuts below run.
			if((ELVONEXWorldController.Get() == null || Time.timeScale <= 0.0f || (ELVONEXWorldController.Get() != null && ELVONEXWorldController.Get().FinishedGame) || (ELVONEXStoryMapUI.Get() != null && ELVONEXStoryMapUI.Get().IsBattlePanelActive())) && mustUpdateNavigationMode)
			{
				bool WasSomeFreshDirection = false;
				bool WasSomeAnyTurnByXAxis = false;
				
				bool IsLeftTurn = false;
				bool IsRightTurn = false;
				bool IsUpTurn = false;
				bool IsDownTurn = false;
				
				float AxisThreshold = 0.3f;
				
				// A centred stick rewinds the repeat timer, which delays the first auto-repeat of
				// the next push.
				if(Mathf.Abs(lsXAxis) < AxisThreshold && Mathf.Abs(lsYAxis) < AxisThreshold)
				{
					RepeatButtonHoldTimer = -0.25f;
				}
				
				// Left, right, down and up are tried in that order, so at most one fires per
				// frame. The stick fires on crossing the threshold (0.3 on X, 0.45 on Y) from
				// inside it, or on repeat ticks while held. The D-pad fires on any change to a
				// negative or positive value; for example, lsX -0.5 after -0.1 fires left.
				if(lsXAxis < -AxisThreshold && ((lsXAxis != PrevLSPadXAxis && PrevLSPadXAxis >= -AxisThreshold) || DoRepeatButton) || dPadXAxis != PrevDPadXAxis && dPadXAxis < 0.0f)
				{
					IsLeftTurn = true;
				}
				else if(lsXAxis > AxisThreshold && ((lsXAxis != PrevLSPadXAxis && PrevLSPadXAxis <= AxisThreshold) || DoRepeatButton) || dPadXAxis != PrevDPadXAxis && dPadXAxis > 0.0f)
				{
					IsRightTurn = true;
				}
				else if(lsYAxis < -AxisThreshold * 1.5f && ((lsYAxis != PrevLSPadYAxis && PrevLSPadYAxis >= -AxisThreshold * 1.5f) || DoRepeatButton) || dPadYAxis != PrevDPadYAxis && dPadYAxis < 0.0f)
				{
					IsDownTurn = true;
				}
				else if(lsYAxis > AxisThreshold * 1.5f && ((lsYAxis != PrevLSPadYAxis && PrevLSPadYAxis <= AxisThreshold * 1.5f) || DoRepeatButton) || dPadYAxis != PrevDPadYAxis && dPadYAxis > 0.0f)
				{
					IsUpTurn = true;
				}
				
				Selectable otherSelectedObj = null;
				
				if(
				IsLeftTurn
				|| IsRightTurn
				|| IsUpTurn
				|| IsDownTurn
				|| GetButtonDown(PAD_BUTTON.START)
				|| Input.GetKeyDown(KeyCode.Menu)
				|| GetButtonDown(PAD_BUTTON.A)
				|| GetButtonDown(PAD_BUTTON.B)
				|| GetButtonDown(PAD_BUTTON.Y)
				)
				{
					if(ELVONEXWorldController.Get() != null && ELVONEXIngameUI.Get() != null)
					{
						if(ELVONEXIngameUI.Get().IsPrepareSplashPanelActive())
						{
							ELVONEXIngameUI.Get().TryHidePrepareSlpash();
						}
						
						// During setup, B clears the current selection when the choice box is open
						// or a slot is selected, and Y calls ReadyAndStart(true).
						if(ELVONEXMainSetupPhaseController.Get() != null && ELVONEXMainSetupPhaseController.Get().SetupPhasePanel.GetActive())
						{
							if(ELVONEXMainSetupPhaseController.Get().ChoiceBox.GetActive() || ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot != null)
							{
								if(GetButtonDown(PAD_BUTTON.B))
								{
									ELVONEXMainSetupPhaseController.Get().ClearCurrentSelection();
								}
							}
							
							if(GetButtonDown(PAD_BUTTON.Y))
							{
								ELVONEXMainSetupPhaseController.Get().ReadyAndStart(true);
							}
						}
					}
					if(IsPlayerTurn && EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
					{
						Dropdown dropdown = EventSystem.current.currentSelectedGameObject.GetComponent<Dropdown>();
						Toggle toggle = EventSystem.current.currentSelectedGameObject.GetComponent<Toggle>();
						
						if(!isSubmit || dropdown != null || toggle != null)
						{
							Selectable sel = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
							
							if(sel != null && sel.gameObject.activeInHierarchy && sel.enabled && sel.interactable && sel != LastInvokedSelectable)
							{
								// Inside a world, A activates the selected element: a Button is
								// clicked and the frame ends, a Dropdown opens, or a Toggle flips.
								if(ELVONEXWorldController.Get() != null)
								{
									if(GetButtonDown(PAD_BUTTON.A))
									{
										if(ELVONEXMainConfig.Get().DebugSettings.DebugGamePadInputs)Debug.Log("sel.onClick.Invoke() " + sel + (sel.transform.parent != null ? (sel.transform.parent.name) : (string.Empty)));
										
										Button b = sel.GetComponent<Button>();
										if(b != null)
										{
											b.onClick.Invoke();
											return;
										}
										else
										{
											if(dropdown != null)
											{
												dropdown.Show();
											}
											else if(toggle != null)
											{
												toggle.isOn = !toggle.isOn;
											}
										}
										if(toggle == null)
										{
											LastInvokedSelectable = sel;
										}
									}
								}
							}
						}
					}
				}
				
				// With an active Selectable selected, the move uses its own neighbour lookup, and
				// a null result leaves the selection unchanged. Otherwise all Selectables are
				// searched.
				if(IsLeftTurn || IsRightTurn || IsUpTurn || IsDownTurn)
				{
					ELVONEXMainConfig.Get().WasSomeAlternativeUiNavigation = true;
					WasSomeFreshDirection = true;
					
					GameObject pSel = EventSystem.current.currentSelectedGameObject;
					
					if(pSel != null && pSel.GetComponent<Selectable>() != null && pSel.activeInHierarchy)
					{
						if(IsLeftTurn)
						{
							otherSelectedObj = pSel.GetComponent<Selectable>().FindSelectableOnLeft();
						}
						else if(IsRightTurn)
						{
							otherSelectedObj = pSel.GetComponent<Selectable>().FindSelectableOnRight();
						}
						else if(IsUpTurn)
						{
							otherSelectedObj = pSel.GetComponent<Selectable>().FindSelectableOnUp();
						}
						else if(IsDownTurn)
						{
							otherSelectedObj = pSel.GetComponent<Selectable>().FindSelectableOnDown();
						}
					}
					else if(Selectable.allSelectables.Count > 0 && Selectable.allSelectables[0] != null)
					{
						// The search skips navigation None and input fields and keeps the element
						// farthest against the direction. For example, left keeps the largest x,
						// so between x 100 and x 300 it picks 300. Right keeps the smallest x, up
						// the smallest y and down the largest y.
						for(int i = 0; i < Selectable.allSelectables.Count; i++)
						{
							Selectable newSel = Selectable.allSelectables[i];
							if(newSel != null && newSel.navigation.mode != Navigation.Mode.None)
							{
								InputField inputField = newSel.GetComponent<InputField>();
								if(inputField == null)
								{
									if(otherSelectedObj == null)
									{
										otherSelectedObj = newSel;
									}
									else
									{
										if(IsLeftTurn)
										{
											if(newSel.transform.position.x > otherSelectedObj.transform.position.x)
											{
												otherSelectedObj = newSel;
											}
										}
										else if(IsRightTurn)
										{
											if(newSel.transform.position.x < otherSelectedObj.transform.position.x)
											{
												otherSelectedObj = newSel;
											}
										}
										else if(IsUpTurn)
										{
											if(newSel.transform.position.y < otherSelectedObj.transform.position.y)
											{
												otherSelectedObj = newSel;
											}
										}
										else if(IsDownTurn)
										{
											if(newSel.transform.position.y > otherSelectedObj.transform.position.y)
											{
												otherSelectedObj = newSel;
											}
										}
									}
								}
							}
						}
					}
				}
				
				// With exactly one active, interactable Selectable in the scene, it is selected
				// even without a direction.
				if(!WasSomeFreshDirection && Selectable.allSelectables.Count == 1 && Selectable.allSelectables[0] != null && Selectable.allSelectables[0].gameObject.activeInHierarchy && Selectable.allSelectables[0].interactable)
				{
					WasSomeFreshDirection = true;
					otherSelectedObj = Selectable.allSelectables[0];
				}
				
				if(WasSomeFreshDirection && !WasSomeAnyTurnByXAxis && otherSelectedObj != null)
				{
					otherSelectedObj.Select();
				}
			}
			else if(ELVONEXWorldController.Get() != null && Time.timeScale > 0.0f)
			{
				// In world gameplay, UI selection is cleared so the D-pad drives items instead.
				if(EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
				{
					EventSystem.current.SetSelectedGameObject(null);
					ELVONEXMainConfig.Get().WasSomeAlternativeUiNavigation = true;
				}
				
				if(MyItemsController == null && ELVONEXIngameUI.Get() != null)
				{
					MyItemsController = ELVONEXIngameUI.Get().GetItemsControllerForPlayer(Player);
				}
				
				if(MyItemsController != null && MyItemsController.AllInventoryItemControllers != null && MyItemsController.AllInventoryItemControllers.Length > 0)
				{
					int TotalItemsCount = MyItemsController.AllInventoryItemControllers.Length;
					
					// A D-pad edge picks an item slot: left gives slot 0, down gives slot 1 and
					// right gives slot 2. Each needs that many items, and at most one fires per
					// frame.
					if(dPadXAxis != PrevDPadXAxis && dPadXAxis < 0.0f)
					{
						if(0 < TotalItemsCount)
						{
							MyItemsController.AllInventoryItemControllers[0].OnClick();
						}
					}
					else if(dPadYAxis != PrevDPadYAxis && dPadYAxis < 0.0f)
					{
						if(1 < TotalItemsCount)
						{
							MyItemsController.AllInventoryItemControllers[1].OnClick();
						}
					}
					else if(dPadXAxis != PrevDPadXAxis && dPadXAxis > 0.0f)
					{
						if(2 < TotalItemsCount)
						{
							MyItemsController.AllInventoryItemControllers[2].OnClick();
						}
					}
					
					// While an item is selected, any drag in the game input mode is cancelled.
					if(MyItemsController.CurrentSelectedItem)
					{
						ELVONEXInputModeGame mode = GetInputMode(CYEINPUTMODE.GAME) as ELVONEXInputModeGame;
						if(mode != null)
						{
							mode.CancelDrag();
						}
					}
				}
			}
			
			if(PadCursorAnimator != null && PadCursor.GetActive())
			{
				// A's press frame fires the Click trigger, and holding sets Hold. The release
				// frame clears Hold.
				if(GetButtonDown(PAD_BUTTON.A))
				{
					PadCursorAnimator.SetTrigger("Click");
				}
				else if(GetButton(PAD_BUTTON.A))
				{
					PadCursorAnimator.SetBool("Hold", true);
				}
				else if(GetButtonUp(PAD_BUTTON.A))
				{
					PadCursorAnimator.SetBool("Hold", false);
				}
			}
		}
		
		// Saved only on frames that reach this point, which feeds the edge tests of the next
		// frame.
		PrevDPadXAxis = dPadXAxis;
		PrevDPadYAxis = dPadYAxis;
		PrevLSPadXAxis = lsXAxis;
		PrevLSPadYAxis = lsYAxis;
		
		//----------------------------------------------------------------------------
		//-- DIRECTIONS
		DoRepeatButton = false;
		RepeatButtonHoldTimer += Time.unscaledDeltaTime;
		if(RepeatButtonHoldTimer > RepeatButtonHoldTime)
		{
			RepeatButtonHoldTimer -= RepeatButtonHoldTime;
			DoRepeatButton = true;
		}
		
		// base.Update runs after all pad handling. IsFirstUpdate is cleared only after it returns.
		base.Update();
		
		IsFirstUpdate = false;
	}
	
	/// <summary>
	/// Returns the unsnapped screen position. Along the way it may activate, move, clamp, jump and
	/// tile-snap PadCursor.
	/// </summary>
	public Vector3 UpdateVirtualCursorPosition()
	{
		if(PadCursor == null)
		{
			return Vector3.zero;
		}
		
		if(PadCursor != null)
		{
			bool LBDown = GetButtonDown(PAD_BUTTON.LB);
			bool RBDown = GetButtonDown(PAD_BUTTON.RB);
			Vector2 axis = new Vector2(GetAxis(PAD_AXIS.LS_X_AXIS), -GetAxis(PAD_AXIS.LS_Y_AXIS));
			float magnitude = axis.magnitude;
			// Stick magnitudes under 0.04 count as no input.
			float magnitudeLimit = 0.04f;
			
			// The first move is gated per context. On the story map it waits 0.25 s of unscaled
			// time and then starts on the current squad. Elsewhere it unlocks at once, and any
			// shoulder or trigger press or stick motion also unlocks it.
			if(!WasFirstPadMove)
			{
				if(ELVONEXWorldController.Get() != null)
				{
					if(ELVONEXWorldController.Get().StoryMapController != null)
					{
						if(ELVONEXWorldController.Get().UnscaledTimeSinceAwake > 0.25f)
						{
							VirtualCursorPosition = Camera.main.WorldToScreenPoint(ELVONEXWorldController.Get().StoryMapController.CurrentSquad.transform.position);
							
							WasFirstPadMove = true;
						}
					}
					else
					{
						WasFirstPadMove = true;
					}
				}
				else
				{
					WasFirstPadMove = true;
				}
				
				if(LBDown || RBDown || IsLTPressed || IsRTPressed || magnitude >= magnitudeLimit)
				{
					WasFirstPadMove = true;
				}
			}
			
			if(!WasFirstCursorActivate && WasFirstPadMove && !PadCursor.GetActive() && ELVONEXWorldController.Get() != null && ELVONEXWorldController.Get().StoryMapController != null)
			{
				PadCursor.SetActive(true);
				WasFirstCursorActivate = true;
			}
			
			if(PadCursor.GetActive())
			{
				// A PrevMagnitude of 0 means the stick was idle on the previous update, so this
				// push begins with a jump.
				bool wasFirstFrame = PrevMagnitude == 0.0f;
				
				Vector2 prevCursorOffset = CursorOffset;
				CursorOffset = axis;
				
				float newMagnitude = magnitude;
				bool wasSomeMove = false;
				
				if(CursorOffset.magnitude < magnitudeLimit)
				{
					newMagnitude = 0.0f;
					PrevMagnitude = 0.0f;
					TimeOfMove = 0.0f;
				}
				else
				{
					// Snaps to eight directions. An angle between 18° and 72° from horizontal sets
					// |y| equal to |x|, keeping the sign. For example, (0.6, 0.4) gives about
					// 33.7°, so it becomes (0.6, 0.6). A zero x is skipped to avoid dividing by
					// it.
					if(CursorOffset.x != 0.0f)
					{
						float ratio = Mathf.Abs((CursorOffset.y / CursorOffset.x));
						float angle = Mathf.Atan(ratio) * 57.29578f;
						
						if(angle > 18.0f && angle < 72.0f)
						{
							bool wasVerticalNegative = CursorOffset.y < 0.0f;
							CursorOffset.y = Mathf.Abs(CursorOffset.x);
							if(wasVerticalNegative)CursorOffset.y *= -1.0f;
						}
					}
					
					// When the stick eases back by more than 0.1, TimeOfMove grows, which blocks
					// the jump branch below.
					if(PrevMagnitude - newMagnitude > 0.1f)
					{
						TimeOfMove += Time.unscaledDeltaTime;
					}
					
					// A jump moves the cursor 0.75 world units in the stick direction from the
					// cursor's current position, converted to pixels as the difference of two
					// WorldToScreenPoint calls. TimeOfMove then becomes slightly positive, so
					// later frames take the smooth branch.
					if(wasFirstFrame || (TimeOfMove <= 0.0f && (newMagnitude > 0.0f && newMagnitude - PrevMagnitude > 0.1f)))
					{
						if(CursorOffset != Vector2.zero)
						{
							CursorOffset = CursorOffset.normalized * 0.75f;
						}
						CursorOffset = Camera.main.WorldToScreenPoint(new Vector3(CursorOffset.x, CursorOffset.y, 0.0f)) - Camera.main.WorldToScreenPoint(new Vector3(0.0f, 0.0f, 0.0f));
						VirtualCursorPosition = new Vector2(PadCursor.transform.position.x, PadCursor.transform.position.y) + CursorOffset;
						TimeOfMove = Time.unscaledDeltaTime * 0.1f;
						
						wasSomeMove = true;
					}
					else if(newMagnitude > 0.0f)
					{
						// TimeOfMove ramps to 1 over about a second. The step is direction ×
						// magnitude² × 0.25 × TimeOfMove in world units per frame. Full deflection
						// after a second gives 0.25, and half deflection gives 0.0625.
						TimeOfMove = Mathf.Clamp(TimeOfMove + Time.unscaledDeltaTime, 0.0f, 1.0f);
						
						float scalar = Mathf.Pow(CursorOffset.magnitude, 2.0f);
						CursorOffset = CursorOffset.normalized * scalar;
						
						CursorOffset = Camera.main.WorldToScreenPoint(new Vector3(CursorOffset.x, CursorOffset.y, 0.0f) * 0.25f * TimeOfMove) - Camera.main.WorldToScreenPoint(new Vector3(0.0f, 0.0f, 0.0f));
						VirtualCursorPosition += CursorOffset;
						
						wasSomeMove = true;
					}
					
					PrevMagnitude = newMagnitude;
				}
				
				if(ELVONEXWorldController.Get() != null && ELVONEXWorldController.Get().StoryMapController != null && ELVONEXWorldController.Get().StoryMapController.IsInitialized() && WasFirstPadMove)
				{
					// On an initialized story map, x is clamped between the screen x of
					// GlobalBounds min and max. The maximum is tightened to MaxXVisiblePos + 1.5
					// unless that value is -666.
					float minX = Camera.main.WorldToScreenPoint(ELVONEXWorldController.Get().GlobalBounds.min).x;
					float maxX = Camera.main.WorldToScreenPoint(ELVONEXWorldController.Get().GlobalBounds.max).x;
					if(ELVONEXWorldController.Get().StoryMapController.MaxXVisiblePos != -666.0f)
					{
						float maxXVisiblePos = Camera.main.WorldToScreenPoint(new Vector3(ELVONEXWorldController.Get().StoryMapController.MaxXVisiblePos + 1.5f, 0.0f, 0.0f)).x;
						if(maxX > maxXVisiblePos)
						{
							maxX = maxXVisiblePos;
						}
					}
					VirtualCursorPosition.x = Mathf.Clamp(VirtualCursorPosition.x, minX, maxX);
					
					// A fresh target pins the cursor x to TargetPosX until a stick move clears it.
					if(ELVONEXWorldController.Get().StoryMapController.IsSomeFreshTarget)
					{
						if(wasSomeMove)
						{
							ELVONEXWorldController.Get().StoryMapController.IsSomeFreshTarget = false;
						}
						else if(ELVONEXWorldController.Get().StoryMapController.TargetPosX != -666.0f)
						{
							VirtualCursorPosition.x = Camera.main.WorldToScreenPoint(new Vector3(ELVONEXWorldController.Get().StoryMapController.TargetPosX, 0.0f, 0.0f)).x;
						}
					}
					
					if(!ELVONEXWorldController.Get().StoryMapController.IsSomeFreshTarget)
					{
						// Within one world unit, in pixels, of either screen edge, TargetPosX is
						// set to the world x of the clamped point. Both branches assign the same
						// value.
						float offset = Camera.main.WorldToScreenPoint(new Vector3(1, 0.0f, 0.0f)).x - Camera.main.WorldToScreenPoint(new Vector3(0, 0.0f, 0.0f)).x;
						float targetX = Mathf.Clamp(VirtualCursorPosition.x, offset, Screen.width - offset);
						
						if(targetX != VirtualCursorPosition.x)
						{
							if(VirtualCursorPosition.x < targetX)
							{
								ELVONEXWorldController.Get().StoryMapController.TargetPosX = Camera.main.ScreenToWorldPoint(new Vector3(targetX, 0.0f, 0.0f)).x;
							}
							else if(VirtualCursorPosition.x > targetX)
							{
								ELVONEXWorldController.Get().StoryMapController.TargetPosX = Camera.main.ScreenToWorldPoint(new Vector3(targetX, 0.0f, 0.0f)).x;
							}
						}
					}
				}
				else
				{
					VirtualCursorPosition.x = Mathf.Clamp(VirtualCursorPosition.x, 0.0f, Screen.width);
				}
				
				VirtualCursorPosition.y = Mathf.Clamp(VirtualCursorPosition.y, 0.0f, Screen.height);
				
				if(ELVONEXWorldController.Get() != null)
				{
					bool wasBattlePanelJustHidden = false;
					if(ELVONEXStoryMapUI.Get() != null && ELVONEXStoryMapUI.Get().IsBattlePanelJustHidded)
					{
						wasBattlePanelJustHidden = true;
					}
					
					// LT or RT presses cycle through enterable building tiles and active story
					// battles. LB or RB presses, or a battle panel that was just hidden, cycle
					// through this army's squads on enterable tiles.
					bool axisShift = IsLTPressed || IsRTPressed;
					bool ltrbShift = LBDown || RBDown || wasBattlePanelJustHidden;
					
					if(axisShift || ltrbShift)
					{
						List<Vector3> items = new List<Vector3>();
						bool bLeft = false;
						bool bRight = false;
						
						if(axisShift)
						{
							bLeft = IsLTPressed;
							bRight = IsRTPressed;
							
							foreach(ELVONEXBuildingController bc in ELVONEXWorldController.Get().AllBuildings)
							{
								if(bc != null && bc.Tile != null && bc.Tile.Enterable)
								{
									items.Add(bc.Tile.transform.position);
								}
							}
							
							if(ELVONEXWorldController.Get().StoryMapController != null)
							{
								foreach(ELVONEXStoryMapBattleController sbc in ELVONEXWorldController.Get().StoryMapController.AllStoryMapBattles)
								{
									if(sbc != null && sbc.Tile != null && sbc.Tile.Enterable && sbc.gameObject.GetActive())
									{
										items.Add(sbc.Tile.transform.position);
									}
								}
							}
						}
						else if(ltrbShift)
						{
							bLeft = LBDown;
							bRight = RBDown;
							
							List<ELVONEXSquadController> items2 = new List<ELVONEXSquadController>();
							foreach(ELVONEXSquadController sc in ELVONEXWorldController.Get().AllSquads)
							{
								if(sc != null && sc.Player == OwningPlayer && sc.SquadTile.Enterable)
								{
									items.Add(sc.transform.position);
								}
							}
						}
						
						if(items.Count > 0)
						{
							// Sorts mostly by x and then by y. Casting to int makes pairs with a
							// weighted difference under 1 compare equal; for example, dx 0 and dy
							// 0.005 gives 0.5.
							items.Sort((a, b) =>
							{
								return (int)((a.x - b.x) * 10000.0f + (a.y - b.y) * 100.0f);
							});
							
							Vector3 curPos = Camera.main.ScreenToWorldPoint(VirtualCursorPosition);
							ELVONEXTileController curTile = ELVONEXWorldController.Get().GetTileControllerAt(Camera.main.ScreenToWorldPoint(VirtualCursorPosition));
							// Nudges the search point 0.05 towards the pressed side in both x and
							// y before looking for the nearest item.
							if(bLeft)
							{
								curPos -= new Vector3(0.05f, 0.05f, 0.0f);
							}
							if(bRight)
							{
								curPos += new Vector3(0.05f, 0.05f, 0.0f);
							}
							
							int CloseIndex = -1;
							bool WasTheSameTileX = false;
							int IndexShift = 0;
							float CloseValue = 99999.0f;
							
							// Finds the nearest item, ignoring z. It also notes whether any item
							// lies in the same tile column as the cursor's tile.
							foreach(Vector3 item in items)
							{
								Vector3 d = item - curPos;
								d.z = 0.0f;
								float distance = d.magnitude;
								if(CloseIndex == -1 || distance < CloseValue)
								{
									CloseIndex = IndexShift;
									CloseValue = distance;
								}
								
								if(!WasTheSameTileX)
								{
									ELVONEXTileController t = ELVONEXWorldController.Get().GetTileControllerAt(item);
									if(curTile != null && t != null)
									{
										if(curTile.transform.position.x == t.transform.position.x)
											WasTheSameTileX = true;
									}
								}
								
								IndexShift++;
							}
							
							if(CloseIndex >= 0)
							{
								// When the cursor already sits within 0.15 of an item, the choice
								// steps to the next or previous item in sorted order and wraps.
								// For example, with four items, a right press from index 3 goes to
								// 0.
								if(CloseValue <= 0.15f)
								{
									if(bRight)
									{
										CloseIndex++;
										if(CloseIndex >= items.Count)
										{
											CloseIndex -= items.Count;
										}
									}
									else if(bLeft)
									{
										CloseIndex--;
										if(CloseIndex < 0)
										{
											CloseIndex += items.Count;
										}
									}
								}
								
								if(CloseIndex >= 0 && CloseIndex < items.Count)
								{
									Vector3 newPos = items[CloseIndex];
									if(curTile != null && !WasTheSameTileX)
									{
										ELVONEXTileController closeTile = ELVONEXWorldController.Get().GetTileControllerAt(newPos);
										if(curTile != null && closeTile != null)
										{
											// With no item in the cursor's column and a pick on
											// the wrong side, the list is walked in the pressed
											// direction. It stops at the first tile at or past the
											// cursor's x, or at the list end without wrapping,
											// which keeps the original pick.
											if(bLeft && closeTile.transform.position.x > curTile.transform.position.x || bRight && closeTile.transform.position.x < curTile.transform.position.x)
											{
												int IndexShift2 = CloseIndex;
												while(true)
												{
													if(bRight)
													{
														IndexShift2++;
													}
													else if(bLeft)
													{
														IndexShift2--;
													}
													else break;
													
													if(IndexShift2 < 0 || IndexShift2 >= items.Count)
													{
														break;
													}
													
													ELVONEXTileController itemTile = ELVONEXWorldController.Get().GetTileControllerAt(items[IndexShift2]);
													
													if(itemTile != null)
													{
														if(bLeft && itemTile.transform.position.x <= curTile.transform.position.x || bRight && itemTile.transform.position.x >= curTile.transform.position.x)
														{
															CloseIndex = IndexShift2;
															newPos = items[IndexShift2];
															break;
														}
													}
												}
											}
										}
									}
									
									// The cursor jumps to the item. On the story map, TargetPosX
									// and IsSomeFreshTarget are set so the cursor x stays pinned
									// there.
									VirtualCursorPosition = Camera.main.WorldToScreenPoint(newPos);
									
									if(ELVONEXWorldController.Get().StoryMapController != null)
									{
										ELVONEXWorldController.Get().StoryMapController.TargetPosX = newPos.x;
										ELVONEXWorldController.Get().StoryMapController.IsSomeFreshTarget = true;
									}
								}
							}
						}
					}
					
					if(WasFirstPadMove && PadCursor != null)
					{
						if(ELVONEXWorldController.Get().StoryMapController == null || ELVONEXWorldController.Get().StoryMapController.IsInitialized())
						{
							// Snapping converts screen to world, snaps with SnapToEveryTile, and
							// converts back. It only happens after the first move and when the
							// story map is absent or initialized.
							Vector3 cursorPos = new Vector3(VirtualCursorPosition.x, VirtualCursorPosition.y, 0.0f);
							
							cursorPos = Camera.main.ScreenToWorldPoint(cursorPos);
							cursorPos = ELVONEXWorldController.Get().SnapToEveryTile(cursorPos);
							cursorPos = Camera.main.WorldToScreenPoint(cursorPos);
							
							PadCursor.transform.position = cursorPos;
							SnappedCursorPosition = cursorPos;
							
							// When the snapped point changes on a frame without stick motion, as
							// after a jump, the virtual position adopts it and the hide timer
							// resets. During stick motion the virtual position stays unsnapped, so
							// small steps accumulate.
							if(cursorPos.x != LastSnappedCursorPosition.x || cursorPos.y != LastSnappedCursorPosition.y)
							{
								if(!wasSomeMove)
								{
									ELVONEXMainConfig.Get().TimeToHideCursor = 0.0f;
									VirtualCursorPosition = LastSnappedCursorPosition = new Vector2(cursorPos.x, cursorPos.y);
								}
							}
						}
					}
				}
			}
		}
		
		return VirtualCursorPosition;
	}
	
	/// <summary>
	/// Mirrors IsSomeGamePad's search order, but is true only when the found pad controller had
	/// BACK pressed this frame.
	/// </summary>
	public static bool IsBackButton()
	{
		ELVONEXHumanArmyController army = null;
		if(ELVONEXWorldController.Get() != null)
		{
			army = ELVONEXWorldController.Get().GetHumanArmyController(ELVONEXWorldController.Get().GetLeadingPlayer());
			if(army != null && army.InputController != null && army.InputController.GetType() == typeof(ELVONEXPadController) && (army.InputController as ELVONEXPadController).GetButtonDown(ELVONEXPadController.PAD_BUTTON.BACK))
			{
				return true;
			}
			
			army = ELVONEXWorldController.Get().GetHumanArmyController(ELVONEXWorldController.Get().GetOpponentPlayer());
			if(army != null && army.InputController != null && army.InputController.GetType() == typeof(ELVONEXPadController) && (army.InputController as ELVONEXPadController).GetButtonDown(ELVONEXPadController.PAD_BUTTON.BACK))
			{
				return true;
			}
		}
		if(ELVONEXMainMenuUI.Get() != null)
		{
			army = ELVONEXMainMenuUI.Get().HumanArmyControllerPlayer1;
			if(army == null || army.InputController == null || army.InputController.GetType() != typeof(ELVONEXPadController) || !(army.InputController as ELVONEXPadController).GetButtonDown(ELVONEXPadController.PAD_BUTTON.BACK))
			{
				army = ELVONEXMainMenuUI.Get().HumanArmyControllerPlayer2;
				if(army == null || army.InputController == null || army.InputController.GetType() != typeof(ELVONEXPadController) || !(army.InputController as ELVONEXPadController).GetButtonDown(ELVONEXPadController.PAD_BUTTON.BACK))
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}
	
	protected override void CreateInputModes()
	{
		// Fills the InputModes slots indexed by CYEINPUTMODE with pad-specific modes and gives
		// NONE a plain ELVONEXInputMode. Every mode receives this controller, and Start reads the
		// GAME slot back through GetInputMode.
		InputModes[(int)CYEINPUTMODE.GAME] = new ELVONEXInputModeGamePad(CYEINPUTMODE.GAME, this);
		InputModes[(int)CYEINPUTMODE.SETUPPHASE] = new ELVONEXInputModeSetupPhasePad(CYEINPUTMODE.SETUPPHASE, this);
		InputModes[(int)CYEINPUTMODE.ITEMS] = new ELVONEXInputModeItemsPad(CYEINPUTMODE.ITEMS, this);
		InputModes[(int)CYEINPUTMODE.MAIN_MENU] = new ELVONEXInputModeMainManuPad(CYEINPUTMODE.MAIN_MENU, this);
		InputModes[(int)CYEINPUTMODE.NONE] = new ELVONEXInputMode(CYEINPUTMODE.NONE, this);
	}
}
