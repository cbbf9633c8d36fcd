/*
 * In Start, wires the main menu's buttons, toggles and fields to panel navigation and saved
 * settings, then keeps a stack of the panels left behind so Back can reverse each ShowPanel.
 * Settings handlers write straight into the game state and request a save, and OnStateUpdate
 * pushes the state back into the controls. The multiplayer flow stores the chosen mode and fetches
 * the matching battle list. It lets the player step through that list with clamped indices and
 * loads the chosen battle scene, through the loading screen when one exists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// Scene singleton for the main menu. MainPanel is the top level (CurrentPanel null); the other
/// panels open over it and Back returns to the panel they were opened from. Also holds the
/// credits, the settings (hints, music volume), the nickname field, the multiplayer mode and
/// battle choice, and the two menu players' army controllers.
/// </summary>
public class ELVONEXMainMenuUI : MonoBehaviour
{
	public GameObject MainPanel;
	public GameObject CampaignsPanel;
	public GameObject SettingsPanel;
	public GameObject MultiChooseModePanel;
	public GameObject MultiChooseBattlePanel;
	public GameObject CreditsPanel;
	public GameObject PadCursor;

	public ELVONEXHumanArmyController HumanArmyControllerPlayer1;
	public ELVONEXHumanArmyController HumanArmyControllerPlayer2;

	public Button PlayButton;
	public Button SettingsButton;
	public Button MultiplayerButton;
	public Button CreditsButton;
	public Button PremiumButton;
	public Button ExitButton;
	public List<Button> BackButtons = new List<Button>();
	// Each campaign button is named after its campaign (the story-map scene).
	public List<Button> CampaignButtons = new List<Button>();

	public Toggle ShowHintsToggle;
	public Slider MusicVolumeSlider;
	public ScrollRect SettingsContentScrollView;

	public InputField NickNameInputField;

	public Button MCM_VersusAIButton;
	public Button MCM_VersusHumanButton;
	public Button MCM_OnlineButton;
	public Text MCM_PlayerInfoText;
	public ScrollRect MultiChooseModeContentScrollView;

	public Button MCBP_PrevBattleButton;
	public Button MCBP_NextBattleButton;
	public Button MCBP_PlayButton;
	public Text MCBP_BattleNameText;

	[HideInInspector]
	public GameObject CurrentPanel;

	/// <summary>
	/// Each entry is the panel that was current when another opened over it; null stands for the
	/// main panel.
	/// </summary>
	private List<GameObject> PanelsHistory = new List<GameObject>();
	private List<ELVONEXBattleDescription> MultiBattles = new List<ELVONEXBattleDescription>();
	private int MultiBattleIndex;
	private bool IsOnlineMulti;

	private static ELVONEXMainMenuUI Instance;

	public static ELVONEXMainMenuUI Get()
	{
		return Instance;
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	void Start()
	{
		// Each menu start begins with no local multiplayer mode, and the multiplayer buttons set
		// one.
		ELVONEXGameStateController.LocalMultiplayerState = ELVONEXGameStateController.LocalMultiplayerStates.None;

		AddListener(PlayButton, () => ShowPanel(CampaignsPanel));
		AddListener(SettingsButton, () => ShowPanel(SettingsPanel));
		AddListener(MultiplayerButton, () => ShowPanel(MultiChooseModePanel));
		AddListener(CreditsButton, () => SetCreditsPanelActive(true));
		AddListener(PremiumButton, OnPremiumButtonClick);
		AddListener(ExitButton, OnExit);
		foreach (Button button in BackButtons)
			AddListener(button, () => TryBackInMenu());
		foreach (Button button in CampaignButtons)
		{
			// The name is read once here into a local, so each listener loads the campaign of its
			// own button. A missing button gives an empty name, and AddListener then skips it.
			string campaign = button ? button.name : string.Empty;
			AddListener(button, () => ELVONEXGameStateController.Get().LoadCampaign(campaign, true));
		}
		// Clicking the credits panel, if it has a Button, closes it. Credits open as an overlay
		// and are not in the panel history.
		AddListener(CreditsPanel ? CreditsPanel.GetComponent<Button>() : null, () => SetCreditsPanelActive(false));

		AddListener(MCM_VersusAIButton, () => ShowMultiChooseBattlePanel(ELVONEXGameStateController.LocalMultiplayerStates.VersusAI, false));
		AddListener(MCM_VersusHumanButton, () => ShowMultiChooseBattlePanel(ELVONEXGameStateController.LocalMultiplayerStates.VersusHuman, false));
		AddListener(MCM_OnlineButton, () => ShowMultiChooseBattlePanel(ELVONEXGameStateController.LocalMultiplayerStates.None, true));
		AddListener(MCBP_PrevBattleButton, () => SelectMultiBattle(MultiBattleIndex - 1));
		AddListener(MCBP_NextBattleButton, () => SelectMultiBattle(MultiBattleIndex + 1));
		AddListener(MCBP_PlayButton, OnMultiBattlePlayClick);

		if (ShowHintsToggle)
			ShowHintsToggle.onValueChanged.AddListener(OnShowHintsChanged);
		if (MusicVolumeSlider)
			MusicVolumeSlider.onValueChanged.AddListener(OnMusicVolumeChanged);
		if (NickNameInputField)
			NickNameInputField.onEndEdit.AddListener(OnNickNameEdited);

		// Every sub-panel starts hidden, so the first Back from MainPanel finds CurrentPanel null
		// and returns false.
		foreach (GameObject panel in new GameObject[] { CampaignsPanel, SettingsPanel, MultiChooseModePanel, MultiChooseBattlePanel, CreditsPanel })
		{
			if (panel)
				panel.SetActive(false);
		}
		ELVONEXActivationAnimation.SetObjectActive(MainPanel, true, true);
		// This runs after the listeners are added, so a toggle or slider value that differs from
		// the saved one fires its handler here.
		OnStateUpdate();
	}

	private void AddListener(Button button, UnityEngine.Events.UnityAction action)
	{
		if (button)
			button.onClick.AddListener(action);
	}

	/// <summary>
	/// Opens panel over the current one; Back returns to the current one.
	/// </summary>
	public void ShowPanel(GameObject panel)
	{
		// Reopening the current panel is ignored, so no history entry points back at the panel
		// being shown.
		if (!panel || panel == CurrentPanel)
			return;

		// Example: from the main menu, choosing Multiplayer then VersusAI leaves history [null,
		// MultiChooseModePanel] with MultiChooseBattlePanel current. Two Backs return to the mode
		// panel and then to MainPanel.
		PanelsHistory.Add(CurrentPanel);
		ELVONEXActivationAnimation.SetObjectActive(CurrentPanel ? CurrentPanel : MainPanel, false, true);
		CurrentPanel = panel;
		ELVONEXActivationAnimation.SetObjectActive(panel, true, true);
	}

	/// <summary>
	/// Goes back one panel; false at the top level.
	/// </summary>
	public bool TryBackInMenu()
	{
		if (CurrentPanel == null)
			return false;

		ELVONEXActivationAnimation.SetObjectActive(CurrentPanel, false, true);
		// Pops the last history entry; an empty history falls back to null, which is the main
		// panel.
		CurrentPanel = PanelsHistory.Count > 0 ? PanelsHistory[PanelsHistory.Count - 1] : null;
		if (PanelsHistory.Count > 0)
			PanelsHistory.RemoveAt(PanelsHistory.Count - 1);
		ELVONEXActivationAnimation.SetObjectActive(CurrentPanel ? CurrentPanel : MainPanel, true, true);
		return true;
	}

	/// <summary>
	/// The first interactable element of the current panel, for keyboard and pad navigation.
	/// </summary>
	public Selectable GetDefaultElement()
	{
		// GetComponentsInChildren skips inactive objects here, so only the panel's active elements
		// are searched, in hierarchy order.
		GameObject panel = CurrentPanel ? CurrentPanel : MainPanel;
		if (!panel)
			return null;

		foreach (Selectable selectable in panel.GetComponentsInChildren<Selectable>())
		{
			if (selectable.interactable)
				return selectable;
		}
		return null;
	}

	public bool IsCreditsPanelActive()
	{
		return ELVONEXActivationAnimation.IsObjectActive(CreditsPanel);
	}

	public void SetCreditsPanelActive(bool active)
	{
		ELVONEXActivationAnimation.SetObjectActive(CreditsPanel, active, true);
	}

	public bool IsSettingsPanelActive()
	{
		return CurrentPanel == SettingsPanel && ELVONEXActivationAnimation.IsObjectActive(SettingsPanel);
	}

	public bool IsMultiChooseModePanelActive()
	{
		return CurrentPanel == MultiChooseModePanel && ELVONEXActivationAnimation.IsObjectActive(MultiChooseModePanel);
	}

	public void OnExit()
	{
		Application.Quit();
	}

	public void OnPremiumButtonClick()
	{
		ELVONEXPremiumSummaryMessage summary = ELVONEXPremiumSummaryMessage.Get();
		if (summary)
			summary.gameObject.SetActive(true);
	}

	/// <summary>
	/// Shows the saved state again, e.g. after a cloud save was merged in.
	/// </summary>
	public void OnStateUpdate()
	{
		// When a value differs from the control's, assigning it fires the handler added in Start,
		// which stores the same value and requests a save. Setting the input field's text does not
		// fire onEndEdit.
		ELVONEXGameState state = ELVONEXGameStateController.Get().GameState;
		if (ShowHintsToggle)
			ShowHintsToggle.isOn = state.ShowHints;
		if (MusicVolumeSlider)
			MusicVolumeSlider.value = state.GetMusicVolume();
		SetNickNameInputFieldText(state.PlayerName);
		UpdateMultiChooseModePanel();
	}

	public void SetNickNameInputFieldText(string nickName)
	{
		if (NickNameInputField)
			NickNameInputField.text = nickName;
	}

	private void OnNickNameEdited(string nickName)
	{
		// An unchanged name stops here, so no save is requested and the player info is not
		// redrawn.
		if (nickName == ELVONEXGameStateController.Get().GameState.PlayerName)
			return;
		ELVONEXGameStateController.Get().SetPlayerName(nickName);
		ELVONEXGameStateController.Get().NotifySaveState();
		UpdateMultiChooseModePanel();
	}

	private void OnShowHintsChanged(bool showHints)
	{
		ELVONEXGameStateController.Get().GameState.ShowHints = showHints;
		ELVONEXGameStateController.Get().NotifySaveState();
	}

	private void OnMusicVolumeChanged(float volume)
	{
		ELVONEXGameStateController.Get().GameState.MusicVolume = volume;
		ELVONEXGameStateController.Get().NotifySaveState();
	}

	/// <summary>
	/// Shows the player's name and online wins.
	/// </summary>
	public void UpdateMultiChooseModePanel()
	{
		ELVONEXGameState state = ELVONEXGameStateController.Get().GameState;
		if (MCM_PlayerInfoText)
			MCM_PlayerInfoText.text = state.PlayerName + " " + state.CurrentMultiHighScore;
	}

	private void ShowMultiChooseBattlePanel(ELVONEXGameStateController.LocalMultiplayerStates mode, bool online)
	{
		// The mode is stored first and the battle list fetched after it. Online play stores None
		// and picks the online list by the flag.
		ELVONEXGameStateController.LocalMultiplayerState = mode;
		IsOnlineMulti = online;

		ELVONEXCampaignsList campaigns = ELVONEXGameStateController.Get().CampaignsList;
		// With no campaigns list the list is empty, and SelectMultiBattle then disables Play.
		MultiBattles = !campaigns ? new List<ELVONEXBattleDescription>() : online ? campaigns.GetOnlyAvailableOnlineMultiBattles() : campaigns.GetMultiBattlesForCurrentMode();
		ShowPanel(MultiChooseBattlePanel);
		SelectMultiBattle(0);
	}

	private void SelectMultiBattle(int index)
	{
		// Clamps the index into the list. With 5 battles, -1 becomes 0 and 5 becomes 4. With no
		// battles the upper bound is Max(0, -1) = 0, and Prev, Next and Play all become
		// non-interactable.
		MultiBattleIndex = Mathf.Clamp(index, 0, Mathf.Max(0, MultiBattles.Count - 1));
		if (MCBP_PrevBattleButton)
			MCBP_PrevBattleButton.interactable = MultiBattleIndex > 0;
		if (MCBP_NextBattleButton)
			MCBP_NextBattleButton.interactable = MultiBattleIndex < MultiBattles.Count - 1;
		if (MCBP_PlayButton)
			MCBP_PlayButton.interactable = MultiBattles.Count > 0;
		if (MCBP_BattleNameText)
		{
			string battle = MultiBattles.Count > 0 && MultiBattles[MultiBattleIndex] ? MultiBattles[MultiBattleIndex].name : string.Empty;
			// The asset name is used as a localization term; when no translation comes back, the
			// raw name is shown.
			string battleName = I2.Loc.ScriptLocalization.Get(battle);
			MCBP_BattleNameText.text = string.IsNullOrEmpty(battleName) ? battle : battleName;
		}
	}

	private void OnMultiBattlePlayClick()
	{
		// A destroyed or missing battle entry also stops here.
		if (MultiBattles.Count == 0 || !MultiBattles[MultiBattleIndex])
			return;

		// As for a campaign, the last session is closed first, so its abandon flags are cleared.
		if (ELVONEXNetController.Get())
			ELVONEXNetController.Get().Disconnect();
		// Photon runs offline for the local modes; only the online choice leaves it online.
		PhotonNetwork.offlineMode = !IsOnlineMulti;
		// The battle starts at the configured GameSpeed, whatever time scale the menu ran at.
		Time.timeScale = ELVONEXMainConfig.Get().GameplaySettings.GameSpeed;
		// The battle scene has the same name as its description asset.
		string sceneName = MultiBattles[MultiBattleIndex].name;
		if (ELVONEXLoadingScreenUI.Get())
			ELVONEXLoadingScreenUI.Get().FateToScene(sceneName, false);
		else
			SceneManager.LoadScene(sceneName);
	}
}
