/*
 * Places a portal on a tile, pairs it with the previous portal its owner spawned, and moves squads
 * standing on it to the partner portal's tile once a loading period ends. Start snaps it to the
 * tile grid, picks a pair color from a static availability list unless one is already set, pairs
 * it, and then records it as its owner's latest portal. Update advances loading, teleports
 * eligible squads, and counts operating time. Only the deciding side (the master client when
 * networked, otherwise local) teleports and destroys on expiry. OnDestroy frees the color unless
 * another portal still uses it.
 */
using UnityEngine;
using System.Collections.Generic;

#region

#endregion

public class ELVONEXPortalItemController : MonoBehaviour
{
    /// <summary>
    /// One palette entry, whose index in PairColors is the pair color ID. LightColor's RGB tints
    /// the light and effects, and AnimationGroupID selects the group played by each phase animator.
    /// </summary>
    [System.Serializable]
    public class PairColor
    {
        public Color LightColor;
        public string AnimationGroupID;

    }

  
    /// <summary>
    /// Becomes true at the end of the first Update that has a partner and no HandledItem. Until
    /// then, combat on the tile does not block teleporting, and TeleportSquad asks for a forced
    /// reposition.
    /// </summary>
    private  bool WasFirstUpdateWithPairedPortal;
	
    /// <summary>
    /// Start stores each new portal here, per owner. The next portal from that owner pairs with it
    /// in UpdatePair if it is still unpaired. These fields are static, so all instances share them.
    /// </summary>
    private static ELVONEXPortalItemController LastSpawnedItemForPlayer1 = null;

   
    private static ELVONEXPortalItemController LastSpawnedItemForPlayer2 = null;
    /// <summary>
    /// Set whenever a portal pairs. Start rerolls a color that matches it, and wraps to the next ID
    /// from it when no color is free.
    /// </summary>
    private static int LastPairColorID = 0;
    #region Params
    public List<PairColor > PairColors = new List<PairColor>();

    /// <summary>
    /// One flag per PairColors entry, where true means the color is free. It is filled only while
    /// empty, so the first instance to run Awake sets its size.
    /// </summary>
    public static List<bool> AvailablePairColor = new List<bool>();

    [HideInInspector]
    public ELVONEXInventoryItemController HandledItem;
	
    public ELVONEXPortalItemController PairedPortal;
    /// <summary>
    /// A value of -1 means no color is assigned yet. Start picks one only in that case and only
    /// while unpaired.
    /// </summary>
    public int CurrentPairColorID;
    /// <summary>
    /// Seconds of loaded, paired operation before the portal expires. A value of 0 or less disables
    /// expiry, the disappear sound and the countdown text.
    /// </summary>
    public float OperatingTime = 10.0f;
    [HideInInspector]
    public float OperatingCounter;

    ELVONEXTileController ConnectedTile;
    [HideInInspector]
    public bool wasFirstIni = false;

    /// <summary>
    /// With OperatingTime 10 and this at 0.5, the disappear sound starts once OperatingCounter
    /// reaches 9.5.
    /// </summary>
    public float TimeBeforeEndToPlayDisappearSound = 0.5f;
	public GameObject PortalItemEffect;
	
	/// <summary>
	/// Read from the configured portal prefab in SpawnTeleportEffect, not from this instance.
	/// </summary>
	public Vector3 EffectSpawnOffset = Vector3.zero;

    /// <summary>
    /// Captured from PortalShadow in Start, then scaled by progress every Update.
    /// </summary>
    float DefaultPortalShadowAlpha = 0.5f;
    Vector3 DefaultPortalShadowSize = Vector3.zero;

    /// <summary>
    /// Ensures PlayDisappearSound plays its clip at most once per portal.
    /// </summary>
    public bool WasDisappearSound  = false;
    public AudioClip[] ShrinkSounds;
	
	public SpriteRenderer PortalShadow;

    #endregion Params
    public float PortalLoadTime = 3.0f;
    /// <summary>
    /// Advances only while paired and attached to a tile. Teleporting stays off until it reaches
    /// PortalLoadTime.
    /// </summary>
    private float PortalLoadingTimer = 0.0f;

    Vector3 DefaultPortalLightSize = Vector3.zero;
    public List<ELVONEXComplexSpriteAnimator> PortalPhaseComplexAnimators = new List<ELVONEXComplexSpriteAnimator>();

    public ELVONEXCircularAnimation MainCircularAnimation;
	public ELVONEXComplexSpriteAnimator PortalPhaseLoadingComplexAnimator;
    public ELVONEXOpacityAnimation PortalLight;
	
	TextMesh[] TextElements = null;
    [HideInInspector]
    public ELVONEXItem HelperItem;
    void Awake()
	{
        HelperItem = GetComponent<ELVONEXItem>();
        // Fills the shared availability list once, with every color marked free.
        if(AvailablePairColor.Count <= 0)
        {
            foreach (var pairColor in PairColors)
            {
                AvailablePairColor.Add(true);
            }
        }
	}

    void Start()
    {
        // Skipped when wasFirstIni is already true, so snapping, reparenting and capturing default
        // sizes run only once.
        if (!wasFirstIni)
        {
            this.gameObject.transform.position = ELVONEXWorldController.Get().SnapToEveryTile(this.gameObject.transform.position);
            if (HelperItem)
            {
                // StartPos and DestPos are set to the same snapped point so the item does not
                // move. LateUpdate pins the transform to StartPos.
                HelperItem.StartPos = HelperItem.DestPos = this.gameObject.transform.position;
            }

            ConnectedTile = ELVONEXWorldController.Get().GetTileControllerAt(this.gameObject.transform.position);
            this.transform.SetParent(ConnectedTile.gameObject.transform);
            if (PortalLight)
            {
                // Stored before Update starts scaling the light by progress.
                DefaultPortalLightSize = PortalLight.transform.localScale;
            }
            if (PortalShadow)
            {
                DefaultPortalShadowAlpha = PortalShadow.color.a;
                DefaultPortalShadowSize = PortalShadow.transform.localScale;
            }
            wasFirstIni = true;
        }

        if (CurrentPairColorID == -1 && !PairedPortal)
        {
            // In a networked game, only the side whose Player differs from the owner picks the
            // color, and it sends the result through SetPortalPairColor. Without networking, the
            // color is always picked here.
            if (!ELVONEXNetArmyController.Get() || ELVONEXNetArmyController.Get().Player != HelperItem.OwnerPlayer)
            {
                // Random.Range with ints excludes the upper bound. A pick equal to LastPairColorID
                // is rerolled: until it differs when there are more than two colors, otherwise
                // once, and that single reroll may repeat the same value.
                CurrentPairColorID = Random.Range(0, AvailablePairColor.Count);
                if (LastPairColorID == CurrentPairColorID)
                {
                    if (AvailablePairColor.Count > 2)
                    {
                        while (LastPairColorID == CurrentPairColorID)
                        {
                            CurrentPairColorID = Random.Range(0, AvailablePairColor.Count);
                        }
                    }
                    else
                    {
                        CurrentPairColorID = Random.Range(0, AvailablePairColor.Count);

                    }

                }
                // A single pass records whether any color is free, whether the pick is taken, and
                // the lowest free index. For flags [false,true,false,true] with pick 2,
                // firstAvailable becomes 1, checkForColor becomes true at i=2, and the pick
                // changes to 1.
                bool atLeeastOneAvailable = false;
                bool checkForColor = false;
                int firstAvailable = -1;
                for (int i = 0; i < AvailablePairColor.Count; i++)
                {
                    if (AvailablePairColor[i])
                    {
                        atLeeastOneAvailable = true;
                    }
                    if (CurrentPairColorID == i)
                    {
                        if (!AvailablePairColor[i])
                            checkForColor = true;
                    }

                    if (AvailablePairColor[i] && firstAvailable == -1)
                    {
                        firstAvailable = i;
                        if (checkForColor)
                            break;
                    }
                }
                if (!atLeeastOneAvailable)
                {
                    // When every color is taken, the pick moves on from the last paired color and
                    // wraps around: with 4 colors and LastPairColorID 3, the result is 0.
                    CurrentPairColorID = LastPairColorID + 1;
                    if (CurrentPairColorID >= AvailablePairColor.Count)
                        CurrentPairColorID = 0;
                }
                else if (checkForColor)
                {
                    if (firstAvailable != -1)
                    {
                        CurrentPairColorID = firstAvailable;
                    }
                }

                // The guard covers an empty palette, where Random.Range(0, 0) yields 0 and
                // indexing would fail.
                if (AvailablePairColor.Count > 0)
                    AvailablePairColor[CurrentPairColorID] = false;

                if (ELVONEXNetArmyController.Get())
                {
                    ELVONEXNetArmyController.Get().SetPortalPairColor(HelperItem.NetID, CurrentPairColorID);
                }

                UpdatePairColor();
            }


        }
        // Runs after color selection so pairing can replace the pick with the partner's color.
        UpdatePair();
        // Registering happens after UpdatePair. Registering first would make latestSpawned this
        // portal, and it would pair with itself.
        if (HelperItem.OwnerPlayer == ELVONEX_PLAYER.PLAYER2)
        {
            LastSpawnedItemForPlayer2 = this;

        }
        else
        {
            LastSpawnedItemForPlayer1 = this;
        }

        UpdateVis();
    }

    /// <summary>
    /// Only the entry for this portal's color is examined. It is freed, then marked taken again if
    /// any other portal in the world item list, such as the partner, still uses that ID.
    /// </summary>
    void OnDestroy()
    {
        for (int i = 0; i < AvailablePairColor.Count; i++)
        {
            if (!AvailablePairColor[i] && CurrentPairColorID == i)
            {
                AvailablePairColor[i] = true;
                foreach (var item in ELVONEXWorldController.Get().AllItems)
                {
                    if (item.HelperPortal && item.HelperPortal != this && item.HelperPortal.CurrentPairColorID == CurrentPairColorID)
                    {
                        AvailablePairColor[i] = false;
                        break;
                    }
                }
                break;
            }
        }

    }
    void PlayDisappearSound()
    {
        if(!WasDisappearSound)
        {
            WasDisappearSound = true;
           
            ELVONEXSoundPlayer soundPlayer = GetComponent<ELVONEXSoundPlayer>();
            if (soundPlayer)
            {
               soundPlayer.PlaySoundFromList("disappear");
            }
        }
    }

    /// <summary>
    /// IDs outside the palette, including -1, leave visuals unchanged. Only RGB is copied, so the
    /// alpha that PortalLight animates is kept, and the phase animators restart on the new group.
    /// </summary>
    public void UpdatePairColor()
    {
        if (CurrentPairColorID >= 0 && CurrentPairColorID < PairColors.Count)
        {
            var pairColor = PairColors[CurrentPairColorID];

            if (PortalLight)
            {
                foreach (var spriteRenderer in PortalLight.MySpriteRenderers)
                {
                    Color col = spriteRenderer.color;
                    col.r = pairColor.LightColor.r;
                    col.g = pairColor.LightColor.g;
                    col.b = pairColor.LightColor.b;
                    spriteRenderer.color = col;
                }
            }

                  
            foreach (var complexSpriteAnimator in PortalPhaseComplexAnimators)
            {
                complexSpriteAnimator.SetCurrentAnimationsGroup(pairColor.AnimationGroupID);
                complexSpriteAnimator.StartAnimation(string.Empty, 0f, false);
            }
        }

    }
    public void UpdatePair()
    {
       
       
        // Pairs only with the owner's latest portal, and only if that portal is unpaired. It takes
        // that portal's color, and the partner's operating counter is aligned to this one's.
        if (!PairedPortal)
        {
            var latestSpawned = HelperItem.OwnerPlayer == ELVONEX_PLAYER.PLAYER2 ? LastSpawnedItemForPlayer2 : LastSpawnedItemForPlayer1;

            //Assign this one as the other one's partner
            if (latestSpawned)
            {
                if (!latestSpawned.PairedPortal)
                {
                    latestSpawned.PairedPortal = this;
                    PairedPortal = latestSpawned;
                    PairedPortal.OperatingCounter = OperatingCounter;
                    CurrentPairColorID = PairedPortal.CurrentPairColorID;
                    LastPairColorID = CurrentPairColorID;
                    UpdatePairColor();
                }

            }
            // Runs even when no pairing happened, so a color picked in Start is applied.
            UpdatePairColor();
        }
    }

    void Update()
    {
        // Teleporting, duplicate removal and expiry happen only on the deciding side. Loading
        // forces this off on every side.
        bool decidesOutcome = true;
        if (ELVONEXNetArmyController.Get())
        {
            if (!PhotonNetwork.isMasterClient)
            {
                decidesOutcome = false;
            }
        }
        if (PortalLoadingTimer < PortalLoadTime)
        {
            //Disable teleport effect while loading
            decidesOutcome = false;
            if (PairedPortal != null && ConnectedTile)
            {
                PortalLoadingTimer += Time.deltaTime;
                // Clamping to exactly PortalLoadTime exits the enclosing check on the next frame,
                // so the loading-end work below runs once: the loading animator is hidden, its
                // sound fades, and the spawn sound and effect play.
                if (PortalLoadingTimer > PortalLoadTime)
                {
                    PortalLoadingTimer = PortalLoadTime;
                    if (this.PortalPhaseLoadingComplexAnimator)
                    {
                        PortalPhaseLoadingComplexAnimator.gameObject.SetActive(false);
                        ELVONEXSoundPlayer soundPlayer = PortalPhaseLoadingComplexAnimator.GetComponent<ELVONEXSoundPlayer>();
                        if(soundPlayer && soundPlayer.LastPlayedSoundObject)
                        {
                            soundPlayer.LastPlayedSoundObject.doFadeOut = true;
                        }
                       
                    }

                    ELVONEXSoundPlayer portalSoundPlayer = GetComponent<ELVONEXSoundPlayer>();
                    if (portalSoundPlayer)
                    {
                        portalSoundPlayer.PlaySoundFromList("spawn");
                    }
                    if (HelperItem && HelperItem.SpawnEffectPrefab)
                    {
                        GameObject effect = Instantiate(HelperItem.SpawnEffectPrefab, this.transform.position, Quaternion.identity) as GameObject;
                        if (effect)
                        {
                            
                            if (MainCircularAnimation)
                            {
                                effect.transform.parent = MainCircularAnimation.transform;
                            }
							
                            if (CurrentPairColorID >= 0 && CurrentPairColorID < PairColors.Count)
                            {
                                var pairColor = PairColors[CurrentPairColorID];
                                
                                SpriteRenderer sr = effect.GetComponent<SpriteRenderer>();
								if (sr)
                                {
                                    Color col = sr.color;
                                    // The tint is 0.8 + 0.2 × the light channel: a light of
                                    // (1,0,0) gives (1,0.8,0.8), a pale version of the color.
                                    col.r = 0.8f + 0.2f * pairColor.LightColor.r;
                                    col.g = 0.8f + 0.2f * pairColor.LightColor.g;
                                    col.b = 0.8f + 0.2f * pairColor.LightColor.b;
                                    sr.color = col;
                                   
                                }
                            }
                        }
                        
                    }
					
                }
            }
            if (CurrentPairColorID >= 0 && CurrentPairColorID < PairColors.Count)
            {
                var pairColor = PairColors[CurrentPairColorID];

				if(PortalPhaseLoadingComplexAnimator  && PortalPhaseLoadingComplexAnimator.gameObject.GetActive() )
                {
                    SpriteRenderer sr =  PortalPhaseLoadingComplexAnimator.SpriteRendererToAnimate;
                    if (sr)
                    {
                        Color col = sr.color;
                        // Alpha falls from 1 to 0.8 across loading, for example 0.9 at half load.
                        // The check avoids division by zero.
                        if (PortalLoadTime > 0)
                            col.a = 1.0f - 0.2f * (PortalLoadingTimer / PortalLoadTime);

                        col.r = 0.8f +  0.2f * pairColor.LightColor.r ;
                        col.g = 0.8f +  0.2f * pairColor.LightColor.g ;
                        col.b = 0.8f +  0.2f * pairColor.LightColor.b ;
                        sr.color = col;
                    }
                }

            }

           

        }
        // The loading animator is shown only before load completes and the circular animation runs
        // only after. Comparing first avoids resetting them every frame.
        bool isLoaded = PortalLoadingTimer >= PortalLoadTime;
        if(this.PortalPhaseLoadingComplexAnimator && this.PortalPhaseLoadingComplexAnimator.gameObject.GetActive() == isLoaded)
        {
            this.PortalPhaseLoadingComplexAnimator.gameObject.SetActive(isLoaded == false);
        }
        if (this.MainCircularAnimation && this.MainCircularAnimation.enabled != isLoaded)
        {
            MainCircularAnimation.enabled = isLoaded;
        }
        if (decidesOutcome)
        {
            List<ELVONEXSquadController> stepedSquads = ConnectedTile.SquadsList;
            bool wasReposition = false;

            if (PairedPortal)
            {
                if (ConnectedTile && stepedSquads.Count >= 1)
                {
                    // Walks the list from the end, so a removal of the current entry during the
                    // loop would not skip the remaining squads.
                    for (int t = stepedSquads.Count - 1; t >= 0; t--)
                    {
                        ELVONEXSquadController squad = stepedSquads[t];

                        // A squad qualifies when it has people, none of them are inactive, and it
                        // has been on the tile for over 0.1 s. Both portals must point at each
                        // other and the partner must have a tile. The squad must not have last
                        // visited either end of the pair, which stops it bouncing straight back.
                        if (squad && squad.People.Count > 0 && squad.InactivePeople.Count <= 0 && squad.TimeSinceReachTile > 0.1f && PairedPortal && PairedPortal.ConnectedTile && PairedPortal.PairedPortal == this && squad.LastVisitedPortal != this && squad.LastVisitedPortal != PairedPortal)
                        {

                            // Combat on this tile blocks teleporting, except on updates before the
                            // first paired update finished.
                            if (!WasFirstUpdateWithPairedPortal || !ConnectedTile.DuringCombat)
                            {

                                if (ELVONEXNetArmyController.Get())
                                {
                                    // The leading player's squads teleport locally. Others are
                                    // sent as a network request with the partner's tile and color,
                                    // this item's NetID, and forced reposition before the first
                                    // paired update.
                                    if (squad.Player == ELVONEXWorldController.Get().GetLeadingPlayer())
                                    {
                                        TeleportSquad(squad, this, CurrentPairColorID);
                                    }
                                    else
                                    {
                                        ELVONEXNetArmyController.Get().TeleportSquad(squad.NetID, PairedPortal.ConnectedTile, PairedPortal.CurrentPairColorID, HelperItem.NetID, !WasFirstUpdateWithPairedPortal);
                                        squad.LastVisitedPortal = this;
                                    }
                                }
                                else
                                {
                                    TeleportSquad(squad, this, CurrentPairColorID);
                                }

                            }
                            // Marking the squad even when combat blocked it keeps this portal from
                            // teleporting it later while it stays on the tile.
                            squad.LastVisitedPortal = this;
                        }
                    }
                }
            }

        }

        UpdateVis();

        if (ConnectedTile && PairedPortal && PortalLoadingTimer >= PortalLoadTime)
        {
            OperatingCounter += Time.deltaTime;
            if (decidesOutcome)
            {
                // A second portal from the same owner on this tile destroys this one. Returning
                // skips the rest of the frame for the destroyed object.
                List<ELVONEXItem> items = ELVONEXWorldController.Get().GetItemsAt(this.transform.position);
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        ELVONEXPortalItemController portalItemController = item.GetComponent<ELVONEXPortalItemController>();
                        if (portalItemController != null && portalItemController != this && portalItemController.HelperItem.OwnerPlayer == HelperItem.OwnerPlayer && ConnectedTile == portalItemController.ConnectedTile)
                        {
                            DestroyPortalItem();
                            return;
                        }
                    }
                }
            }

        }

        if (PortalPhaseComplexAnimators.Count > 0)
        {
            //Close to the end more active
            float ProgressToEnd = 0.02f + 0.98f * (1.0f - OperatingCounter / OperatingTime);

            if (PortalLoadTime > 0 && PortalLoadingTimer < PortalLoadTime)
            {
                // During loading, progress instead rises from 0.02 to 1, so the visuals grow in
                // and then shrink while the portal operates.
                ProgressToEnd = 0.02f + 0.98f * (PortalLoadingTimer / PortalLoadTime);
            }


			if (PortalLight)
			{
				// At progress 1, opacity runs from 0.7 to 1.1 at full size. Near 0, it runs from
				// about 0.1 to 0.2 at half size.
				PortalLight.MinOpacity = 0.1f + 0.6f * ProgressToEnd;
                PortalLight.MaxOpacity = 0.2f + 0.9f * ProgressToEnd;
                PortalLight.transform.localScale = DefaultPortalLightSize * (0.5f + 0.5f * ProgressToEnd);
			}

            if(PortalShadow)
            {
                Color shadCol = PortalShadow.color;
                shadCol.a = DefaultPortalShadowAlpha * (0.2f + 0.8f * ProgressToEnd);
                PortalShadow.color = shadCol;
                PortalShadow.transform.localScale = DefaultPortalShadowSize * (0.4f + 0.6f * ProgressToEnd);
            }


            // Animator i fades in as progress rises past (Count-1-i)/Count, up to an alpha of
            // 0.75. With 3 animators, i=2 covers 0 to 0.33, i=1 covers 0.33 to 0.67, and i=0
            // covers 0.67 to 1, so i=0 is the first to vanish as the portal runs down.
            float startToChange = 1.0f / PortalPhaseComplexAnimators.Count;
            for (int i = 0; i < PortalPhaseComplexAnimators.Count; i++)
            {
                var complexSpriteAnimator = PortalPhaseComplexAnimators[i];
                Color col = complexSpriteAnimator.SpriteRendererToAnimate.color;
                bool WasMoreThanZero = col.a > 0;
                col.a = 0.75f * Mathf.Clamp((ProgressToEnd - (PortalPhaseComplexAnimators.Count - 1 - i) * startToChange) / startToChange, 0, 1);

                // A shrink sound plays when a layer drops from visible to zero alpha, except for
                // the last layer.
                if(WasMoreThanZero && col.a <= 0 && i < PortalPhaseComplexAnimators.Count-1 && ShrinkSounds.Length > 0)
                {
                  ELVONEXSoundManager.Get().SpawnRandomSound(ShrinkSounds, this.transform.position, 0.6f, true, false);
                }
                complexSpriteAnimator.SpriteRendererToAnimate.color = col;
            }
        }

        //check if have to break
        if (decidesOutcome)
        {
            if (OperatingTime > 0 && OperatingCounter >= OperatingTime)
            {
                DestroyPortalItem();
                return;
            }
        }
        //check to play the disapear sound
        if (!WasDisappearSound)
        {
            // Unlike expiry, the sound check runs on every side.
            if (OperatingTime > 0 && OperatingCounter >= OperatingTime - TimeBeforeEndToPlayDisappearSound)
            {
                PlayDisappearSound();
            }
        }

        // Set at the end of the frame, so the first paired update still counts as not yet done.
        if(PairedPortal && ! HandledItem)
        {
            WasFirstUpdateWithPairedPortal = true;
        }
    }

    /// <summary>
    /// The destination comes from destPosition rather than the partner portal, and forceReposition
    /// is passed through as given.
    /// </summary>
    public static void NetTeleportSquad(ELVONEXSquadController squad, Vector3 destPosition, int pairColorID, ELVONEXPortalItemController portal, bool forceReposition)
    {
        Debug.LogError("NetTeleportSquad");
        squad.LastVisitedPortal = portal;
        squad.ResetAllBlockings();
      
        if (!squad)
        {
            Debug.LogError("No squad");
        }
        if (!portal)
        {
            Debug.LogError("No portal" );
        }
        if (!portal.PairedPortal)
        {
            Debug.LogError("No portal.PairedPortal");
        }

        ELVONEXTileController destTileController = ELVONEXWorldController.Get().GetTileControllerAt(destPosition);
        squad.TeleportToTile(destTileController, forceReposition, pairColorID);

    }
    /// <summary>
    /// Sends the squad to the partner's tile. If the new squad lands there, it is marked as having
    /// used this portal, which the partner's eligibility check rejects as its own partner. Landing
    /// elsewhere clears the mark.
    /// </summary>
    public static void TeleportSquad(ELVONEXSquadController squad, ELVONEXPortalItemController portal, int portalColorId)
    {
        squad.LastVisitedPortal = portal;
        squad.ResetAllBlockings();
        if (!squad)
        {
            Debug.LogError("No squad");
        }
        if (!portal)
        {
            Debug.LogError("No portal");
        }
        if (!portal.PairedPortal)
        {
            Debug.LogError("No portal.PairedPortal");
        }


       
        var newSquad = squad.TeleportToTile(portal.PairedPortal.ConnectedTile, !portal.WasFirstUpdateWithPairedPortal, portalColorId);
        if (newSquad)
        {
            if (newSquad.SquadTile == portal.PairedPortal.ConnectedTile)
            {
                newSquad.LastVisitedPortal = portal;
            }
            else
            {
                newSquad.LastVisitedPortal = null;
            }
        }

    }

  

   
    public static void SpawnTeleportEffect(Vector3 destPosition, int currentPairColorID)
    {
        // Settings come from the configured portal prefab, so no portal instance is needed.
        ELVONEXPortalItemController standardPortal = ELVONEXMainConfig.Get().GameplaySettings.PortalPrefab.GetComponent<ELVONEXPortalItemController>();
        if (standardPortal.PortalItemEffect)
        {
     
            GameObject tpEffect = Instantiate(standardPortal.PortalItemEffect, destPosition + standardPortal.EffectSpawnOffset, Quaternion.identity) as GameObject;
            if (tpEffect && currentPairColorID >= 0 && currentPairColorID < standardPortal.PairColors.Count)
            {
                SpriteRenderer sr = tpEffect.GetComponent<SpriteRenderer>();
                if (sr)
                {
                    // The effect color moves 95% of the way toward the pair color, and its alpha
                    // drops to 95% of the original.
                    Color endCol = Color.Lerp(sr.color, standardPortal.PairColors[currentPairColorID].LightColor, 0.95f);
                    endCol.a = sr.color.a * 0.95f;
                    sr.color = endCol;
                   
                }
            }
        }
    }

    void LateUpdate()
    {
        // In a networked game, the portal counts as visible only when its owner is the leading
        // player.
        bool isVisible = true;

        if (ELVONEXNetArmyController.Get())
        {
            if (HelperItem.OwnerPlayer != ELVONEXWorldController.Get().GetLeadingPlayer())
            {
                isVisible = false;
            }
        }
        if( HelperItem)
        {
            this.transform.position = HelperItem.StartPos;
        }
        // An unpaired portal that is not being handled as the portal prefab is destroyed, but only
        // where it is visible.
        if (!PairedPortal)
        {
            if (!HandledItem || HandledItem.ItemPrefab != ELVONEXMainConfig.Get().GameplaySettings.PortalPrefab)
            {
                if (isVisible)
                {
					DestroyPortalItem();
                }
            }
        }
    }

    public void DestroyPortalItem()
    {
        Debug.Log("DestroyPortalItem");
		
        // The disappear sound plays only while a world controller exists.
        if (ELVONEXWorldController.Get())
        {
            PlayDisappearSound();
        }

       
        if (ELVONEXNetArmyController.Get())
        {
            // Networked games remove the item by NetID as well. Destroying the object triggers
            // OnDestroy, which frees the color.
            ELVONEXNetArmyController.Get().DestroyItem(HelperItem.NetID);
        }

        Destroy(gameObject);
    }


    void UpdateVis()
    {
        // The portal effect is shown only while the portal is attached to a tile.
        if (ConnectedTile)
        {
            if (PortalItemEffect)
            {
                PortalItemEffect.SetActive(true);
            }
        }

        else
        {
            if (PortalItemEffect)
            {
                PortalItemEffect.SetActive(false);
            }

        }

        //must always be at the end
        UpdateTextElements();
    }

    void UpdateTextElements()
    {
        // Text meshes are fetched again on every call.
        TextElements = gameObject.GetComponentsInChildren<TextMesh>();
        if (TextElements != null)
        {
            foreach (TextMesh textMesh in TextElements)
            {
                if (textMesh.name.Contains("DebugText"))
                    continue;
                if (OperatingTime > 0)
                {
                    if (textMesh.name.Equals("CountText"))
                    {
                        // CountText shows the remaining seconds rounded up: 10 − 7.3 = 2.7 shows
                        // as 3. Other texts, except DebugText, are cleared. When OperatingTime is
                        // 0 or less, nothing is changed.
                        textMesh.text = (Mathf.CeilToInt(OperatingTime - OperatingCounter)).ToString();
                    }
                    else if (textMesh.name.Equals("TypeText"))
                    {
                        textMesh.text = string.Empty;
                    }
                    else
                    {
                        textMesh.text = string.Empty;
                    }
                }
            }
        }

    }


    /// <summary>
    /// Returns null until Start has attached the portal to a tile.
    /// </summary>
    public ELVONEXTileController GetTile()
    {
        return ConnectedTile;
    }
}
