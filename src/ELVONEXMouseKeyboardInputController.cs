/*
 * Handles keyboard and mouse UI navigation on top of the base input controller and registers the
 * mouse/keyboard input modes. After the base update, Update goes on only while time is paused, the
 * game is finished or the main menu exists. In the main menu it selects the panel's default
 * element when the panel changes, until the left mouse button is held; arrow keys turn this back
 * on. With no active selection, arrow keys select an edge selectable by position, and a lone
 * interactable selectable is selected even without a key. Mouse activity clears the config's
 * WasSomeAlternativeUiNavigation flag and arrow keys set it.
 */
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ELVONEXMouseKeyboardInputController : ELVONEXInputController {
    /// <summary>
    /// Set by arrow keys and cleared while the left mouse button is held; it gates the main-menu
    /// default selection.
    /// </summary>
    private bool CanAutoSetDefaultButton = false;
    private bool WasFirstDefultSelection = false;
    /// <summary>
    /// The panel seen at the last default-selection attempt; a different current panel triggers a
    /// new attempt.
    /// </summary>
    private GameObject LastMainMenuPanel;
    /// <summary>
    /// Compared with the current pointer position to detect mouse movement between frames.
    /// </summary>
    private Vector3 LastMousePosition;

    void Start() {
        base.Start();
    }

    void Update() {
        // A controller with a Player set does nothing while the main menu exists, not even the
        // base update.
        if (Player != ELVONEX_PLAYER.NONE && ELVONEXMainMenuUI.Get()) {
            return;
        }

        base.Update();

        // While time runs in an unfinished game with no main menu, UI navigation is skipped. It
        // runs when timeScale is 0, after the game ends, or in the main menu.
        if (Time.timeScale > 0 && !(ELVONEXWorldController.Get() && ELVONEXWorldController.Get().FinishedGame) && !ELVONEXMainMenuUI.Get()) {
            return;
        }

        if (Input.GetMouseButton(0)) {
            CanAutoSetDefaultButton = false;
        }

        // Main menu defualt buttom.
        if (CanAutoSetDefaultButton && ELVONEXMainMenuUI.Get()) {
            // Tried on the first pass and whenever the panel changes. The panel is recorded even
            // when nothing was selected, so a failed attempt is not retried until the panel
            // changes again.
            if (ELVONEXMainMenuUI.Get().CurrentPanel != LastMainMenuPanel || !WasFirstDefultSelection) {
                bool didAutoSelect = false;
                if (EventSystem.current) {
                    // An existing selection that is active in the hierarchy is kept, and a focused
                    // input field is never taken over.
                    if (!(EventSystem.current.currentSelectedGameObject && EventSystem.current.currentSelectedGameObject.activeInHierarchy)) {
                        Selectable toSelect = ELVONEXMainMenuUI.Get().GetDefaultElement();
                        if (toSelect && toSelect.interactable) {
                            InputField input = toSelect.GetComponent<InputField>();
                            if (!(input && input.isFocused)) {
                                EventSystem.current.SetSelectedGameObject(toSelect.gameObject);
                                didAutoSelect = true;
                                if (ELVONEXMainConfig.Get().DebugSettings.DebugGamePadInputs) {
                                    Debug.Log("SetSelectedGameObject " + toSelect + (toSelect.transform.parent ? toSelect.transform.parent.name : string.Empty));
                                }
                            }
                        }
                    }
                }
                WasFirstDefultSelection = true;
                LastMainMenuPanel = ELVONEXMainMenuUI.Get().CurrentPanel;
                if (didAutoSelect) {
                    // After an auto-selection the frame ends, so no arrow-key selection runs in
                    // the same frame.
                    return;
                }
            }
        }

        // Determine if there is a navigation input.
        bool wasSomeNav = false;
        bool validKey = false;
        bool rightDir = Input.GetKeyDown(KeyCode.RightArrow);
        bool leftDir = Input.GetKeyDown(KeyCode.LeftArrow);
        bool upDir = Input.GetKeyDown(KeyCode.UpArrow);
        bool downDir = Input.GetKeyDown(KeyCode.DownArrow);
        Selectable bestMatch = null;

        // Any mouse button, scroll or pointer movement counts as mouse use and clears the flag;
        // arrow keys below set it again.
        if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2) ||
            Input.mouseScrollDelta != Vector2.zero || Input.mousePosition != LastMousePosition) {
            ELVONEXMainConfig.Get().WasSomeAlternativeUiNavigation = false;
            LastMousePosition = Input.mousePosition;
        }

        if (rightDir || leftDir || upDir || downDir) {
            CanAutoSetDefaultButton = true;
            ELVONEXMainConfig.Get().WasSomeAlternativeUiNavigation = true;
            validKey = true;

            // Check selected object.
            GameObject selectedObj = null;
            if (EventSystem.current) {
                selectedObj = EventSystem.current.currentSelectedGameObject;
            }
            InputField selectedInputField = null;
            if (selectedObj) {
                selectedInputField = selectedObj.GetComponent<InputField>();
                if (selectedInputField && selectedInputField.IsActive()) {
                    Debug.Log("inputField");
                    // Allow deactivation of input field.
                    if (upDir || downDir) {
                        selectedInputField.DeactivateInputField();
                        return;
                    }
                }
            }
            // When an active selection exists, wasSomeNav stops the Select at the end, so the
            // current selection is kept.
            if (!wasSomeNav && selectedObj && selectedObj.GetComponent<Selectable>() && selectedObj.activeInHierarchy) {
                Debug.LogError("wasSomeNav" + selectedObj.name + " from" + selectedObj.transform.parent);
                wasSomeNav = true;
            } else if (Selectable.allSelectables.Count > 0 && Selectable.allSelectables[0]) {
                for (int i = 0; i < Selectable.allSelectables.Count; i++) {
                    Selectable selectable = Selectable.allSelectables[i];
                    if (selectable) {
                        if (selectable.navigation.mode != Navigation.Mode.None && selectable.isActiveAndEnabled && selectable.interactable) {
                            if (selectedInputField && selectable.gameObject == selectedInputField.gameObject) {
                                Debug.Log("inputField.gameObject: continue");
                                continue;
                            }
                            Transform trans = selectable.transform;
                            bool isHidden = false;
                            // Walks every ancestor up to the root; the first inactive
                            // ELVONEXActivationAnimation found hides the selectable.
                            while ((trans = trans.transform.parent)) {
                                if (trans) {
                                    ELVONEXActivationAnimation animCont = trans.GetComponent<ELVONEXActivationAnimation>();
                                    if (animCont && !ELVONEXActivationAnimation.IsObjectActive(trans.gameObject)) {
                                        Debug.Log("NonActive: " + animCont);
                                        isHidden = true;
                                        break;
                                    }
                                }
                            }
                            if (isHidden) {
                                continue;
                            }
                            if (!bestMatch) {
                                bestMatch = selectable;
                            } else if (bestMatch) {
                                // The pick starts from the far edge in the key's direction: Left
                                // takes the largest x, Right the smallest x, Up the smallest y and
                                // Down the largest y. Equal positions keep the earlier selectable.
                                if (leftDir) {
                                    if (selectable.transform.position.x > bestMatch.transform.position.x) {
                                        bestMatch = selectable;
                                    }
                                } else if (rightDir) {
                                    if (selectable.transform.position.x < bestMatch.transform.position.x) {
                                        bestMatch = selectable;
                                    }
                                } else if (upDir) {
                                    if (selectable.transform.position.y < bestMatch.transform.position.y) {
                                        bestMatch = selectable;
                                    }
                                } else if (downDir) {
                                    if (selectable.transform.position.y > bestMatch.transform.position.y) {
                                        bestMatch = selectable;
                                    }
                                }
                            }
                            // With an input field selected, the first eligible selectable is taken
                            // without comparing positions.
                            if (selectedInputField && bestMatch) {
                                break;
                            }
                        }
                    }
                }
            }

            if (bestMatch) {
                if (bestMatch.GetComponentInChildren<Text>()) {
                    Debug.LogError("shouldSelect" + bestMatch.GetComponentInChildren<Text>().text);
                } else {
                    Debug.LogError("shouldSelect" + bestMatch);
                }
            }
        } else if (!bestMatch && !wasSomeNav && Selectable.allSelectables.Count == 1 && Selectable.allSelectables[0] && Selectable.allSelectables[0].gameObject.activeInHierarchy && Selectable.allSelectables[0].interactable) {
            // In game this happens only when no dialogue panel or prepare splash is showing and
            // the game has not started. The selectable must also be neither the exit button nor
            // the pause button.
            if (!ELVONEXIngameUI.Get() || (!ELVONEXDialogueUI.Get().IsDialoguePanelActive() && !ELVONEXIngameUI.Get().PrepareSplash.GetActive() && !ELVONEXMainSetupPhaseController.Get().IsGameStarted && Selectable.allSelectables[0].gameObject != ELVONEXIngameUI.Get().ExitButton && Selectable.allSelectables[0].gameObject != ELVONEXIngameUI.Get().PauseButton.gameObject)) {
                validKey = true;
                bestMatch = Selectable.allSelectables[0];
            }
        }

        // Select runs only for a chosen match and only when no active selection blocked it.
        if (validKey && !wasSomeNav && bestMatch) {
            bestMatch.Select();
        }
    }

    /// <summary>
    /// Fills one slot per CYEINPUTMODE with its mouse/keyboard handler, each slot indexed by the
    /// mode's int value.
    /// </summary>
    protected override void CreateInputModes() {
        InputModes[(int)CYEINPUTMODE.GAME] = new ELVONEXInputModeGameMouseKeyboard(CYEINPUTMODE.GAME, this);

        InputModes[(int)CYEINPUTMODE.SETUPPHASE] = new ELVONEXInputModeSetupPhaseMouseKeyboard(CYEINPUTMODE.SETUPPHASE, this);
        InputModes[(int)CYEINPUTMODE.ITEMS] = new ELVONEXInputModeItemsMouseKeyboard(CYEINPUTMODE.ITEMS, this);
        InputModes[(int)CYEINPUTMODE.MAIN_MENU] = new ELVONEXInputModeMainManu(CYEINPUTMODE.MAIN_MENU, this);

        InputModes[(int)CYEINPUTMODE.NONE] = new ELVONEXInputMode(CYEINPUTMODE.NONE, this); // No inputs.
    }
}
