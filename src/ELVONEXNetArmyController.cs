using UnityEngine;

public class ELVONEXNetArmyController : ELVONEXArmyController
{
    [HideInInspector]
    public bool CanDisconnect = true;
    /// <summary>
    /// Cached instance returned by Get. Awake sets it directly, and Get fills it lazily by
    /// searching the scene.
    /// </summary>
    private static ELVONEXNetArmyController m_Instance;
	/// <summary>
	/// When false, Get skips the search and returns whatever is cached, which may be null. Awake,
	/// OnDestroy, OnApplicationQuit and ResetInstance all set it back to true.
	/// </summary>
	public static bool CanFindInstance = true;
	/// <summary>
	/// Returns null whenever Photon is in offline mode. Otherwise it searches the scene if nothing
	/// is cached. If the found controller is inactive or disabled, it switches Photon to offline
	/// mode and drops the cache, so later calls return null through the first check until offline
	/// mode is turned off again.
	/// </summary>
	public static ELVONEXNetArmyController Get()
    {
        if (PhotonNetwork.offlineMode)
        {
            return null;
        }
		if(CanFindInstance)
		{
        	if (m_Instance == null)
        	{
            	m_Instance = FindObjectOfType(typeof(ELVONEXNetArmyController)) as ELVONEXNetArmyController;
        	}

        	if (m_Instance && !m_Instance.isActiveAndEnabled)
        	{
            	PhotonNetwork.offlineMode = true;
            	m_Instance = null;
        	}
		}
		return m_Instance;
    }
	
	/// <summary>
	/// Clears the cached instance and re-enables searching, so the next Get call looks in the scene
	/// again instead of returning a stale object.
	/// </summary>
	public static void ResetInstance()
	{
		m_Instance = null; 
		CanFindInstance = true;
	}
	
    /// <summary>
    /// NetController is the game object that carries the shared PhotonView and the net view
    /// controller. Every RPC in this class goes through NetControllerPhotonView, so any send made
    /// before Start or SetNetViewController fills it throws a NullReferenceException.
    /// </summary>
    GameObject NetController = null;
    PhotonView NetControllerPhotonView = null;
    ELVONEXNetViewController NetViewController = null;
    /// <summary>
    /// Separate counters behind GetNextSquadNetId and GetNextItemNetId. Each starts at zero for
    /// every new instance.
    /// </summary>
    int SquadNetIdPool = 0;
    int ItemNetIdPool = 0;

    /// <summary>
    /// Pending-retry state for the setup-phase ready notice. The first flag means a send failed for
    /// lack of a PhotonView, the second means a send went out, and the timer drives Update's
    /// retries every 1.5 unscaled seconds.
    /// </summary>
    bool WasOnSetupPhaseOpponentIsReady = false;
    bool WasOnSetupPhaseOpponentIsReadySuccess = false;
    float WasOnSetupPhaseOpponentIsReadyTryTimer = 0f;

    [HideInInspector]
    public ELVONEXGenericMessageBox MultiWaitingBox = null;
    /// <summary>
    /// Ensures the countdown fade on the waiting box starts at least once. It is cleared on each
    /// frame spent in WAITINGFOROPPONENT.
    /// </summary>
    bool WasSetAlphaForMultiWaitingBox = false;
	
	[HideInInspector]
    public bool WasSendMyDescription = false;
	

    void OnDestroy()
    {
		
		// Lets Get search again after this instance is gone.
		CanFindInstance = true;
        // CanDisconnect is set to false only by OnAcceptRematch. That keeps the Photon connection
        // open while the scene is replaced for a rematch.
        if (this.CanDisconnect && PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }		
    }
	
	void OnApplicationQuit() 
	{
		CanFindInstance = true; 
	}
	
    /// <summary>
    /// NotifyOpponent records that the "loaded" RPC went out. TimeOfGameStart is the Photon server
    /// time at which play begins: first this client's proposal, later raised to the opponent's
    /// value if that is later.
    /// </summary>
    bool NotifyOpponent = false;
    double TimeOfGameStart = 0;

    /// <summary>
    /// Match start phases. Play is only unfrozen when the state moves from COUNTDOWN to PLAY.
    /// </summary>
    enum STATE
    {
        WAITINGFOROPPONENT,
        COUNTDOWN,
        PLAY
    }

    STATE CurrentState = STATE.WAITINGFOROPPONENT;

    void Awake()
    {
        // Overrides any previously cached instance, so the newest controller to wake becomes the
        // one Get returns.
        m_Instance = this;
		CanFindInstance = true;
		WasSendMyDescription = false;
    }

    // Use this for initialization
    void Start()
    {
        Debug.Log("Start NetArmyController");
		
        base.Start();

        if (ELVONEXWorldController.Get())
        {
            if (ELVONEXIngameUI.Get())
            {
                ELVONEXIngameUI.Get().FasterButton.SetActive(false);
            }

            // Freezes gameplay here. Only the COUNTDOWN branch of Update restores the configured
            // speed.
            Time.timeScale = 0.0f;

            // Subscribes to every tile's ownership event, so ownership changes made on this client
            // reach HandleTilePlayerChange and are forwarded to the opponent.
            for (int i = 0; i < ELVONEXWorldController.Get().SizeX; i++)
            {
                for (int j = 0; j < ELVONEXWorldController.Get().SizeY; j++)
                {
                    ELVONEXTileController tile = ELVONEXWorldController.Get().GetTileAtIndex(i, j);
                    if (tile)
                    {
                        tile.PlayerChangeEvent += HandleTilePlayerChange;
                    }
                }
            }
        }

        // Squad IDs are assigned here only when there is no setup phase controller or it is
        // disabled. Otherwise IniSquadIDs is left for a later caller.
        if (!ELVONEXMainSetupPhaseController.Get() || !ELVONEXMainSetupPhaseController.Get().enabled)
        {
            IniSquadIDs();
        }

        // The master reuses the known net view controller first, then any one found in the scene,
        // and network-instantiates the "NetController" prefab only as a last resort. A non-master
        // client only takes the existing one. If that is null, SetNetViewController ignores it and
        // Update stays frozen until a later call supplies one.
        if (PhotonNetwork.isMasterClient)
        {
            if (!NetController && ELVONEXNetViewController.Get())
            {
                NetController = ELVONEXNetViewController.Get().gameObject;
            }
            if (!NetController)
            {
                ELVONEXNetViewController netViewController = FindObjectOfType(typeof(ELVONEXNetViewController)) as ELVONEXNetViewController;
                if (netViewController)
                {
                    NetController = netViewController.gameObject;
                }
            }
            if (!NetController)
            {
                NetController = PhotonNetwork.Instantiate("NetController", Vector3.zero, Quaternion.identity, 0);
                Debug.LogError("2 PhotonNetwork.Instantiate(NetController)");
            }
            NetControllerPhotonView = NetController.GetComponent<PhotonView>();

            SetNetViewController(NetController.GetComponent<ELVONEXNetViewController>());
        }
        else
        {
            SetNetViewController(ELVONEXNetViewController.Get());
        }

        // On the master the local human is PLAYER1 and this army is PLAYER2. On the other client
        // the roles swap and PLAYER2 is made the leading player, so each client controls its own
        // side as the human.
        ELVONEXHumanArmyController humanArmyController = FindObjectOfType<ELVONEXHumanArmyController>();
        if (PhotonNetwork.isMasterClient)
        {
            humanArmyController.ChangePlayer(ELVONEX_PLAYER.PLAYER1);
            ChangePlayer(ELVONEX_PLAYER.PLAYER2);
        }
        else
        {
            humanArmyController.ChangePlayer(ELVONEX_PLAYER.PLAYER2);
            ChangePlayer(ELVONEX_PLAYER.PLAYER1);
            ELVONEXWorldController.Get().SetLeadingPlayer(ELVONEX_PLAYER.PLAYER2);
        }

        // Waiting box shown until the countdown ends. Its single custom button calls
        // OnCancelWaitingForOpponent.
        MultiWaitingBox = ELVONEXGenericMessageBox.Show(string.Empty,
                 I2.Loc.ScriptLocalization.Get("GUI/multi_waiting"),
                 ELVONEXGenericMessageBox.ButtonsConfigEnum.CUSTOM,
                 I2.Loc.ScriptLocalization.Get("GUI/cancel"),
                 OnCancelWaitingForOpponent, null, null);
    }

    /// <summary>
    /// Assigns net IDs by walking tiles with X outer and Y inner. On each tile it keeps one squad
    /// per player value, so a later squad of the same player overwrites an earlier one, and numbers
    /// the kept squads in player-value order. The four-slot array requires player values 0 to 3; a
    /// larger value throws IndexOutOfRangeException.
    /// </summary>
    public void IniSquadIDs()
    {
        Debug.Log("IniSquadIDs()");
        if (ELVONEXWorldController.Get())
        {
            for (int i = 0; i < ELVONEXWorldController.Get().SizeX; i++)
            {
                for (int j = 0; j < ELVONEXWorldController.Get().SizeY; j++)
                {
                    ELVONEXTileController tile = ELVONEXWorldController.Get().GetTileAtIndex(i, j);

                    if (tile && tile.AllSquadsList.Count > 0)
                    {
                        ELVONEXSquadController[] squads = new ELVONEXSquadController[4];
                        foreach (ELVONEXSquadController squad in tile.AllSquadsList)
                        {
                            squads[(int)squad.Player] = squad;
                        }
                        foreach (ELVONEXSquadController squad in squads)
                        {
                            if (squad != null)
                            {
                                squad.NetID = GetNextSquadNetId(squad.Player);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// With the in-game UI present, an exit question is shown first when a second player is already
    /// in the room, and OnContinue("campaign_map") is called in both cases. Without that UI, the
    /// loading screen fades to the main menu scene.
    /// </summary>
    public void OnCancelWaitingForOpponent()
    {
        if (ELVONEXIngameUI.Get())
        {
            if (PhotonNetwork.room != null && PhotonNetwork.room.playerCount >= 2)
            {
                ELVONEXIngameUI.Get().ShowOnContinueQuestionBoxWithText("GUI/menu_exit_question");
            }
            ELVONEXIngameUI.Get().OnContinue("campaign_map");
        }
        else
        {
			ELVONEXLoadingScreenUI.Get().FateToScene(ELVONEXMainConfig.Get().MainMenuSceneName, false);
        }
    }

    void Update()
    {
        base.Update();

        // Sent once, only after the view exists and exactly two players are in the room, so the
        // opponent can receive it.
        if (!WasSendMyDescription && NetController && NetControllerPhotonView && PhotonNetwork.room != null && PhotonNetwork.room.playerCount == 2)
        {
			SendMyDescription();
            WasSendMyDescription = true;
        }

        // Retries a ready notice that failed for lack of a PhotonView. It runs only once the game
        // has started with at least two players, firing each time more than 1.5 unscaled seconds
        // have accumulated.
        if (WasOnSetupPhaseOpponentIsReady && !WasOnSetupPhaseOpponentIsReadySuccess &&
            PhotonNetwork.room != null && PhotonNetwork.room.playerCount >= 2 && ELVONEXMainSetupPhaseController.Get().IsGameStarted)
        {
            WasOnSetupPhaseOpponentIsReadyTryTimer += Time.unscaledDeltaTime;
            if (WasOnSetupPhaseOpponentIsReadyTryTimer > 1.5f)
            {
                WasOnSetupPhaseOpponentIsReadyTryTimer = 0f;
                OnSetupPhaseOpponentIsReady();
            }
        }

        // Without a net view controller nothing can be synchronized, so time stays frozen and the
        // rest of the frame is skipped.
        if (!NetViewController)
        {
            Time.timeScale = 0;
            return;
        }

        // Announces this client's load once, proposing a start five seconds of server time ahead.
        // OthersBuffered keeps the RPC buffered on the server, so an opponent who joins later
        // still receives it. The check passes when the waiting box is missing or still active.
        if (!NotifyOpponent)
        {
            if (!MultiWaitingBox || MultiWaitingBox.gameObject.GetActive())
            {
                NotifyOpponent = true;
                TimeOfGameStart = PhotonNetwork.time + 5;
                NetControllerPhotonView.RPC("OnOpponentLoaded",
                    PhotonTargets.OthersBuffered, TimeOfGameStart);
            }
        }
		
        switch (CurrentState)
        {
            // Once the opponent's load notice has arrived, moves to COUNTDOWN and keeps the later
            // of the two proposed times. For example, a local 105.0 and a remote 107.3 make both
            // clients count to 107.3.
            case STATE.WAITINGFOROPPONENT:
                Time.timeScale = 0;
                if (NetViewController.GetOpponentAlreadyLoaded())
                {
                    CurrentState = STATE.COUNTDOWN;
                    if (NetViewController.GetTimeOfGameStart() > TimeOfGameStart)
                    {
                        TimeOfGameStart = NetViewController.GetTimeOfGameStart();
                    }
                }
                WasSetAlphaForMultiWaitingBox = false;
                break;
            // Time stays frozen during the countdown.
            case STATE.COUNTDOWN:
                Time.timeScale = 0;
                if (!MultiWaitingBox || MultiWaitingBox.gameObject.GetActive())
                {
                    // Remaining server time, for example 107.3 - 105.1 = 2.2, which displays as
                    // "3...". At zero or below it switches to PLAY, removes the box and restores
                    // the configured game speed.
                    double toWait = (TimeOfGameStart - PhotonNetwork.time);
                    if (toWait <= 0)
                    {
                        CurrentState = STATE.PLAY;
                        if (MultiWaitingBox)
                        {
                            MultiWaitingBox.DestroyBox();
                            MultiWaitingBox = null;
                        }
                        Time.timeScale = ELVONEXMainConfig.Get().GameplaySettings.GameSpeed;
                    }
                    else if (MultiWaitingBox)
                    {
                        MultiWaitingBox.ContentText.text =
                            Mathf.Ceil((float)toWait).ToString() + "...";
                    }

                    if (MultiWaitingBox)
                    {
                        // Starts fading the box toward 0.65 alpha the first time through, and
                        // starts the fade again whenever the box's alpha has reached 1.
                        if (!WasSetAlphaForMultiWaitingBox || MultiWaitingBox.GetBoxAlpha() >= 1.0f)
                        {
                            MultiWaitingBox.SetBoxAlpha(0.65f, 2.0f);
                            WasSetAlphaForMultiWaitingBox = true;
                        }
                    }
                }
                else
                {
                    // While the box exists but is hidden, the start time moves forward by each
                    // unscaled frame, which pauses the countdown instead of letting it expire
                    // unseen.
                    TimeOfGameStart += Time.unscaledDeltaTime;
                }
                break;
            case STATE.PLAY:
                break;
        }
    }

    /// <summary>
    /// Sends the fixed text "TEST" to the opponent's chat handler.
    /// </summary>
    public void OnChatButton()
    {
        NetControllerPhotonView.RPC("OnNetChatButton", PhotonTargets.Others, "TEST");
    }

    /// <summary>
    /// Sends the player name plus the multiplayer win and loss counts, and the escape count reduced
    /// by one.
    /// </summary>
    public void SendMyDescription()
    {
        if (ELVONEXMainConfig.Get().DebugSettings.EnableMultiplayerDebugMode)
        {
            Debug.Log("SendMyDescription");
        }

        NetControllerPhotonView.RPC("OnOpponentDescription", PhotonTargets.Others,
			ELVONEXGameStateController.Get().GameState.PlayerName, 
			ELVONEXGameStateController.Get().GameState.OnlyMultiGlobalStatistics.Wins, 
			ELVONEXGameStateController.Get().GameState.OnlyMultiGlobalStatistics.Loses,
			ELVONEXGameStateController.Get().GameState.OnlyMultiGlobalStatistics.Escapes - 1
		);
    }

    /// <summary>
    /// Marks this client as the one who abandoned before telling the opponent.
    /// </summary>
    public void SendMyAbandond()
    {
        if (ELVONEXMainConfig.Get().DebugSettings.EnableMultiplayerDebugMode)
        {
            Debug.Log("SendMyAbandond");
        }

        ELVONEXNetController.Get().IAbandoned = true;
        NetControllerPhotonView.RPC("OnOpponentAbandoned", PhotonTargets.Others);
    }

    /// <summary>
    /// Asks the opponent for a rematch and then shows an ad, through the in-game UI when one
    /// exists.
    /// </summary>
    public void OnRequestRematch(bool onRandomScene, string battleName)
    {
        NetControllerPhotonView.RPC("OnRequestRematch", PhotonTargets.Others, onRandomScene, battleName);

		if(ELVONEXIngameUI.Get())
		{
			ELVONEXIngameUI.Get().ShowAdAfterMultiBattle();
		}
		else
		{
			ELVONEXPlatformController.ShowAd(false);
		}
    }

	public void OnAcceptRematch(bool onRandomScene, string battleName)
	{
		// Must be set before the scene load so OnDestroy during the switch keeps the Photon
		// connection for the rematch.
		CanDisconnect = false;
        NetControllerPhotonView.RPC("OnAcceptRematch", PhotonTargets.Others, onRandomScene, battleName);

		if(ELVONEXIngameUI.Get())
		{
			ELVONEXIngameUI.Get().ShowAdAfterMultiBattle();
		}
		else
		{
			ELVONEXPlatformController.ShowAd(false);
		}
		
		if(ELVONEXLoadingScreenUI.Get())
			ELVONEXLoadingScreenUI.Get().FateToScene(battleName, false);
		else
		{
	        Application.LoadLevel(battleName);
		}
	}

    /// <summary>
    /// Tries to recover the PhotonView from the scene's net view controller first. If there is
    /// still none, the pending flag stays set and Update retries. A successful send clears the flag
    /// and is buffered for late receivers.
    /// </summary>
    public void OnSetupPhaseOpponentIsReady()
    {
        if (!NetControllerPhotonView)
        {
            SetNetViewController(ELVONEXNetViewController.Get());
            Debug.LogError("No NetControllerPhotonView!");
        }

        WasOnSetupPhaseOpponentIsReady = true;
        WasOnSetupPhaseOpponentIsReadySuccess = false;

        if (NetControllerPhotonView)
        {
            NetControllerPhotonView.RPC("OnSetupPhaseOpponentIsReady", PhotonTargets.OthersBuffered);
            WasOnSetupPhaseOpponentIsReadySuccess = true;
            WasOnSetupPhaseOpponentIsReady = false;
        }
    }

    /// <summary>
    /// Slows a running game to quarter speed but never unpauses a frozen one, then tells the
    /// opponent the summary can be shown.
    /// </summary>
    public void OnReadyToSummary()
    {
        if (Time.timeScale > 0.0f)
        {
            Time.timeScale = 0.25f;
        }
        NetControllerPhotonView.RPC("OnReadyToSummary", PhotonTargets.Others);
    }

    public void MoveSquad(int sourceNetID, int destNetID, Vector3 to, float amount)
    {
        NetControllerPhotonView.RPC("MoveSquad", PhotonTargets.Others, sourceNetID, destNetID, to, amount);
    }

    public void TryMoveSquad(int sourceNetID, Vector3 to, float amount)
    {
        NetControllerPhotonView.RPC("TryMoveSquad", PhotonTargets.Others, sourceNetID, to, amount);
    }

    public void KillPeople(int sourceSquadNetID, float amount, float killForce, bool fromCombat)
    {
        NetControllerPhotonView.RPC("KillPeople", PhotonTargets.Others, sourceSquadNetID, amount, killForce, fromCombat);
    }

    public void PleaseKillPeople(int sourceSquadNetID, float amount, float killForce, bool fromCombat)
    {
        NetControllerPhotonView.RPC("PleaseKillPeople", PhotonTargets.Others, sourceSquadNetID, amount, killForce, fromCombat);
    }

    /// <summary>
    /// When toAllPlayer is true the RPC also runs on this client; otherwise only the opponent
    /// receives it.
    /// </summary>
    public void KillPeopleComplex(int sourceSquadNetID, float amount, float killForce, bool fromCombat, bool canKillDuringMove, float fromSideX, float fromSideY, bool byBossHit, bool toAllPlayer = false)
    {
        NetControllerPhotonView.RPC("KillPeopleComplex", toAllPlayer ? PhotonTargets.All : PhotonTargets.Others, sourceSquadNetID, amount, killForce, fromCombat, canKillDuringMove, fromSideX, fromSideY, byBossHit);
    }

    public void PleaseKillPeopleComplex(int sourceSquadNetID, float amount, float killForce, bool fromCombat, bool canKillDuringMove, float fromSideX, float fromSideY, bool byBossHit)
    {
        NetControllerPhotonView.RPC("PleaseKillPeopleComplex", PhotonTargets.Others, sourceSquadNetID, amount, killForce, fromCombat, canKillDuringMove, fromSideX, fromSideY, byBossHit);
    }

    /// <summary>
    /// Takes the shared counter value and then advances it, whichever player is asked. PLAYER2 adds
    /// 10,000,000, NONE adds 50,000,000, and any other player gets the raw value. For example, a
    /// counter at 7 for PLAYER2 gives 10000007 and leaves the counter at 8. The ranges stay apart
    /// only while the counter is below 10,000,000.
    /// </summary>
    public int GetNextSquadNetId(ELVONEX_PLAYER player)
    {
        int currPoolId = SquadNetIdPool++;
        if (player == ELVONEX_PLAYER.PLAYER2)
        {
            currPoolId += 10000000;
        }
        else if (player == ELVONEX_PLAYER.NONE)
        {
            currPoolId += 50000000;
        }
        return currPoolId;
    }

    /// <summary>
    /// Same scheme as squad IDs, but uses its own counter, so item and squad IDs can coincide.
    /// </summary>
    public int GetNextItemNetId(ELVONEX_PLAYER player)
    {
        int currPoolId = ItemNetIdPool++;
        if (player == ELVONEX_PLAYER.PLAYER2)
        {
            currPoolId += 10000000;
        }
        else if (player == ELVONEX_PLAYER.NONE)
        {
            currPoolId += 50000000;
        }
        return currPoolId;
    }

    /// <summary>
    /// Skips changes that hand a tile to this army's own player. Changes to neutral (NONE) are sent
    /// only by the master, so they are not reported twice. The tile's grid index is recomputed from
    /// its world position and truncated to int.
    /// </summary>
    void HandleTilePlayerChange(object sender, ELVONEXTileController.TilePlayerChangeEvent data)
    {
        if (data.NewPlayer == Player)
            return;

        if (data.NewPlayer == ELVONEX_PLAYER.NONE && !PhotonNetwork.isMasterClient)
            return;

        ELVONEXTileController tile = (ELVONEXTileController)sender;

        Vector3 index = ELVONEXWorldController.Get().CalculateIndexOfPositon(tile.transform.position);

        NetControllerPhotonView.RPC("ChangeTilePlayer", PhotonTargets.Others,
            (int)index.x, (int)index.y, data.NewPlayer);
    }

    /// <summary>
    /// The building is identified by its tile's grid index and the squad by its net ID, since
    /// object references cannot cross the network.
    /// </summary>
    public void MorphSquad(ELVONEXBuildingController building, ELVONEXSquadController squad)
    {
        Vector3 index = ELVONEXWorldController.Get().CalculateIndexOfPositon(building.Tile.transform.position);

        NetControllerPhotonView.RPC("MorphSquad", PhotonTargets.Others,
            squad.NetID,
            (int)index.x, (int)index.y);
    }

    /// <summary>
    /// Sends the squad net ID, the building tile index and a fractional people count.
    /// </summary>
    public void SpawnPeople(ELVONEXBuildingController building, ELVONEXSquadController squad, float peopleCount)
    {
        Vector3 index = ELVONEXWorldController.Get().CalculateIndexOfPositon(building.Tile.transform.position);

        NetControllerPhotonView.RPC("SpawnPeople", PhotonTargets.Others,
            squad.NetID, (int)index.x, (int)index.y, peopleCount);
    }

    public void FinishBuilding(ELVONEXBuildingController building, ELVONEXSquadController squad)
    {
        Vector3 index = ELVONEXWorldController.Get().CalculateIndexOfPositon(building.Tile.transform.position);

        NetControllerPhotonView.RPC("FinishBuilding", PhotonTargets.Others,
            squad.NetID, (int)index.x, (int)index.y);
    }

    public void JoinSquad(ELVONEXSquadController sourceSquad, ELVONEXSquadController destSquad)
    {
        NetControllerPhotonView.RPC("JoinSquad", PhotonTargets.Others,
            sourceSquad.NetID, destSquad.NetID);
    }

    public void DistantAttackStart(ELVONEXSquadController attackerSquad, ELVONEXSquadController targetSquad)
    {
        NetControllerPhotonView.RPC("OnDistantAttackStart", PhotonTargets.Others,
            attackerSquad.NetID,
            targetSquad.NetID);
    }

    public void DistantAttackStop(ELVONEXSquadController attackerSquad)
    {
        NetControllerPhotonView.RPC("OnDistantAttackStop", PhotonTargets.Others,
            attackerSquad.NetID);
    }

    public void OnDistantAttackBounceStart(ELVONEXSquadController shootingSquad, ELVONEXSquadController sourceSquad, ELVONEXSquadController targetSquad)
    {
        NetControllerPhotonView.RPC("OnDistantAttackBounceStart", PhotonTargets.Others,
            shootingSquad.NetID,
            sourceSquad.NetID,
            targetSquad.NetID);
    }

    public void OnDistantAttackBounceStop(ELVONEXSquadController attackerSquad)
    {
        NetControllerPhotonView.RPC("OnDistantAttackBounceStop", PhotonTargets.Others,
            attackerSquad.NetID);
    }

    public void StartBuilding(ELVONEXSquadController squad)
    {
        NetControllerPhotonView.RPC("StartBuilding", PhotonTargets.Others,
            squad.NetID);
    }

    public void StopBuilding(ELVONEXSquadController squad)
    {
        NetControllerPhotonView.RPC("StopBuilding", PhotonTargets.Others,
            squad.NetID);
    }

    /// <summary>
    /// Ignores null and the controller already in use. Otherwise it derives the PhotonView and its
    /// game object from the new controller, so all three fields point at the same object.
    /// </summary>
    public void SetNetViewController(ELVONEXNetViewController ctrl)
    {
        Debug.Log("SetNetViewController: " + ctrl);
        if (!ctrl || ctrl == NetViewController)
        {
            return;
        }

        NetViewController = ctrl;
        NetControllerPhotonView = NetViewController.GetComponent<PhotonView>();
        NetController = NetControllerPhotonView.gameObject;
    }

    public void RoundSquadHP(ELVONEXSquadController squad)
    {
        NetControllerPhotonView.RPC("RoundSquadHP", PhotonTargets.Others,
            squad.NetID);
    }

    /// <summary>
    /// ExtractResource and UpdateResourceQuantity both locate the resource by its tile's grid index
    /// and differ only in which RPC receives the quantity.
    /// </summary>
    public void ExtractResource(ELVONEXResourceController res, float quantity)
    {
        Vector3 index = ELVONEXWorldController.Get().CalculateIndexOfPositon(res.Tile.transform.position);
        NetControllerPhotonView.RPC("ExtractResource", PhotonTargets.Others,
            (int)index.x, (int)index.y, quantity);
    }

    public void UpdateResourceQuantity(ELVONEXResourceController res, float quantity)
    {
        Vector3 index = ELVONEXWorldController.Get().CalculateIndexOfPositon(res.Tile.transform.position);
        NetControllerPhotonView.RPC("UpdateResourceQuantity", PhotonTargets.Others,
            (int)index.x, (int)index.y, quantity);
    }

    /// <summary>
    /// The item name travels as a string. The caller supplies the new item net ID and the dummy
    /// squad net ID, so both clients use the same IDs.
    /// </summary>
    public void UseItem(string itemName, ELVONEXTileController destTile, ELVONEX_PLAYER destPlayer, Vector3 startPos, int newNetID, int dummySquadNetId)
    {
        Vector3 index = ELVONEXWorldController.Get().CalculateIndexOfPositon(destTile.transform.position);
        NetControllerPhotonView.RPC("UseItem", PhotonTargets.Others,
            itemName, (int)index.x, (int)index.y, destPlayer, startPos, newNetID, dummySquadNetId);
    }

    public void DestroyItem(int itemId)
    {
        NetControllerPhotonView.RPC("DestroyItem", PhotonTargets.Others,
            itemId);
    }

    public void DestroyDummyItem(int itemId)
    {
        NetControllerPhotonView.RPC("DestroyDummyItem", PhotonTargets.Others,
            itemId);
    }

    /// <summary>
    /// Item RPCs here send the item's net ID last, after the values to apply.
    /// </summary>
    public void TakeLifeInDummyItem(float amount, int itemId)
    {
        NetControllerPhotonView.RPC("TakeLifeInDummyItem", PhotonTargets.Others,
            amount, itemId);
    }

    public void UpdateDummyItemState(float operatingCounter, float hp_qunatity, float morphingSpeedPerSingleItem, float enemyDefenseDivider, int itemId)
    {
        NetControllerPhotonView.RPC("UpdateDummyItemState", PhotonTargets.Others,
            operatingCounter, hp_qunatity, morphingSpeedPerSingleItem, enemyDefenseDivider, itemId);
    }

    public void BeginDetonateLandmineItem(float timeOffset, int itemId)
    {
        NetControllerPhotonView.RPC("BeginDetonateLandmineItem", PhotonTargets.Others, timeOffset, itemId);
    }

    public void DetonateLandmineItem(int itemId)
    {
        NetControllerPhotonView.RPC("DetonateLandmineItem", PhotonTargets.Others,
           itemId);
    }

    public void DestroySmokescreenItem(int itemId)
    {
        NetControllerPhotonView.RPC("DestroySmokescreenItem", PhotonTargets.Others, itemId);
    }

    /// <summary>
    /// Sends the destination as a grid index together with the portal pair color and the item ID.
    /// </summary>
    public void TeleportSquad(int squadId, ELVONEXTileController destTile, int pairColorId, int itemId, bool forceReposition)
    {
        Vector3 index = ELVONEXWorldController.Get().CalculateIndexOfPositon(destTile.transform.position);

        NetControllerPhotonView.RPC("TeleportSquad", PhotonTargets.Others,
            squadId, (int)index.x, (int)index.y, pairColorId, itemId, forceReposition);
    }

    public void FinalizeTeleporting(int squadId, ELVONEXTileController destTile, Vector3 flagOffset, int colorID)
    {
        Vector3 index = ELVONEXWorldController.Get().CalculateIndexOfPositon(destTile.transform.position);

        NetControllerPhotonView.RPC("FinalizeTeleporting", PhotonTargets.Others,
                    squadId, (int)index.x, (int)index.y, flagOffset, colorID);
    }

    public void SetPortalPairColor(int itemId, int pairColorId)
    {
        NetControllerPhotonView.RPC("SetPortalPairColor", PhotonTargets.Others,
            itemId, pairColorId);
    }

    /// <summary>
    /// Uses the tile's stored TileIndex directly instead of converting its world position.
    /// </summary>
    public void SetSquadPosition(int squadId, ELVONEXTileController destTile)
    {
        NetControllerPhotonView.RPC("SetSquadPosition", PhotonTargets.Others,
            squadId, (int)destTile.TileIndex.x, (int)destTile.TileIndex.y);
    }

    /// <summary>
    /// Takes an index that has already been computed and truncates its x and y to int before
    /// sending.
    /// </summary>
    public void SpawnSetupPhaseObject(string objectId, Vector3 tileIndex, int quantity, ELVONEX_PLAYER destPlayer)
    {
        Debug.Log("SpawnSetupPhaseObject " + objectId + " tileIndex: " + tileIndex + " quantity: " + quantity + " destPlayer: " + destPlayer);
        NetControllerPhotonView.RPC("SpawnSetupPhaseObject", PhotonTargets.Others,
            objectId, (int)tileIndex.x, (int)tileIndex.y, quantity, destPlayer);
    }

    public void PrepareSceneToBattle()
    {
        NetControllerPhotonView.RPC("PrepareSceneToBattle", PhotonTargets.Others);
    }

    /// <summary>
    /// The destination player is sent as its integer value.
    /// </summary>
    public void TakeOverBoss(ELVONEXSquadController boss, ELVONEX_PLAYER destPlayer)
    {
        NetControllerPhotonView.RPC("TakeOverBoss", PhotonTargets.Others, boss.NetID, (int)destPlayer);
    }

    public void SetBossExhausted(ELVONEXSquadController boss, bool exhausted, bool withSFX)
    {
        NetControllerPhotonView.RPC("SetBossExhausted", PhotonTargets.Others, boss.NetID, exhausted, withSFX);
    }

    /// <summary>
    /// Only sends for a live squad whose combined active and inactive HP is above zero. The HP sum
    /// is refreshed right before the RPC carries the type, owner, total HP and tile index.
    /// </summary>
    public void SynchronizeSquad(ELVONEXSquadController squad)
    {
        if (ELVONEXWorldController.Get() && squad != null && !squad.IsKilled && (squad.InactivePeopleHPSumValue + squad.PeopleHPSumValue > 0.0f))
        {
            Debug.LogError("SynchronizeSquad " + squad.NetID);
            squad.UpdateHPSum();
            NetControllerPhotonView.RPC("SynchronizeSquad", PhotonTargets.Others,
            squad.NetID, squad.SquadType, (int)squad.Player, (squad.InactivePeopleHPSumValue + squad.PeopleHPSumValue),
            (int)squad.SquadTile.TileIndex.x, (int)squad.SquadTile.TileIndex.y);
        }
    }

    /// <summary>
    /// Builds a comma-separated list of every non-null squad's net ID, for example
    /// "3,10000004,50000001", and sends it even when the list is empty.
    /// </summary>
    public void RemoveNotListedSquads()
    {
        if (ELVONEXWorldController.Get())
        {
            string ids = "";

            foreach (ELVONEXSquadController squad in ELVONEXWorldController.Get().AllSquads)
            {
                if (squad)
                {
                    if (ids.Length > 0)
                    {
                        ids += ',';
                    }
                    ids += squad.NetID;
                }
            }
            NetControllerPhotonView.RPC("RemoveNotListedSquads", PhotonTargets.Others, ids);
        }
    }

    /// <summary>
    /// Accessors for the three linked network fields set by Start and SetNetViewController.
    /// </summary>
    public GameObject GetNetController() { return NetController; }
    public PhotonView GetNetControllerPhotonView() { return NetControllerPhotonView; }
    public ELVONEXNetViewController GetNetViewController() { return NetViewController; }
}
