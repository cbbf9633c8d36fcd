/*
 * Shows a hint panel and sets its visibility each frame through the activation animation. It hides
 * while dialogue is open, while a game panel is inactive, or after the game ends. It stays hidden
 * when hints are turned off by config or game state. HideBox asks for a hide that the next Update
 * plays and reports to the story map. Update then does nothing more until the box is disabled.
 * Enabled boxes are kept in a static list for GetCurrentHintBox.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Linq;

public class ELVONEXHintBox : MonoBehaviour
{
    public bool ForceToShow;
    public GameObject Content;
    public ELVONEXActivationAnimation ContentActivationAnimation;

    public Button IGetItButton;

    private bool DoHideBox;
    private bool DuringHiding;

    private static List<ELVONEXHintBox> HintBoxes = new List<ELVONEXHintBox>();

    void Awake()
    {
        if (IGetItButton)
        {
            Navigation nav = IGetItButton.navigation;
            nav.mode = Navigation.Mode.None;
            IGetItButton.navigation = nav;
        }

        // When hints are off, animation updates stop here and Start deactivates the object.
        if (!ForceToShow && !CanShowHints())
        {
            ELVONEXActivationAnimation anim = GetComponent<ELVONEXActivationAnimation>();
            if (anim)
                anim.SetCanUpdate(false);
        }
    }

    void OnEnable()
    {
        if (!HintBoxes.Contains(this))
        {
            HintBoxes.Add(this);
        }
    }

    void OnDisable()
    {
        // Clears the hiding state so a box enabled again takes part in the visibility checks once
        // more.
        DuringHiding = false;
        HintBoxes.Remove(this);
    }

    void Start()
    {
        if (!ForceToShow && !CanShowHints())
        {
            gameObject.SetActive(false);
            return;

        }
    }

    void OnDestroy()
    {

    }

    public void OnPanelClick()
    {
        if (ELVONEXStoryMapUI.Get())
            ELVONEXStoryMapUI.Get().OnInStoryMapPanelClick();
    }

    public bool IsHintBoxActive()
    {
        return ELVONEXActivationAnimation.IsObjectActive(gameObject);
    }

    public void HideBox()
    {
        DoHideBox = true;
    }

    public static bool CanShowHints()
    {
        // A config that forces default hint settings overrides the saved game state; with no game
        // state controller, hints are allowed.
        if (ELVONEXMainConfig.Get().GameplaySettings.ForceSetShowHintsToDefault)
        {
            if (!ELVONEXMainConfig.Get().GameplaySettings.DefaultShowHints)
                return false;
        }
        else
        {
            if (ELVONEXGameStateController.Get() && !ELVONEXGameStateController.Get().GameState.ShowHints)
                return false;
        }

        return true;
    }

    void Update()
    {
        if (DoHideBox)
        {
            // Plays the hide, tells the story map, and stops the checks below so they do not show
            // the box again while it hides.
            ELVONEXActivationAnimation.SetObjectActive(gameObject, false, true);
            OnPanelClick();
            DoHideBox = false;
            DuringHiding = true;
            return;
        }
        else
        {
            if(DuringHiding)
                return;
        }

        if (!Content)
            return;

        //if finishing hintbox after end
        if (ContentActivationAnimation)
        {
            // After the game ends, the content goes straight to its hidden state.
            if (ELVONEXWorldController.Get() && ELVONEXWorldController.Get().FinishedGame)
            {
                ContentActivationAnimation.SetHideState();
                return;
            }
        }

        // Hides the box while any of these blocking states holds and shows it again once none
        // does.
        if ((ELVONEXDialogueUI.Get() && ELVONEXDialogueUI.Get().IsDialoguePanelActive())
        || (ELVONEXStoryMapUI.Get() && !ELVONEXStoryMapUI.Get().IsGamePanelActive())
        || (ELVONEXIngameUI.Get() && !ELVONEXIngameUI.Get().IsGamePanelActive())
        || (ELVONEXWorldController.Get() && ELVONEXWorldController.Get().FinishedGame))
        {
            if (ELVONEXActivationAnimation.IsObjectActive(gameObject))
                ELVONEXActivationAnimation.SetObjectActive(gameObject, false, false);
        }
        else
        {
            if (!ELVONEXActivationAnimation.IsObjectActive(gameObject))
                ELVONEXActivationAnimation.SetObjectActive(gameObject, true, true);
        }
    }

    public static ELVONEXHintBox GetCurrentHintBox()
    {
        ELVONEXHintBox currentHintBox = null;
        if (HintBoxes.Count > 0)
        {
            // Walks from newest to oldest, prunes destroyed entries, and returns the newest active
            // box, or null.
            for (int i = HintBoxes.Count - 1; i >= 0; --i)
            {
                if (HintBoxes[i] == null)
                {
                    HintBoxes.RemoveAt(i);
                    continue;
                }

                if (currentHintBox == null)
                {
                    if (HintBoxes[i].IsHintBoxActive())
                        currentHintBox = HintBoxes[i];
                }
            }
        }

        return currentHintBox;
    }

    public static List<ELVONEXHintBox> GetHintBoxes()
    {
        // Returns the list itself, so changes made by a caller also change this registry.
        return HintBoxes;
    }
}
