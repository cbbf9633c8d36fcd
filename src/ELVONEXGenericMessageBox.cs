/*
 * Shows a modal dialog from a configured prefab, with custom, yes and no buttons bound to caller
 * callbacks. Show instantiates the prefab under the first UI root it finds, can pause time and
 * hide sibling UI, sets which buttons show and how they navigate, then records the box in a static
 * list and as the last box. A click, or an Escape or back press acted on one frame later in
 * LateUpdate, tears the box down first when auto-destroy is on and then runs the callback.
 * Teardown restores time scale, hidden UI and the selection captured in Awake, and OnDisable
 * destroys the object once it is disabled with the destroy flag set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Linq;
using I2.Loc;

public class ELVONEXGenericMessageBox : MonoBehaviour
{
    /// <summary>
    /// Picks the visible buttons in Show: CUSTOM shows only the custom button, YES_NO shows yes and
    /// no, and CUSTOM_YES_NO shows all three.
    /// </summary>
    public enum ButtonsConfigEnum
    {
        CUSTOM_YES_NO,
        CUSTOM,
        YES_NO
    }

    public GameObject MainPanel;
    public Text HeaderText;
    public Text ContentText;

    public Selectable CustomButton;
    public Selectable YesButton;
    public Selectable NoButton;

    public delegate void MyCustomButtonDelegate();

    public delegate void MyYesButtonDelegate();

    public delegate void MyNoButtonDelegate();

    private Transform prevParent;
    private GameObject MyPrefab;

    private MyCustomButtonDelegate CustomButtonDelegate;
    private MyYesButtonDelegate YesButtonDelegate;
    private MyNoButtonDelegate NoButtonDelegate;

    /// <summary>
    /// Set by DestroyBox so that OnDisable destroys the object instead of leaving it hidden.
    /// </summary>
    private bool DoDestroy;
    /// <summary>
    /// Makes cleanup run once, whether DestroyBox or OnDestroy reaches it first, and stops
    /// LateUpdate from hiding the toggled UI again after cleanup.
    /// </summary>
    private bool WasUpdateBeforeDestroy;

    /// <summary>
    /// Counts LateUpdate calls; IsInitialized needs at least 2, so clicks and Escape in the box's
    /// first frames are ignored.
    /// </summary>
    private int UpdateCount;
    /// <summary>
    /// Set in one LateUpdate when Escape or back is pressed, and turned into a button press in the
    /// next LateUpdate.
    /// </summary>
    private bool WasEscape;

    /// <summary>
    /// Last of this box's buttons that held focus, used to put focus back when it drifts away.
    /// </summary>
    private GameObject LastSelectedButton;

    /// <summary>
    /// Shared by all boxes and overwritten by each box's Awake, so the newest box decides which
    /// object gets focus back on cleanup.
    /// </summary>
    private static GameObject LastSelectedObject = null;
	/// <summary>
	/// Cleared when that box is torn down; Show uses it to replace an identical box and
	/// DestroyLastBox closes it.
	/// </summary>
	private static ELVONEXGenericMessageBox LastGenericMessageBox = null;
    /// <summary>
    /// Kept in Show order; cleanup removes entries, and GetCurrentMessageBox prunes destroyed ones.
    /// </summary>
    private static List<ELVONEXGenericMessageBox> GenericMessageBoxes = new List<ELVONEXGenericMessageBox>();

    private List<GameObject> ListOfUIObjectsToToggle = new List<GameObject>();
    /// <summary>
    /// -1 means this box did not pause the game; DestroyBox restores the scale only when this is
    /// above 0.
    /// </summary>
    private float prevTimeScale = -1;

    private bool AutoDestroy = true;
    private ButtonsConfigEnum ButtonsConfig = ButtonsConfigEnum.CUSTOM;
    private bool RevertLastSelectionAfterGone = true;

    // Helper function that triggers all
    //     functions needed to instantiate the prefab you have
    public static ELVONEXGenericMessageBox Show(string header, string content, ButtonsConfigEnum buttons_config = ButtonsConfigEnum.CUSTOM_YES_NO, string custom_button_text = "",
    MyCustomButtonDelegate custom_button_callback = null,
    MyYesButtonDelegate yes_button_callback = null,
    MyNoButtonDelegate no_button_callback = null,
    bool pause_game = false,
    bool toggleUI = false,
    bool autoDestroy = true)
    {
        // Returns null whenever the main prefab is missing, even for an empty header whose
        // no-header prefab exists.
        if (!ELVONEXMainConfig.Get().InputSettings.GenericMessageBox)
            return null;

        GameObject prefab = ELVONEXMainConfig.Get().InputSettings.GenericMessageBox;
        // A null or empty header switches to the no-header prefab, which may itself be missing and
        // is checked below.
        if (header == null || header.Length <= 0)
            prefab = ELVONEXMainConfig.Get().InputSettings.GenericMessageBoxNoHeader;

        if (ELVONEXGameStateController.ShowOtherLogs)
            Debug.Log("ELVONEXGenericMessageBox.Show()");

        if (!prefab)
        {
            Debug.LogError("ELVONEXGenericMessageBox - No Prefab !");
            return null;
        }

        // A box that matches in buttons, all three callbacks, prefab and auto-destroy replaces the
        // last one; header and content are not compared, so new text with the same settings still
        // closes the old box.
        if (LastGenericMessageBox && LastGenericMessageBox.AutoDestroy && LastGenericMessageBox.ButtonsConfig == buttons_config && LastGenericMessageBox.CustomButtonDelegate == custom_button_callback && LastGenericMessageBox.YesButtonDelegate == yes_button_callback && LastGenericMessageBox.NoButtonDelegate == no_button_callback && LastGenericMessageBox.MyPrefab == prefab)
            DestroyLastBox();

        GameObject go = Instantiate(prefab);

        if (!go)
            return null;

        Transform ui_parent = null;

        // Parents the box to the first root found among main menu, in-game and story map UI; only
        // the in-game branch passes false for worldPositionStays. With no root, the box stays at
        // scene root and toggleUI has nothing to hide.
        if (ELVONEXMainMenuUI.Get())
        {
            ui_parent = ELVONEXMainMenuUI.Get().transform;
            go.transform.SetParent(ELVONEXMainMenuUI.Get().transform);
        }
        else
        if (ELVONEXIngameUI.Get())
        {
            ui_parent = ELVONEXIngameUI.Get().transform;
            go.transform.SetParent(ELVONEXIngameUI.Get().transform, false);
        }
        else
        if (ELVONEXStoryMapUI.Get())
        {
            ui_parent = ELVONEXStoryMapUI.Get().transform;
            go.transform.SetParent(ELVONEXStoryMapUI.Get().transform);
        }

		// Draws the box above its siblings, then moves the loading screen above the box so it
		// stays on top.
		go.transform.SetAsLastSibling ();
        if (ELVONEXLoadingScreenUI.Get())
            ELVONEXLoadingScreenUI.Get().transform.SetAsLastSibling();

        //return to 0 so it fits parent
        go.transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        go.transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        go.transform.localScale = Vector3.one;

        ELVONEXGenericMessageBox msg_box = go.GetComponent<ELVONEXGenericMessageBox>();

        if (toggleUI && ui_parent)
        {
            //toggle child transforms
            foreach (Transform t in ui_parent)
            {
                if (t == ui_parent)
                    continue;

                if (t == go.transform)
                    continue; //our self

                if (t.transform.parent != ui_parent)
                    continue;

                // Records only active objects, so cleanup turns back on just what this box turned
                // off.
                if (!t.gameObject.GetActive())
                    continue;

                // These named panels, like other message boxes below, stay visible.
                if (t.name == "Background")
                    continue;

                if (t.name == "TopPanel")
                    continue;

                if (t.name == "Info")
                    continue;

                if (t.name == "VM")
                    continue;

                if (t.name == "LowerPanel")
                    continue;

                if (t.name == "LoadingScreenUI")
                    continue; //loading

                if (t.GetComponent<ELVONEXGenericMessageBox>())
                    continue; //other box, manages itself

	            msg_box.ListOfUIObjectsToToggle.Add(t.gameObject);

	            t.gameObject.SetActive(false);
        }
        }

        if (pause_game)
        {
            // A box opened while another has paused the game records 0 here. Example: box A pauses
            // at scale 1 and records 1; box B then records 0; closing B leaves time at 0, and
            // closing A restores 1.
            msg_box.prevTimeScale = Time.timeScale;
            Time.timeScale = 0;
        }

        msg_box.MyPrefab = prefab;
        msg_box.AutoDestroy = autoDestroy;

        // The header text is optional because the no-header prefab may lack it; ContentText and
        // CustomButton are used without a check and must be assigned.
        if (msg_box.HeaderText)
        {
            msg_box.HeaderText.text = header;
        }

        msg_box.ContentText.text = content;
        msg_box.ButtonsConfig = buttons_config;

        //fill custom button
        Text custom_button_child_text = msg_box.CustomButton.GetComponentInChildren<Text>();
        if (custom_button_child_text)
        {
            // The localization component is turned off so it does not overwrite the caller's
            // button text.
            Localize localize = custom_button_child_text.GetComponent<Localize>();
            if (localize)
                localize.enabled = false;

            custom_button_child_text.text = custom_button_text;
        }

        switch (msg_box.ButtonsConfig)
        {
            case ButtonsConfigEnum.CUSTOM:
                msg_box.CustomButton.gameObject.SetActive(true);
                // With navigation None, arrow keys cannot move focus off the single custom button.
                Navigation custom_button_nav = new Navigation();
                custom_button_nav.mode = Navigation.Mode.None;
                msg_box.CustomButton.navigation = custom_button_nav;
                msg_box.CustomButton.Select();
                msg_box.YesButton.gameObject.SetActive(false);
                msg_box.NoButton.gameObject.SetActive(false);
                break;
            case ButtonsConfigEnum.YES_NO:
                msg_box.CustomButton.gameObject.SetActive(false);
                msg_box.YesButton.gameObject.SetActive(true);
                msg_box.YesButton.Select();
                msg_box.NoButton.gameObject.SetActive(true);

                // Explicit links let focus move only between yes (left) and no (right).
                Navigation yes_nav = new Navigation();
                yes_nav.mode = Navigation.Mode.Explicit;
                yes_nav.selectOnRight = msg_box.NoButton;
                msg_box.YesButton.navigation = yes_nav;

                Navigation no_nav = new Navigation();
                no_nav.mode = Navigation.Mode.Explicit;
                no_nav.selectOnLeft = msg_box.YesButton;
                msg_box.NoButton.navigation = no_nav;
                break;
            // Leaves all three buttons with the navigation the prefab gives them, with yes
            // focused.
            case ButtonsConfigEnum.CUSTOM_YES_NO:
                msg_box.CustomButton.gameObject.SetActive(true);
                msg_box.YesButton.gameObject.SetActive(true);
                msg_box.YesButton.Select();
                msg_box.NoButton.gameObject.SetActive(true);
                break;
            default:
                break;
        }

        msg_box.CustomButtonDelegate = custom_button_callback;
        msg_box.YesButtonDelegate = yes_button_callback;
        msg_box.NoButtonDelegate = no_button_callback;

        LastGenericMessageBox = msg_box;

        GenericMessageBoxes.Add(msg_box);

        // Show returns the box with callbacks already set, since Awake can run here when the
        // prefab is saved inactive.
        if (!go.GetActive())
            go.SetActive(true); //we must be activated manualy to do stuff in boot manager etc

        return msg_box;
    }

	/// <summary>
	/// When the prefab is active, Awake runs inside Instantiate, before Show focuses a button, so
	/// the focus captured here is the one that was on screen before the box.
	/// </summary>
	void Awake ()
	{
		if (EventSystem.current) 
			LastSelectedObject = EventSystem.current.currentSelectedGameObject;
	}

	/// <summary>
	/// Walks from newest to oldest, prunes destroyed entries across the whole list, and returns the
	/// newest box whose GameObject is active, or null.
	/// </summary>
	public static ELVONEXGenericMessageBox GetCurrentMessageBox()
    {
		ELVONEXGenericMessageBox currentBox = null;
		if (GenericMessageBoxes.Count > 0) {
			for (int i = GenericMessageBoxes.Count - 1; i >= 0; --i) {
				if (GenericMessageBoxes [i] == null) {
					GenericMessageBoxes.RemoveAt (i);
					continue;
				}
					
				if (currentBox == null) {
					if (GenericMessageBoxes [i].gameObject.GetActive())
						currentBox = GenericMessageBoxes [i];
				}
			}
        }

        return currentBox;
    }

    /// <summary>
    /// Tears the box down before running the callback, so a callback that opens another box finds
    /// time scale restored and the last-box reference cleared. The same order holds in OnYesClick
    /// and OnNoClick.
    /// </summary>
    public void OnCustomClick()
    {
        if (!IsInitialized())
            return;

        if (AutoDestroy)
            DestroyBox();

        if (CustomButtonDelegate != null)
        {
            CustomButtonDelegate();
        }
    }

    public void OnYesClick()
    {
        if (!IsInitialized())
            return;

        if (AutoDestroy)
            DestroyBox();

        if (YesButtonDelegate != null)
        {
            YesButtonDelegate();
        }
    }

    public void OnNoClick()
    {
        if (!IsInitialized())
            return;

        if (AutoDestroy)
            DestroyBox();

        if (NoButtonDelegate != null)
        {
            NoButtonDelegate();
        }
    }

    public void DestroyBox()
    {
        Debug.Log("DestroyBox" + name);
        
        // Restores time only if it is paused and this box paused it, and then only with no in-game
        // UI, an active game panel, or a net army controller present.
        if (Time.timeScale <= 0 && prevTimeScale > 0)
        {
            if (!ELVONEXIngameUI.Get() || ELVONEXIngameUI.Get().IsGamePanelActive() || ELVONEXNetArmyController.Get())
                Time.timeScale = prevTimeScale;
        }

        // Cleanup runs at once, so hidden UI and focus come back while the hide animation is still
        // playing.
        UpdateBeforeDestroy();

        if (LastGenericMessageBox == this)
            LastGenericMessageBox = null;

        DoDestroy = true;
        ELVONEXActivationAnimation.SetObjectActive(gameObject, false, true);
    }

    public bool IsActive()
    {
        if (!gameObject)
            return false;

        return ELVONEXActivationAnimation.IsObjectActive(gameObject);
    }

    /// <summary>
    /// Destroys only after DestroyBox and only while a world controller or main menu UI exists;
    /// otherwise the disabled box stays in the scene.
    /// </summary>
    void OnDisable()
    {
        if (DoDestroy)
        {
            if (ELVONEXWorldController.Get() || ELVONEXMainMenuUI.Get())
                Destroy(gameObject);
        }
    }

    /// <summary>
    /// Covers destruction that skips DestroyBox, such as a scene unload, so the list and hidden UI
    /// are still restored.
    /// </summary>
    void OnDestroy()
    {
        if (!WasUpdateBeforeDestroy)
            UpdateBeforeDestroy();
    }

    private void UpdateBeforeDestroy()
    {
        GenericMessageBoxes.Remove(this);

        foreach (GameObject go in ListOfUIObjectsToToggle)
        {
            if (go && !go.GetActive())
                go.SetActive(true);
        }

		// Focus goes back only if the saved object still exists and is active in the hierarchy.
		if (RevertLastSelectionAfterGone && LastSelectedObject && LastSelectedObject.activeInHierarchy && EventSystem.current) 
		{
			EventSystem.current.SetSelectedGameObject (LastSelectedObject);
		}

        WasUpdateBeforeDestroy = true;
    }

    public static void DestroyLastBox()
    {
        if (LastGenericMessageBox)
        {
            LastGenericMessageBox.DestroyBox();
            LastGenericMessageBox = null;
        }
    }

    void LateUpdate()
    {
        if (IsInitialized())
        {
            if (WasEscape)
            {
                // Android TV tries yes before no; other platforms try no before yes. The custom
                // button answers Escape only in CUSTOM mode, so in CUSTOM_YES_NO Escape never
                // picks it.
                if (ELVONEXGameStateController.CheckIsAndroidTV())
                {
                    if (YesButton.gameObject.GetActive() && YesButton.interactable)
                        OnYesClick();
                    else
                        if (NoButton.gameObject.GetActive() && NoButton.interactable)
                        OnNoClick();
                    else
                        if (ButtonsConfig == ButtonsConfigEnum.CUSTOM && CustomButton.gameObject.GetActive() && CustomButton.interactable)
                        OnCustomClick();
                }
                else
                {
                    if (NoButton.gameObject.GetActive() && NoButton.interactable)
                        OnNoClick();
                    else
                        if (YesButton.gameObject.GetActive() && YesButton.interactable)
                        OnYesClick();
                    else
                        if (ButtonsConfig == ButtonsConfigEnum.CUSTOM && CustomButton.gameObject.GetActive() && CustomButton.interactable)
                        OnCustomClick();
                }
            }
            else
            {
                if (EventSystem.current)
                {
                    // With a gamepad, focus is cleared every frame; otherwise it is pulled back
                    // onto this box's buttons.
                    if (ELVONEXPadController.IsSomeGamePad())
                    {
                        if (EventSystem.current.currentSelectedGameObject)
                            EventSystem.current.SetSelectedGameObject(null);
                    }
                    else
                    {
                        if (EventSystem.current.currentSelectedGameObject == null || !EventSystem.current.currentSelectedGameObject.GetActive() || (EventSystem.current.currentSelectedGameObject != CustomButton.gameObject && EventSystem.current.currentSelectedGameObject != YesButton.gameObject && EventSystem.current.currentSelectedGameObject != NoButton.gameObject))
                        {
                            //navigation somehow created it
                            if (LastSelectedButton)
                            {
                                EventSystem.current.SetSelectedGameObject(LastSelectedButton);
                            }
                            else
                                if (CustomButton.gameObject.GetActive())
                                EventSystem.current.SetSelectedGameObject(CustomButton.gameObject);
                            else
                                if (YesButton.gameObject.GetActive())
                                EventSystem.current.SetSelectedGameObject(YesButton.gameObject);
                            else
                                if (NoButton.gameObject.GetActive())
                                    EventSystem.current.SetSelectedGameObject(NoButton.gameObject);
                        }

                        if (EventSystem.current.currentSelectedGameObject)
                            LastSelectedButton = EventSystem.current.currentSelectedGameObject;
                    }
                }
            }

            // Escape is checked only for the topmost active box, so stacked boxes do not all react
            // to one press.
            WasEscape = false;

            if (GetCurrentMessageBox() == this)
            {
                if ((Input.GetKeyDown(KeyCode.Escape) || ELVONEXPadController.IsBackButton()))
                {
                    WasEscape = true;
                }
            }
        }

        // Runs every frame so that UI objects other code re-enables stay hidden while this box is
        // open, and no longer once its cleanup has shown them again.
        foreach (GameObject go in ListOfUIObjectsToToggle)
        {
            if (go && go.GetActive() && !WasUpdateBeforeDestroy)
                go.SetActive(false);
        }

        // Counted last: the first two LateUpdates see 0 and 1, so input is handled from the third.
        UpdateCount++;
    }

    public void SetBoxAlpha(float alpha, float duration = 0.5f)
    {
        if (MainPanel)
        {
            Image image = MainPanel.GetComponent<Image>();
            if (image)
            {
                // Fades ignore time scale, so they still run while Show has paused the game.
                image.CrossFadeAlpha(alpha, duration, true);
            }
        }

    }

    public float GetBoxAlpha()
    {
        if (MainPanel)
        {
            Image image = MainPanel.GetComponent<Image>();
            if (image)
            {
                return image.color.a;
            }
        }

        // Falls back to 1 when the panel or its Image is missing.
        return 1;
    }

    private void SetButtonAlpha(Selectable button, float alpha)
    {
        if (button && button.image)
        {
            // Fades the button image and every child Text over 0.2 seconds, ignoring time scale; a
            // button with no image is left as is.
            button.image.CrossFadeAlpha(alpha, 0.2f, true);

            Text[] childrenTexts = button.GetComponentsInChildren<Text>();
            foreach (Text text in childrenTexts)
            {
                if (text)
                {
                    text.CrossFadeAlpha(alpha, 0.2f, true);
                }
            }
        }
    }

    private void SetButtonInteractable(Selectable button, bool value)
    {
        if (button)
        {
            button.interactable = value;
            // Disabled buttons show at half alpha; the Escape handling in LateUpdate also checks
            // interactable, so a disabled button is never pressed that way.
            SetButtonAlpha(button, value ? 1 : 0.5f);
        }
    }

    public void SetInteractableForCustomButton(bool value)
    {
        SetButtonInteractable(CustomButton, value);
    }

    public void SetInteractableForYesButton(bool value)
    {
        SetButtonInteractable(YesButton, value);
    }

    public void SetInteractableForNoButton(bool value)
    {
        SetButtonInteractable(NoButton, value);
    }

    public bool IsInitialized()
    {
        return UpdateCount >= 2;
    }
}
