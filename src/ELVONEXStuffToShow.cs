/*
 * Decides each frame whether a piece of UI content should be shown, and hands it to the world
 * controller once the enabled condition components on the same object all hold. Awake gathers
 * those conditions, Start initializes them, and Update polls them. WasShow marks a show request
 * and PrevWasShow marks that its follow-up work has run, so recording the name and queuing
 * NextStuffToShow happen once per show. ShowOnlyOnce items that are already recorded as shown
 * start in the shown state.
 */
using UnityEngine;
using System.Collections.Generic;

public class ELVONEXStuffToShow : MonoBehaviour
{
    public  bool      ShowOnlyInMainBattle;
    public  bool      ShowOnlyOnce;
    public  bool      ShowAlways;
    public  bool      OnlyDuringSetupPhase;
    public  bool      IsGlobalStuff;
    public  ELVONEXStuffToShow NextStuffToShow;

    [HideInInspector] public bool WasShow;
    bool PrevWasShow = false;

    [HideInInspector] public bool    CanShow;

    bool  WasAwake = false;
    bool  WasSomeUpdateShowState = false;

    public  bool      OnlyDuringGame = true;

    [HideInInspector]
    public  List<ELVONEXConditionBase> Conditions = new List<ELVONEXConditionBase>();

    //*********************************************************************************
    public void Awake()  {
        // Guards against a second run; Update also checks this flag, so it does nothing until the
        // conditions are collected.
        if(WasAwake == false) {
			WasAwake = true;

            WasShow = false;
            Conditions.Clear();

            // Condition components disabled at this point are left out, and enabling them later
            // does not add them.
            ELVONEXConditionBase[] Conds = GetComponents<ELVONEXConditionBase>();
            foreach(ELVONEXConditionBase Probe in Conds) {
                if(Probe.enabled == true) {
                    Conditions.Add(Probe);
                }
            }
		}
	}
    //*********************************************************************************
    public void UpdateShowState() {
        // Setting both flags skips the follow-up work in Update, since the name is already
        // recorded.
        if(ShowOnlyOnce == true && ELVONEXWorldController.Get().CheckWasShown(name, IsGlobalStuff) == true) {
            WasShow     = true;
            PrevWasShow = true;
        }

        WasSomeUpdateShowState = true;
    }
    //*********************************************************************************
    public void Start() {
        // UpdateShowState may already have been called from outside before Start; this avoids a
        // second call.
        if(WasSomeUpdateShowState == false) {
            UpdateShowState();
        }

        foreach(ELVONEXConditionBase Probe in Conditions) {
            Probe.IniCondition();
        }
    }

    //*********************************************************************************
	public void Update () {
        if (WasAwake == false)
            return;

        // True only when a setup controller exists, the game has not started and the ready button
        // may show; such items skip the condition check.
        bool  CanShowInSetupPhase =    OnlyDuringSetupPhase
                                    && ELVONEXMainSetupPhaseController.Get()
                                    && ELVONEXMainSetupPhaseController.Get().IsGameStarted == false
                                    && ELVONEXMainSetupPhaseController.Get().CanShowReadyButton;

        // While shown, while paused (time scale zero or less) with OnlyDuringGame set, or in a
        // qualifying setup phase, conditions are not evaluated.
        if (WasShow || (OnlyDuringGame == true && Time.timeScale <= 0.0f) || CanShowInSetupPhase == true) {
            // Keeps at least 0.3 seconds on the ready button timer while a setup-phase item is
            // unshown; a timer at 0.1 becomes 0.3.
            if(       WasShow == false 
                   && CanShowInSetupPhase == true 
                   && ELVONEXMainSetupPhaseController.Get().GetTimeToShowReadyButton() < 0.3f) 
            {
                ELVONEXMainSetupPhaseController.Get().SetTimeToShowReadyButton(0.3f);           
            }

            // Runs once, on the first frame after WasShow turns true.
            if (WasShow == true && PrevWasShow == false) {
                // Records the name in the global list for global items and in the current
                // campaign, skipping duplicates; ShowAlways items are not recorded.
                if (ShowAlways == false && ELVONEXWorldController.Get().CheckWasShown(name, IsGlobalStuff) == false) {
                    if(IsGlobalStuff && ELVONEXGameStateController.Get().GameState.ShownGlobalStuff.Contains(name) == false) {
                        ELVONEXGameStateController.Get().GameState.ShownGlobalStuff.Add(name);
                    }

                    if(ELVONEXGameStateController.Get().CurrentCampaign != null 
                       && ELVONEXGameStateController.Get().CurrentCampaign.ShownStuff.Contains(name) == false) 
                    {
                        ELVONEXGameStateController.Get().CurrentCampaign.ShownStuff.Add(name);
                    }
                }

                PrevWasShow = true;

                if (NextStuffToShow) {
                    if (ELVONEXGameStateController.ShowOtherLogs) {
                        Debug.Log("NextStuffToShow " + NextStuffToShow);
                    }

                    ELVONEXWorldController.Get().QueueStuffToShow(NextStuffToShow);
                }

                // Resetting both flags lets the conditions be evaluated again next frame, so the
                // item can show repeatedly.
                if (ShowAlways == true) {
                    WasShow = false;
                    PrevWasShow = false;
                }
            }

            return;
        }

        // After a won main battle the item is marked shown with PrevWasShow set too, so it is
        // neither recorded nor chains to NextStuffToShow.
        if (ShowOnlyInMainBattle == true 
            && ELVONEXWorldController.Get().BattleState != null
            && ELVONEXWorldController.Get().BattleState.WasWon == true) 
		{
            WasShow = true;

            if (ELVONEXGameStateController.ShowOtherLogs) {
                Debug.Log(name + " - WasShow 2");
            }

            PrevWasShow = true;
            return;
        }

        int  ActiveConds  = 0;
        int  MetConds     = 0;

        foreach (ELVONEXConditionBase Probe in Conditions) {
            // Inactive conditions, or ones whose WasIni is false, are ignored rather than counted
            // as failing.
            if (Probe.isActiveAndEnabled == false || Probe.WasIni == false)
                continue;

            ActiveConds++;

            if (Probe.CheckCondition()) {
                MetConds++;
            }
        }

        // Every counted condition must hold and at least one must be counted; with none counted
        // nothing shows, and 2 met out of 3 does not show.
        if (MetConds > 0 && MetConds >= ActiveConds) {
            CanShow = true;

            ELVONEXWorldController.Get().ShowUIStuff(this);

            WasShow = true;
        }
    }
}
