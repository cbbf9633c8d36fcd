/*
 * Keeps one controller alive across scenes through the static Get(), which builds it from a
 * resource prefab, loads State from the save file and registers the CloudOnce handlers. Saves are
 * XML serialized from State, Base64-encoded and written to a folder chosen per platform by
 * GetSaveDir, and GetGameStateFromString reads back either plain XML or that Base64 form. Most
 * writes are deferred: NotifySaveState sets a countdown that LateUpdate turns into a SaveState
 * call, and SaveState also uploads to the cloud, submits the multiplayer score and resends
 * achievements once a cloud copy has been merged or ForceSaveInCloud is set.
 * UpdateStatisticsBeforeBattle counts each battle as an escape that UpdateStatisticsAfterBattle
 * turns into a win, draw or loss, so the pair only balances when called in that order.
 * UpdateCurrentCampaign recomputes the current campaign and the unlock and finish flags from the
 * stored campaign and battle records, and LoadCampaign uses it before choosing a scene.
 */
using UnityEngine;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using System;
using System.Text;

/// <summary>
/// Persistent singleton that owns the player's ELVONEXGameState: loads it from the save file at
/// creation, merges cloud copies into it, writes it back to disk and to the cloud, and derives
/// statistics, achievement steps, campaign unlocks, high scores and premium status from it.
/// </summary>
public class ELVONEXGameStateController : MonoBehaviour {
	
	//////////////////////////////////////////////////////////////////
	///////////////////////// PUBLIC /////////////////////////////////
	//////////////////////////////////////////////////////////////////

    [System.Serializable]
    public class ControlSetup
    {
        /// <summary>
        /// Pairs an input kind with a numeric input id; the two instances below give the defaults,
        /// mouse with id 1 and gamepad with id 0.
        /// </summary>
        public enum ControlType { Mouse, Gamepad, Touch }
        public ControlType _ControlType;
        public int _InputID;
        public ControlSetup(ControlType ct, int id)
        {
            _ControlType = ct;
            _InputID = id;
        }
    }

    /// <summary>
    /// File name inside the folder returned by GetSaveDir; SaveState, LoadState and ResetGame
    /// combine the two the same way, and the Linux branch of GetSaveDir uses it to find a save to
    /// move.
    /// </summary>
    private string SaveFileName = "save";

    /// <summary>
    /// Static copy of ShowAllOtherLogs, taken in Awake, so static and instance code share one
    /// switch for the optional logs.
    /// </summary>
    public static bool ShowOtherLogs = true;

    /// <summary>
    /// Set in OnApplicationQuit; from then on Get() no longer builds a new controller, so late
    /// calls during shutdown get the existing Instance or null.
    /// </summary>
    private static bool WasDestroy = false;
    /// <summary>
    /// Caches the Android TV probe in CheckIsAndroidTV so the Java calls run at most once per
    /// process.
    /// </summary>
    private static bool WasCheckIsAndroidTV = false;
    private static bool IsAndroidTV = false;
    private bool WasFirstLateUpdate = false;

    /// <summary>
    /// Countdown in clamped seconds; SaveState refreshes the kill-count achievements only once it
    /// has reached zero, then sets it back to 30.
    /// </summary>
    private float TimeToNextUpdateTotalKillsCount = 0;

    /// <summary>
    /// Guard flags for the before and after battle statistics; each method sets its flag and does
    /// nothing while it is set, and this class never clears them.
    /// </summary>
    [HideInInspector]
    public bool WasUpdateStatisticsBeforeBattle;
    [HideInInspector]
    public bool WasUpdateStatisticsAfterBattle;

    /// <summary>
    /// Highest respect-point total already sent as achievement steps in this session; smaller or
    /// equal totals are not sent again.
    /// </summary>
    private int TotalRespectPointsInGame = 0;
    /// <summary>
    /// Set once UpdateTotalRespectPointsForAchievementSteps has run inside a story map with the
    /// default argument, so further default calls skip the recount until a call with false clears
    /// it.
    /// </summary>
    private bool WasOnceInStorymapForUpdateTotalRespectPointsForAchievementSteps = false;

    /// <summary>
    /// Same pair of cached total and once-per-story-map flag as above, used by
    /// UpdateTotalBeerForAchievementSteps.
    /// </summary>
    private int TotalBeerInGame = 0;
    private bool WasOnceInStorymapForUpdateTotalBeerForAchievementSteps = false;

    public enum AccountStatuses { FREE, PREMIUM };

    /// <summary>
    /// UpdateAccountStatus can raise this from FREE to PREMIUM by polling the store, and
    /// PrevAccountStatus holds the value last pushed to the toggle controllers so they update only
    /// on a change.
    /// </summary>
    public AccountStatuses AccountStatus = AccountStatuses.FREE;
    private AccountStatuses PrevAccountStatus = AccountStatuses.FREE;

    /// <summary>
    /// Cloud player id seen at the last OnSignedInChanged; a different id marks an account switch
    /// and resets the cloud sync flags.
    /// </summary>
    private string CloudSignedPlayerID = string.Empty;

    /// <summary>
    /// Filled asynchronously by the LoadUsers callback in OnSignedInChanged and empty until that
    /// callback runs.
    /// </summary>
    [HideInInspector]
    public string CloudSignedUserID = string.Empty;


    public bool ShowCloudDebug = true;

    public string LastActiveCampaignMapNameID = string.Empty;

    /// <summary>
    /// The live save data, non-null after LoadState. StateToMerge and DoMerge let other code
    /// request a merge that LateUpdate performs and saves on the next frame.
    /// </summary>
    public ELVONEXGameState State;
    public ELVONEXGameState StateToMerge;
    public bool DoMerge;

    /// <summary>
    /// Set after a cloud copy has been parsed and merged; together with ForceSaveInCloud it gates
    /// every cloud upload and score submission in SaveState.
    /// </summary>
    [HideInInspector]
    public bool WasFirstSuccessfullCloudLoad = false;

    /// <summary>
    /// Makes SaveState resend the stored achievements only once per signed-in player;
    /// OnSignedInChanged clears it on an account switch.
    /// </summary>
    private bool WasSendAchievementStates = false;

    /// <summary>
    /// Lets SaveState upload before any cloud copy was merged; OnApplicationQuit sets it so the
    /// last save reaches the cloud, and an account switch clears it.
    /// </summary>
    public bool ForceSaveInCloud = false;

    /// <summary>
    /// Seconds left before a deferred save, with -1 meaning none pending; NotifySaveState sets it,
    /// LateUpdate counts it down and SaveState resets it to -1.
    /// </summary>
    private float TimeToSaveState = -1;

    public ControlSetup BarbariansControlSetup = new ControlSetup(ControlSetup.ControlType.Mouse, 1);
    public ControlSetup GeneriaControlSetup = new ControlSetup(ControlSetup.ControlType.Gamepad, 0);

    [HideInInspector]
    public int LastFirstGamePadID = -1;

	/// <summary>
	/// Static so IsLocalMultiplayer can read it without an instance; None means no local
	/// multiplayer.
	/// </summary>
	public enum LocalMultiplayerStates { None, VersusAI, VersusHuman };
	static public LocalMultiplayerStates LocalMultiplayerState;
	
    public bool ShowAllOtherLogs = false;

	public bool StateLoadAndSaveLog = false;

	/// <summary>
	/// Set by UpdateCurrentCampaign and cleared by ResetGame; LoadCampaign reads it to find the
	/// campaign's battle records.
	/// </summary>
	public ELVONEXCampaignState CurrentCampaign;
    /// <summary>
    /// Campaign descriptions in list order; the first non-null entry is the one unlocked by default
    /// in UpdateCurrentCampaign, and their names are matched against stored campaign ids.
    /// </summary>
    public ELVONEXCampaignsList CampaignsList;

    [HideInInspector]
    public bool WasGamePadOn = false;

    /// <summary>
    /// Read here only by SaveState: when true before any sign-in event, AutoSignToCloud is saved as
    /// off.
    /// </summary>
    public bool WasCloudInitialized = false;

    [HideInInspector]
    public bool WasMainMenuShown;

    /// <summary>
    /// Countdown for the store balance check in UpdateAccountStatus; it starts at 0 so the first
    /// eligible frame checks at once.
    /// </summary>
    [HideInInspector]
    public float TimeToNextCheckPremium = 0;
	
	//////////////////////////////////////////////////////////////////
	///////////////////////// STATIC /////////////////////////////////
	//////////////////////////////////////////////////////////////////

	private static ELVONEXGameStateController Instance;

    /// <summary>
    /// Returns the single controller, creating it on first use: any object already carrying the
    /// prefab name is destroyed, a new copy is instantiated from Resources and kept across scene
    /// loads, then LoadState and IniCloud run. Because go is set to null right after Destroy, a
    /// fresh copy is always instantiated instead of reusing the found one. After OnApplicationQuit
    /// sets WasDestroy, no new controller is made.
    /// </summary>
    public static ELVONEXGameStateController Get()
    {
        if (!WasDestroy && Instance == null)
        {
            GameObject go = GameObject.Find("CYEGAMESTATE");
            if (go)
            {
                Destroy(go);
                go = null;
            }
            if (!go)
            {
				go = Instantiate(Resources.Load("CYEGAMESTATE")) as GameObject;
                go.name = "CYEGAMESTATE";
                DontDestroyOnLoad(go);
            } 
            // Instance is assigned before LoadState so code reached from LoadState that calls
            // Get(), such as FixAchievementsInState, gets this object back instead of entering
            // creation again.
            Instance = go.GetComponent<ELVONEXGameStateController>();
            DontDestroyOnLoad(Instance);
            Instance.LoadState();
            IniCloud();
        }
        return Instance;        
    }

    /// <summary>
    /// Read-only alias of State; the field itself stays public and assignable.
    /// </summary>
    public ELVONEXGameState GameState
    {
        get { return State; }
    }

    /// <summary>
    /// Only iOS and Android players hook cloud storage; elsewhere this does nothing. Each handler
    /// is removed before it is added so a repeated call does not subscribe it twice, and the final
    /// Load() requests the cloud copy that OnCloudLoadComplete then merges.
    /// </summary>
    public static void IniCloud()
    {
        if (!Instance)
        {
            return;
        }
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
                if (Instance.ShowCloudDebug)
                {
                    Debug.Log("Prepare cloud storage");
                }
                Trollpants.CloudOnce.Cloud.OnNewCloudValues -= Instance.OnNewCloudValues;
                Trollpants.CloudOnce.Cloud.OnNewCloudValues += Instance.OnNewCloudValues;
                Trollpants.CloudOnce.Cloud.OnCloudLoadComplete -= Instance.OnCloudLoadComplete;
                Trollpants.CloudOnce.Cloud.OnCloudLoadComplete += Instance.OnCloudLoadComplete;
                Trollpants.CloudOnce.Cloud.OnSignedInChanged -= Instance.OnSignedInChanged;
                Trollpants.CloudOnce.Cloud.OnSignedInChanged += Instance.OnSignedInChanged;
                Trollpants.CloudOnce.Cloud.Storage.Load();
                break;
        } 
    }

    /// <summary>
    /// Reports whether the device runs in television UI mode. The debug ForceTVMode setting wins on
    /// every call and is not cached; otherwise an Android player asks UiModeManager once, compares
    /// the mode type with Configuration.UI_MODE_TYPE_TELEVISION and caches the answer, while other
    /// platforms get false.
    /// </summary>
    public static bool CheckIsAndroidTV()
    {
        if (ELVONEXMainConfig.Get() && ELVONEXMainConfig.Get().DebugSettings.ForceTVMode)
        {
            return true;
        }
        // The Android Java calls run only on an Android player; elsewhere the answer stays false.
        if (!WasCheckIsAndroidTV && Application.platform == RuntimePlatform.Android)
        {
            IsAndroidTV = false;
            AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass Context = new AndroidJavaClass("android.content.Context");
            AndroidJavaObject UI_MODE_SERVICE = Context.GetStatic<AndroidJavaObject>("UI_MODE_SERVICE");
            AndroidJavaObject UiModeManager = currentActivity.Call<AndroidJavaObject>("getSystemService", UI_MODE_SERVICE);
            int uiMode = UiModeManager.Call<int>("getCurrentModeType");
            AndroidJavaClass Configuration = new AndroidJavaClass("android.content.res.Configuration");
            int UI_MODE_TYPE_TELEVISION = Configuration.GetStatic<int>("UI_MODE_TYPE_TELEVISION");
            if (UI_MODE_TYPE_TELEVISION == uiMode)
            {
                IsAndroidTV = true;
            }
            else
            {
                IsAndroidTV = false;
            }
            WasCheckIsAndroidTV = true;
        }        
        return IsAndroidTV;       
    }


    /// <summary>
    /// Runs during Instantiate inside Get(), before Instance is assigned; it copies the log switch
    /// into the static field and caps the frame rate at 60.
    /// </summary>
    void Awake()
    {
        ShowOtherLogs = ShowAllOtherLogs;
        Application.targetFrameRate = 60;
    }

    /// <summary>
    /// Handles the result of Cloud.Storage.Load(). A successful load with a non-empty save string
    /// is parsed by GetGameStateFromString and merged into State, then written by SaveState and
    /// shown by the main menu if one exists. A failed load or empty cloud value leaves State and
    /// WasFirstSuccessfullCloudLoad unchanged, so SaveState keeps skipping the cloud unless
    /// ForceSaveInCloud is set.
    /// </summary>
    void OnCloudLoadComplete(bool result)
    {
        if (ShowCloudDebug)
        {
            Debug.Log("OnCloudLoadComplete: " + result);
        }
        if (result && Trollpants.CloudOnce.CloudVariables.save != string.Empty && Trollpants.CloudOnce.CloudVariables.save != null)
        {
            // Reverses the quote-to-bar swap SaveState applies before storing the cloud string.
            string saveStr = Trollpants.CloudOnce.CloudVariables.save.Replace('|', '"');
            if (ShowCloudDebug)
            {
                Debug.Log("CloudVariables.save:" + saveStr.Length);
                Debug.Log(saveStr);
            }
            XmlSerializer serializer = new XmlSerializer(typeof(ELVONEXGameState));

            StringReader saveReader = new StringReader(saveStr);
            // Only the string and reader are passed, so a plain-XML cloud value is read through
            // saveReader and a Base64 value is decoded from saveStr; text that is neither XML nor
            // valid Base64 makes the Base64 decode throw out of this handler.
            ELVONEXGameState newState = GetGameStateFromString(saveStr, null, saveReader);
            if (newState != null)
            {
                bool mergeResult = GameState.Merge(newState);
                if (ShowCloudDebug)
                {
                    Debug.Log("Save merging success: " + mergeResult);
                }

                // Set only after a parsed state was merged, which opens cloud uploads, so the
                // SaveState call right after already uploads the merged result.
                WasFirstSuccessfullCloudLoad = true;

                SaveState();
                if (ELVONEXMainMenuUI.Get())
                {
                    ELVONEXMainMenuUI.Get().OnStateUpdate();
                }
            }
            else
            {
                if (ShowCloudDebug)
                {
                    Debug.Log("new state is null");
                }
            }
        }
    }

    /// <summary>
    /// Reacts to cloud keys that changed remotely; only the save key is handled, through the same
    /// parse-and-merge path as OnCloudLoadComplete plus a FixAchievementsInState pass, so merged
    /// achievements take their names, texts, steps and types from the local definitions before
    /// saving.
    /// </summary>
    void OnNewCloudValues(string[] values)
    {
        if (null == values)
        {
            return;
        }
        if (ShowCloudDebug)
        {
            Debug.Log("OnNewCloudValues: " + values.Length);
        }
        foreach (string key in values)
        {
            if (key == "save")
            {
                if (Trollpants.CloudOnce.CloudVariables.save != string.Empty && Trollpants.CloudOnce.CloudVariables.save != null)
                {
                    if (ShowCloudDebug)
                    {
                        Debug.Log("OnNewCloudValues DESERIALIZE:" + Trollpants.CloudOnce.CloudVariables.save.Length);
                        Debug.Log(Trollpants.CloudOnce.CloudVariables.save);
                    }
                    string saveStr = Trollpants.CloudOnce.CloudVariables.save.Replace('|', '"');
                    XmlSerializer serializer = new XmlSerializer(typeof(ELVONEXGameState));
                    StringReader saveReader = new StringReader(saveStr);
                    ELVONEXGameState newState = GetGameStateFromString(saveStr, null, saveReader);
                    if (newState != null)
                    {
                        bool mergeResult = GameState.Merge(newState);
                        if (ShowCloudDebug)
                        {
                            Debug.Log("Save merging success: " + mergeResult);
                        }

                        WasFirstSuccessfullCloudLoad = true;

                        FixAchievementsInState();

                        SaveState();

                        if (ELVONEXMainMenuUI.Get())
                        {
                            ELVONEXMainMenuUI.Get().OnStateUpdate();
                        }
                    }
                    else
                    {
                        if (ShowCloudDebug)
                        {
                            Debug.Log("new state is null");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called when cloud sign-in changes. It records that a sign-in event happened, keeps
    /// AutoSignToCloud equal to the new status with a save half a second later, and on a new player
    /// id resets the sync flags and reloads the cloud copy, so nothing is uploaded for the new
    /// account before its data is merged.
    /// </summary>
    void OnSignedInChanged(bool isSignedIn)
    {
        if (ShowCloudDebug)
        {
            Debug.Log("OnSignedInChanged isSignedIn: " + isSignedIn);
        }

        // Once set, SaveState and OnApplicationQuit no longer force AutoSignToCloud off.
        State.WasFirstSignedIn = true;

        if(State.AutoSignToCloud != isSignedIn)
        {
            State.AutoSignToCloud = isSignedIn;            
            NotifySaveState(0.5f);
        }

        if (CloudSignedPlayerID != Trollpants.CloudOnce.Cloud.PlayerID)
        {
            if (ShowCloudDebug)
            {
                Debug.Log("CloudSignedPlayerID != Cloud.PlayerID");
            }
            CloudSignedPlayerID = Trollpants.CloudOnce.Cloud.PlayerID;
            WasFirstSuccessfullCloudLoad = false;
            ForceSaveInCloud = false;
            WasSendAchievementStates = false;
            if (isSignedIn)
            {
                if (ShowCloudDebug)
                {
                    Debug.Log("Try Cloud.Storage.Load()");
                }
                Trollpants.CloudOnce.Cloud.Storage.Load();
            }
        }
        // A cloud display name fills the nickname only when the player has none; an existing name
        // is kept.
        if(Instance.GameState.PlayerName == string.Empty && Trollpants.CloudOnce.Cloud.PlayerDisplayName != string.Empty)
        {
            Instance.SetPlayerName(Trollpants.CloudOnce.Cloud.PlayerDisplayName);
        }

        CloudSignedUserID = string.Empty;
        // The profile query is asynchronous; the callback overwrites CloudSignedUserID with each
        // returned id, so with several results the last one stays.
        string[] userIds = new string[] { CloudSignedPlayerID };

        Trollpants.CloudOnce.Cloud.LoadUsers(userIds, delegate( UnityEngine.SocialPlatforms.IUserProfile[] users )
        {            
            for (int i = 0; i < users.Length; i++)
            {
                CloudSignedUserID = users[i].id;
                Debug.Log("Current Cloud UserID: " + CloudSignedUserID);
            }
        } );

        if(ELVONEXMainMenuUI.Get())
        {
            ELVONEXMainMenuUI.Get().UpdateMultiChooseModePanel();
        }
    }

    /// <summary>
    /// Marks shutdown so Get() stops creating controllers, resets the start flags in State and
    /// saves with ForceSaveInCloud set, so the final SaveState also uploads on a signed-in mobile
    /// player even if no cloud copy was merged this session.
    /// </summary>
    void OnApplicationQuit()
    {
        WasDestroy = true;

        if (GameState != null)
        {
            // A player who never produced a sign-in event is saved with AutoSignToCloud off.
            if (!State.WasFirstSignedIn)
            {
                State.AutoSignToCloud = false;
            }
            if (ELVONEXWorldController.Get() && !ELVONEXWorldController.IsStoryMap)
            {
                GameState.IsStartFromMap = false;
                GameState.CanShowGoalsOnStart = true;
            }            
            else
            {
                GameState.IsStartFromMap = false;
                GameState.CanShowGoalsOnStart = true;
            }
        }
        ForceSaveInCloud = true;

        SaveState();
    }

    /// <summary>
    /// Drives the deferred work each frame. Timers subtract the unscaled frame time clamped to 1/60
    /// s, so a long or stalled frame advances them by at most one 60 Hz step; for example
    /// NotifySaveState(0.5f) needs at least 30 frames, however slow they are.
    /// </summary>
    void LateUpdate()
    {
        TimeToNextUpdateTotalKillsCount -= Mathf.Clamp(Time.unscaledDeltaTime, 0.0f, 1.0f / 60.0f);

        // When the countdown drops below zero SaveState runs once and the timer returns to -1.
        if (TimeToSaveState >= 0)
        {
            TimeToSaveState -= Mathf.Clamp(Time.unscaledDeltaTime, 0.0f, 1.0f / 60.0f);
            if (TimeToSaveState < 0)
            {
                SaveState();
                TimeToSaveState = -1;
            }
        }

        // The merge result is saved even when StateToMerge is null, so setting DoMerge alone
        // forces a save on the next frame.
        if (DoMerge)
        {
            if (StateToMerge != null)
            {
                Debug.Log("Game State merging result: " + State.Merge(StateToMerge));
            }
            SaveState();
            StateToMerge = null;
            DoMerge = false;
        }

        // Called every frame with the current status, which lets UpdateAccountStatus poll the
        // store and notify toggles only on a change.
        UpdateAccountStatus(AccountStatus);
        
        if (!WasFirstLateUpdate)
        {
            WasFirstLateUpdate = true;
        }
    }
    
    /// <summary>
    /// Only the win count makes up the score; the loss and escape arguments do not change it, so 7
    /// wins, 3 losses and 2 escapes give 7.
    /// </summary>
    public int CalculateScore(int winsCount = 0, int losesCount = 0, int escapesCount = 0)
    {
        return winsCount;
    }

    /// <summary>
    /// Stores the multiplayer-only win count as the current high score; SaveState calls this before
    /// comparing it with LastMultiHighScore.
    /// </summary>
    public int UpdateCurrentMultiHighScore()
    {
        State.CurrentMultiHighScore = CalculateScore(State.OnlyMultiGlobalStatistics.Wins, State.OnlyMultiGlobalStatistics.Loses, State.OnlyMultiGlobalStatistics.Escapes);
        return State.CurrentMultiHighScore;
    }

    /// <summary>
    /// Serializes the whole State to XML in memory and returns it Base64-encoded, the form
    /// SaveState writes to disk.
    /// </summary>
    private string SaveGameStateToEncodedString()
    {
        if (StateLoadAndSaveLog)
        {
            Debug.Log("SaveGameStateToEncodedString()");
        }
        XmlSerializer serializer = new XmlSerializer(typeof(ELVONEXGameState));

        StringWriter stringWriter = new StringWriter();
        serializer.Serialize(stringWriter, GameState);
        string xmlStr = stringWriter.ToString();

        if (StateLoadAndSaveLog)
        {
            Debug.Log("End SaveGameStateToEncodedString()");
        }

        return EncodeSaveString(xmlStr);
    }

    /// <summary>
    /// Converts the string to bytes with the platform default encoding and then to Base64;
    /// GetGameStateFromString reverses it with the same default encoding, so both ends must agree
    /// on it.
    /// </summary>
    private string EncodeSaveString(string sourceString)
    {
        if (StateLoadAndSaveLog)
        {
            Debug.Log("EncodeSaveString()");
        }
        byte[] bytes = System.Text.Encoding.Default.GetBytes(sourceString);
        int byteCount = bytes.Length;
        string base64String = System.Convert.ToBase64String(bytes).Replace(" ", "+");
        
        if (StateLoadAndSaveLog)
        {
            Debug.Log("End EncodeSaveString()");
        }
        
        return base64String;
    }
	
	/// <summary>
	/// Writes State to disk and, when allowed, to the cloud. Each call stamps ModifiedTime,
	/// refreshes the kill achievements at most every 30 clamped seconds, recomputes the multiplayer
	/// high score, writes the Base64 file, cancels any pending deferred save, and on a signed-in
	/// iOS or Android player uploads the state and resends achievements once per player. It returns
	/// true in every case, including a failed file write.
	/// </summary>
	public bool SaveState()
	{
        Debug.Log("=== SaveState() ===");

        // With the cloud initialized but no sign-in event yet, the saved state keeps
        // AutoSignToCloud off.
        if (!State.WasFirstSignedIn && WasCloudInitialized)
        {
            State.AutoSignToCloud = false;
        }
        
        ELVONEXGameState state_ = GameState;
        state_.ModifiedTime = System.DateTime.Now.Ticks;

        if (AchieveThat.Get() && TimeToNextUpdateTotalKillsCount <= 0)
        {
            TimeToNextUpdateTotalKillsCount = 30.0f;
            if (ShowOtherLogs)
            {
                Debug.Log("UpdateTotalKillsCount");
            }
            // Single and multiplayer kills are summed and rounded up; for example 12 and 7 give 19
            // steps for each of the three kill achievements.
            float totalKillsCount = GameState.GlobalStatistics.TotalSingleKills + GameState.GlobalStatistics.TotalMultiKills;
            AchieveThat.Get().Achievements.SetSteps("BOREDOM_EXTERMINATION", Mathf.CeilToInt(totalKillsCount));
            AchieveThat.Get().Achievements.SetSteps("MONOTONY_CRUSHED", Mathf.CeilToInt(totalKillsCount));
            AchieveThat.Get().Achievements.SetSteps("GENERICIDE", Mathf.CeilToInt(totalKillsCount));
        }
        
        UpdateCurrentMultiHighScore();

        string saveDir = GetSaveDir();
        // An empty folder from GetSaveDir skips the file write but not the cloud steps below.
        if (saveDir == string.Empty)
        {
            Debug.LogError("Can't save game. No save path!");
        }
        else
        {
            try
            {
                {
                    if (!Directory.Exists(saveDir))
                    {
                        Directory.CreateDirectory(saveDir);
                    }

                    string saveFile = Path.Combine(saveDir, SaveFileName);

                    string encodedStr = SaveGameStateToEncodedString();

                    // The encoded string is Base64 and so pure ASCII, which makes its UTF-8 byte
                    // count equal to its length and fills the buffer exactly.
                    Byte[] bytes_ = new Byte[encodedStr.Length];

                    System.Text.Encoding.UTF8.GetBytes(encodedStr.ToCharArray(), 0, encodedStr.Length, bytes_, 0);

                    // A failed write still closes the file.
                    using (FileStream stream = File.Create(saveFile))
                    {
                        stream.Write(bytes_, 0, bytes_.Length);

                        stream.Flush();

                        stream.Close();
                    }

                }
            }
            catch
            {
                // Any exception from creating the folder, encoding or writing is logged and
                // swallowed; State stays in memory and the method goes on to the cloud steps.
                Debug.LogError("Can't save games at path: " + saveDir);
            }
        }

        // Clearing the timer here means a save requested earlier is covered by this one and does
        // not run again.
        TimeToSaveState = -1;

        {


            // The score is submitted only when it changed since the last submission; if the player
            // is not signed in or the cloud gate is closed, LastMultiHighScore is left alone so a
            // later save tries again. After a submission MultiHighScoreDiff holds the gain, for
            // example 12 - 10 = 2.
            if (State.LastMultiHighScore != State.CurrentMultiHighScore)
            {
                bool wasSubmitNewScore = false;

                if (Trollpants.CloudOnce.Cloud.IsSignedIn)
                {
                    if (WasFirstSuccessfullCloudLoad || ForceSaveInCloud)
                    {
                        if (ShowCloudDebug)
                        {
                            Debug.Log("Submit High Score: " + State.CurrentMultiHighScore);
                        }
                        Trollpants.CloudOnce.Leaderboards.MultiplayerScores.SubmitScore(State.CurrentMultiHighScore);
                        wasSubmitNewScore = true;
                    }
                }


                if (wasSubmitNewScore &&  State.LastMultiHighScore != State.CurrentMultiHighScore)
                {
                    State.MultiHighScoreDiff = State.CurrentMultiHighScore - State.LastMultiHighScore;
                    State.LastMultiHighScore = State.CurrentMultiHighScore;
                }
            }

            if (ShowCloudDebug)
            {
                Debug.Log("Cloud.IsSignedIn: " + (Trollpants.CloudOnce.Cloud.IsSignedIn) + ", WasFirstSuccessfullCloudLoad: " + WasFirstSuccessfullCloudLoad + ", ForceSaveInCloud: " + ForceSaveInCloud);
            }

            // The upload uses the same gate as the score: signed in, and either a cloud copy
            // merged or ForceSaveInCloud set.
            if (Trollpants.CloudOnce.Cloud.IsSignedIn)
            {
                if (WasFirstSuccessfullCloudLoad || ForceSaveInCloud)
                {
                    switch (Application.platform)
                    {
                        case RuntimePlatform.IPhonePlayer:
                        case RuntimePlatform.Android:
                            if (ShowCloudDebug)
                            {
                                Debug.Log("Create MemoryStream");
                            }
                            string xmlStr;
                            using (MemoryStream memoryStream = new MemoryStream())
                            {
                                if (ShowCloudDebug)
                                {
                                    Debug.Log("Create XmlWriter");
                                }
                                // The cloud copy is serialized separately with an indented ASCII
                                // writer, then Base64-encoded like the disk copy.
                                using (XmlWriter writer = XmlWriter.Create(memoryStream, new XmlWriterSettings { Encoding = new ASCIIEncoding(), Indent = true, NewLineOnAttributes = true }))
                                {
                                    if (ShowCloudDebug)
                                    {
                                        Debug.Log("Start Serialize Save");
                                    }
                                    XmlSerializer serializer = new XmlSerializer(typeof(ELVONEXGameState));
                                    serializer.Serialize(writer, GameState);
                                    if (ShowCloudDebug)
                                    {
                                        Debug.Log("End Serialize Save");
                                    }

                                    xmlStr = Encoding.ASCII.GetString(memoryStream.ToArray());
                                    xmlStr = EncodeSaveString(xmlStr);
                                    if (ShowCloudDebug)
                                    {
                                        Debug.Log("End loading from cloud");
                                    }
                                }
                            }
                            // Quote characters are swapped for '|' before storing; both cloud
                            // handlers swap them back before parsing.
                            xmlStr = xmlStr.Replace('"', '|');
                            if (ShowCloudDebug)
                            {
                                Debug.Log("SERIALIZE: " + xmlStr.Length);
                                Debug.Log(xmlStr);
                            }
                            Trollpants.CloudOnce.CloudVariables.save = xmlStr;
                            Trollpants.CloudOnce.Cloud.Storage.Save();
                            if (ShowCloudDebug)
                            {
                                Debug.Log("End Cloud.Storage.Save()");
                            }

                            // Runs once per signed-in player: regular achievements marked unlocked
                            // are unlocked again and incremental ones with progress get their
                            // steps resent. totalCount counts every stored achievement with an id,
                            // sendedCount only those actually sent.
                            if (!WasSendAchievementStates && AchieveThat.Get())
                            {
                                int sendedCount = 0;
                                int totalCount = 0;
                                WasSendAchievementStates = true;

                                if (State.Achievements != null)
                                {
                                    foreach (ATAchievements.Achievement e in State.Achievements)
                                    {
                                        if (e != null && e.ID.Length > 0)
                                        {
                                            totalCount++;
                                            if (e.Type == ATAchievements.Achievement.TYPE.REGULAR)
                                            {
                                                if (e.State == ATAchievements.Achievement.STATE.UNLOCKED)
                                                {
                                                    AchieveThat.Get().Achievements.Unlock(e.ID);
                                                    sendedCount++;
                                                }
                                            }
                                            else if (e.Type == ATAchievements.Achievement.TYPE.INCREMENTAL)
                                            {
                                                if (e.CurrentSteps > 0)
                                                {
                                                    // A completed incremental achievement is sent with
                                                    // one step more than its current count; for example
                                                    // 100 of 100 is sent as 101.
                                                    if (e.CurrentSteps >= e.TotalSteps)
                                                    {
                                                        AchieveThat.Get().Achievements.SetSteps(e.ID, e.CurrentSteps + 1);
                                                    }
                                                    else
                                                    {
                                                        AchieveThat.Get().Achievements.SetSteps(e.ID, e.CurrentSteps);
                                                    }
                                                    sendedCount++;
                                                }
                                            }
                                        }
                                    }
                                }

                                if (ShowCloudDebug)
                                {
                                    Debug.Log("Force Send all Achievents from State - Count:" + sendedCount + "/" + totalCount);
                                }
                            }

                            break;
                    } 
                }
            }
        }

        return true;
	}

    /// <summary>
    /// Schedules SaveState through LateUpdate instead of saving now; a negative delay counts as 0,
    /// and each call replaces any pending delay, so repeated calls can postpone the save.
    /// </summary>
    public void NotifySaveState(float time_to_save = 1.0f)
    {
        Debug.Log("=== NotifySaveState("+time_to_save+") ===");
        TimeToSaveState = Mathf.Max(time_to_save, 0);
    }

    /// <summary>
    /// Builds a state from save text in one of two forms. Text containing an XML declaration and
    /// the root type name is deserialized from the given stream or reader, the reader winning when
    /// both are passed; other text has spaces read as '+', is Base64-decoded with the default
    /// encoding and parsed if the result is XML. Decoded text that is not the expected XML gives a
    /// new empty state, and text that is not valid Base64 throws from Convert.FromBase64String.
    /// </summary>
    public ELVONEXGameState GetGameStateFromString(string saveString, Stream stream = null, StringReader reader = null)
    {
        if (StateLoadAndSaveLog)
        {
            Debug.Log("GetGameStateFromString()");
        }
        ELVONEXGameState loadedState = null;
        XmlReaderSettings readerSettings = new XmlReaderSettings();
        // With no resolver, external resources referenced by the XML are not loaded while parsing.
        readerSettings.XmlResolver = null;
        if (saveString.Contains("?xml") && saveString.Contains("ELVONEXGameState"))
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ELVONEXGameState));
            if(stream != null)
            {
                loadedState = (ELVONEXGameState)serializer.Deserialize(XmlReader.Create(stream, readerSettings));
            }
            if(reader != null)
            {
                loadedState = (ELVONEXGameState)serializer.Deserialize(XmlReader.Create(reader, readerSettings));
            }
            // Plain XML passed with neither stream nor reader yields null here.
            if (loadedState == null)
            {
                Debug.LogError("No stream or reader !");                
            }
            else if(saveString.Contains("<PlayerName") || saveString.Contains("<OnlyMultiGlobalStatistics"))
            {
                // Plain XML that carries PlayerName or OnlyMultiGlobalStatistics elements is kept,
                // but the player name, multiplayer statistics, high scores and ranking places are
                // reset to empty and zero.
                Debug.LogError("Override fields because of fraud");
                loadedState.PlayerName = string.Empty;
                loadedState.OnlyMultiGlobalStatistics = new ELVONEXGameplayStatistics();
                loadedState.CurrentMultiHighScore = 0;
                loadedState.LastMultiHighScore = 0;
                loadedState.MultiHighScoreDiff = 0;
                loadedState.GlobalRankingPlace = 0;
                loadedState.LastGlobalRankingPlace = 0;
            }
        }
        else
        {
            saveString = saveString.Replace(" ", "+");
            if (StateLoadAndSaveLog)
            {
                Debug.Log("Print saveString:");
                Debug.LogError(saveString);
            }

            // Decoding uses the same default encoding as EncodeSaveString.
            byte[] bytes = System.Convert.FromBase64String(saveString);
            string xmlFromByteString = System.Text.Encoding.Default.GetString(bytes);

            if (StateLoadAndSaveLog)
            {
                Debug.Log("xmlFromByteString.Length: " + xmlFromByteString.Length);
            }

            if (xmlFromByteString.Contains("?xml") && xmlFromByteString.Contains("ELVONEXGameState"))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ELVONEXGameState));
                if (StateLoadAndSaveLog)
                {
                    Debug.Log("Print xmlFromByteString:");
                    Debug.LogError(xmlFromByteString);
                }
                StringReader reader_ = new StringReader(xmlFromByteString);
                loadedState = (ELVONEXGameState)serializer.Deserialize(XmlReader.Create(reader_, readerSettings));
            }
            else
            {
                Debug.LogError("Create New GameState because of read Byte file fail");
                loadedState = new ELVONEXGameState();
            }
        }
        
        if (StateLoadAndSaveLog)
        {
            Debug.Log("End GetGameStateFromString()");
        }
        
        return loadedState;
    }
	
	/// <summary>
	/// Fills State from the save file and prepares it for use. A missing folder or file is not an
	/// error: State stays as it was and, if still null, becomes a new state; read or parse failures
	/// are logged and lead there too. Afterwards achievement definitions are refreshed, a stored
	/// language is applied, multiplayer statistics are updated and the menu nickname field is
	/// filled. Always returns true.
	/// </summary>
	public bool LoadState()
	{
        Debug.Log("=== LoadState() ===");
        string saveDir = GetSaveDir();
        if (saveDir == string.Empty || !Directory.Exists(saveDir))
        {
           if(saveDir == string.Empty)
            {
                Debug.LogError("No save path!");
            }
        }
        else
        {
            string saveFile = Path.Combine(saveDir, SaveFileName);
            {
                if (File.Exists(saveFile))
                {
                    FileStream stream = File.Open(saveFile, FileMode.Open);
                    if (stream != null && stream.CanRead)
                    {
                        if (StateLoadAndSaveLog)
                        {
                            Debug.Log("Reading save file...");
                        }

                        // The whole file is read for the text check, then Position is reset to 0
                        // so the plain-XML path can read the same stream from the start.
                        int fileLength = (int)stream.Length;
                        Byte[] oldBytes = new byte[fileLength];
                        stream.Read(oldBytes, 0, fileLength);
                        stream.Position = 0;

                        if (StateLoadAndSaveLog)
                        {
                            Debug.Log("Converting save file to string...");
                        }

                        string saveStr = System.Text.Encoding.Default.GetString(oldBytes);
                        // An unreadable save leaves State null, so a new state is created below.
                        try
                        {
                            // For a Base64 file the stream goes unused and the text is decoded
                            // instead.
                            State = GetGameStateFromString(saveStr, stream);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Can't read save file: " + e.Message);
                        }

                        if (StateLoadAndSaveLog)
                        {
                            Debug.Log("End reading save");
                        }
                    }
                    else
                    {
                        Debug.LogError("Can't read save file");                        
                    }
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
                else
                {
                    Debug.Log("No Save file");
                }
            }
        }

        // Only a null State is replaced, so a later LoadState with no file keeps the state already
        // in memory.
        if (State == null)
        {
            Debug.LogError("Create New GameState because of read file fail");
            State = new ELVONEXGameState();
        }

        if (State != null)
        {
            FixAchievementsInState();

            // The stored language is applied only if the localization knows it; an empty value
            // leaves the current language.
            if (State.Language != string.Empty && I2.Loc.LocalizationManager.HasLanguage(State.Language))
            {
                I2.Loc.LocalizationManager.CurrentLanguage = State.Language;
            }

            State.UpdateOnlyMultiGlobalStatistics();

            if (ELVONEXMainMenuUI.Get())
            {
                ELVONEXMainMenuUI.Get().SetNickNameInputFieldText(GameState.PlayerName);
            }
        }

        
        if (StateLoadAndSaveLog)
        {
            Debug.Log("End LoadState()");
        }
        return true;
	}
	
	/// <summary>
	/// Erases progress. Returns false without changes if the save folder or file does not exist;
	/// otherwise it deletes the file, replaces State, deletes all cloud data, runs SaveState (which
	/// writes a fresh file and may upload the empty state), deletes that file again and destroys
	/// this controller's object, so a later Get() builds a new controller.
	/// </summary>
	public bool ResetGame()
	{
        string saveDir = GetSaveDir();
        if (!Directory.Exists(saveDir))
        {
            return false;
        }

        string saveFile = Path.Combine(saveDir, SaveFileName);

        if (!File.Exists(saveFile))
        {
            return false;
        }
        File.Delete(saveFile);
		CurrentCampaign = null;
		State = new ELVONEXGameState();        
        Trollpants.CloudOnce.Cloud.Storage.DeleteAll();

        SaveState();

        if (Directory.Exists(saveDir) && File.Exists(saveFile))
        {
            File.Delete(saveFile);
        }

        Destroy(gameObject);
        return true;
	}

	/// <summary>
	/// Picks the save folder per platform, always ending in the same constant folder name. Android
	/// uses the parent of persistentDataPath, or of the app files folder found through JNI when
	/// that is empty; Linux uses the local application data folder and moves an older save there
	/// from the personal folder; other platforms use the personal folder. Only the Android branch
	/// can return an empty string.
	/// </summary>
	public string GetSaveDir()	
	{
        string svName = "Crush Your Enemies";

        if (Application.platform == RuntimePlatform.Android)
        {
            string path = Application.persistentDataPath;
            Debug.LogError("Before GetSaveDir path = " + path);
            if (path == null || path.Length <= 0)
            {
                try
                {
                    string data_path = string.Empty;

                    IntPtr cwObj = AndroidJNI.FindClass("android/content/ContextWrapper");
                    IntPtr getFilesMethod = AndroidJNIHelper.GetMethodID(cwObj, "getFilesDir", "()Ljava/io/File;");

                    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                        {
                            // Call 'this.getFilesDir()'.
                            IntPtr filesObj = AndroidJNI.CallObjectMethod(jo.GetRawObject(), getFilesMethod, new jvalue[0]);
                            IntPtr fileObj = AndroidJNI.FindClass("java/io/File");
                            IntPtr getPathMethod = AndroidJNIHelper.GetMethodID(fileObj, "getAbsolutePath", "()Ljava/lang/String;");

                            data_path = AndroidJNI.CallStringMethod(filesObj, getPathMethod, new jvalue[0]);
                            if (data_path != null)
                            {
                                Debug.Log("Java GetSaveDir - Got internal path: " + data_path);
                            }
                            else
                            {
                                // When the JNI call returns null, the internal path built from the
                                // bundle identifier is used.
                                data_path = "/data/data/" + Application.bundleIdentifier + "/files";
                                Debug.Log("Java GetSaveDir - Using fallback path: " + data_path);
                            }
                            path = data_path;
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e.ToString());
                }
            }

            if (path == string.Empty)
            {
                Debug.LogError("GetSaveDir return NO_PATH !");
                return string.Empty;
            }

            // Backslashes become slashes and the last path segment is dropped; for example
            // /data/data/app/files becomes /data/data/app before the constant folder name is
            // appended.
            path = path.Replace("\\", "/");
            Debug.LogError("After GetSaveDir path = " + path);

            int lastSlash = path.LastIndexOf('/');
            if (lastSlash >= 0)
            {
                path = path.Substring(0, path.LastIndexOf('/'));
            }
            
            Debug.LogError("Final GetSaveDir path = " + Path.Combine(path, svName));

            return Path.Combine(path, svName);
        }

        if(Application.platform == RuntimePlatform.LinuxPlayer)
        {
            string svDir = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), svName);

            string svFileName = Path.Combine(svDir, SaveFileName);

            // The move runs only while the new save file is missing, and creates the new folder
            // even when there is nothing to move.
            if (!File.Exists(svFileName))
            {
                if (!Directory.Exists(svDir))
                {
                    Directory.CreateDirectory(svDir);
                }


                string oldFimePath = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), svName);

                string oldFileName = Path.Combine(oldFimePath, SaveFileName);

                if (File.Exists(oldFileName))
                {
                    Debug.LogError("Move old save to new directory - from: " + oldFileName + " to " + svFileName);
                    File.Move(oldFileName, svFileName);
                    string[] list = Directory.GetFiles(oldFimePath);
                    string[] directories = Directory.GetDirectories(oldFimePath);
                    // The old folder is removed only when the move left it with no files and no
                    // subfolders.
                    if ((list == null || list.Length <= 0) && (directories == null || directories.Length <= 0))
                    {
                        Debug.LogError("Remove old save directory: " + oldFimePath);
                        Directory.Delete(oldFimePath);
                    }
                    else
                    {
                        Debug.LogError("Can't remove old save directory because have some content: " + oldFimePath);
                    }
                }
            }
            return svDir;
        }

        return Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), svName);
	}
	
	
	/// <summary>
	/// Chooses a UI language only when the save has none: known system languages map to
	/// localization names, others keep the current language, and the language is switched only if
	/// it differs. The choice is not written into State here.
	/// </summary>
	public void UpdateDefaultLanguage()
	{
		if (State.Language == string.Empty)
		{
            string language = I2.Loc.LocalizationManager.CurrentLanguage;
            
            switch(Application.systemLanguage)
            {
                case SystemLanguage.English:
                language = "English (United States)";
                break;

                case SystemLanguage.Chinese:
                language = "Chinese";
                break;

                case SystemLanguage.ChineseSimplified:
                language = "Chinese";
                break;

                case SystemLanguage.ChineseTraditional:
                language = "Chinese";
                break;

                case SystemLanguage.Polish:
                language = "Polish";
                break;

                case SystemLanguage.French:
                language = "French";
                break;

                case SystemLanguage.German:
                language = "German";
                break;

                case SystemLanguage.Russian:
                language = "Russian";
                break;
            }

            if (language.Length > 0 && I2.Loc.LocalizationManager.CurrentLanguage != language)
            {
                I2.Loc.LocalizationManager.CurrentLanguage = language;
            }
		}
	}
	
	
    /// <summary>
    /// Changes the nickname in State and mirrors it into the menu field; it does not schedule a
    /// save.
    /// </summary>
    public void SetPlayerName(string nickName)
    {
        GameState.PlayerName = nickName;
        if (ELVONEXMainMenuUI.Get())
        {
            ELVONEXMainMenuUI.Get().SetNickNameInputFieldText(nickName);
        }
    }

    /// <summary>
    /// Overwrites the descriptive fields of each stored achievement (name, description, XP value,
    /// total steps, type) with the definition of the same id from the achievement prefab, leaving
    /// progress and unlock state untouched; achievements with no matching definition are kept as
    /// they are.
    /// </summary>
    private void FixAchievementsInState()
    {
        ATFakeSarver fs = AchieveThat.Get().FakeSarverPrefab.GetComponent<ATFakeSarver>();
        if (fs)
        {
            foreach (ATAchievements.Achievement e in Get().State.Achievements)
            {
                if (e != null && e.ID.Length > 0)
                {
                    ATAchievements.Achievement a = fs.GetAchievement(e.ID);
                    if (a != null)
                    {
                        if (e.Name != a.Name)
                        {
                            e.Name = a.Name;
                            Debug.Log("Fix Name in Achievement: " + e.ID);
                        }
                        if (e.Description != a.Description)
                        {
                            e.Description = a.Description;
                            Debug.Log("Fix Description in Achievement: " + e.ID);
                        }
                        if (e.XpValue != a.XpValue)
                        {
                            e.XpValue = a.XpValue;
                            Debug.Log("Fix XpValue in Achievement: " + e.ID);
                        }
                        if (e.TotalSteps != a.TotalSteps)
                        {
                            e.TotalSteps = a.TotalSteps;
                            Debug.Log("Fix TotalSteps in Achievement: " + e.ID);
                        }
                        if (e.Type != a.Type)
                        {
                            e.Type = a.Type;
                            Debug.Log("Fix Type in Achievement: " + e.ID);
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Counts the start of a battle once: a visit and an escape go into the battle's and the global
	/// statistics, and into the multiplayer-only statistics when a network army controller exists.
	/// The escape is provisional and is taken back by UpdateStatisticsAfterBattle or
	/// UpdateScoreAfterOpponentAbandoned. Returns false when already counted or without a battle
	/// state.
	/// </summary>
	public bool UpdateStatisticsBeforeBattle()
	{
        if (!WasUpdateStatisticsBeforeBattle)
        {
            if (ShowOtherLogs)
            {
                Debug.Log("UpdateStatisticsBeforeBattle()");
            }
           
            // The flag is set before the battle state is checked, so a call without a battle state
            // also blocks later calls.
            WasUpdateStatisticsBeforeBattle = true;
            ELVONEXBattleState battleState = ELVONEXWorldController.Get().BattleState;

            if (battleState != null)
            {
                if (battleState.Statistics == null)
                {
                    battleState.Statistics = new ELVONEXGameplayStatistics();
                }
                
                if (battleState.Statistics != null)
                {
                    battleState.Statistics.Visits++;
                    GameState.GlobalStatistics.Visits++;

                    battleState.Statistics.Escapes++;
                    GameState.GlobalStatistics.Escapes++;

                    if (ELVONEXNetArmyController.Get())
                    {
                        GameState.UpdateOnlyMultiGlobalStatistics();
                        GameState.OnlyMultiGlobalStatistics.Visits++;
                        GameState.OnlyMultiGlobalStatistics.Escapes++;
                    }

                    return true;
                }
            }
        }
        return false;
	}
	
	/// <summary>
	/// Records the end of a battle once. For a finished game the result is turned to the human
	/// player's side and the provisional escape becomes a draw, win or loss; for example Escapes 4
	/// and Wins 2 become 3 and 3 after a win. An unfinished game keeps the escape, and in an online
	/// room with two or more players the abandonment is sent.
	/// </summary>
	public bool UpdateStatisticsAfterBattle()
	{
        if (!WasUpdateStatisticsAfterBattle)
        {
            if (ShowOtherLogs)
            {
                Debug.Log("UpdateStatisticsAfterBattle()");
            }
            
            WasUpdateStatisticsAfterBattle = true;
            ELVONEXBattleState battleState = ELVONEXWorldController.Get().BattleState;

            if (battleState != null)
            {
                if (battleState.Statistics == null)
                {
                    battleState.Statistics = new ELVONEXGameplayStatistics();
                }
                
                if (battleState.Statistics != null)
                {
                    if (ELVONEXNetArmyController.Get())
                    {
                        GameState.UpdateOnlyMultiGlobalStatistics();
                    }

                    if (ELVONEXWorldController.Get().FinishedGame)
                    {
                        ELVONEX_PLAYER myPlayer = ELVONEX_PLAYER.PLAYER1;
                        ELVONEXHumanArmyController[] humanPlayers = ELVONEXWorldController.Get().gameObject.GetComponents<ELVONEXHumanArmyController>();
                        // The human side comes from the world's human army controllers only when
                        // exactly one exists; with none or several, PLAYER1 is assumed.
                        if (humanPlayers.Length == 1)
                        {
                            myPlayer = humanPlayers[0].Player;
                        }
                        ELVONEX_GAMERESULTTYPE gameResult = ELVONEXWorldController.Get().GameResult;
                        // The result is from PLAYER1's side, so it is swapped only for a human
                        // playing PLAYER2.
                        if (myPlayer == ELVONEX_PLAYER.PLAYER2 && gameResult != ELVONEX_GAMERESULTTYPE.DRAW)
                        {
                            if (gameResult == ELVONEX_GAMERESULTTYPE.PLAYER1WINS)
                            {
                                gameResult = ELVONEX_GAMERESULTTYPE.PLAYER2WINS;
                            }
                            else if (gameResult == ELVONEX_GAMERESULTTYPE.PLAYER2WINS)
                            {
                                gameResult = ELVONEX_GAMERESULTTYPE.PLAYER1WINS;
                            }
                        }
                        if (gameResult == ELVONEX_GAMERESULTTYPE.DRAW)
                        {
                            battleState.Statistics.Draws++;
                            GameState.GlobalStatistics.Draws++;
                            if (ELVONEXNetArmyController.Get())
                            {
                                GameState.OnlyMultiGlobalStatistics.Draws++;
                            }
                        }
                        else if (gameResult == ELVONEX_GAMERESULTTYPE.PLAYER1WINS)
                        {
                            battleState.Statistics.Wins++;
                            GameState.GlobalStatistics.Wins++;
                            if (ELVONEXNetArmyController.Get())
                            {
                                GameState.OnlyMultiGlobalStatistics.Wins++;
                            }
                        }
                        else if (gameResult == ELVONEX_GAMERESULTTYPE.PLAYER2WINS)
                        {
                            battleState.Statistics.Loses++;
                            GameState.GlobalStatistics.Loses++;
                            if (ELVONEXNetArmyController.Get())
                            {
                                GameState.OnlyMultiGlobalStatistics.Loses++;
                            }
                        }
                        // The escape added before the battle is taken back for every finished
                        // game, draws included.
                        battleState.Statistics.Escapes--;
                        GameState.GlobalStatistics.Escapes--;
                        if (ELVONEXNetArmyController.Get())
                        {
                            GameState.OnlyMultiGlobalStatistics.Escapes--;
                        }
                    }
                    else if (ELVONEXNetArmyController.Get() && ELVONEXNetArmyController.Get().GetNetController() && !ELVONEXNetArmyController.Get().MultiWaitingBox && ELVONEXNetArmyController.Get().GetNetControllerPhotonView()  && PhotonNetwork.room != null && PhotonNetwork.room.playerCount >= 2)
                    {
                        // Sent only when the network controller, its photon view and a room of two
                        // or more players exist and no waiting box is shown.
                        ELVONEXNetArmyController.Get().SendMyAbandond();
                    }

                    return true;
                }
            }
        }
        return false;
	}

    /// <summary>
    /// Used when the opponent leaves: the provisional escape becomes a win. In multiplayer the same
    /// change goes to the multiplayer statistics, the state is saved at once and the network
    /// controller is told the opponent abandoned; without a network army controller nothing is
    /// saved here.
    /// </summary>
    public void UpdateScoreAfterOpponentAbandoned()
    {
        if (ELVONEXWorldController.Get())
        {
            ELVONEXBattleState battleState = ELVONEXWorldController.Get().BattleState;

            if (battleState != null)
            {
                if (battleState.Statistics == null)
                {
                    battleState.Statistics = new ELVONEXGameplayStatistics();
                }

                if (battleState.Statistics != null)
                {
                    if (ELVONEXNetArmyController.Get())
                    {
                        GameState.UpdateOnlyMultiGlobalStatistics();
                    }

                    battleState.Statistics.Wins++;
                    GameState.GlobalStatistics.Wins++;
                    battleState.Statistics.Escapes--;
                    GameState.GlobalStatistics.Escapes--;

                    if (ELVONEXNetArmyController.Get())
                    {
                        GameState.OnlyMultiGlobalStatistics.Wins++;
                        GameState.OnlyMultiGlobalStatistics.Escapes--;

                        SaveState();

                        ELVONEXNetController.Get().OpponentAbandoned = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sums RespectPoints over stored campaigns whose name appears in CampaignsList, so the
    /// placeholder campaign and unknown entries are left out, and sends the sum to the four respect
    /// achievements only when it exceeds the highest total sent so far; totals of 40 then 35 send
    /// 40 once and nothing for 35. Outside a story map every default call recounts.
    /// </summary>
    public void UpdateTotalRespectPointsForAchievementSteps(bool onceInStoryMap = true)
    {
        if (AchieveThat.Get())
        {
            if (!onceInStoryMap || !WasOnceInStorymapForUpdateTotalRespectPointsForAchievementSteps)
            {
                if (onceInStoryMap && ELVONEXWorldController.Get() && ELVONEXWorldController.Get().StoryMapController)
                {
                    WasOnceInStorymapForUpdateTotalRespectPointsForAchievementSteps = true;
                }

                int totalRespectPoints = 0;
                foreach (ELVONEXCampaignState cc in Get().GameState.VisitedCampaigns)
                {
                    if (Get().CampaignsList != null)
                    {
                        foreach (ELVONEXCampaignDescription c in Get().CampaignsList.Campaigns)
                        {
                            if (c && c.name == cc.NameID)
                            {
                                totalRespectPoints += cc.RespectPoints;
                                break;
                            }
                        }
                    }
                }

                if (totalRespectPoints > 0 && totalRespectPoints > TotalRespectPointsInGame)
                {
                    TotalRespectPointsInGame = totalRespectPoints;

                    AchieveThat.Get().Achievements.SetSteps("FOUNDATION_OF_BARBARISM", TotalRespectPointsInGame);
                    AchieveThat.Get().Achievements.SetSteps("BASICS_OF_BARBARISM", TotalRespectPointsInGame);
                    AchieveThat.Get().Achievements.SetSteps("REVOLUTIONARY_BARBARISM", TotalRespectPointsInGame);
                    AchieveThat.Get().Achievements.SetSteps("ABSOLUTE_BARBARISM", TotalRespectPointsInGame);
                }
            }
            if (!onceInStoryMap)
            {
                WasOnceInStorymapForUpdateTotalRespectPointsForAchievementSteps = false;
            }
        }
    }

    /// <summary>
    /// Same pattern as the respect points, but the sum is the positive TotalEarnedBeers of every
    /// battle in each listed stored campaign, sent to the three beer achievements.
    /// </summary>
    public void UpdateTotalBeerForAchievementSteps(bool onceInStoryMap = true)
    {
        if (AchieveThat.Get())
        {
            if (!onceInStoryMap || !WasOnceInStorymapForUpdateTotalBeerForAchievementSteps)
            {
                if (onceInStoryMap && ELVONEXWorldController.Get() && ELVONEXWorldController.Get().StoryMapController)
                {
                    WasOnceInStorymapForUpdateTotalBeerForAchievementSteps = true;
                }

                int totalBeer = 0;
                foreach (ELVONEXCampaignState cc in Get().GameState.VisitedCampaigns)
                {
                    if (Get().CampaignsList != null)
                    {
                        foreach (ELVONEXCampaignDescription c in Get().CampaignsList.Campaigns)
                        {
                            if (c && c.name == cc.NameID)
                            {
                                foreach (ELVONEXBattleState s in cc.VisitedBattles)
                                {
                                    if (s != null && s.TotalEarnedBeers > 0)
                                    {
                                        totalBeer += s.TotalEarnedBeers;
                                    }
                                }
                                break;
                            }
                        }
                    }
                }

                if (totalBeer > 0 && totalBeer > TotalBeerInGame)
                {
                    TotalBeerInGame = totalBeer;

                    AchieveThat.Get().Achievements.SetSteps("PARTY_STARTER", TotalBeerInGame);
                    AchieveThat.Get().Achievements.SetSteps("TAKE_CARE_OF_PINTS", TotalBeerInGame);
                    AchieveThat.Get().Achievements.SetSteps("TAKE_CARE_OF_KEGS", TotalBeerInGame);
                }
            }
            if (!onceInStoryMap)
            {
                WasOnceInStorymapForUpdateTotalBeerForAchievementSteps = false;
            }
        }
    }

    /// <summary>
    /// Recomputes CurrentCampaign and the unlock and finish flags of every stored campaign. With no
    /// name given inside a world scene, the campaign is found from the loaded scene: in a story map
    /// the scene name is the campaign name, otherwise the scene must be a battle in a campaign's
    /// battle list. Returns false only without a state or campaign list; otherwise it schedules a
    /// save and returns true, using a placeholder campaign when nothing matched.
    /// </summary>
    public bool UpdateCurrentCampaign(string currentCampaignMapName = "")
    {
        if (ShowOtherLogs)
        {
            Debug.Log("UpdateCurrentCampaign: " + currentCampaignMapName);
        }
        CurrentCampaign = null;
        if (GameState == null)
        {
            LoadState();            
        }
		if (GameState != null)
        {
            // True only for the first non-null campaign description; a state created for it starts
            // unlocked, any other new state starts locked.
            bool first_time = true;

            if (!CampaignsList)
            {
                Debug.LogError("NO CAMPAIGN LIST ATTACHED");
                return false;
            }

            ELVONEXCampaignDescription FirstCampaign = null;
            string campaign_notassigned = "none_campaign_map";

            bool needRefindScene = false;
            string loadedLevelName = null;

            if (currentCampaignMapName == string.Empty && ELVONEXWorldController.Get())
            {
                //First Battle In Story Mode
                loadedLevelName = Application.loadedLevelName;
                if (loadedLevelName != string.Empty && CampaignsList)
                {
                    foreach (ELVONEXCampaignDescription cd in CampaignsList.Campaigns)
                    {
                        if (cd)
                        {
                            if (ELVONEXWorldController.IsStoryMap)
                            {
                                if (loadedLevelName == cd.name)
                                {
                                    currentCampaignMapName = cd.name;
                                    needRefindScene = true;
                                }
                            }
                            else
                            {
                                ELVONEXBattlesList bl = cd.GetComponent<ELVONEXBattlesList>();

                                if (bl && bl.Battles != null && bl.Battles.Count > 0)
                                {
                                    foreach (ELVONEXBattleDescription b in bl.Battles)
                                    {
                                        if (b && loadedLevelName == b.name)
                                        {
                                            currentCampaignMapName = cd.name;
                                            needRefindScene = true;
                                        }
                                    }
                                }
                            }

                            if (needRefindScene)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            bool need_find_campaign = false;

            if (CampaignsList && CampaignsList.Campaigns.Count > 0)
            {
                foreach (ELVONEXCampaignDescription cd in CampaignsList.Campaigns)
                {
                    if (cd)
                    {
                        ELVONEXCampaignState vc = null;
                        foreach (ELVONEXCampaignState cc in GameState.VisitedCampaigns)
                        {
                            if (cc != null && cc.NameID == cd.name)
                            {
                                vc = cc;
                                break;
                            }
                        }

                        // need_find_campaign makes only the first description with the requested
                        // name become current.
                        if (!need_find_campaign && currentCampaignMapName != string.Empty && currentCampaignMapName == cd.name)
                        {
                            if (vc == null)
                            {
                                vc = new ELVONEXCampaignState();
                                if (first_time)
                                {
                                    ELVONEXCampaignDescription.UnlockCampaing(cd, vc);
                                }
                                else
                                {
                                    vc.IsUnlocked = false;
                                }
                                vc.NameID = cd.name;
                                GameState.VisitedCampaigns.Add(vc);
                            }
                            if (vc != null)
                            {
                                CurrentCampaign = vc;
                            }
                            need_find_campaign = true;
                        }

                        // A locked campaign is unlocked when another stored campaign holds a won
                        // battle with the required name. The search stops at the first battle with
                        // that name, so a lost record found first ends it without unlocking.
                        if (vc != null && !vc.IsUnlocked && cd.RequiredWinBattleToUnlock)
                        {
                            bool battle_found = false;

                            foreach (ELVONEXCampaignState vcc in GameState.VisitedCampaigns)
                            {
                                if (vcc == vc)
                                {
                                    continue;
                                }
                                foreach (ELVONEXBattleState s in vcc.VisitedBattles)
                                {
                                    if (s.NameID == cd.RequiredWinBattleToUnlock.name)
                                    {
                                        if (s.WasWon && !vc.IsUnlocked)
                                        {
                                            ELVONEXCampaignDescription.UnlockCampaing(cd, vc);
                                            vc.IsJustUnlocked = true;
                                        }
                                        battle_found = true;
                                        break;
                                    }
                                }
                                if (battle_found)
                                {
                                    break;
                                }
                            }
                        }

                        // Finishing checks every stored campaign, this one included; each matching
                        // won battle unlocks the campaign achievement again for the two named
                        // campaigns, even when the campaign was already finished.
                        if (vc != null && !vc.IsFinished && cd.RequiredWinBattleToFinish)
                        {
                            foreach (ELVONEXCampaignState vcc in GameState.VisitedCampaigns)
                            {
                                foreach (ELVONEXBattleState s in vcc.VisitedBattles)
                                {
                                    if (s.NameID == cd.RequiredWinBattleToFinish.name && s.WasWon)
                                    {
                                        if (!vc.IsFinished)
                                        {
                                            vc.IsFinished = true;
                                            vc.IsJustFinished = true;
                                        }
                                        if (AchieveThat.Get())
                                        {
                                            if (cd.name == "campaign_part1")
                                            {
                                                AchieveThat.Get().Achievements.Unlock("CENTER_OF_GENERIA");
                                            }
                                            else if (cd.name == "campaign_part2")
                                            {
                                                AchieveThat.Get().Achievements.Unlock("PROPHECY_IS_TRUE");
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        first_time = false;
                    }
                }
            }


            // When no description matched, the current campaign is a placeholder state with a
            // constant id, created unlocked the first time and reused afterwards.
            if (CurrentCampaign == null)
            {
                ELVONEXCampaignState campaignNotAssigned = null;
                foreach (ELVONEXCampaignState cc in GameState.VisitedCampaigns)
                {
                    if (cc != null && cc.NameID == campaign_notassigned)
                    {
                        campaignNotAssigned = cc;
                        break;
                    }
                }
                if (campaignNotAssigned == null)
                {
                    campaignNotAssigned = new ELVONEXCampaignState();
                    campaignNotAssigned.IsUnlocked = true;
                    campaignNotAssigned.NameID = campaign_notassigned;
                    GameState.VisitedCampaigns.Add(campaignNotAssigned);
                }
                if (campaignNotAssigned != null)
                {
                    CurrentCampaign = campaignNotAssigned;
                }
            }
            if (CurrentCampaign != null)
            {
                NotifySaveState();
                return true;
            }
        }
        return false; 
    }

    /// <summary>
    /// Starts a campaign by scene name. With forceLoadNewCampaign the campaign is recomputed first
    /// and a locked one is not started. Otherwise it leaves any online session, switches Photon to
    /// offline mode, applies the configured game speed, and loads the campaign's first battle when
    /// that battle is not recorded as won, or else the story map scene.
    /// </summary>
    public void LoadCampaign(string storyMapScene, bool forceLoadNewCampaign = false)
    {
        if (storyMapScene == string.Empty)
        {
            return;
        }

        if (forceLoadNewCampaign && !Get().UpdateCurrentCampaign(storyMapScene))
        {
            Debug.LogError("No current campaign!");
            return;
        }
        // A campaign still locked after the unlock rules is not started: the player stays in the menu.
        if (forceLoadNewCampaign && !Get().CurrentCampaign.IsUnlocked)
        {
            return;
        }

        if (ELVONEXNetController.Get())
        {
            ELVONEXNetController.Get().Disconnect();
        }
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }
        PhotonNetwork.offlineMode = true;

        Time.timeScale = ELVONEXMainConfig.Get().GameplaySettings.GameSpeed;

        string loadCampaignMapName = string.Empty;
        string loadBattleMapName = string.Empty;

        if (Get().CampaignsList)
        {
            foreach (ELVONEXCampaignDescription cd in Get().CampaignsList.Campaigns)
            {
                if (cd && cd.name == storyMapScene)
                {
                    if (cd.FirstBattleToPlay)
                    {
                        loadBattleMapName = cd.FirstBattleToPlay.name;
                    }
                    break;
                }
            }
        }

        // Without a FirstBattleToPlay the story map loads directly. With one, its won flag is
        // looked up in CurrentCampaign when that matches the scene, otherwise in the stored
        // campaign of that name; a battle never played counts as not won.
        if (loadBattleMapName != string.Empty)
        {
            bool FoundBattle = false;
            bool LastBattleIsWon = false;
            bool FoundCampaign = false;
            if (Get().CurrentCampaign != null && Get().CurrentCampaign.NameID == storyMapScene)
            {
                FoundCampaign = true;

                loadCampaignMapName = Get().CurrentCampaign.NameID;
                Get().SetLastActiveCampaignMapNameID(loadCampaignMapName);

                foreach (ELVONEXBattleState s in Get().CurrentCampaign.VisitedBattles)
                {
                    if (s != null && s.NameID == loadBattleMapName)
                    {
                        FoundBattle = true;
                        LastBattleIsWon = s.WasWon;
                        break;
                    }
                }
            }
            else if (Get().GameState != null)
            {
                foreach (ELVONEXCampaignState c in Get().GameState.VisitedCampaigns)
                {
                    if (c != null && c.NameID == storyMapScene)
                    {
                        FoundCampaign = true;

                        loadCampaignMapName = c.NameID;

                        foreach (ELVONEXBattleState s in c.VisitedBattles)
                        {
                            if (s != null && s.NameID == loadBattleMapName)
                            {
                                FoundBattle = true;
                                LastBattleIsWon = s.WasWon;
                                break;
                            }
                        }

                        break;
                    }
                }
            }
            // A won first battle falls through to loading the story map below.
            if (!LastBattleIsWon)
            {
                Get().SetLastActiveCampaignMapNameID(storyMapScene);
                if (ELVONEXLoadingScreenUI.Get())
                {
                    ELVONEXLoadingScreenUI.Get().FateToScene(loadBattleMapName, false);
                }
                else
                {
                    Application.LoadLevel(loadBattleMapName);
                }
                return;
            }
        }

        if (ELVONEXLoadingScreenUI.Get())
        {
            ELVONEXLoadingScreenUI.Get().FateToScene(storyMapScene, false);
        }
        else
        {
            Get().SetLastActiveCampaignMapNameID(storyMapScene);
            Application.LoadLevel(storyMapScene);
        }
    }

    /// <summary>
    /// Opens a read of a constant web address and treats success as being online; any exception
    /// returns false. The call blocks until the request succeeds or fails, and both objects are
    /// disposed in every case.
    /// </summary>
    public static bool CheckForInternetConnection()
    {
        Debug.Log("CheckForInternetConnection()");

        WebClient client = null;
        Stream stream = null;
        try
        {
            client = new WebClient();
            stream = client.OpenRead("http://www.google.com");
            Debug.Log("is connection");
            return true;
        }
        catch (Exception ex)
        {
            Debug.Log("no connection: " + ex);
            return false;
        }
        finally
        {
            if (client != null)
            {
                client.Dispose();
            }

            if (stream != null)
            {
                stream.Dispose();
            }
        }
    }

    public bool IsFreeAccount()
    {
        return AccountStatus == AccountStatuses.FREE;
    }

    public bool IsPremiumAccount()
    {
        return AccountStatus == AccountStatuses.PREMIUM;
    }

    /// <summary>
    /// Sets the status, and while it is not PREMIUM and the store is enabled and initialized,
    /// checks the premium item balance every 3 seconds of unscaled time; a positive balance raises
    /// it to PREMIUM. Since LateUpdate passes the current value back in, PREMIUM stays until a
    /// caller passes FREE. On a change from the last pushed value, every toggle controller updates
    /// and true is returned.
    /// </summary>
    public bool UpdateAccountStatus(AccountStatuses newAccountStatus)
    {
        AccountStatus = newAccountStatus;

        if (AccountStatus != AccountStatuses.PREMIUM && ELVONEXPlatformController.Get() && ELVONEXPlatformController.Get().SoomlaEnabled && Soomla.Store.SoomlaStore.Initialized)
        {
            TimeToNextCheckPremium -= Time.unscaledDeltaTime;

            if (TimeToNextCheckPremium <= 0)
            {
                TimeToNextCheckPremium = 3.0f;

                int premiumBalance = Soomla.Store.StoreInventory.GetItemBalance("premium_status_ID");

                if (premiumBalance > 0)
                {
                    AccountStatus = AccountStatuses.PREMIUM;
                }
            }          
        }

        if (PrevAccountStatus != AccountStatus)
        {
            PrevAccountStatus = AccountStatus;
            // Walking backwards lets RemoveAt drop destroyed controllers without skipping the next
            // entry.
            for (int i = ELVONEXMainConfig.Get().ToggleByAccountStatusControllers.Count - 1; i >= 0; --i)
            {
                ELVONEXToggleByAccountStatus ctrl = ELVONEXMainConfig.Get().ToggleByAccountStatusControllers[i];
                if (!ctrl)
                {
                    ELVONEXMainConfig.Get().ToggleByAccountStatusControllers.RemoveAt(i);
                }
                else if (ctrl)
                {
                    ctrl.UpdateState();
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// True on consoles, on Android TV, or with neither mouse nor touch; CanDisableGamepad below
    /// returns exactly the opposite for the same inputs.
    /// </summary>
    public static bool HaveToDetectGamepad()
    {
        return Application.isConsolePlatform || ELVONEXGameStateController.CheckIsAndroidTV() || (!Input.mousePresent && !Input.touchSupported);
    }
    public static bool CanDisableGamepad()
    {
        return !Application.isConsolePlatform && !ELVONEXGameStateController.CheckIsAndroidTV() && (Input.mousePresent || Input.touchSupported); 
    }

    public static bool IsLocalMultiplayer()
    {
         return (ELVONEXGameStateController.LocalMultiplayerState != ELVONEXGameStateController.LocalMultiplayerStates.None);
    }
    /// <summary>
    /// Records the campaign scene chosen by LoadCampaign, logging each call.
    /// </summary>
    public void SetLastActiveCampaignMapNameID(string campaignID)
    {
        Debug.LogError("SetLastActiveCampaignMapNameID: " + campaignID);
        LastActiveCampaignMapNameID = campaignID;
    }
}
