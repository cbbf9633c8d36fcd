/*
 * Blocks the UI with a clickable layer. Each enabled locker joins a static list, and
 * GetCurrentUILocker returns the newest active one. A click or Escape restores the focus saved in
 * Awake, then destroys or hides the locker, unless skipping is off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Linq;

public class ELVONEXGenericUILocker : MonoBehaviour
{
    private int UpdateCount;
    private bool WasEscape;

    public bool RevertLastSelectionAfterGone = true;
    public bool CanBeSkiped = true;
    public bool DestroyOnClick;

    public bool IsAdsUILocker;

    private static GameObject LastSelectedObject = null;
    private static List<ELVONEXGenericUILocker> GenericUILockers = new List<ELVONEXGenericUILocker>();
    private static ELVONEXGenericUILocker LastGenericUILocker;

    /// <summary>
    /// LastSelectedObject and LastGenericUILocker are shared and overwritten by each locker's
    /// Awake; this uses EventSystem.current without a null check.
    /// </summary>
    void Awake()
    {
        LastSelectedObject = EventSystem.current.currentSelectedGameObject;
        LastGenericUILocker = this;

        if (ELVONEXMainConfig.Get().DebugSettings.ShowFPS)
        {
            Image image = GetComponent<Image>();
            // The ShowFPS debug flag tints the locker a see-through red so it can be seen.
            if(image)
                image.color = new Color(1, 0, 0, 0.25f);
        }
    }

    void OnEnable()
    {
        // The check prevents a duplicate entry on re-enable; OnDisable removes it, so a hidden
        // locker leaves the list.
        if (!GenericUILockers.Contains(this))
        {
            GenericUILockers.Add(this);
        }
    }

    void OnDisable()
    {
        GenericUILockers.Remove(this);
    }

    public void DestroyUILocker()
    {
        Destroy(gameObject);
    }

    public void HideUILocker()
    {
        gameObject.SetActive(false);
    }

    public void OnClick()
    {
        if (!CanBeSkiped)
            return;

        if (RevertLastSelectionAfterGone && LastSelectedObject)
            EventSystem.current.SetSelectedGameObject(LastSelectedObject);

        if (DestroyOnClick)
            DestroyUILocker();
        else
            HideUILocker();
    }

    /// <summary>
    /// Clears the reference even if that locker has already been hidden or destroyed.
    /// </summary>
    public static void DestroyLastUILocker()
    {
        if (LastGenericUILocker)
        {
            Destroy(LastGenericUILocker.gameObject);
            LastGenericUILocker = null;
        }
    }

    /// <summary>
    /// Walks from newest to oldest, prunes destroyed entries, and can skip ads lockers; returns
    /// null when none are active.
    /// </summary>
    public static ELVONEXGenericUILocker GetCurrentUILocker(bool skipAdsUILocker = false)
    {
        ELVONEXGenericUILocker currentLocker = null;
        if (GenericUILockers.Count > 0)
        {
            for (int i = GenericUILockers.Count - 1; i >= 0; --i)
            {
                if (GenericUILockers[i] == null)
                {
                    GenericUILockers.RemoveAt(i);
                    continue;
                }

                if (skipAdsUILocker)
                {
                    if (GenericUILockers[i].IsAdsUILocker)
                        continue;
                }

                if (currentLocker == null)
                {
                    if (GenericUILockers[i].gameObject.GetActive())
                        currentLocker = GenericUILockers[i];
                }
            }
        }

        return currentLocker;
    }

    public bool IsInitialized()
    {
        return UpdateCount >= 2;
    }

    void Update()
    {
        // Update runs before LateUpdate, so the count is 2 from the second frame and Escape is
        // checked from then on.
        UpdateCount++;
    }

    void LateUpdate()
    {
        if (IsInitialized())
        {
            // A press seen in one frame is acted on in the next, then cleared so it runs only
            // once.
            if (WasEscape)
            {
                WasEscape = false;
                OnClick();
            }
            else
            {
                WasEscape = false;

                if (CanBeSkiped && Input.GetKeyDown(KeyCode.Escape))
                {
                    WasEscape = true;
                }
            }
        }
    }
}
