/*
 * Routes one Escape press per frame (or, for a pad controller, its Back button) to whichever UI
 * layer is topmost: the premium summary message, main menu panels, a drag in game mode, the hint
 * box, dialogue, shop, almanach, the in-game and setup-phase panels, or the story map panels.
 * IsEscape reports a press only while the static WasEscape flag on ELVONEXInputController is
 * clear. UpdateEscape sets that flag once a handler has acted, so later IsEscape calls return
 * false. Nothing in this class clears the flag. The other virtual hooks are empty for subclasses
 * to override.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ELVONEXInputMode
{
	/// <summary>
	/// Update checks this before casting the instance to ELVONEXInputModeGame.
	/// </summary>
	protected CYEINPUTMODE Mode;
	/// <summary>
	/// May be null; IsEscape and UpdateEscape then look only at the keyboard Escape key.
	/// </summary>
	protected ELVONEXInputController InputController;

	public ELVONEXInputMode(CYEINPUTMODE mode, ELVONEXInputController inputController)
	{
		Mode = mode;
		InputController = inputController;
	}

	/// <summary>
	/// Returns false whenever WasEscape is already set. The pad Back button counts only when the
	/// controller's exact runtime type is ELVONEXPadController, so a subclass of it does not
	/// qualify.
	/// </summary>
	private bool IsEscape(bool canBeBackButton = true)
	{
		if(!ELVONEXInputController.WasEscape) {
			if(Input.GetKeyDown(KeyCode.Escape)) {
				return true;
			}
			else if(canBeBackButton && InputController != null && InputController.GetType() == typeof(ELVONEXPadController)) {
				ELVONEXPadController padController = (ELVONEXPadController)InputController;

				if(padController.GetButtonDown(ELVONEXPadController.PAD_BUTTON.BACK)) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Uses the same tests as IsEscape but skips the WasEscape check. With canBeBackButton false,
	/// only a keyboard Escape marks the press as consumed; Update passes false after the exit,
	/// pause, ready and story-map pause actions.
	/// </summary>
	private void UpdateEscape(bool canBeBackButton = true)
	{
		if(Input.GetKeyDown(KeyCode.Escape)) {
			ELVONEXInputController.WasEscape = true;
		}
		else if(canBeBackButton && InputController != null && InputController.GetType() == typeof(ELVONEXPadController)) {
			ELVONEXPadController padController = (ELVONEXPadController)InputController;

			if(padController.GetButtonDown(ELVONEXPadController.PAD_BUTTON.BACK)) {
				ELVONEXInputController.WasEscape = true;
			}
		}
	}

	public virtual void AfterInit()
	{ }

	public virtual void Update()
	{
		ELVONEXPremiumSummaryMessage currentMessage = null;

		// The premium summary message outranks every other layer whenever no generic message box
		// is open. While it is active the method returns even if its No button is hidden, so no
		// other layer reacts.
		if(IsEscape() && !ELVONEXGenericMessageBox.GetCurrentMessageBox()) {
			if((currentMessage = ELVONEXPremiumSummaryMessage.Get()) != null && currentMessage.gameObject.GetActive()) {
				if(currentMessage.NoButton != null && currentMessage.NoButton.gameObject.activeInHierarchy) {
					EventSystem.current.SetSelectedGameObject(null);
					currentMessage.NoButton.onClick.Invoke();

					UpdateEscape(true);
				}

				return;
			}
		}

		// With no world controller, the main menu is handled. Escape closes the credits panel
		// first, then acts on the top level if no panel is open, and otherwise steps back one
		// panel.
		if(ELVONEXWorldController.Get() == null) {
			if(ELVONEXMainMenuUI.Get() != null && IsEscape() && !ELVONEXGenericMessageBox.GetCurrentMessageBox() && ELVONEXGenericUILocker.GetCurrentUILocker(false) == null && ELVONEXMainMenuUI.Get() != null) {
				if(ELVONEXMainMenuUI.Get().IsCreditsPanelActive()) {
					ELVONEXMainMenuUI.Get().SetCreditsPanelActive(false);

					UpdateEscape(true);
				}
				else if(ELVONEXMainMenuUI.Get().CurrentPanel == null) {
					// On mobile platforms other than Android TV, Escape at the top menu quits the
					// application; everywhere else the menu's OnExit handles it.
					if(!ELVONEXGameStateController.CheckIsAndroidTV() && Application.isMobilePlatform) {
						Application.Quit();

						UpdateEscape(true);
					}
					else {
						ELVONEXMainMenuUI.Get().OnExit();
						UpdateEscape(true);
					}
				}
				else {
					// The press is marked consumed only when TryBackInMenu reports success.
					// Otherwise it stays unconsumed for later checks.
					if(ELVONEXMainMenuUI.Get().TryBackInMenu()) {
						UpdateEscape(true);
					}
				}
			}
		}
		else if(IsEscape()) {
			// An active squad move or any drag entry is cancelled first, and the method returns
			// without touching any other layer.
			if(Mode == CYEINPUTMODE.GAME) {
				// The casts assume any mode created as GAME derives from ELVONEXInputModeGame.
				if(((ELVONEXInputModeGame)this).CurrentMovedSquad != null || ((ELVONEXInputModeGame)this).GetDragEntries().Count > 0) {
					((ELVONEXInputModeGame)this).CancelDrag();

					UpdateEscape(true);

					return;
				}
			}

			// The in-game layers are tried in order: hint box, dialogue, shop, almanach, then the
			// in-game UI or the story map. Only the first matching layer acts.
			if(!ELVONEXGenericMessageBox.GetCurrentMessageBox() && ELVONEXGenericUILocker.GetCurrentUILocker(false) == null) {
				ELVONEXHintBox currentHintBox = null;

				if((currentHintBox = ELVONEXHintBox.GetCurrentHintBox()) && currentHintBox.IGetItButton && currentHintBox.IGetItButton.gameObject.GetActive() && currentHintBox.IsHintBoxActive()) {
					EventSystem.current.SetSelectedGameObject(null);
					currentHintBox.IGetItButton.onClick.Invoke();

					UpdateEscape(true);
				}
				else if(ELVONEXDialogueUI.Get() && ELVONEXDialogueUI.Get().IsDialoguePanelActive()) {
					// Dialogue prefers an interactable Close button, then a visible Skip button,
					// and otherwise simulates a click on the panel.
					if(ELVONEXDialogueUI.Get().CloseButton != null && ELVONEXDialogueUI.Get().CloseButton.gameObject.activeInHierarchy && ELVONEXDialogueUI.Get().CloseButton.interactable) {
						ELVONEXDialogueUI.Get().CloseButton.onClick.Invoke();
					}
					else if(ELVONEXDialogueUI.Get().SkipButton != null && ELVONEXDialogueUI.Get().SkipButton.gameObject.activeInHierarchy) {
						ELVONEXDialogueUI.Get().SkipButton.onClick.Invoke();
					}
					else {
						ELVONEXDialogueUI.Get().OnPanelClick();
					}

					UpdateEscape(true);
				}
				else if(ELVONEXStoryMapUI.Get() && ELVONEXStoryMapUI.Get().IsShopPanelActive()) {
					ELVONEXStoryMapUI.Get().OnCloseShopButtonClick();

					UpdateEscape(true);
				}
				else if(ELVONEXAlmanachUI.Get() && ELVONEXAlmanachUI.Get().IsAlmanachPanelActive()) {
					ELVONEXAlmanachUI.Get().OnCloseClick();

					UpdateEscape(true);
				}
				else if(ELVONEXIngameUI.Get()) {
					// A started game is handled separately from the setup phase before it.
					if(ELVONEXMainSetupPhaseController.Get().IsGameStarted) {
						if(ELVONEXIngameUI.Get().IsGamePanelActive() && !ELVONEXWorldController.Get().FinishedGame) {
							// While either player has an item selected by touch, Escape does
							// nothing and the press stays unconsumed.
							if(ELVONEXIngameUI.Get().ItemsControllerForPlayer1 && ELVONEXIngameUI.Get().ItemsControllerForPlayer1.CurrentSelectedItem) {
								// Item is selected at player 1 per touch
							}
							else if(ELVONEXIngameUI.Get().ItemsControllerForPlayer2 && ELVONEXIngameUI.Get().ItemsControllerForPlayer2.CurrentSelectedItem) {
								// Item is selected at player 2 per touch
							}
							else {
								if(ELVONEXIngameUI.Get().IsPrepareSplashPanelActive() && ELVONEXIngameUI.Get().PrepareSplashButton && ELVONEXIngameUI.Get().PrepareSplashButton.gameObject.activeInHierarchy) {
									ELVONEXIngameUI.Get().PrepareSplashButton.onClick.Invoke();

									UpdateEscape(true);
								}
								else if(ELVONEXIngameUI.Get().ExitButton != null && ELVONEXIngameUI.Get().ExitButton.activeInHierarchy) {
									Button button = ELVONEXIngameUI.Get().ExitButton.GetComponent<Button>();

									if(button) {
										button.onClick.Invoke();

										UpdateEscape(false);
									}
								}
								else {
									ELVONEXIngameUI.Get().OnPauseButtonClick();

									UpdateEscape(false);
								}
							}
						}
						else if(ELVONEXIngameUI.Get().IsPrepareSplashPanelActive()) {
							ELVONEXIngameUI.Get().OnPrepareSplashButtonThingyClick();
						}
						else if(ELVONEXIngameUI.Get().IsSuccessSplashActive() || ELVONEXIngameUI.Get().IsFailureSplashPanelActive()) {
							ELVONEXIngameUI.Get().OnCloseSplashButtonClick();
						}
						else if(ELVONEXIngameUI.Get().IsPausePanelActive()) {
							// On Android TV, a question box is shown whose text depends on which
							// pause variant is visible, and then OnContinue is called with
							// "campaign_map". On other platforms the game resumes for plain pause,
							// for pause after a won goal, or in local multiplayer, and otherwise
							// OnContinue is called.
							if(ELVONEXGameStateController.CheckIsAndroidTV()) {
								if(ELVONEXIngameUI.Get().PP_PauseOnly != null && ELVONEXIngameUI.Get().PP_PauseOnly.activeInHierarchy) {
									ELVONEXIngameUI.Get().ShowOnContinueQuestionBoxWithText("GUI/question_surrender");
								}
								else if(ELVONEXIngameUI.Get().PP_PauseAfterGoalWonOnly != null && ELVONEXIngameUI.Get().PP_PauseAfterGoalWonOnly.activeInHierarchy) {
									ELVONEXIngameUI.Get().ShowOnContinueQuestionBoxWithText("GUI/question_leave_after_win");
								}

								ELVONEXIngameUI.Get().OnContinue("campaign_map");
							}
							else if((ELVONEXIngameUI.Get().PP_PauseOnly != null && ELVONEXIngameUI.Get().PP_PauseOnly.activeInHierarchy)
							   || (ELVONEXIngameUI.Get().PP_PauseAfterGoalWonOnly != null && ELVONEXIngameUI.Get().PP_PauseAfterGoalWonOnly.activeInHierarchy)
							   || ELVONEXGameStateController.LocalMultiplayerState != ELVONEXGameStateController.LocalMultiplayerStates.None) {
								ELVONEXIngameUI.Get().OnIngameMenuHide();
								ELVONEXIngameUI.Get().SetPausePanelActive(false);
								ELVONEXIngameUI.Get().SetGamePanelActive(true);
							}
							else {
								ELVONEXIngameUI.Get().OnContinue("campaign_map");
							}

							UpdateEscape(true);
							return;
						}
					}
					else if(!ELVONEXWorldController.Get().FinishedGame && !ELVONEXIngameUI.Get().IsPrepareSplashPanelActive() && !ELVONEXGenericMessageBox.GetCurrentMessageBox()) {
						// In the setup phase, a selected slot or open choice box is cleared first.
						// Later presses go to the exit button or the ready button, depending on
						// the platform and which of them is visible.
						if(ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot || ELVONEXMainSetupPhaseController.Get().ChoiceBox.GetActive()) {
							ELVONEXMainSetupPhaseController.Get().ClearCurrentSelection();

							UpdateEscape(true);
						}
						else if(ELVONEXGameStateController.CheckIsAndroidTV()) {
							if(ELVONEXIngameUI.Get().ExitButton.activeInHierarchy) {
								Button button = ELVONEXIngameUI.Get().ExitButton.GetComponent<Button>();

								if(button) {
									button.onClick.Invoke();

									UpdateEscape(false);
								}
							}
							else {
								ELVONEXMainSetupPhaseController.Get().OnReadyButtonClick();

								UpdateEscape(false);
							}
						}
						else if(ELVONEXMainSetupPhaseController.Get().SetupPhaseReadyButton.activeInHierarchy) {
							ELVONEXMainSetupPhaseController.Get().OnReadyButtonClick();

							UpdateEscape(false);
						}
						else if(ELVONEXIngameUI.Get().ExitButton.activeInHierarchy) {
							Button button = ELVONEXIngameUI.Get().ExitButton.GetComponent<Button>();

							if(button) {
								button.onClick.Invoke();

								UpdateEscape(false);
							}
						}
					}
				}
				else {
					// Escape cycles through the story map panels. The battle panel returns to the
					// game panel, the game panel opens the pause panel, and the pause panel
					// returns to the game, or to the main menu on Android TV.
					if(ELVONEXStoryMapUI.Get()) {
						if(ELVONEXStoryMapUI.Get().IsBattlePanelActive()) {
							ELVONEXStoryMapUI.Get().OnInStoryMapMenuHide();
							ELVONEXStoryMapUI.Get().HideBattlePanel();
							ELVONEXStoryMapUI.Get().SetGamePanelActive(true);

							UpdateEscape(true);
						}
						else if(ELVONEXStoryMapUI.Get().IsGamePanelActive()) {
							ELVONEXStoryMapUI.Get().SetPausePanelActive(true);
							ELVONEXStoryMapUI.Get().OnInStoryMapMenuShow();
							ELVONEXStoryMapUI.Get().SetGamePanelActive(false);

							UpdateEscape(false);
						}
						else if(ELVONEXStoryMapUI.Get().IsPausePanelActive()) {
							if(ELVONEXGameStateController.CheckIsAndroidTV()) {
								// Back to mainmenu switch
								ELVONEXStoryMapUI.Get().OnMainMenu();

								UpdateEscape(true);
							}
							else {
								ELVONEXStoryMapUI.Get().OnInStoryMapMenuHide();
								ELVONEXStoryMapUI.Get().SetPausePanelActive(false);
								ELVONEXStoryMapUI.Get().SetGamePanelActive(true);

								UpdateEscape(true);
							}
						}
					}
				}
			}
		}
	}

	public virtual void LateUpdate()
	{ }

	public virtual void OnEnter()
	{ }

	public virtual void OnExit()
	{ }

	public virtual void UpdatePlayer()
	{ }

	/// <summary>
	/// Gives read-only access to the controller passed to the constructor.
	/// </summary>
	public ELVONEXInputController OwnerController { get { return InputController; } }
}
