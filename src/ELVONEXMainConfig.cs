/*
 * Holds the game's tuning values in serializable groups that other code reads through the static
 * Get, which returns the instance set by the last Awake and null before any Awake has run. Each
 * frame, Update advances the shared path-blink phase and decides whether the mouse cursor is
 * shown. Mouse movement or a held button restarts the hide countdown, and the countdown only runs
 * down after keyboard or pad navigation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The game's configuration singleton. Its settings are set on the config prefab or scene object;
/// the defaults below are the plain game values.
/// </summary>
public class ELVONEXMainConfig : MonoBehaviour
{
	/// <summary>
	/// Marked serializable so Unity saves each group's fields on the component and shows them in
	/// the inspector.
	/// </summary>
	[System.Serializable]
	public class DebugConfig
	{
		public bool ForceTVMode = false;
		public bool EnableMultiplayerDebugMode = false;
		public bool DebugGamePadInputs = false;
		public bool ShowItemDebugText = false;
		public bool ShowFPS = false;
	}

	[System.Serializable]
	public class ButtonSpriteStateConfig
	{
		public Sprite NormalSprite;
		public SpriteState Set;
	}

	[System.Serializable]
	public class InputConfig
	{
		public GameObject GenericMessageBox;
		public GameObject GenericMessageBoxNoHeader;
		public GameObject LineDrawerPrefab;
		public GameObject GeneriaLineDrawerPrefab;
		public ButtonSpriteStateConfig GreenButtonSpriteState = new ButtonSpriteStateConfig();
		public ButtonSpriteStateConfig YellowButtonSpriteState = new ButtonSpriteStateConfig();
		public bool CanMoveTroughSameType = true;
		public bool CanSendOversizePeopleCount = false;
		public float WrongPathTransparency = 0.5f;
	}

	[System.Serializable]
	public class GameplayConfig
	{
		public float GameSpeed = 1.0f;
		public float DefaultHPFracture = 1.0f;
		public float MinimumKillCountPerSquad = 0.1f;
		public float PeopleCapPerSquad = 20.0f;
		public bool CanMoveFromEnemyToEnemyTile = false;
		public bool ForceSetShowHintsToDefault = false;
		public bool DefaultShowHints = true;
		public GameObject PortalPrefab;
		public GameObject SquadFlagPrefab;
		public GameObject BuildingBannerPrefab;
		public List<string> OnlineMatchAllowedItems = new List<string>();
	}

	[System.Serializable]
	public class RichTextPreset
	{
		public string Key = string.Empty;
		public string Value = string.Empty;
	}

	[System.Serializable]
	public class RichTextPresetsConfig
	{
		public List<RichTextPreset> Presets = new List<RichTextPreset>();

		/// <summary>
		/// Applies the presets in list order to the running result, so a later key can match text
		/// that an earlier value inserted. An empty key is skipped because string.Replace throws on
		/// an empty search string.
		/// </summary>
		public string ReplaceInText(string text)
		{
			foreach (RichTextPreset preset in Presets)
			{
				if (preset.Key.Length > 0)
					text = text.Replace(preset.Key, preset.Value);
			}
			return text;
		}
	}

	[System.Serializable]
	public class GraphicsConfig
	{
		public bool RainEnabled = true;
		public Vector3 DefaultFlagOffset = Vector3.zero;
		public RichTextPresetsConfig RichTextPresets = new RichTextPresetsConfig();

		public Vector3 GetDefaultFlagOffset()
		{
			return DefaultFlagOffset;
		}
	}

	[System.Serializable]
	public class CombatConfig
	{
		public float CombatTickInterval = 0.5f;
	}

	[System.Serializable]
	public class AudioConfig
	{
		public bool SameVolumeAndMinDistanceForAllSounds = false;
		public float DefaultMinDistance = 5.0f;
	}

	public DebugConfig DebugSettings = new DebugConfig();
	public InputConfig InputSettings = new InputConfig();
	public GameplayConfig GameplaySettings = new GameplayConfig();
	public GraphicsConfig GraphicsSettings = new GraphicsConfig();
	public CombatConfig CombatSettings = new CombatConfig();
	public AudioConfig AudioSettings = new AudioConfig();

	public string MainMenuSceneName = "main_menu";

	// Path blinking phase in cycles, advanced every frame.
	public float PathBlinking = 0.0f;
	public float PathBlinkingSpeed = 1.0f;

	// Keyboard/pad navigation was used last (false after mouse use).
	[HideInInspector]
	public bool WasSomeAlternativeUiNavigation = false;

	// The mouse cursor is hidden when this runs out; mouse activity refills it, pad input zeroes it,
	// and it runs down while keyboard/pad navigation is in use.
	[HideInInspector]
	public float TimeToHideCursor = 3.0f;
	public float HideCursorDelay = 3.0f;
	private Vector3 LastMousePosition;

	[HideInInspector]
	public List<ELVONEXToggleByAccountStatus> ToggleByAccountStatusControllers = new List<ELVONEXToggleByAccountStatus>();

	private static ELVONEXMainConfig Instance;

	public static ELVONEXMainConfig Get()
	{
		return Instance;
	}

	void Awake()
	{
		// The last Awake wins, so a second config in a scene would replace the first as the one
		// Get returns.
		Instance = this;
		LastMousePosition = Input.mousePosition;
	}

	void Update()
	{
		// Wraps into [0, 1) using unscaled time, so it keeps blinking while the game is paused. At
		// speed 1, a phase of 0.9 plus a 0.2 s frame gives 0.1.
		PathBlinking = (PathBlinking + Time.unscaledDeltaTime * PathBlinkingSpeed) % 1.0f;

		// Any mouse activity resets the countdown. With a HideCursorDelay of 3, after keyboard or
		// pad navigation the cursor disappears 3 unscaled seconds after the mouse was last used.
		if (Input.mousePosition != LastMousePosition || Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2))
		{
			LastMousePosition = Input.mousePosition;
			TimeToHideCursor = HideCursorDelay;
		}
		else if (WasSomeAlternativeUiNavigation && TimeToHideCursor > 0.0f)
		{
			TimeToHideCursor -= Time.unscaledDeltaTime;
		}
		// This is written every frame, so a Cursor.visible set by other code lasts at most until
		// this Update runs.
		Cursor.visible = TimeToHideCursor > 0.0f;
	}

	/// <summary>
	/// NameIDs of the items that may be used in the current online match.
	/// </summary>
	public List<string> GetAllowedItemsForCurrentMatch()
	{
		// Returns the config's own list, not a copy, so a caller that changes it changes the
		// setting for everyone.
		return GameplaySettings.OnlineMatchAllowedItems;
	}
}
