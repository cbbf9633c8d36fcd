using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene singleton for the battle HUD: the game, pause, setup, prepare-splash, success and
/// failure panels, the Exit / Pause / Faster buttons, the two players' item bars and pad cursors.
/// When the battle is finished, the victory countdown runs and then the success or failure splash
/// shows.
/// </summary>
public class ELVONEXIngameUI : MonoBehaviour
{
	public GameObject GamePanel;
	public GameObject PausePanel;
	public GameObject SetupPhasePanel;
	public GameObject ChallengesBar;
	public GameObject SuccessSplash;
	public GameObject FailureSplash;
	public Button SuccessSplashCloseButton;
	public Button FailureSplashCloseButton;
	public Button SuccessSplashRematchButton;
	public Button FailureSplashRematchButton;

	public GameObject PauseButton;
	public GameObject ExitButton;
	public GameObject FasterButton;
	public float FasterSpeedMultiplier = 2.0f;

	public GameObject PP_PauseOnly;
	public GameObject PP_PauseAfterGoalWonOnly;
	public Button PP_ResumeButton;
	public Button PP_LeaveButton;

	public GameObject PrepareSplash;
	public Button PrepareSplashButton;
	public GameObject PrepareSplashForPlayer1;
	public GameObject PrepareSplashForPlayer2;
	public float PrepareSplashMinTime = 1.0f;
	[HideInInspector]
	public float PrepareSplashTimer;

	public GameObject P1PadCursor;
	public GameObject P2PadCursor;
	[HideInInspector]
	public float TimeToHideP1PadCursor;
	[HideInInspector]
	public float TimeToHideP2PadCursor;

	public ELVONEXItemsController ItemsControllerForPlayer1;
	public ELVONEXItemsController ItemsControllerForPlayer2;

	public float TimeToShowVictoryScreen = 2.0f;
	[HideInInspector]
	public float CurrentTimeToShowVictoryScreen;

	private ELVONEX_PLAYER PrepareSplashPlayer = ELVONEX_PLAYER.NULL;
	private bool IsFaster;
	private bool EndSplashIsSuccess;
	private bool IsVictoryCountdownRunning;
	private string ContinueQuestion = string.Empty;

	private static ELVONEXIngameUI Instance;

	public static ELVONEXIngameUI Get()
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
		AddListener(PauseButton, OnPauseButtonClick);
		AddListener(ExitButton, OnExitButtonClick);
		AddListener(FasterButton, FasterButtonOnClick);
		AddListener(PrepareSplashButton ? PrepareSplashButton.gameObject : null, OnPrepareSplashButtonThingyClick);
		AddListener(PP_ResumeButton ? PP_ResumeButton.gameObject : null, OnResumeButtonClick);
		AddListener(PP_LeaveButton ? PP_LeaveButton.gameObject : null, OnLeaveButtonClick);
		AddListener(SuccessSplashCloseButton ? SuccessSplashCloseButton.gameObject : null, OnCloseSplashButtonClick);
		AddListener(FailureSplashCloseButton ? FailureSplashCloseButton.gameObject : null, OnCloseSplashButtonClick);
		AddListener(SuccessSplashRematchButton ? SuccessSplashRematchButton.gameObject : null, OnRematchButtonClick);
		AddListener(FailureSplashRematchButton ? FailureSplashRematchButton.gameObject : null, OnRematchButtonClick);
	}

	private void AddListener(GameObject buttonObject, UnityEngine.Events.UnityAction action)
	{
		Button button = buttonObject ? buttonObject.GetComponent<Button>() : null;
		if (button)
			button.onClick.AddListener(action);
	}

	void Update()
	{
		float dt = Time.unscaledDeltaTime;

		if (PrepareSplashTimer > 0.0f)
			PrepareSplashTimer -= dt;

		TimeToHideP1PadCursor -= dt;
		TimeToHideP2PadCursor -= dt;
		if (P1PadCursor && P1PadCursor.activeSelf != TimeToHideP1PadCursor > 0.0f)
			P1PadCursor.SetActive(TimeToHideP1PadCursor > 0.0f);
		if (P2PadCursor && P2PadCursor.activeSelf != TimeToHideP2PadCursor > 0.0f)
			P2PadCursor.SetActive(TimeToHideP2PadCursor > 0.0f);

		if (IsVictoryCountdownRunning)
		{
			CurrentTimeToShowVictoryScreen += dt;
			if (CurrentTimeToShowVictoryScreen >= TimeToShowVictoryScreen)
			{
				IsVictoryCountdownRunning = false;
				SetPausePanelActive(false);
				SetGamePanelActive(false);
				ELVONEXActivationAnimation.SetObjectActive(EndSplashIsSuccess ? SuccessSplash : FailureSplash, true, true);
			}
		}
	}

	/// <summary>
	/// The battle has ended: after the victory countdown the success or failure splash shows.
	/// </summary>
	public void ShowEndSplash(bool success)
	{
		if (IsVictoryCountdownRunning || CurrentTimeToShowVictoryScreen > 0.0f)
			return;

		EndSplashIsSuccess = success;
		IsVictoryCountdownRunning = true;
	}

	public ELVONEXItemsController GetItemsControllerForPlayer(ELVONEX_PLAYER player)
	{
		if (player == ELVONEX_PLAYER.PLAYER1)
			return ItemsControllerForPlayer1;
		if (player == ELVONEX_PLAYER.PLAYER2)
			return ItemsControllerForPlayer2;
		return null;
	}

	public bool IsGamePanelActive()
	{
		return ELVONEXActivationAnimation.IsObjectActive(GamePanel);
	}

	public bool IsPausePanelActive()
	{
		return ELVONEXActivationAnimation.IsObjectActive(PausePanel);
	}

	public bool IsPrepareSplashPanelActive()
	{
		return ELVONEXActivationAnimation.IsObjectActive(PrepareSplash);
	}

	public bool IsSuccessSplashActive()
	{
		return ELVONEXActivationAnimation.IsObjectActive(SuccessSplash);
	}

	public bool IsFailureSplashPanelActive()
	{
		return ELVONEXActivationAnimation.IsObjectActive(FailureSplash);
	}

	public void SetGamePanelActive(bool active)
	{
		ELVONEXActivationAnimation.SetObjectActive(GamePanel, active, true);
	}

	public void SetPausePanelActive(bool active)
	{
		ELVONEXActivationAnimation.SetObjectActive(PausePanel, active, true);
	}

	/// <summary>
	/// Shows the prepare splash for player (NONE: single player). Repeated calls for the same
	/// player keep the splash as it is.
	/// </summary>
	public void ShowPrepareSlpash(ELVONEX_PLAYER player)
	{
		if (IsPrepareSplashPanelActive() && PrepareSplashPlayer == player)
			return;

		PrepareSplashPlayer = player;
		PrepareSplashTimer = PrepareSplashMinTime;
		if (PrepareSplashForPlayer1)
			PrepareSplashForPlayer1.SetActive(player == ELVONEX_PLAYER.PLAYER1);
		if (PrepareSplashForPlayer2)
			PrepareSplashForPlayer2.SetActive(player == ELVONEX_PLAYER.PLAYER2);
		ELVONEXActivationAnimation.SetObjectActive(PrepareSplash, true, true);
	}

	public void HidePrepareSlpash()
	{
		PrepareSplashTimer = 0.0f;
		ELVONEXActivationAnimation.SetObjectActive(PrepareSplash, false, true);
	}

	/// <summary>
	/// Hides the prepare splash once it has been shown for PrepareSplashMinTime.
	/// </summary>
	public void TryHidePrepareSlpash()
	{
		if (PrepareSplashTimer <= 0.0f)
			HidePrepareSlpash();
	}

	public void OnPrepareSplashButtonThingyClick()
	{
		TryHidePrepareSlpash();
	}

	public void OnPauseButtonClick()
	{
		if (ELVONEXWorldController.Get() && ELVONEXWorldController.Get().FinishedGame)
			return;

		bool wasWon = ELVONEXWorldController.Get() && ELVONEXWorldController.Get().BattleState != null && ELVONEXWorldController.Get().BattleState.WasWon;
		if (PP_PauseOnly)
			PP_PauseOnly.SetActive(!wasWon);
		if (PP_PauseAfterGoalWonOnly)
			PP_PauseAfterGoalWonOnly.SetActive(wasWon);

		Time.timeScale = 0.0f;
		SetPausePanelActive(true);
		SetGamePanelActive(false);
	}

	/// <summary>
	/// The pause menu closes: the battle runs again at its speed.
	/// </summary>
	public void OnIngameMenuHide()
	{
		Time.timeScale = ELVONEXMainConfig.Get().GameplaySettings.GameSpeed * (IsFaster ? FasterSpeedMultiplier : 1.0f);
	}

	public void OnResumeButtonClick()
	{
		OnIngameMenuHide();
		SetPausePanelActive(false);
		SetGamePanelActive(true);
	}

	public void OnLeaveButtonClick()
	{
		if (PP_PauseAfterGoalWonOnly && PP_PauseAfterGoalWonOnly.activeInHierarchy)
			ShowOnContinueQuestionBoxWithText("GUI/question_leave_after_win");
		else
			ShowOnContinueQuestionBoxWithText("GUI/question_surrender");
		OnContinue("campaign_map");
	}

	public void OnExitButtonClick()
	{
		ShowOnContinueQuestionBoxWithText("GUI/menu_exit_question");
		OnContinue("campaign_map");
	}

	public void FasterButtonOnClick()
	{
		if (Time.timeScale <= 0.0f)
			return;

		IsFaster = !IsFaster;
		OnIngameMenuHide();
	}

	public void OnCloseSplashButtonClick()
	{
		ELVONEXActivationAnimation.SetObjectActive(SuccessSplash, false, true);
		ELVONEXActivationAnimation.SetObjectActive(FailureSplash, false, true);
		OnContinue("campaign_map");
	}

	/// <summary>
	/// After an online match: asks the opponent for a rematch on this battle; its accept reloads it.
	/// </summary>
	public void OnRematchButtonClick()
	{
		if (ELVONEXNetArmyController.Get())
			ELVONEXNetArmyController.Get().OnRequestRematch(false, Application.loadedLevelName);
	}

	/// <summary>
	/// Arms a yes/no question (an I2 term) that the next OnContinue asks before leaving.
	/// </summary>
	public void ShowOnContinueQuestionBoxWithText(string questionTerm)
	{
		ContinueQuestion = questionTerm;
	}

	/// <summary>
	/// Leaves the battle for target; "campaign_map" is the current campaign's story map, or the
	/// main menu after a multiplayer battle. An armed question is asked first.
	/// </summary>
	public void OnContinue(string target)
	{
		if (ContinueQuestion != string.Empty)
		{
			string question = I2.Loc.ScriptLocalization.Get(ContinueQuestion);
			ContinueQuestion = string.Empty;
			if (ELVONEXGenericMessageBox.Show(string.Empty, question, ELVONEXGenericMessageBox.ButtonsConfigEnum.YES_NO, string.Empty, null, () => LeaveTo(target), null, true))
				return;
		}
		LeaveTo(target);
	}

	private void LeaveTo(string target)
	{
		// Leaving an unfinished online battle sends the abandon to the opponent.
		if (ELVONEXWorldController.Get())
			ELVONEXGameStateController.Get().UpdateStatisticsAfterBattle();
		string sceneName = target;
		if (target == "campaign_map")
		{
			ELVONEXGameStateController gameState = ELVONEXGameStateController.Get();
			sceneName = gameState.CurrentCampaign != null ? gameState.CurrentCampaign.NameID : gameState.LastActiveCampaignMapNameID;
			if (ELVONEXNetArmyController.Get() || ELVONEXGameStateController.IsLocalMultiplayer() || string.IsNullOrEmpty(sceneName))
				sceneName = ELVONEXMainConfig.Get().MainMenuSceneName;
		}

		Time.timeScale = ELVONEXMainConfig.Get().GameplaySettings.GameSpeed;
		if (ELVONEXLoadingScreenUI.Get())
			ELVONEXLoadingScreenUI.Get().FateToScene(sceneName, false);
		else
			SceneManager.LoadScene(sceneName);
	}

	/// <summary>
	/// The ad after a multiplayer battle is shown once the next scene has started.
	/// </summary>
	public void ShowAdAfterMultiBattle()
	{
		ELVONEXPlatformController.ShowAdInNextScene = true;
	}
}
