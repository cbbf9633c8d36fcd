/*
 * Runs a squad's ranged attack. Each call to TickDistantAttacks picks a target among the squads
 * standing on the cells at the configured offsets. It then steps the series and cooldown counters
 * forward on a timer and, on a damage tick, builds a damage record in PerformAttack and hands it
 * to the world controller. UpdateAttackingEffects spawns particle effects and arrows at a paced
 * interval. LateUpdate turns the same counters into the fill value of a reload bar on the squad
 * flag. BeginDuringDistantAttack and FinishDuringDistantAttack flip the shared attacking flag and
 * send the network start and stop messages, so they are meant to be called in pairs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ELVONEXSquadDistantAttacks : MonoBehaviour
{

   /// <summary>
   /// Set through SetThisIsBounceAttack. When true, squad lookups in the target search pass false
   /// to GetSquadAt and no network start or stop messages are sent. PerformAttack may also take its
   /// strength from PreviousDistantAttacks and PreviousOwner instead of this component.
   /// </summary>
   [HideInInspector] public bool ThisIsBounceAttack = false;

    /// <summary>
    /// When it names an enemy squad, TickDistantAttacks targets it directly and turns off automatic
    /// target selection, so the per-entry damage scan does not run for that tick.
    /// </summary>
    public ELVONEXSquadController ForcedTargetSquad; //Squad which every Distant Attack from this squad will attack if set
    /// <summary>
    /// Set by StopForcedAttacking and read inside the cannotAttack test, so the tick after a forced
    /// attack stops does no attacking. It is cleared at the end of every TickDistantAttacks.
    /// </summary>
    private bool AttackingForcedTargetSquadJustFinished = false;
    /// <summary>
    /// Each entry's Offset is a cell offset from the squad's position. When
    /// FlipDistantAttacksForPlayer2 is set and the owner is PLAYER2, the y part is mirrored in
    /// Start and in the target search, so an offset of (0,2) becomes (0,-2).
    /// </summary>
    public ELVONEXSquadDistantAttackEntry[] DistantAttacks = new ELVONEXSquadDistantAttackEntry[] {};

    /// <summary>
    /// Zero means the squad may fire. Once a series is complete it rises by one on each timer
    /// expiry, and when it passes TickCountForDistantAttackCooldown both counters go back to zero.
    /// </summary>
    [HideInInspector] public int TickCounterForDistantAttackCooldown; //TickCounter For Cooldown DistantAttack
    [HideInInspector] public int TickCounterForDistantAttackSeries; //TickCounter For DistantAttack Series (in one squad will attack dozens troops dozens times per tick)
    /// <summary>
    /// Overwritten with CanAttack() at the start of every tick, so the value set in the inspector
    /// only holds until the first tick.
    /// </summary>
    public bool AutoAttack = true;
    /// <summary>
    /// NetID of the forced target, or -1 for none. While it is set and the reference is lost,
    /// TickDistantAttacks looks the squad up again through the net view controller.
    /// </summary>
    private int ForcedTargetSquadID = -1;
    /// <summary>
    /// When true, only the entry cell that holds the chosen target is scanned for damage, and only
    /// its marker is shown. When false, every entry is scanned and all markers stay visible.
    /// </summary>
    public bool DistantAttackOnlyOne = true;
    /// <summary>
    /// Awake divides this by PeopleKillIntervalMult and truncates to an int. With 1 and a
    /// multiplier of 2 the result is 0, which turns off the cooldown and the reload flag.
    /// </summary>
    public int TickCountForDistantAttackCooldown = 1; //Count of move ticks for Cooldown
    public int TickCountForDistantAttackSeries = 2; //Count of move ticks for Series
    /// <summary>
    /// Raised when TimeToNextDistantAttack runs out during a tick and cleared again before that
    /// tick ends. It lets the later steps know that a combat tick is due.
    /// </summary>
    private bool DoTickTimer = false;
    public bool RegenerateTicksDuringIdle = false;
    /// <summary>
    /// One marker per DistantAttacks entry, in the same order, created in Start only when
    /// AttackTargetEffect and OwnerSquad are both set.
    /// </summary>
    private List<GameObject> DistantAttackEffectTargets = new List<GameObject>();
    /// <summary>
    /// Cleared at the end of every tick and set again only while idle regeneration is winding the
    /// counters back. LateUpdate reads it to stop the exhausted colour from showing.
    /// </summary>
    [HideInInspector] public bool IsDuringRegeneration = false;
    /// <summary>
    /// Computed in LateUpdate: true while the cooldown counter is running and the bar is not full.
    /// It is read by the next tick's target priority checks and by NotifySquadBeforePerformAttack.
    /// </summary>
    [HideInInspector] public bool IsExhausted = false;
    /// <summary>
    /// While false, a candidate squad only counts if its average people position lies within half a
    /// cell of the attacked cell. Update clears it on every frame in which no distant attack is
    /// running.
    /// </summary>
    private bool HasTargetForDistantAttack = false;
    /// <summary>
    /// Counts every enemy that passed the target filters during the search and is then capped at
    /// the number of scanned entries. PerformAttack divides strength by it, at least 1, so damage
    /// is split across targets.
    /// </summary>
    private int TotalTargetsCount = 0;
    public ELVONEXSquadController CurrentTargetSquad;
    [HideInInspector] public bool SomeoneUnderAttack = false;
    /// <summary>
    /// Last tick's target. It is compared with CurrentTargetSquad to send a network retarget
    /// message and to turn the people toward a new target once.
    /// </summary>
    private ELVONEXSquadController PrevTargetSquad;
    /// <summary>
    /// Smoothed aim point. Each frame it is lerped toward the target or, with no target, back to
    /// the squad. Target distances are measured from it, so a squad near where the attack was
    /// already aimed wins a close contest.
    /// </summary>
    private Vector3 CurrentTargetSquadPositionForDistantAttack = Vector3.zero;
    /// <summary>
    /// Reset each tick to (0,0,±1). The zero x and y let the facing code at the end of the tick
    /// tell that no target position was set.
    /// </summary>
    private Vector3 CurrentTargetPos = Vector3.zero;
    [HideInInspector] public float TimeToNextDistantAttack = 0f; //Time Left to Next Arrow From Tick 
    [HideInInspector] public float TimeToFirstDistantAttack = 0.1f; //Time Left Over Tick Start For Everyone's Arrow (even with first arrow delay)
    [HideInInspector] public float TimeToFirstDistantAttackEffects = 0f; //Time Left Over Tick Start For Effects
    [HideInInspector] public float DefaultTimeToFirstDistantAttack = 0.1f; //Default Time Left Over Tick Start For Everyone's Arrow
    [HideInInspector] public float DefaultTimeToFirstDistantAttackEffects = 0f; //Time Left Over Tick Start For Effects
    public bool BlockDistantAttackTarget = true;
    public bool AttackTargetsInMove = false;

    [HideInInspector] public float FlagProgressValue = 1f; //To know how much to fill the red Flag
    public float DistantAttackMultiplier = 1f; //DistantAttack Multiplier
    public bool FlipDistantAttacksForPlayer2 = true;
    public bool AttackInMove = false;
    public bool AttackOnlyDuringMove = false;
    /// <summary>
    /// Changed only by BeginDuringDistantAttack and FinishDuringDistantAttack, plus the direct
    /// clear in ClearTargets. LastDuringDistantAttack holds the previous tick's value so that the
    /// falling edge can be detected.
    /// </summary>
    private bool DuringDistantAttack = false;
    private bool LastDuringDistantAttack = false;

    public GameObject AttackTargetEffect; //To Set point to attack with distant attack
    public GameObject DistantAttackSFX;
    public GameObject VisualReloadPrefab;
    [HideInInspector] public GameObject VisualReloadObject;
    [HideInInspector] public bool VisualReloadObjectIsVisible;
    /// <summary>
    /// Particle effects parented to target squads. Start may replace this list with the exact list
    /// object of the squad named by FromSquad, so both components then change the same list.
    /// </summary>
    private List<GameObject> ActiveDistantAttackSFXs = new List<GameObject>();

    /// <summary>
    /// Chosen again every frame in Update from the owner's player, so a squad that changes side
    /// switches its arrow look.
    /// </summary>
    private GameObject BulletPrefab;
    public GameObject BulletPlayer1Prefab;
    public GameObject BulletPlayer2Prefab;
    /// <summary>
    /// Recomputed before each spawn check in UpdateAttackingEffects as shooters times
    /// MaxActiveBulletsPerPerson. Example: 5 active people with 2 per person gives 10.
    /// </summary>
    private int MaxActiveBullets = 1;
    public int MaxActiveBulletsPerPerson = 1;
    public float StartBulletInterval = 0.4f;
    public float DefaultBulletInterval = 0.8f;
    public float SpawnBulletIntervalMult = 1f;
    /// <summary>
    /// Time between arrows, spread over MaxActiveBullets. With SpawnBulletIntervalMult 1 it starts
    /// at StartBulletInterval (0.4). After the first arrow it becomes DefaultBulletInterval (0.8)
    /// until the attack finishes and it is reset.
    /// </summary>
    private float SpawnBulletInterval, SpawnBulletTime = 0;
    [HideInInspector] public bool WasSomeBulletFireNow = false;
    /// <summary>
    /// Frame countdown for WasSomeBulletFireNow. It is set to 2 when an arrow fires and
    /// post-decremented in Update, so the flag stays up for two Updates and is cleared on the
    /// third.
    /// </summary>
    private int WasSomeBulletFireNowTick = 0;
    /// <summary>
    /// Spawned arrow objects still in flight. Destroyed ones are pruned on each tick, and
    /// PerformAttack walks the list from the newest to stick arrows into target people.
    /// </summary>
    [HideInInspector]
    public List<GameObject> ActiveBullets = new List<GameObject>();
    [HideInInspector] public ELVONEXSquadController OwnerSquad;
    [HideInInspector] public float PeopleKillIntervalMult = 1f;
    /// <summary>
    /// Either the squad this component first belonged to or the squad set by
    /// SetPreviousDistantAttacks. PerformAttack and the bounce bullet count read it for bounced
    /// attacks.
    /// </summary>
    private ELVONEXSquadController PreviousOwner = null;
    private ELVONEXSquadDistantAttacks PreviousDistantAttacks = null;
    private ELVONEXSquadDistantAttacks FromSquadDistantAttacks = null;
    /// <summary>
    /// Makes sure the timers and lists are copied from the FromSquad component only once, even if
    /// Start runs again.
    /// </summary>
    private bool wasCopyAttackState = false;

    /// <summary>
    /// Index over People followed by InactivePeople, used to pick the next shooter.
    /// FinishDuringDistantAttack sets it back to -1.
    /// </summary>
    private int ShooterID = -1;

    public float DistantAttackSoundTimeInterval = 0.5f;
    public float DistantAttackSoundTimeVariance = 0.1f;
    public AudioClip[] DistantAttackSounds = {};
    public AudioClip[] ReflectedDistantAttackSounds = {};
    private AudioClip LastDistantAttackSound = null;
    private GameObject DistantAttackSoundObject = null;
    private float DistantAttackSoundTimer = 0f;
    /// <summary>
    /// Recomputed in LateUpdate. The reload bar on the flag is shown only when a cooldown length
    /// above zero exists.
    /// </summary>
    private bool IsVisibleDistantAttackFlag = true;

    /// <summary>
    /// Set by EnterTile and cleared by ExitTile. The tile scans, the spawn-building check and the
    /// watchtower check all read it.
    /// </summary>
    private ELVONEXTileController MyTile;

    public void Awake()
    {
        // Runs before OwnerSquad is looked up below, so it only records an owner that was already
        // assigned on the component when it woke. Update repeats the same check later.
        if( this.PreviousOwner == null && this.OwnerSquad )
        {
            this.PreviousOwner = this.OwnerSquad;
            this.PreviousDistantAttacks = this;
        }

        // From here on OwnerSquad is the controller on this same object, whatever was assigned
        // before.
        this.OwnerSquad = GetComponent<ELVONEXSquadController>();

        this.VisualReloadObject = null;

        // Placeholder far-off aim point. Start replaces it with the squad's own position.
        this.CurrentTargetSquadPositionForDistantAttack = Vector3.one * -666;
        this.HasTargetForDistantAttack = false;

        this.ActiveDistantAttackSFXs.Clear();
        this.ActiveBullets.Clear();

        // The first arrow of a series waits 0.5 s, or only 0.1 s for squads that attack targets on
        // the move.
        this.DefaultTimeToFirstDistantAttack = 0.5f;

        if( this.AttackTargetsInMove )
        {
            this.DefaultTimeToFirstDistantAttack = 0.1f;
        }

        this.DefaultTimeToFirstDistantAttackEffects = 0f;

        // Integer truncation. A series count of 2 with a multiplier of 0.5 becomes 4 ticks, and a
        // count of 3 with a multiplier of 2 becomes 1.
        this.TickCountForDistantAttackCooldown = (int)(this.TickCountForDistantAttackCooldown / this.PeopleKillIntervalMult);
        this.TickCountForDistantAttackSeries = (int)(this.TickCountForDistantAttackSeries / this.PeopleKillIntervalMult);
        if( this.VisualReloadObject )
        {
            this.VisualReloadObject.SetActive( false );
        }
        this.UpdateFlagGraphics( 1f );
        // Only a positive multiplier scales the starting arrow interval. Zero or a negative value
        // leaves the interval unscaled, which also avoids dividing by zero.
        if( this.SpawnBulletIntervalMult > 0f )
        {
            this.SpawnBulletInterval = this.StartBulletInterval / this.SpawnBulletIntervalMult;
        }
        else
        {
            this.SpawnBulletInterval = this.StartBulletInterval;
        }
    }

    /// <summary>
    /// Registers this component in the world controller's list of ranged attackers and starts with
    /// the owner's distant combat state off. OnDisable removes it again.
    /// </summary>
    void OnEnable()
    {
        if( this.OwnerSquad )
        {
            this.OwnerSquad.SetDistantCombat( false );
        }

        ELVONEXWorldController.Get().AllDistantAttackSquads.Add( this );
    }
    /// <summary>
    /// Clears the flags directly rather than through FinishDuringDistantAttack, so no
    /// DistantAttackStop message is sent and ShooterID keeps its value.
    /// </summary>
    public void ClearTargets()
    {
        this.HasTargetForDistantAttack = false;
        this.DuringDistantAttack = false;
        this.CurrentTargetSquad = null;

        if( ELVONEXWorldController.Get() && OwnerSquad )
        {
            OwnerSquad.SetDistantCombat( false );
        }
    }
    void OnDisable()
    {
        // Called before the world list removal, so the owner's distant combat state is cleared
        // while the world controller still exists.
        this.ClearTargets();

        if( ELVONEXWorldController.Get() )
        {
            ELVONEXWorldController.Get().AllDistantAttackSquads.Remove( this );
        }
    }

    // Use this for initialization
    public void Start()
    {


        // Builds one hidden target marker per entry, at the squad position plus the entry offset,
        // as a child of the squad, so the markers move with it. TickDistantAttacks decides which
        // markers are shown.
        if( this.AttackTargetEffect && this.OwnerSquad )
        {
            for( int i = 0; i < this.DistantAttacks.Length; i++ )
            {
                Vector3 pos = gameObject.transform.position;
                Vector3 offsetTile = (Vector3)this.DistantAttacks[i].Offset;
                if( this.FlipDistantAttacksForPlayer2 && this.OwnerSquad.Player == ELVONEX_PLAYER.PLAYER2 )
                {
                    // Mirrors the vertical offset for the second player, in the same way the
                    // target search does, so markers line up with the cells that are actually
                    // attacked.
                    offsetTile.y = -offsetTile.y;
                }
                pos.x += offsetTile.x;
                pos.y += offsetTile.y;


                GameObject marker = Instantiate( this.AttackTargetEffect, pos, transform.rotation ) as GameObject;
                marker.transform.parent = gameObject.transform;
                this.DistantAttackEffectTargets.Add( marker );
                marker.SetActive( false );
            }
        }

        this.HasTargetForDistantAttack = false;
        // Starts the smoothed aim point at the squad itself, replacing the placeholder set in
        // Awake.
        this.CurrentTargetSquadPositionForDistantAttack = this.transform.position;

        // When the owner records a FromSquad, the active distant attack component of that squad
        // becomes the source of the state copied below.
        if( OwnerSquad && OwnerSquad.FromSquad && !FromSquadDistantAttacks )
        {
            FromSquadDistantAttacks = OwnerSquad.FromSquad.GetActiveDistantAttacks();
        }

        if( FromSquadDistantAttacks && !wasCopyAttackState )
        {
            // Copies the timer and both counters, so a new component carries on the same series
            // and cooldown progress instead of starting over.
            this.TimeToNextDistantAttack = FromSquadDistantAttacks.TimeToNextDistantAttack;
            this.TickCounterForDistantAttackCooldown = FromSquadDistantAttacks.TickCounterForDistantAttackCooldown;
            this.TickCounterForDistantAttackSeries = FromSquadDistantAttacks.TickCounterForDistantAttackSeries;

            if( FromSquadDistantAttacks.ActiveDistantAttackSFXs != null && FromSquadDistantAttacks.ActiveDistantAttackSFXs.Count > 0 )
            {
                // Takes over the source's effect list object and strips destroyed entries. The
                // while loop repeats Remove(null) until it returns false.
                ActiveDistantAttackSFXs = FromSquadDistantAttacks.ActiveDistantAttackSFXs;
                while( ActiveDistantAttackSFXs.Remove( null ) ) ;
            }
            if( FromSquadDistantAttacks.ActiveBullets != null && FromSquadDistantAttacks.ActiveBullets.Count > 0 )
            {
                // Takes over the source's in-flight arrow list in the same way, so arrows fired
                // before are still tracked here for sticking and for counting.
                ActiveBullets = FromSquadDistantAttacks.ActiveBullets;
                while( ActiveBullets.Remove( null ) ) ;
            }

            wasCopyAttackState = true;
        }


        if ( this.OwnerSquad )
        {
            // If another distant attack component on the same squad already owns a reload bar, it
            // is shared, so the squad gets only one bar.
            ELVONEXSquadDistantAttacks[] allActiveDistantAttacks = OwnerSquad.GetAllActiveDistantAttacks();
            if( allActiveDistantAttacks != null )
            {
                foreach( ELVONEXSquadDistantAttacks otherAttacks in allActiveDistantAttacks )
                {
                    if (otherAttacks != this && otherAttacks.VisualReloadObject )
                    {
                        this.VisualReloadObject = otherAttacks.VisualReloadObject;
                        break;
                    }
                }
            }
        }
        // A new bar is made only when none is shared, a prefab is set and the map is not a story
        // map.
        if ( !this.VisualReloadObject && this.VisualReloadPrefab && this.OwnerSquad && !ELVONEXWorldController.IsStoryMap )
        {

            this.VisualReloadObject = Instantiate( this.VisualReloadPrefab, this.transform.position, this.transform.rotation ) as GameObject;
            this.VisualReloadObject.transform.parent = gameObject.transform;


            // A 1×1 white texture turned into a sprite with 1 pixel per unit, so the bar image is
            // one unit square. LateUpdate scales it, and OnDestroy destroys both the sprite and
            // the texture.
            Texture2D texture = new Texture2D( 1, 1 );
            texture.SetPixel( 0, 0, new Color( 1f, 1f, 1f, 1f ) );
            texture.Apply();
            Sprite sprite = Sprite.Create( texture, new Rect( 0, 0, texture.width, texture.height ), new Vector2( 0.5f, 0.5f ), 1f );
            SpriteRenderer imageComponent = VisualReloadObject.transform.GetChild( 0 ).GetComponent<SpriteRenderer>();
            imageComponent.sprite = sprite;
        }
        if ( this.VisualReloadObject )
        {
            // The bar starts hidden. LateUpdate shows it only while an attack or a cooldown is
            // running.
            this.VisualReloadObject.SetActive( false );
        }

        if( this.OwnerSquad )
        {
            ELVONEXSquadPersonController firstPerson = null;
            if( this.OwnerSquad.People.Count > 0 )
            {
                firstPerson = this.OwnerSquad.People.First.Value;
            }
            else if( this.OwnerSquad.InactivePeople.Count > 0 )
            {
                firstPerson = this.OwnerSquad.InactivePeople.First.Value;
            }
        }
    }
    void Update()
    {
        if( GetComponent<AudioSource>() )
        {
            // Ties the audio pitch to game speed: pitch = 0.5 + 0.5·timeScale, so timeScale 1
            // gives 1, 2 gives 1.5 and 0 would give 0.5.
            GetComponent<AudioSource>().pitch = 1f * ( 0.5f + Time.timeScale * 0.5f );
        }

        // While paused, nothing below runs, so the aim point and the fire flag stay frozen.
        if( Time.timeScale <= 0f ) { return; }

        if( this.OwnerSquad && this.OwnerSquad.Player == ELVONEX_PLAYER.PLAYER2 )
        {
            this.BulletPrefab = this.BulletPlayer2Prefab;
        }
        else
        {
            this.BulletPrefab = this.BulletPlayer1Prefab;
        }

        // Post-decrement: the counter is compared first and then lowered, so a value of 2 keeps
        // the flag for two frames.
        if( this.WasSomeBulletFireNowTick-- <= 0 )
        {
            this.WasSomeBulletFireNow = false;
        }

        if ( this.PreviousOwner == null && this.OwnerSquad )
        {
            this.PreviousOwner = this.OwnerSquad;
            this.PreviousDistantAttacks = this;
        }

        // Outside an attack, any target lock is dropped each frame, which brings back the
        // half-cell position check in the target search.
        if ( !this.DuringDistantAttack )
        {
            this.HasTargetForDistantAttack = false;
        }

        if ( !HasTargetForDistantAttack )
        {
            // With no target the aim point drifts back toward the squad at a rate of 1.5 per
            // second of frame time.
            CurrentTargetSquadPositionForDistantAttack = Vector3.Lerp( CurrentTargetSquadPositionForDistantAttack, transform.position, Time.deltaTime * 1.5f );
        }
    }
    void LateUpdate()
    {
        if( Time.timeScale <= 0f ) { return; }

        // A squad whose cooldown length is 0 never shows the reload bar on its flag.
        IsVisibleDistantAttackFlag = ( this.TickCountForDistantAttackCooldown > 0 );

        if ( this.VisualReloadObject )
        {
            // Shown only when a cooldown length exists and the squad is attacking or either
            // counter is still running.
            bool visible = (this.TickCountForDistantAttackCooldown > 0 &&
                ( this.DuringDistantAttack || this.TickCounterForDistantAttackCooldown > 0 || TickCounterForDistantAttackSeries > 0 ) );
            if ( this.VisualReloadObject.GetActive() != visible )
            {
                this.VisualReloadObject.SetActive( visible );
            }
        }


        // Starts at zero. It stays zero when the series length is 0, and the branch below then
        // leaves IsExhausted false.
        this.FlagProgressValue = 0;
        if( this.TickCountForDistantAttackSeries > 0 )
        {
            float tickInterval = ELVONEXMainConfig.Get().CombatSettings.CombatTickInterval * this.PeopleKillIntervalMult; //Get Combat Tick Interval From MainConfig
            // Avoids dividing by zero when the configured combat tick interval is 0.
            if( tickInterval == 0 ) { tickInterval = 0.0001f; }

            // Fraction of the current combat tick already used. Example: interval 1 s with 0.25 s
            // left gives 0.75.
            float delta = 1 - this.TimeToNextDistantAttack / tickInterval;

            this.FlagProgressValue = 0;
            if ( this.TickCountForDistantAttackCooldown > 0 )
            {
                // Cooldown fill. With a cooldown counter of 2 out of 4 and delta 0.75, the value
                // is (2 − 1 + 0.75) / 4 = 0.4375.
                this.FlagProgressValue = ( this.TickCounterForDistantAttackCooldown - 1 + delta ) / this.TickCountForDistantAttackCooldown;
            }
            this.IsExhausted = false;

            SpriteRenderer flagImageComponent = null;
			if (this.VisualReloadObject) {
				flagImageComponent = this.VisualReloadObject.transform.GetChild (0).GetComponent<SpriteRenderer> ();
			}
            // When the squad is ready or the cooldown bar is full, the bar shows the series
            // instead and drains as shots are used.
            if( TickCounterForDistantAttackCooldown == 0 || FlagProgressValue >= 1f )
            {
                if( TickCountForDistantAttackSeries > 0 )
                {
                    // Example: series length 2, counter 1 and delta 0.5 give 1 − (0 + 0.5) / 2 =
                    // 0.75.
                    FlagProgressValue = 1 - ( TickCounterForDistantAttackSeries - 1 + delta ) / TickCountForDistantAttackSeries;

                    if( this.IsDuringDistantAttack() && TimeToFirstDistantAttack <= 0 )
                    {
                        // Once the first-shot delay has passed during an attack, the denominator
                        // grows by one. Counter 1 with delta 0.5 then gives 1 − 1.5 / 3 = 0.5.
                        FlagProgressValue = 1 - ( TickCounterForDistantAttackSeries + delta ) / ( TickCountForDistantAttackSeries + 1 );
                    }
                }
                else
                {
                    FlagProgressValue = 0;
                }
                this.IsExhausted = false;
            }
            else
            {
                // Exhausted means the cooldown counter is running and its bar is not yet full.
                this.IsExhausted = true;
            }

            // Idle regeneration counts as not exhausted, so the bar turns green while the counters
            // wind back.
            if( RegenerateTicksDuringIdle && IsDuringRegeneration )
            {
                IsExhausted = false;
            }

            if( flagImageComponent )
            {
                if( IsExhausted )
                {
                    // Orange-red while exhausted and green otherwise. Only the bar child's sprite
                    // is tinted.
                    flagImageComponent.color = new Color( 1f, 0.25f, 0f );
                }
                else
                {
                    flagImageComponent.color = new Color( 0.2f, 1f, 0f );
                }
            }


            // Guards against a NaN fill, for example from an infinite tick interval, before
            // clamping to the 0..1 range.
            if( float.IsNaN( this.FlagProgressValue ) )
            {
                FlagProgressValue = 0f;
            }

            this.FlagProgressValue = Mathf.Clamp( this.FlagProgressValue, 0f, 1f );

            if ( this.VisualReloadObject )
            {
                if ( this.OwnerSquad )
                {
                    // Keeps the bar half a unit to the right of the squad's average people
                    // position.
                    this.VisualReloadObject.transform.position = this.OwnerSquad.AvargePeoplePosition + new Vector3( 0.5f, 0f, 0f );
                }
                // The sprite is one unit tall with a centred pivot. Scaling it by p and setting
                // the centre to (p − 0.9) / 2 keeps the bottom edge fixed at −0.45: p = 1 puts the
                // centre at 0.05, and p = 0 at −0.45.
                this.VisualReloadObject.transform.GetChild( 0 ).transform.localPosition = new Vector3( 0f, ( 0.9f - this.FlagProgressValue ) * -0.5f, 0f );
                this.VisualReloadObject.transform.GetChild( 0 ).transform.localScale = new Vector3( this.VisualReloadObject.transform.GetChild( 0 ).transform.localScale.x, FlagProgressValue, 1f );
            }
        }
        else
        {
            IsExhausted = false;
        }

        // Values below 0.01 snap to zero, so a nearly empty bar is drawn empty.
        if( this.FlagProgressValue < 0.01f ) { this.FlagProgressValue = 0f; }

        this.UpdateFlagGraphics( this.FlagProgressValue );

        // Reflects whether the bar object is still active after UpdateFlagGraphics, which hides it
        // whenever the flag shows the progress instead.
        this.VisualReloadObjectIsVisible = this.VisualReloadObject && this.VisualReloadObject.GetActive();
    }
    /// <summary>
    /// Moves the reload progress onto the squad flag. When the flag shows it, the separate bar
    /// object is hidden, which undoes the activation LateUpdate may have made in the same frame.
    /// </summary>
    private void UpdateFlagGraphics(float progress)
    {
        if( this.OwnerSquad && this.OwnerSquad.SquadFlag && this.VisualReloadObject )
        {
            ELVONEXFlagController flag = this.OwnerSquad.SquadFlag;

            if( flag )
            {
                flag.SetIsProgressBar( this.VisualReloadObject && IsVisibleDistantAttackFlag, false );

                // The second argument is true only while the owner is under blocking and the
                // flag's last value differs from the new progress.
                flag.SetProgressBarPlayer( this.OwnerSquad.Player, this.OwnerSquad.IsUnderBlocking() && !( flag.GetLastValue == progress ) );

                if( this.VisualReloadObject && IsVisibleDistantAttackFlag )
                {
                    flag.SetProgressBarCooldownState( IsExhausted );

                    // Reads MyTile without a null check, so this branch expects EnterTile to have
                    // run. The tile counts as an own spawn building only when the building is a
                    // finished spawn helper and the tile belongs to the owner's player.
                    bool inOwnSpawnBuilding = MyTile.BuildingOnTile && MyTile.BuildingOnTile.HelperSquadSpawn && !MyTile.BuildingOnTile.Incomplete && MyTile.Player == this.OwnerSquad.Player;

                    // Inside its own finished spawn building, a full bar is not pushed to the
                    // flag, so the flag keeps its previous value.
                    if ( progress < 1 || !inOwnSpawnBuilding )
                    {
                        flag.SetProgressBarValue( progress ); //Set progress bar
                    }

                    if ( this.VisualReloadObject.GetActive() )
                    {
                        this.VisualReloadObject.SetActive( false );
                    }
                }
            }
        }
    }
    /// <summary>
    /// Offline, every squad may attack. Online, the master client attacks with every squad except
    /// owned dragons of its own player, and other clients attack only with owned dragons of a
    /// player other than their own.
    /// </summary>
    public bool CanAttack()
    {
        bool canAttack = true;

        if( ELVONEXNetArmyController.Get() )
        {
            bool isOwnedDragon = this.OwnerSquad.ThisIsDragon && OwnerSquad.Player != ELVONEX_PLAYER.NONE;
            if( isOwnedDragon || !PhotonNetwork.isMasterClient )
            {
                // Example: on a non-master client, a neutral squad gives false, and an owned
                // dragon of the other player gives true.
                canAttack = isOwnedDragon && ( ELVONEXNetArmyController.Get().Player != OwnerSquad.Player );
            }
        }

        return canAttack;
    }
    /// <summary>
    /// Main per-tick step. It checks whether attacking is blocked, advances the timer and counters,
    /// searches for a target, does damage on a due tick, starts or stops the attack, winds the
    /// counters back while idle, and sets the facing of the squad's people.
    /// </summary>
    public void TickDistantAttacks()
    {
        if( Time.timeScale <= 0f ) { return; }
        // Components that are disabled or on an inactive object skip the whole tick.
        if( !this.isActiveAndEnabled ) { return; }
        if ( !this.OwnerSquad )
        {
            Debug.LogError( "No OwnerSquad in TickDistantAttacks!" );
            return;
        }
        ELVONEXSquadController ownerSquad = this.OwnerSquad;

        if ( ownerSquad.IsKilled ) { return; }

        // Recomputed on every tick, so a change of network role takes effect at once.
        this.AutoAttack = this.CanAttack();

        bool canThisSquadAttack = true; //Can DistantAttack Squad Attack? This Squad Not Blocked By other Squads

        bool needTimeToNextDistantAttackDecrement = false; //Need To Decrement TimeToNextDistantAttack

        this.SomeoneUnderAttack = false; //Someone Under DistantAttack From This Square

        bool forceUnderBlocking = false; //Force Set Under Blocking

        // The z value only records the facing side. It is 1 for player 1 and −1 for a mirrored
        // PLAYER2, while x and y stay zero until a target sets them.
        this.CurrentTargetPos = new Vector3( 0, 0, ( this.FlipDistantAttacksForPlayer2 && ownerSquad.Player == ELVONEX_PLAYER.PLAYER2 ) ? -1 : 1 ); //Current Target Position

        ELVONEXSquadController SquadToAttack = null;

        bool someoneOnMyTile = false;
        bool someoneDummyOnMyTile = false;
        bool dummiesOnTile = false;

        // Scans the owner's tile. Any squad of another player in SquadsList blocks normal attacks,
        // and dummies are looked for in AllSquadsList.
        if( MyTile )
        {
            for( int i = 0; i < MyTile.SquadsList.Count; i++ )
            {
                if( MyTile.SquadsList[i].Player != ownerSquad.Player ) { someoneOnMyTile = true; break; }
            }

            for( int i = 0; i < MyTile.AllSquadsList.Count; i++ )
            {
                ELVONEXSquadController squadOnTile = MyTile.AllSquadsList[i];
                if( squadOnTile.ThisDummy )
                {
                    if ( squadOnTile.Player != ownerSquad.Player )
                    {
                        someoneDummyOnMyTile = true;
                    }
                    dummiesOnTile = true;
                }
            }
        }
        ELVONEXSquadDragonBoss thisDragon = ownerSquad.ThisDragon;
        // Online, a forced target whose reference was lost is found again from its stored NetID.
        if ( ELVONEXNetArmyController.Get() )
        if( !ForcedTargetSquad && ForcedTargetSquadID >= 0 && ELVONEXNetArmyController.Get().GetNetViewController() )
        {
            ForcedTargetSquad = ELVONEXNetArmyController.Get().GetNetViewController().GetSquadByNetId( ForcedTargetSquadID );
        }

        // A squad never keeps itself as its forced target. Stopping also blocks the next tick
        // through AttackingForcedTargetSquadJustFinished.
        if ( ForcedTargetSquad == ownerSquad ) StopForcedAttacking();

        // An exhausted dragon is dropped as the current target.
        if ( CurrentTargetSquad && CurrentTargetSquad.ThisDragon && CurrentTargetSquad.ThisDragon.IsExhausted )
        {
            CurrentTargetSquad = null;
            Debug.LogError( "Stop CurrentTargetSquad" );
        }
        // Attacking is blocked during melee combat, or with an enemy dummy on the tile (except for
        // an exhausted dragon with dummies there), or right after a forced attack ends, or while
        // the owner's attacks are blocked. It is also blocked for AttackOnlyDuringMove squads with
        // active HP, and for non-dragons with no active HP or with an enemy on their tile. A
        // non-regenerating dragon is blocked when it has no active HP without AttackInMove, or
        // when its DistantAttackSquadsPriority does not exceed the bait priorities in the tested
        // cases.
        bool cannotAttack = ownerSquad.IsDuringCombat || (someoneDummyOnMyTile && ( !thisDragon || !thisDragon.IsExhausted || !dummiesOnTile ) ) || ( AttackingForcedTargetSquadJustFinished || ownerSquad.IsAttackBlocked
            || (AttackOnlyDuringMove && ownerSquad.PeopleHPSumValue > 0) || ( ownerSquad.PeopleHPSumValue <= 0f || someoneOnMyTile ) && !thisDragon || (thisDragon && !thisDragon.IsDuringRegeneration && ( 
            !AttackInMove && ownerSquad.PeopleHPSumValue <= 0f 
            || (someoneOnMyTile && ownerSquad.PeopleHPSumValue > 0 && thisDragon.DistantAttackSquadsPriority <= thisDragon.EatBaitPriority || thisDragon.DistantAttackSquadsPriority <= thisDragon.FollowBaitPriority ) )  ) );

        if( cannotAttack )
        {
            // Both first-shot delays are reset, so when the block lifts the attack waits the full
            // first delay again.
            TimeToFirstDistantAttack = DefaultTimeToFirstDistantAttack;
            TimeToFirstDistantAttackEffects = DefaultTimeToFirstDistantAttackEffects;
            HasTargetForDistantAttack = false;

            forceUnderBlocking = true; //If it's moving, don't DistantAttack. It's waiting
            canThisSquadAttack = false; //Someone Move On This Tile
        }
        else //Can move
        {
            // The forced target path. Damage is split only one way, the target is notified and
            // effects are updated, without any of the search below.
            if ( ForcedTargetSquad && ForcedTargetSquad.Player != ownerSquad.Player )
            {
                TotalTargetsCount = 1;

                canThisSquadAttack = true;
                CurrentTargetSquad = SquadToAttack = ForcedTargetSquad;

                // The forced target is aimed at its average people position rather than at its
                // tile position.
                CurrentTargetPos = this.CurrentTargetSquad.AvargePeoplePosition;

                this.NotifySquadBeforePerformAttack(CurrentTargetSquad);

                UpdateAttackingEffects(CurrentTargetSquad); //Some Effects
                HasTargetForDistantAttack = true;
                this.CurrentTargetSquadPositionForDistantAttack = Vector3.Lerp( this.CurrentTargetSquadPositionForDistantAttack, this.CurrentTargetSquad.AvargePeoplePosition, Time.deltaTime * 1.5f );

                if ( this.CurrentTargetSquad.People.Count > 0 || AttackTargetsInMove )
                {
                    this.SomeoneUnderAttack = true;
                }
            }

            // Automatic search and the per-entry damage scan both run only without a forced
            // target.
            bool autoTargetSelection = this.AutoAttack && ForcedTargetSquad == null;

            // Saved so that the time can be restored if no target is found. While the squad is
            // ready, it then keeps its timer instead of running it down idle.
            float timeToNextDistantAttackToSave = TimeToNextDistantAttack;

            if ( !ownerSquad.IsDuringCombat )
            {
                float timeDeltaMulty = 1f;

                TimeToNextDistantAttack -= Time.deltaTime * timeDeltaMulty;

                // A flying dragon with a target, a path, no active people and no exhaustion runs
                // its timer an extra ten times faster, eleven times in total.
                if( thisDragon && this.CurrentTargetSquad && ownerSquad.MovementPath.Count > 0 
                    && !ownerSquad.IsBlockedByDistantAttack && !ownerSquad.IsDuringCombat && thisDragon.IsDuringFly && ownerSquad.People.Count <= 0 && !IsExhausted )
                {
                    TimeToNextDistantAttack -= Time.deltaTime * 10;
                }

                if ( TimeToNextDistantAttack <= 0 )
                {
                    DoTickTimer = true;

                    // Once the series is complete, each further timer expiry adds one cooldown
                    // step. Example: series 2 and cooldown 1 fire two ticks, then the next expiry
                    // sets cooldown to 1, and the one after sets it to 2, which is above 1, so
                    // everything resets.
                    if ( TickCounterForDistantAttackSeries >= TickCountForDistantAttackSeries )
                    {
                        TickCounterForDistantAttackCooldown++; //Cooldown Tick Counter Execute Every Series of arrows completed

                        if ( TickCounterForDistantAttackCooldown > TickCountForDistantAttackCooldown )
                        {
                            TickCounterForDistantAttackSeries = 0; //Series Tick Counter Reset
                            TickCounterForDistantAttackCooldown = 0; //Cooldown Tick Counter Reset
                            TimeToNextDistantAttack = 0;

                            // After a reset, a squad with a cooldown waits the first-shot delay
                            // again before its next series.
                            if ( TickCountForDistantAttackCooldown > 0 )
                            {
                                TimeToFirstDistantAttack = DefaultTimeToFirstDistantAttack; //Force Wait First Arrow Delay Before Next series of arrows
                                TimeToFirstDistantAttackEffects = DefaultTimeToFirstDistantAttackEffects; //Force Wait First Arrow Delay Before Next series of arrows
                            }


                            DoTickTimer = false;
                        }
                    }
                }
            }


            // Becomes true as soon as any in-range enemy has ProvokeDistantAttacks. The search
            // then restarts and only considers provoking squads.
            bool onlyProvokingSquads = false;

            int index = -1;

            int distantAttacksCount = DistantAttacks.Length;

            if ( autoTargetSelection )
            {
                // Repeated at most twice: once normally, then once more if a provoking squad
                // turned up.
                bool searchTargetAgain = true;
                while ( searchTargetAgain )
                {
                    searchTargetAgain = false;
                    index = -1;
                    int indexPeople = -1;
                    float minDistance = 99999;
                    SquadToAttack = null;

                    ELVONEXSquadController personSquadToAttack = null;

                    // The current target is kept first if it still stands on an entry cell. Its
                    // distance becomes minDistance, so another squad must beat it in the
                    // comparison below to take over.
                    if ( this.CurrentTargetSquad && CurrentTargetSquad != ownerSquad && ( !onlyProvokingSquads || CurrentTargetSquad.ProvokeDistantAttacks ) )
                    {
                        SquadToAttack = this.CurrentTargetSquad;
                        for ( int i = 0; i < distantAttacksCount; i++ )
                        {
                            ELVONEXSquadDistantAttackEntry attack = this.DistantAttacks[i];
                            Vector3 DistantAttackPos = gameObject.transform.position + new Vector3( attack.Offset.x, attack.Offset.y * ( this.FlipDistantAttacksForPlayer2 && ownerSquad.Player == ELVONEX_PLAYER.PLAYER2 ? -1 : 1 ), 0 );
                            List<ELVONEXSquadController> SquadsAt = ELVONEXWorldController.Get().GetSquadAt( DistantAttackPos, this.ThisIsBounceAttack ? false : true );
                            if ( SquadsAt != null )
                            {
                                for ( int j = 0; j < SquadsAt.Count; j++ )
                                {
                                    ELVONEXSquadController squad = SquadsAt[j];
                                    if ( squad == SquadToAttack )
                                    {
                                        index = indexPeople = i;
                                        personSquadToAttack = SquadToAttack = squad;

                                        Vector3 offset = CurrentTargetSquadPositionForDistantAttack - squad.AvargePeoplePosition;
                                        offset.z = 0;
                                        Vector3 direction = offset.normalized;
                                        // Diagonal directions count as shorter. When |dx·dy| of
                                        // the unit direction is at least 0.25 (roughly 15° to
                                        // 75°), the offset is divided by √2. A diagonal neighbour
                                        // at (1,1) then measures 1.0 and ties with an orthogonal
                                        // one.
                                        if( Mathf.Abs( direction.x * direction.y ) >= 0.25f )
                                        {
                                            offset /= Mathf.Sqrt( 2 );
                                        }
                                        float dist = offset.magnitude;

                                        minDistance = dist;
                                        CurrentTargetPos = SquadToAttack.transform.position;
                                        SomeoneUnderAttack = true;
                                    }
                                }
                            }
                        }
                    }

                    ELVONEXSquadController stubVar = null;
                    // Rebuilt on every pass of the search, so only the final pass's count is used.
                    TotalTargetsCount = 0;
                    for( int i = 0; i < distantAttacksCount && !searchTargetAgain; i++ )
                    {
                        ELVONEXSquadDistantAttackEntry attack = this.DistantAttacks[i];

                        Vector3 DistantAttackPos = gameObject.transform.position + new Vector3( attack.Offset.x, attack.Offset.y * ( this.FlipDistantAttacksForPlayer2 && ownerSquad.Player == ELVONEX_PLAYER.PLAYER2 ? -1 : 1 ), 0 );

                        ELVONEXTileController tileController = ELVONEXWorldController.Get().GetTileControllerAt( DistantAttackPos );
                        if ( tileController && tileController.Enterable )
                        {
                            // Each enterable cell in range is flagged through
                            // SubsidenceByDistantAttack on every tick that runs the search.
                            tileController.SubsidenceByDistantAttack = true;
                        }

                        List<ELVONEXSquadController> SquadsAt = ELVONEXWorldController.Get().GetSquadAt(DistantAttackPos, this.ThisIsBounceAttack?false:true);
                        if ( SquadsAt != null )
                        {
                            for( int j = 0; j < SquadsAt.Count; j++ )
                            {
                                ELVONEXSquadController squad = SquadsAt[j];

                                if ( onlyProvokingSquads && !squad.ProvokeDistantAttacks )  continue;


                                // A flying dragon skips squads it already struck during the same
                                // flight. PerformAttack fills KilledSquadsDuringFly.
                                bool notYetStruck = true;
                                ELVONEXSquadDragonBoss dragon = ownerSquad.ThisDragon;
                                if ( dragon && dragon.IsDuringFly )
                                {
                                    foreach( ELVONEXSquadController killedSquad in dragon.KilledSquadsDuringFly )
                                    {
                                        if ( killedSquad == squad )
                                        {
                                            notYetStruck = false;
                                            break;
                                        }
                                    }
                                }

                                if ( !notYetStruck ) continue;

                                // Without a current lock, and for non-dragons, a squad only counts
                                // once its average people position is within ±0.5 of the cell on
                                // both axes. Squads still walking in are ignored.
                                if ( !this.HasTargetForDistantAttack && !ownerSquad.ThisDragon && ( squad.AvargePeoplePosition.x < DistantAttackPos.x - 0.5f || squad.AvargePeoplePosition.x > DistantAttackPos.x + 0.5f ||
                                    squad.AvargePeoplePosition.y < DistantAttackPos.y - 0.5f || squad.AvargePeoplePosition.y > DistantAttackPos.y + 0.5f ) )
                                {
                                    continue;
                                }

                                if ( squad.Player != ownerSquad.Player )
                                {
                                    if ( !ownerSquad.ThisIsDragon || !squad.CanMeleeWithHis )
                                    {
                                        // An enemy counts when it is moving or has inactive people
                                        // while BlockDistantAttackTarget is set, or when it has
                                        // active people, or has inactive people while
                                        // AttackTargetsInMove is set.
                                        if ( (squad.MovementPath.Count > 0 || squad.IsDuringMovement || squad.InactivePeople.Count > 0) && this.BlockDistantAttackTarget
                                            || (squad.People.Count > 0 || AttackTargetsInMove && squad.InactivePeople.Count > 0 ) ) //they move OR someone on squad
                                        {
                                            // Neutral squads are skipped unless they are dragons.
                                            if ( squad.Player != ELVONEX_PLAYER.NONE || squad.ThisDragon )  //enemy
                                            {
                                                // A dragon owner ignores squads whose type is in its
                                                // bait list. AttackInMove squads add further
                                                // conditions on their own movement, blocking and
                                                // shared tile.
                                                if ( !ownerSquad.ThisDragon || !ownerSquad.ThisDragon.BaitSquadType.Contains( squad.SquadType )
                                                    && ( !this.AttackInMove || ( this.AttackInMove && ownerSquad.People.Count > 0 && !ownerSquad.IsUnderBlocking() && ownerSquad.MovementPath.Count > 0 || (ownerSquad.InactivePeople.Count <= 0 || squad.SquadTile == ownerSquad.SquadTile ) ) ) )
                                                {
                                                    Vector3 offset = CurrentTargetSquadPositionForDistantAttack - squad.AvargePeoplePosition;
                                                    offset.z = 0;
                                                    Vector3 direction = offset.normalized;
                                                    if( Mathf.Abs( direction.x * direction.y ) >= 0.25f )
                                                    {
                                                        offset /= Mathf.Sqrt( 2 );
                                                    }
                                                    float dist = offset.magnitude;
                                                    // The difference is rounded to 0.1, so near ties
                                                    // count as equal. Example: minDistance 1.0 against
                                                    // dist 0.96 gives round(0.4) / 10 = 0, and active HP
                                                    // then decides.
                                                    float closerBy = Mathf.Round( ( minDistance - dist ) * 10f ) / 10f;

                                                    // With a lock, a squad wins if it is closer by 0.1
                                                    // or more and its rounded-up active HP is not lower,
                                                    // or if it is at an equal distance with strictly
                                                    // more HP. Without a lock, the first candidate wins,
                                                    // or one with more HP, or any squad when the current
                                                    // choice can melee, or one with more total HP when
                                                    // targets on the move count.
                                                    if ( (HasTargetForDistantAttack && ( closerBy > 0f && ( !SquadToAttack || Mathf.CeilToInt( squad.PeopleHPSumValue ) >= Mathf.CeilToInt( SquadToAttack.PeopleHPSumValue ) ) || ( closerBy == 0f && ( SquadToAttack == null || Mathf.CeilToInt( squad.PeopleHPSumValue ) > Mathf.CeilToInt( SquadToAttack.PeopleHPSumValue ) )  ) ) )
                                                        || (!HasTargetForDistantAttack && ( SquadToAttack == null || Mathf.CeilToInt( squad.PeopleHPSumValue ) > Mathf.CeilToInt( SquadToAttack.PeopleHPSumValue ) || SquadToAttack.CanMeleeWithHis 
                                                        || ( AttackTargetsInMove && squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue > SquadToAttack.PeopleHPSumValue + SquadToAttack.InactivePeopleHPSumValue ) )) )
                                                    {
                                                        // A winning squad can still lose its priority: an
                                                        // exhausted dragon, or a melee-capable squad while
                                                        // the own tile holds resources. The same happens to
                                                        // a melee-capable non-dragon while this squad
                                                        // regenerates, is exhausted or is in mid-series, and
                                                        // to a dummy spawned under half a second ago.
                                                        bool isPriorityTargetDistantAttack = true;
                                                        if( squad.ThisIsDragon && squad.ThisDragon.IsExhausted )
                                                        {
                                                            isPriorityTargetDistantAttack = false;
                                                        }
                                                        else if( squad.CanMeleeWithHis && ownerSquad.SquadTile && ownerSquad.SquadTile.ResourceOnTile && ownerSquad.SquadTile.ResourceOnTile.Quantity > 0 )
                                                        {
                                                            isPriorityTargetDistantAttack = false;
                                                        }
                                                        else if( !squad.ThisIsDragon && squad.CanMeleeWithHis && !squad.ThisDummy )
                                                        {
                                                            
                                                            if( IsDuringRegeneration || IsExhausted || TickCounterForDistantAttackSeries > 0 )
                                                            {
                                                                isPriorityTargetDistantAttack = false;
                                                            }
                                                        }
                                                        else if ( squad.ThisDummy && squad.ThisDummy.HelperItem && squad.ThisDummy.HelperItem.UnscaledTimeSinceSpawn < 0.5f )
                                                        {
                                                            isPriorityTargetDistantAttack = false;
                                                        }

                                                        if( isPriorityTargetDistantAttack )
                                                        {
                                                            // Squads with active people are remembered on their
                                                            // own, so they win the final choice over squads with
                                                            // only inactive people.
                                                            if ( squad.People.Count > 0 )
                                                            {
                                                                indexPeople = i;
                                                                personSquadToAttack = squad;
                                                            }
                                                            index = i;
                                                            SquadToAttack = squad;
                                                            minDistance = dist;
                                                            CurrentTargetPos = SquadToAttack.transform.position;
                                                            SomeoneUnderAttack = true;
                                                        }
                                                    }

                                                    // Counted for every enemy that passed the filters,
                                                    // whether or not it was chosen.
                                                    TotalTargetsCount++;
                                                }

                                                // The break ends the loop over squads, and the outer
                                                // loop's condition ends the scan over entries, so
                                                // the search restarts at once with only provoking
                                                // squads.
                                                if (!onlyProvokingSquads && squad.ProvokeDistantAttacks )
                                                {
                                                    onlyProvokingSquads = true;
                                                    searchTargetAgain = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }     
                    }

                    // A candidate with active people replaces the general pick, together with its
                    // entry index.
                    if( indexPeople >= 0 && personSquadToAttack )
                    {
                        index = indexPeople;
                        SquadToAttack = personSquadToAttack;
                    }
                }
            }

            // When either side has just reached its tile and both fire at stationary targets,
            // their first-shot delays and next-tick timers are averaged and shared. Example: 0.5 s
            // and 0.1 s both become 0.3 s.
            if ( SomeoneUnderAttack && SquadToAttack && !AttackTargetsInMove )
            {
                ELVONEXSquadDistantAttacks enemyDistantAttacks = SquadToAttack.GetActiveDistantAttacks();
                if( enemyDistantAttacks )
                {
                    if( ownerSquad.IsJustReachTile || SquadToAttack.IsJustReachTile )
                    {
                        if( !enemyDistantAttacks.AttackTargetsInMove )
                        {
                            this.TimeToFirstDistantAttack = enemyDistantAttacks.TimeToFirstDistantAttack = ( this.TimeToFirstDistantAttack + enemyDistantAttacks.TimeToFirstDistantAttack ) * 0.5f;
                            this.TimeToNextDistantAttack = enemyDistantAttacks.TimeToNextDistantAttack = ( this.TimeToNextDistantAttack + enemyDistantAttacks.TimeToNextDistantAttack ) * 0.5f;
                        }
                    }
                }
            }

            // The first-shot and effect delays count down only while some target is under attack.
            if ( SomeoneUnderAttack )
            {
                float timeToDecrement = 1f;

                this.TimeToFirstDistantAttack -= Time.deltaTime * timeToDecrement;
                this.TimeToFirstDistantAttackEffects -= Time.deltaTime * timeToDecrement;
            }

            // With no target, the delays are reset, and the saved timer is restored unless the
            // squad is partway through a cooldown.
            if ( !SquadToAttack )
            {
                TimeToFirstDistantAttack = DefaultTimeToFirstDistantAttack;
                TimeToFirstDistantAttackEffects = DefaultTimeToFirstDistantAttackEffects;
                if ( TickCounterForDistantAttackCooldown == 0 || TickCounterForDistantAttackCooldown > TickCountForDistantAttackCooldown )
                {
                    TimeToNextDistantAttack = timeToNextDistantAttackToSave;
                }
            }
            else if ( DoTickTimer && SquadToAttack && TimeToFirstDistantAttack <= 0f )
            {
                TimeToNextDistantAttack += ELVONEXMainConfig.Get().CombatSettings.CombatTickInterval * this.PeopleKillIntervalMult; //If zero left, optane CombatTickInterval From MainConfig
                TickCounterForDistantAttackSeries++;

                if( TickCounterForDistantAttackSeries < TickCountForDistantAttackSeries )
                {
                    // As long as the series still has shots left, the cooldown counter is held at
                    // zero.
                    TickCounterForDistantAttackCooldown = 0;
                }

                if ( TickCounterForDistantAttackSeries <= TickCountForDistantAttackSeries )
                {
                    needTimeToNextDistantAttackDecrement = true; //Decrement Tick if in tick count
                }
            }


            // If the tick was due but the branch above did not add a new interval, it is added
            // here once. Example: interval 1 s with −0.02 s left that already became 0.98 s is
            // left alone.
            if ( DoTickTimer )
            {
                if ( TimeToNextDistantAttack <= 0 )
                {
                    TimeToNextDistantAttack += ELVONEXMainConfig.Get().CombatSettings.CombatTickInterval * this.PeopleKillIntervalMult;
                }

                DoTickTimer = false;
            }

            if( SomeoneUnderAttack )
            {
                for( int i = 0; i < DistantAttackEffectTargets.Count; i++ )
                {
                    GameObject marker = DistantAttackEffectTargets[i];
                    if ( marker )
                    {
                        // In single-entry mode a marker is shown only when its position exactly
                        // equals the target's tile position. Otherwise every marker is shown.
                        bool markerActive = !DistantAttackOnlyOne || ( SquadToAttack && marker.transform.position == SquadToAttack.transform.position );
                        if ( marker.GetActive() != markerActive )
                        {
                            marker.SetActive( markerActive );
                        }
                    }
                }

                if ( SquadToAttack )
                {
                    CurrentTargetSquadPositionForDistantAttack = Vector3.Lerp( this.CurrentTargetSquadPositionForDistantAttack, SquadToAttack.AvargePeoplePosition, Time.deltaTime * 1.5f );
                }

                HasTargetForDistantAttack = true;
            }
            else
            {
                // With nothing under attack, all markers are shown. The block after the search
                // hides them again when attacking is blocked or the squad has no active people.
                for( int i = 0; i < DistantAttackEffectTargets.Count; i++ )
                {
                    GameObject marker = DistantAttackEffectTargets[i];
                    if ( marker && !marker.GetActive() )
                    {
                        marker.SetActive( true );
                    }
                }
            }


            if( autoTargetSelection )
            {
                // In single-entry mode the scan needs the index of a found target. Otherwise every
                // entry is scanned.
                if ( !DistantAttackOnlyOne || ( SomeoneUnderAttack && index >= 0 ) ) //DistantAttack Only Squad DistantAttack Entry From Cell
                {
                    if ( DistantAttacks.Length > 0 )
                    {
                        if( !thisDragon || !thisDragon.IsExhausted )
                        {
                            // Single-entry mode scans only the target's entry. The clamps below
                            // keep the range inside the array even when index is −1.
                            int startIndex = DistantAttackOnlyOne ? index : 0;
                            int endIndex = DistantAttackOnlyOne ? index + 1 : distantAttacksCount;

                            if( startIndex < 0 ) { startIndex = 0; }
                            if( endIndex > DistantAttacks.Length ) { endIndex = DistantAttacks.Length; }

                            int scanDiff = endIndex - startIndex;


                            // Caps the split so that a scan of one entry deals full strength.
                            // Example: three candidates in the search but one scanned entry gives
                            // TotalTargetsCount 1.
                            this.TotalTargetsCount = Mathf.Min( this.TotalTargetsCount, scanDiff );

                            for ( int i = startIndex; i < endIndex; i++ )
                            {
                                ELVONEXSquadDistantAttackEntry attack = this.DistantAttacks[i];
                                Vector3 DistantAttackPos = gameObject.transform.position + new Vector3( attack.Offset.x, attack.Offset.y * ( FlipDistantAttacksForPlayer2 && OwnerSquad.Player == ELVONEX_PLAYER.PLAYER2 ? -1 : 1 ), 0 );
                                List<ELVONEXSquadController> SquadsAt = ELVONEXWorldController.Get().GetSquadAt( DistantAttackPos );
                                if ( SquadsAt != null )
                                {
                                    for ( int j = 0; j < SquadsAt.Count; j++ )
                                    {
                                        ELVONEXSquadController squad = SquadsAt[j];
                                        if ( squad == null || ( onlyProvokingSquads && !squad.ProvokeDistantAttacks ) )
                                        {
                                            continue;
                                        }

                                        // The same half-cell check as in the search applies while
                                        // no lock is held.
                                        if ( HasTargetForDistantAttack == false && !ownerSquad.ThisDragon && ( squad.AvargePeoplePosition.x < DistantAttackPos.x - 0.5f || squad.AvargePeoplePosition.x > DistantAttackPos.x + 0.5f ||
                                            squad.AvargePeoplePosition.y < DistantAttackPos.y - 0.5f || squad.AvargePeoplePosition.y > DistantAttackPos.y + 0.5f ) )
                                        {
                                            continue;
                                        }

                                        if ( squad.Player != ownerSquad.Player )
                                        {
                                            if ( squad.Player != ELVONEX_PLAYER.NONE || squad.ThisDragon )  //enemy
                                            {
                                                // Bait types are tested as a substring of
                                                // BaitSquadType, and an empty bait string skips the
                                                // test.
                                                if ( !ownerSquad.ThisDragon || ownerSquad.ThisDragon.BaitSquadType == string.Empty || !(ownerSquad.ThisDragon.BaitSquadType.Contains( squad.SquadType ) ) )
                                                {
                                                    // Every enemy in the scanned cells is notified, even
                                                    // when the squad is exhausted and will not retarget.
                                                    NotifySquadBeforePerformAttack(squad);

                                                    // Only a damage tick or a squad that is not
                                                    // exhausted updates the target and effects.
                                                    if ( needTimeToNextDistantAttackDecrement || !this.IsExhausted )
                                                    {
                                                        CurrentTargetPos = squad.AvargePeoplePosition;
                                                        CurrentTargetSquad = SquadToAttack = squad;

                                                        UpdateAttackingEffects( squad );

                                                        SomeoneUnderAttack = true;

                                                        if( squad.People.Count > 0 || AttackTargetsInMove)
                                                        {
                                                            // Damage lands only on a damage tick outside melee
                                                            // combat. The two conditions are nested ifs.
                                                            if ( needTimeToNextDistantAttackDecrement ) //If  DistantAttack Then Damage
                                                            if ( !ownerSquad.IsDuringCombat )
                                                            {
                                                                this.PerformAttack( squad );
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // A dragon with no current target still refreshes its effects, which removes those no
        // longer on CurrentTargetSquad.
        if( !SomeoneUnderAttack && thisDragon )
        {
            UpdateSFXs(CurrentTargetSquad);
        }

        // Markers are hidden while attacking is blocked or the squad has no active people.
        if( forceUnderBlocking || ownerSquad.People.Count <= 0 )
        {
            for( int i = 0; i < DistantAttackEffectTargets.Count; i++ )
            {
                GameObject marker = DistantAttackEffectTargets[i];
                if ( marker && marker.GetActive() )
                {
                    marker.SetActive( false );
                }
            }
        }

        // The attack runs only when allowed, with a target, outside cooldown and outside melee
        // combat. Sound plays only while arrows are in flight.
        if ( canThisSquadAttack && SomeoneUnderAttack && TickCounterForDistantAttackCooldown == 0 && !ownerSquad.IsDuringCombat )
        {
            if (ActiveBullets.Count > 0)
            {
                TickDistantAttackSound();
            }

            // Begin is called once. After that, a changed target sends only a network retarget
            // message, and only from the side allowed to attack.
            if ( !this.DuringDistantAttack )
            {
                Debug.Log( ownerSquad + " Start Attack " + CurrentTargetSquad );

                if ( CurrentTargetSquad )
                {
                    BeginDuringDistantAttack(CurrentTargetSquad);
                }
                else
                {
                    BeginDuringDistantAttack(SquadToAttack);
                }
            }
            else if( this.PrevTargetSquad != this.CurrentTargetSquad && this.CurrentTargetSquad && ELVONEXNetArmyController.Get() && !ThisIsBounceAttack && this.CanAttack() )
            {
                ELVONEXNetArmyController.Get().DistantAttackStart( ownerSquad, this.CurrentTargetSquad );
            }
        }
        else
        {
            // Any tick that does not attack fades the looping shot sound.
            this.FinishDistantAttackSound();

            if ( this.DuringDistantAttack )
            {

                // Here this fails only when melee combat alone stopped the attack. In that case
                // DuringDistantAttack is kept.
                if ( !canThisSquadAttack || !SomeoneUnderAttack || TickCounterForDistantAttackCooldown != 0 )
                {
                    Debug.Log( ownerSquad + " Stop Attack " + CurrentTargetSquad );

                    UnityEngine.Profiling.Profiler.BeginSample( "FinishDuringDistantAttack" );
                    // Offline or on the master client, an exhausted dragon stopping its attack on
                    // a target that is idle has that target's HP rounded. This happens only when
                    // no other attacker is still attacking it and RoundHP() returns true.
                    if ( !ELVONEXNetArmyController.Get() || PhotonNetwork.isMasterClient )
                    {
                        if ( thisDragon && thisDragon.IsExhausted && CurrentTargetSquad && !CurrentTargetSquad.IsDuringCombat && !CurrentTargetSquad.IsDuringMovement )
                        {
                            int anotherAttacksCount = 0;
                            foreach( ELVONEXSquadDistantAttacks anotherAttack in CurrentTargetSquad.AttackingDistantAttackSquads )
                            {
                                if( anotherAttack )
                                {
                                    if( anotherAttack == this ) continue;
                                    if( anotherAttack.CurrentTargetSquad == CurrentTargetSquad && anotherAttack.DuringDistantAttack )
                                    {
                                        anotherAttacksCount++;
                                        break;
                                    }
                                }
                            }

                            if( anotherAttacksCount <= 0 && CurrentTargetSquad.RoundHP() && ELVONEXNetArmyController.Get() )
                            {
                                ELVONEXNetArmyController.Get().RoundSquadHP( CurrentTargetSquad );
                            }
                        }
                    }

                    FinishDuringDistantAttack();
                    UnityEngine.Profiling.Profiler.EndSample();
                    // Resets the delays and arrow pacing, so the next attack starts with the
                    // first-shot delay and the starting arrow interval.
                    TimeToFirstDistantAttack = DefaultTimeToFirstDistantAttack;
                    TimeToFirstDistantAttackEffects = DefaultTimeToFirstDistantAttackEffects;
                    SpawnBulletTime = 0f;
                    if( SpawnBulletIntervalMult > 0f )
                    {
                        SpawnBulletInterval = StartBulletInterval / SpawnBulletIntervalMult;
                    }
                    else
                    {
                        SpawnBulletInterval = StartBulletInterval;
                    }
                }
            }
            

            // Effects are removed unless the owner is a flying dragon whose attack has a target
            // and is not in melee. Dragons destroy them at once, and other squads after 0.25 s.
            if( ( !thisDragon || !thisDragon.DistantAttack || !thisDragon.DistantAttack.CurrentTargetSquad || !thisDragon.IsDuringFly || ownerSquad.IsDuringCombat ) )
            {
                for( int i = 0; i < ActiveDistantAttackSFXs.Count; i++ )
                {
                    GameObject particle = ActiveDistantAttackSFXs[i];
                    if( particle )
                    {
                        if ( thisDragon ) Destroy( particle );
                        else Destroy( particle, 0.25f );
                    }
                }
            }

            // Only non-dragons drop the list here. A dragon's destroyed entries are pruned on
            // later ticks.
            if ( !thisDragon )
            {
                ActiveDistantAttackSFXs.Clear();
            }
        }


        // On the falling edge of the attacking flag, the owner's distant combat state is turned
        // off once.
        if( LastDuringDistantAttack != DuringDistantAttack )
        {
            if ( !DuringDistantAttack )
            {
                OwnerSquad.SetDistantCombat( false );
            }

            LastDuringDistantAttack = DuringDistantAttack;
        }


        while( ActiveDistantAttackSFXs.Remove( null ) ) ;
        // Destroyed arrows are pruned from the back, so RemoveAt does not shift indexes that have
        // not been checked yet.
        for( int i = ActiveBullets.Count - 1; i >= 0; i-- )
        {
            if ( !ActiveBullets[i] )
            {
                ActiveBullets.RemoveAt( i );
            }
        }


        // Recomputed below on every tick, so regeneration has to be earned again each time.
        this.IsDuringRegeneration = false;

        bool duringOwnMorph = ownerSquad.SquadTile.DuringMorph && ownerSquad.SquadTile.LastMorphingSquad == ownerSquad;

        // Idle means no target and no attack, or a target that can melee and is neither a dragon
        // nor a dummy. Such targets do not stop regeneration.
        bool idle = !SomeoneUnderAttack && !DuringDistantAttack || ( CurrentTargetSquad && CurrentTargetSquad.CanMeleeWithHis && !CurrentTargetSquad.ThisIsDragon && !CurrentTargetSquad.ThisDummy );

        bool regenerationBlocked = ownerSquad.IsDuringCombat || ( ownerSquad.ThisIsDragon && ownerSquad.ThisDragon.IsExhausted && dummiesOnTile );

        if( idle && !regenerationBlocked )
        {
            if( !this.OwnerSquad.IsDuringMovement || duringOwnMorph )
            {
                // Idle squads with active HP wind the series counter back one step per combat
                // interval, and the cooldown counter too once series reaches zero. Neither goes
                // below 0. Example with a 1 s interval: series 2 becomes 1 after 1 s, then 0 and
                // cooldown −1 after 2 s.
                if ( this.OwnerSquad.PeopleHPSumValue > 0 && RegenerateTicksDuringIdle && TickCounterForDistantAttackCooldown <= 0 && TickCounterForDistantAttackSeries > 0  )
                {
                    IsDuringRegeneration = true;
                    TimeToNextDistantAttack += Time.deltaTime;
                    if( TimeToNextDistantAttack >= ELVONEXMainConfig.Get().CombatSettings.CombatTickInterval * PeopleKillIntervalMult )
                    {
                        TimeToNextDistantAttack -= ELVONEXMainConfig.Get().CombatSettings.CombatTickInterval * PeopleKillIntervalMult;
                        TickCounterForDistantAttackSeries--;
                        if( TickCounterForDistantAttackSeries <= 0 )
                        {
                            TickCounterForDistantAttackSeries = 0;
                            TickCounterForDistantAttackCooldown--;
                            if( TickCounterForDistantAttackCooldown <= 0 )
                            {
                                TickCounterForDistantAttackCooldown = 0;
                            }
                        } 
                    }
                }
            }
        }


        // People aim at the target only when the squad can attack, has a target and is neither
        // fighting in melee nor moving.
        bool hasTarget = canThisSquadAttack && SomeoneUnderAttack && !OwnerSquad.IsDuringCombat && !OwnerSquad.IsDuringMovement;
        Vector3 targetDir = Vector3.zero;

        if ( hasTarget )
        {
            targetDir = CurrentTargetPos - OwnerSquad.AvargePeoplePosition;
        }


        // Regenerating, exhausted or cooling down, while standing still and out of melee.
        bool inRegeneration = ( IsDuringRegeneration || IsExhausted || TickCounterForDistantAttackCooldown > 0 ) && !OwnerSquad.IsDuringCombat && !OwnerSquad.IsDuringMovement;


        bool lookAtTarget = false;
        // The facing is rounded to whole cells. A target 3.4 across and −1.6 down gives (3,−2).
        if ( inRegeneration && SquadToAttack )
        {
            lookAtTarget = true;
            OwnerSquad.LookAtDir.x = Mathf.RoundToInt(SquadToAttack.transform.position.x - OwnerSquad.transform.position.x);
			OwnerSquad.LookAtDir.y = Mathf.RoundToInt(SquadToAttack.transform.position.y - OwnerSquad.transform.position.y);
        }
        else if ( CurrentTargetSquad && CurrentTargetSquad != PrevTargetSquad )
        {
            lookAtTarget = hasTarget;
            OwnerSquad.LookAtDir.x = Mathf.RoundToInt(CurrentTargetSquad.transform.position.x - OwnerSquad.transform.position.x);
			OwnerSquad.LookAtDir.y = Mathf.RoundToInt(CurrentTargetSquad.transform.position.y - OwnerSquad.transform.position.y);
        }
        else if( !CurrentTargetSquad && ( CurrentTargetPos.x != 0 || CurrentTargetPos.y != 0 ) )
        {
            lookAtTarget = hasTarget;
            OwnerSquad.LookAtDir.x = Mathf.RoundToInt(CurrentTargetPos.x - OwnerSquad.transform.position.x);
			OwnerSquad.LookAtDir.y = Mathf.RoundToInt(CurrentTargetPos.y - OwnerSquad.transform.position.y);
        }
        else if( !CurrentTargetSquad && !hasTarget && !inRegeneration )
        {
            lookAtTarget = false;
        }

        // Updated on every tick for each active person. TickToResetTarget is cleared each time.
        foreach( ELVONEXSquadPersonController person in OwnerSquad.People )
        {
            if( !person ) continue;
            person.InRegeneration = inRegeneration;
            person.HasTarget = hasTarget;
            person.TickToResetTarget = 0;
            if ( hasTarget )
            {
                person.SetDir( targetDir );
            }
            if ( lookAtTarget )
            {
                person.SetLookAtDir( false, OwnerSquad.LookAtDir.x, OwnerSquad.LookAtDir.y, lookAtTarget );
            }
            else if ( this.DuringDistantAttack )
            {
                person.SetLookAtDir( false, OwnerSquad.LookAtDir.x, OwnerSquad.LookAtDir.y, true );
            }
            else
            {
                person.SetLookAtDir( false, 0, 0, false );
            }
        }

        // Cleared at the end, so the block after StopForcedAttacking covers exactly one tick.
        this.AttackingForcedTargetSquadJustFinished = false;

        this.PrevTargetSquad = this.CurrentTargetSquad;
    }

    /// <summary>
    /// Tells the target it is blocked, when this squad is ready and blocks targets, and that it is
    /// under attack, when it has people or moving targets count. A bouncing owner does not block
    /// the squad whose attack it returns.
    /// </summary>
    private void NotifySquadBeforePerformAttack(ELVONEXSquadController squad)
    {
        bool someone = false;

        if (TickCounterForDistantAttackCooldown == 0 && this.BlockDistantAttackTarget)
        {
            if ( this.OwnerSquad.CanBounceDistantAttacks && this.PreviousOwner == squad )
            {

            }
            else if (squad.NotifyUnderBlockingDistantAttack(this))
            {
                someone = true;
            }
        }

        if( squad.People.Count > 0 || AttackTargetsInMove )
        {
            // The active-attack notice is skipped while exhausted, but the plain under-attack
            // notice is still sent.
            if ( !this.IsExhausted )
            {
                squad.NotifyUnderActiveDistantAttack();
            }

            if ( squad.NotifyUnderDistantAttack( this ) )
            {
                someone = true;
            }
        }
    }

    /// <summary>
    /// Builds one damage record for the given squad and registers it with the world controller. It
    /// also sticks in-flight arrows into target people and records the final strike squad.
    /// </summary>
    private void PerformAttack( ELVONEXSquadController squad )
    {
        ELVONEXSquadDistantAttacks fromDistantAttacks = this;
        ELVONEXSquadController fromSquad = this.OwnerSquad;

        // A bounced attack takes its multiplier, boosts and people HP from the original attacker.
        if ( this.OwnerSquad.CanBounceDistantAttacks && this.ThisIsBounceAttack && this.PreviousDistantAttacks && this.PreviousOwner )
        {
            fromDistantAttacks = this.PreviousDistantAttacks;
            fromSquad = this.PreviousOwner;
        }

        float updatedAttackMult = fromDistantAttacks.DistantAttackMultiplier;

        // The attacker's multiplier update and the reset further down bracket the boost values
        // read in between.
        fromSquad.UpdateAttackMultiplier();

        float distantAttackBoostByBuilding = 1f;
        if( fromSquad.SquadTile.BuildingOnTile )
        {
            ELVONEXBoostBuilding boostBuilding = fromSquad.SquadTile.BuildingOnTile.HelperBoostBuilding;
            if( boostBuilding )
            {
                distantAttackBoostByBuilding = boostBuilding.GetAttackMultBoost( fromSquad );
            }
        }

        float upgradeDistantAttackMult = fromSquad.GetUpgradeData().DistantAttackForceMultiplier;

        float killCount = 0;
        float killForce = 0;

        float targetsCount = Mathf.Max( fromDistantAttacks.TotalTargetsCount, 1 );
        // Strength is the product of all multipliers divided by the target count. Example: all at
        // 1 with 2 targets gives 0.5 per target.
        float myStrength = updatedAttackMult * distantAttackBoostByBuilding * fromSquad.AttackMultByBoozeItem * fromSquad.AttackBoostMultByNeighbors * upgradeDistantAttackMult / targetsCount;
        if( float.IsInfinity( myStrength ) || float.IsNaN( myStrength ) )
        {
            Debug.LogError( "myStrength " + myStrength );
        }
        float updateStrength = myStrength;

        // Positive defense divides strength, so defense 2 turns 0.5 into 0.25. Negative defense
        // gives no kills at all.
        if( squad.MyDefenseAgainstDistantAttack > 0 )
        {
            updateStrength /= squad.MyDefenseAgainstDistantAttack;
        }

        if( squad.MyDefenseAgainstDistantAttack < 0 )
        {
            killCount = 0;
        }
        else
        {
            if( this.AttackOnlyDuringMove || AttackInMove )
            {
                // Squads that attack while moving also count their inactive people's HP.
                killCount = ( fromSquad.PeopleHPSumValue + fromSquad.InactivePeopleHPSumValue ) * updateStrength;
            }
            else
            {
                killCount = fromSquad.PeopleHPSumValue * updateStrength;
            }

            bool hasDamage = killCount > 0;
            if( killCount > 0 )
            {
                // Any positive hit is raised to at least MinimumKillCountPerSquad plus a quarter
                // of itself. Example: 2.5 with a minimum of 1 gives max(2.5, 1.625) = 2.5.
                killCount = Mathf.Max( killCount, ELVONEXMainConfig.Get().GameplaySettings.MinimumKillCountPerSquad + killCount * 0.25f );
            }
            // Scaled by the tick multiplier and rounded to hundredths. A hit that rounds to zero
            // becomes 0.01, so it still counts.
            killCount = Mathf.Round( killCount * PeopleKillIntervalMult * 100 ) / 100; //Damage = HP * Multiplier
            if( killCount <= 0 && hasDamage )
            {
                killCount = 0.01f;
            }

            // The force keeps the uncapped value, while killCount below is capped at what the
            // target has.
            killForce = killCount;


            if( !squad.ThisDummy )
            {

                float maxPeopleToKill = squad.PeopleHPSumValue;
                if( this.AttackTargetsInMove )
                {
                    maxPeopleToKill = squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue;
                }

                killCount = Mathf.Min( killCount, maxPeopleToKill );

                // When a single-entry attack would wipe out the target, the lock is dropped and
                // the aim point starts to drift home.
                if( this.DistantAttackOnlyOne && killCount >= maxPeopleToKill )
                {
                    this.HasTargetForDistantAttack = false;
                    this.CurrentTargetSquadPositionForDistantAttack = Vector3.Lerp( this.CurrentTargetSquadPositionForDistantAttack, this.transform.position, Time.deltaTime * 1.5f );
                }
            }
        }

        if( float.IsInfinity( killCount ) || float.IsNaN( killCount ) )
        {
            Debug.LogError( "killCount " + killCount );
        }

        if( float.IsInfinity( killForce ) || float.IsNaN( killForce ) )
        {
            Debug.LogError( "killForce " + killForce );
        }

        ELVONEXWorldController.DistantCombatDamage damage = new ELVONEXWorldController.DistantCombatDamage();
        damage.DamagerDistantAttacksSquad = this;
        damage.SquadToDamage = squad;
        damage.SquadToDamageNetID = squad.NetID;
        damage.KillCount = killCount;
        damage.KillForce = killForce;

        damage.KillerPlayer = this.OwnerSquad.Player;
        damage.KillerSquadType = this.OwnerSquad.SquadType;

        // Direction from the attacking component's object to the target, unnormalized.
        damage.AttackFromSide = squad.transform.position - damage.DamagerDistantAttacksSquad.transform.position;

        fromSquad.ResetAttackMultiplier();

        if( squad && killCount > 0 )
        {
            // The number of arrows to stick rises with damage. Example: kill 2 with a fracture of
            // 1 gives ceil(3) = 3 arrows.
            int arrowsToStick = Mathf.CeilToInt( 1.5f * killCount / ELVONEXMainConfig.Get().GameplaySettings.DefaultHPFracture );
            for( int i = ActiveBullets.Count - 1; i >= 0; i-- )
            {
                GameObject bullet = ActiveBullets[i];
                if( !bullet )
                {
                    ActiveBullets.RemoveAt( i );
                    continue;
                }
                else
                {
                    var parabolic = bullet.GetComponent<ELVONEXParabolicMove>();

                    // Each moving arrow is checked against the target's people from last to first.
                    // It sticks to the first one whose blood source is within 0.11 units in the
                    // plane, then stops and lives for 3 s.
                    if( parabolic && parabolic.HaveArrowObject && !parabolic.IsStopped )
                    {
                        LinkedListNode<ELVONEXSquadPersonController> personNode = squad.People.Last;
                        LinkedListNode<ELVONEXSquadPersonController> nextNode = personNode;

                        while( nextNode != null )
                        {
                            personNode = nextNode;
                            nextNode = nextNode.Previous;

                            ELVONEXSquadPersonController person = personNode.Value;


                            if( person.HaveBloodSourceObject )
                            {
                                Vector3 posPerson = person.BloodSourceObject.transform.position;
                                Vector3 posArrow = parabolic.ArrowObject.transform.position;
                                posArrow.z = posPerson.z;

                                Vector3 diff = posPerson - posArrow;
                                if( diff.magnitude < 0.11f )
                                {
                                    parabolic.PotentialParent = person.BloodSourceObject;
                                    parabolic.PotentialParentSprite = person.AnimPersonRender;
                                    parabolic.IsStopped = true;
                                    parabolic.StopBeforeEndTimeOfLife = 1f;
                                    parabolic.StartTimeOfLife = parabolic.TimeOfLife = 3f;
                                    arrowsToStick--;
                                    break;
                                }
                            }
                        }
                    }

                    // The loop over bullets ends as soon as enough arrows have stuck.
                    if( arrowsToStick <= 0 )
                    {
                        break;
                    }
                }
            }
        }

        // Player 1 squads, and neutral squads hitting anyone but player 1, set player 1's final
        // strike squad. Player 2 squads, and neutral squads hitting player 1, set player 2's.
        if( this.OwnerSquad.Player == ELVONEX_PLAYER.PLAYER1 || ( this.OwnerSquad.Player == ELVONEX_PLAYER.NONE && squad.Player != ELVONEX_PLAYER.PLAYER1 ) )
        {
            ELVONEXWorldController.Get().FinalStrikeSquadForPlayer1 = this.OwnerSquad;
        }
        else if( this.OwnerSquad.Player == ELVONEX_PLAYER.PLAYER2 || ( this.OwnerSquad.Player == ELVONEX_PLAYER.NONE && squad.Player != ELVONEX_PLAYER.PLAYER2 ) )
        {
            ELVONEXWorldController.Get().FinalStrikeSquadForPlayer2 = this.OwnerSquad;
        }

        // Online, a dragon's damage is applied at once through DamageSquad. Everything else is
        // registered to be applied by the world controller.
        if( !this.OwnerSquad.ThisIsDragon || !ELVONEXNetArmyController.Get() )
        {
            ELVONEXWorldController.Get().RegisterDistantCombatDamage( damage );
        }
        else
        {
            ELVONEXWorldController.Get().DamageSquad( damage );
        }

        if( this.OwnerSquad.ThisDragon && this.OwnerSquad.ThisDragon.IsDuringFly )
        {
            // Keeps a flying dragon from striking the same squad again during this flight.
            this.OwnerSquad.ThisDragon.KilledSquadsDuringFly.Add(squad);
        }
    }

    /// <summary>
    /// Prunes effects that are gone, that sit on another target in single-entry mode, or whose
    /// squad has no active people while moving targets do not count. It re-aims the rest and
    /// returns whether any effect is on the given squad while that squad has active people or
    /// moving targets count.
    /// </summary>
    private bool UpdateSFXs(ELVONEXSquadController squad)
    {
        if( !squad ) return false;

        ELVONEXSquadDragonBoss thisDragon = this.OwnerSquad.ThisDragon;
        bool someSquadOnTarget = false;

        // The loop runs backward because entries are removed by index.
        for ( int i = this.ActiveDistantAttackSFXs.Count - 1; i >= 0; i-- )
        {
            // The parent's ELVONEXSquadController is read without a check, so an effect parented to
            // anything other than a squad would throw here.
            if ( this.ActiveDistantAttackSFXs[i] == null
                || ( this.DistantAttackOnlyOne && this.ActiveDistantAttackSFXs[i].transform.parent != squad.transform || this.ActiveDistantAttackSFXs[i].transform.parent.GetComponent<ELVONEXSquadController>().ActiveCount <= 0 && !AttackTargetsInMove ) )
            {
                if ( this.ActiveDistantAttackSFXs[i] )
                {
                    // A removed effect is paused first, so its particles freeze while the delayed
                    // destroy runs.
                    this.ActiveDistantAttackSFXs[i].GetComponent<ParticleSystem>().Pause();
                    if ( thisDragon ) Destroy( this.ActiveDistantAttackSFXs[i] );
                    else Destroy( this.ActiveDistantAttackSFXs[i], 0.25f );
                }

                this.ActiveDistantAttackSFXs.RemoveAt( i );
                continue;
            }

            if ( this.ActiveDistantAttackSFXs[i] && this.ActiveDistantAttackSFXs[i].transform.parent == squad.transform )
            {
                if ( squad.ActiveCount > 0 || AttackTargetsInMove )
                {
                    someSquadOnTarget = true;
                }
            }


            if( this.ActiveDistantAttackSFXs[i] )
            {
                ELVONEXSquadController sourceSquad = this.ActiveDistantAttackSFXs[i].transform.parent.GetComponent<ELVONEXSquadController>();
                if( sourceSquad )
                {
                    this.ActiveDistantAttackSFXs[i].transform.rotation = Quaternion.Euler( 0, -90, 0 );
                    // Effects sit at the attacker's sprite average and point back along the line
                    // toward their parent squad.
                    this.ActiveDistantAttackSFXs[i].transform.position = this.OwnerSquad.AvargeSpritePeoplePosition;

                    // AngleBetween returns radians, and 57.29578 turns them into degrees. Below
                    // the target, the angle is negated to tell up from down.
                    float angle = 57.29578f * Vector3.AngleBetween( new Vector3( 1, 0, 0 ), Vector3.Scale( this.ActiveDistantAttackSFXs[i].transform.position - sourceSquad.AvargePeoplePosition, new Vector3( 1f, 1f, 0f ) ) );
                    if( this.ActiveDistantAttackSFXs[i].transform.position.y < squad.AvargePeoplePosition.y )
                    {
                        angle *= -1f;
                    }

                    this.ActiveDistantAttackSFXs[i].transform.Rotate( angle, 0f, 0f );

                    // The particle rotation is the negated angle plus 90°, wrapped into ±180°.
                    // Example: an effect level with and to the left of the target gives 180°, then
                    // 270°, then −90°, so startRotation is +π/2.
                    angle += 90f;
                    if( angle > 180f ) { angle -= 360f; }
                    if( angle < -180f ) { angle += 360f; }

                    this.ActiveDistantAttackSFXs[i].GetComponent<ParticleSystem>().startRotation = -angle * Mathf.Deg2Rad;
                }
            }
        }

        return someSquadOnTarget;
    }

    /// <summary>
    /// Spawns the flight effect and the arrows for the given target. Nothing is spawned until the
    /// effect delay has passed, and both paths require the cooldown to be idle and the series not
    /// yet over.
    /// </summary>
    private void UpdateAttackingEffects( ELVONEXSquadController squad )
    {
        if ( this.TimeToFirstDistantAttackEffects > 0 )
        {
            return;
        }

        bool someSquadOnTarget = UpdateSFXs(squad);

        if ( this.DistantAttackSFX && this.TickCounterForDistantAttackCooldown == 0 )
        {
            if ( this.TickCounterForDistantAttackSeries < this.TickCountForDistantAttackSeries || this.TimeToNextDistantAttack > 0f )
            {
                // A new effect is added when none is on the target yet, or when there are fewer
                // effects than targets.
                if ( !someSquadOnTarget || this.ActiveDistantAttackSFXs.Count < this.TotalTargetsCount )
                {
                    GameObject effect = Instantiate( this.DistantAttackSFX, OwnerSquad.AvargeSpritePeoplePosition, Quaternion.Euler( 0, -90, 0 ) ) as GameObject;
                    // Parented to the target, so the effect follows it and the pruning in
                    // UpdateSFXs can find it.
                    effect.transform.parent = squad.transform;

                    float angle = 57.29578f * Vector3.AngleBetween( new Vector3( 1, 0, 0 ), Vector3.Scale( effect.transform.position - squad.AvargePeoplePosition, new Vector3( 1f, 1f, 0f ) ) );
                    if( effect.transform.position.y < squad.AvargePeoplePosition.y )
                    {
                        angle *= -1f;
                    }

                    effect.transform.Rotate( angle, 0f, 0f );

                    angle += 90f;
                    if( angle > 180f ) { angle -= 360f; }
                    if( angle < -180f ) { angle += 360f; }

                    effect.GetComponent<ParticleSystem>().startRotation = -angle * Mathf.Deg2Rad;


                    this.ActiveDistantAttackSFXs.Add( effect );
                }
            }
        }


        // Arrows are spaced so that MaxActiveBullets of them are spread over one interval plus any
        // delay.
        if( this.BulletPrefab )
        {
            this.SpawnBulletTime += Time.deltaTime;
            this.MaxActiveBullets = Mathf.CeilToInt( this.OwnerSquad.People.Count + ( this.AttackInMove ? this.OwnerSquad.InactivePeople.Count : 0 ) );
            this.MaxActiveBullets *= this.MaxActiveBulletsPerPerson;
            // A bounce attack fires as many bullets as the attacker does. Without a previous owner,
            // it adds up every squad currently attacking it.
            if ( this.ThisIsBounceAttack )
            {
                // Example: an attacker with 4 people and 2 arrows per person lets the bounce keep
                // 8 arrows in flight.
                this.MaxActiveBullets = 0;

                bool hasPrevious = false;
                if ( this.PreviousDistantAttacks )
                {
                    ELVONEXSquadDistantAttacks fromDistantAttacks = this.PreviousDistantAttacks;
                    ELVONEXSquadController fromSquad = this.PreviousOwner;

                    if ( fromSquad )
                    {
                        hasPrevious = true;
                        this.MaxActiveBullets = Mathf.CeilToInt( fromSquad.People.Count + ( this.AttackInMove ? fromSquad.InactivePeople.Count : 0 ) ) * fromDistantAttacks.MaxActiveBulletsPerPerson;
                    }
                }


                if ( !hasPrevious )
                {
                    foreach( var bouncedAttackSquad in this.OwnerSquad.AttackingDistantAttackSquads )
                    {
                        if( bouncedAttackSquad )
                        {
                            this.MaxActiveBullets += Mathf.CeilToInt( bouncedAttackSquad.OwnerSquad.People.Count + ( this.AttackInMove ? bouncedAttackSquad.OwnerSquad.InactivePeople.Count : 0 ) ) * bouncedAttackSquad.MaxActiveBulletsPerPerson;
                        }
                    }
                }
            }

            // Before the first arrow, the first person is put into distant combat so the animation
            // starts.
            if( this.SpawnBulletInterval == this.StartBulletInterval )
            {
                ELVONEXSquadPersonController firstShooter = null;
                if( this.OwnerSquad.People.Count > 0 )
                {
                    firstShooter = this.OwnerSquad.People.First.Value;
                }
                else if( this.OwnerSquad.InactivePeople.Count > 0 && AttackInMove )
                {
                    firstShooter = this.OwnerSquad.InactivePeople.First.Value;
                }

                if( firstShooter && !firstShooter.InDistantCombat )
                {
                    firstShooter.SetDistantCombat( true );
                }
            }

            float addDelayTime = 0;
            // On the first bounced arrow the gap grows by 65% of the interval. With 0.4 s that
            // adds 0.26 s.
            if (ThisIsBounceAttack && this.SpawnBulletInterval == this.StartBulletInterval / this.SpawnBulletIntervalMult )
            {
                addDelayTime = this.SpawnBulletInterval * 0.65f;
            }

            // Example: an interval of 0.8 with 10 allowed arrows fires one every 0.08 s of
            // accumulated time.
            if( this.MaxActiveBullets > 0 && this.SpawnBulletTime > ( this.SpawnBulletInterval + addDelayTime ) / this.MaxActiveBullets )
            {
                this.SpawnBulletTime = 0f;
                if( this.BulletPrefab && this.TickCounterForDistantAttackCooldown == 0 )
                {
                    // Arrows are fired only while the series is not over or the tick timer is
                    // still running.
                    if( this.TickCounterForDistantAttackSeries < this.TickCountForDistantAttackSeries || this.TimeToNextDistantAttack > 0f )
                    {
                        if( !someSquadOnTarget || ActiveBullets.Count < this.MaxActiveBullets )
                        {
                            int shootersCount = this.OwnerSquad.People.Count + ( this.AttackInMove ? this.OwnerSquad.InactivePeople.Count : 0 );
                            if ( shootersCount > 0 )
                            {
                                // Moves on to the next person in turn.
                                this.ShooterID++;
                                // A new series (ShooterID -1) and an index past the end both start at
                                // a random person, so order is kept within a round.
                                if( this.ShooterID <= 0 || this.ShooterID >= shootersCount )
                                {
                                    this.ShooterID = UnityEngine.Random.Range( 0, shootersCount );
                                }

                                ELVONEXSquadPersonController shooter = null;
                                // The first arrow always comes from the first person, and
                                // ShooterID is not used for it.
                                if( this.SpawnBulletInterval == this.StartBulletInterval )
                                {
                                    if( this.OwnerSquad.People.Count > 0 )
                                    {
                                        shooter = this.OwnerSquad.People.First.Value;
                                    }
                                    else if( this.OwnerSquad.InactivePeople.Count > 0 && AttackInMove )
                                    {
                                        shooter = this.OwnerSquad.InactivePeople.First.Value;
                                    }
                                }
                                else
                                {
                                    // Indexes past People continue into InactivePeople, and only
                                    // when attacks on the move are allowed.
                                    if( this.OwnerSquad.People.Count > 0 && this.ShooterID < this.OwnerSquad.People.Count )
                                    {
                                        shooter = this.OwnerSquad.People.ElementAt( this.ShooterID );
                                    }
                                    else if( this.OwnerSquad.InactivePeople.Count > 0 && ( this.ShooterID - this.OwnerSquad.People.Count ) < this.OwnerSquad.InactivePeople.Count && AttackInMove )
                                    {
                                        shooter = this.OwnerSquad.InactivePeople.ElementAt( this.ShooterID - this.OwnerSquad.People.Count );
                                    }
                                }
                                if( shooter )
                                {
                                    if( shooter.IsActive || AttackInMove )
                                    {
                                        if( !shooter.InDistantCombat )
                                        {
                                            shooter.SetDistantCombat( true );
                                        }

                                        // With a multiplier of 1 the first arrow moves the
                                        // interval from 0.4 to 0.8, and every later arrow keeps it
                                        // at 0.8.
                                        if( this.SpawnBulletInterval < this.StartBulletInterval )
                                        {
                                            this.SpawnBulletInterval = this.StartBulletInterval;
                                        }
                                        else
                                        {
                                            this.SpawnBulletInterval = this.DefaultBulletInterval;
                                        }
										if (SpawnBulletIntervalMult > 0)
										{
											this.SpawnBulletInterval = this.SpawnBulletInterval / this.SpawnBulletIntervalMult;
										}

                                        if( this.SpawnBulletInterval != 0 )
                                        {
                                            Vector3 posPerson = shooter.transform.position;
                                            // When this is the squad's watchtower attack and a
                                            // ballista sprite exists, arrows leave from the
                                            // ballista, 0.05 lower, and use its z sorting offset.
                                            bool wasWatchtower = ( this == this.OwnerSquad.WatchTowerDistantAttacks && this.MyTile.BuildingOnTile && this.MyTile.BuildingOnTile.HelperWatchtowerBuilding && this.MyTile.BuildingOnTile.HelperWatchtowerBuilding.MyBallistaSpriteRenderer );
                                            float beginZAdd = 0;
                                            if( wasWatchtower )
                                            {
                                                ELVONEXSpriteSorter sorter = this.MyTile.BuildingOnTile.HelperWatchtowerBuilding.MyBallistaSpriteRenderer.GetComponent<ELVONEXSpriteSorter>();
                                                if( sorter )
                                                {
                                                    beginZAdd = sorter.AddZToSorting;
                                                }

                                                posPerson = this.MyTile.BuildingOnTile.HelperWatchtowerBuilding.MyBallistaSpriteRenderer.transform.position + new Vector3( 0, -0.05f, 0 );
                                            }
                                            else if( shooter.AnimPersonObject )
                                            {
                                                posPerson = shooter.AnimPersonObject.transform.position;
                                            }
                                            else if( shooter.VisualPersonObject )
                                            {
                                                posPerson = shooter.VisualPersonObject.transform.position;
                                            }
                                            // Spawn depth is flattened, and sorting comes from the
                                            // z offset passed to the arrow.
                                            posPerson.z = 0;

                                            GameObject bullet = null;

                                            if ( bullet == null )
                                            {
                                                bullet = Instantiate( this.BulletPrefab, posPerson, Quaternion.Euler( 0, 0, 0 ) ) as GameObject;
                                            }

                                            if( bullet )
                                            {
                                                NotifiyWasSomeBulletFireNow();
                                                ELVONEXParabolicMove parabolic = bullet.GetComponent<ELVONEXParabolicMove>();
                                                if( parabolic )
                                                {
                                                    parabolic.DefaultBeginSpriteSorterAddZ = beginZAdd;
                                                    float scatter = 0.5f;

                                                    bool isRandomSimple = true;
                                                    Vector3 aimShift = Vector3.zero;
                                                    if ( squad.RealPreviousTile )
                                                    {
                                                        // A target beyond a diagonal neighbour's tile, with
                                                        // its people more than 2√2 away, is led by the
                                                        // offset from its current tile to its previous tile.
                                                        if ( ( base.transform.position - squad.transform.position ).magnitude > Mathf.Sqrt( 2 ) + 0.1f )
                                                        {
                                                            if ( ( base.transform.position - squad.AvargePeoplePosition ).magnitude > Mathf.Sqrt( 2 ) * 2 )
                                                            {
                                                                //Squad try to outdistance
                                                                aimShift = squad.RealPreviousTile.transform.position - squad.transform.position;
                                                            }
                                                        }
                                                    }

                                                    isRandomSimple = false;

                                                    ELVONEXSquadPersonController personInSquadToAttack = null;

                                                    if ( squad.People.Count > 0 )
                                                    {
                                                        personInSquadToAttack = squad.People.ElementAt( UnityEngine.Random.Range( 0, squad.People.Count ) );
                                                    }

                                                    if ( personInSquadToAttack )
                                                    {
                                                        // Scatter grows with the target's fill ratio r: 0.02
                                                        // + 0.3·(1 − (1 − r)²). r = 0 gives 0.02, r = 0.5
                                                        // gives 0.245 and r = 1 gives 0.32. Single persons
                                                        // add 0.2.
                                                        scatter = 0.02f + 0.3f * (1f - Mathf.Pow((1f - Mathf.Clamp( squad.PeopleHPSumValue / ELVONEXMainConfig.Get().GameplaySettings.PeopleCapPerSquad, 0f, 1f ) ), 2));

                                                        if ( personInSquadToAttack.IsSinglePerson )
                                                        {
                                                            scatter += 0.2f;
                                                        }


                                                        Vector3 posTarget = personInSquadToAttack.LastPosition;
                                                        // When LastPosition.x equals −666, the person's
                                                        // current transform position is used instead.
                                                        if ( posTarget.x == -666 ) { posTarget = personInSquadToAttack.transform.position; }
                                                        posTarget += aimShift;
                                                        // The minimum and maximum landing points are each
                                                        // jittered on their own around the chosen person,
                                                        // 0.1 higher.
                                                        parabolic.MinDestinationPlace = new Vector2( posTarget.x + UnityEngine.Random.Range( -scatter, scatter ), posTarget.y + UnityEngine.Random.Range( -scatter, scatter ) + 0.1f );
                                                        parabolic.MaxDestinationPlace = new Vector2( posTarget.x + UnityEngine.Random.Range( -scatter, scatter ), posTarget.y + UnityEngine.Random.Range( -scatter, scatter ) + 0.1f );

                                                        // Half of the arrows aimed at squads that bounce
                                                        // attacks lose their stop time from their lifetime.
                                                        // They stop 0.1 s before the end and do not fade.
                                                        if( squad.CanBounceDistantAttacks && UnityEngine.Random.value < 0.5f )
                                                        {
                                                            parabolic.MinTimeOfLife -= parabolic.StopBeforeEndTimeOfLife;
                                                            parabolic.MaxTimeOfLife -= parabolic.StopBeforeEndTimeOfLife;
                                                            parabolic.FadeOutBeforeEndTimeOfLife = 0f;
                                                            parabolic.StopBeforeEndTimeOfLife = 0.1f;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        isRandomSimple = true;
                                                    }

                                                    if( isRandomSimple )
                                                    {
                                                        // Without people to aim at, arrows land around the
                                                        // target's previous average position with the
                                                        // default 0.5 scatter.
                                                        Vector3 posTarget = squad.PreviousAvargePeoplePosition;
                                                        posTarget += aimShift;
                                                        parabolic.MinDestinationPlace = new Vector2( posTarget.x + UnityEngine.Random.Range( -scatter, scatter ), posTarget.y + UnityEngine.Random.Range( -scatter, scatter ) );
                                                        parabolic.MaxDestinationPlace = new Vector2( posTarget.x + UnityEngine.Random.Range( -scatter, scatter ), posTarget.y + UnityEngine.Random.Range( -scatter, scatter ) );
                                                    }

                                                    // Initialises the arrow only after all destinations
                                                    // and timings are set.
                                                    parabolic.Ini();
                                                }



                                            }

                                            this.ActiveBullets.Add( bullet );
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Locks the attack onto a given squad and stores its NetID so it can be found again online.
    /// Switching to a different target clears the current one first.
    /// </summary>
    public void StartForcedAttacking( ELVONEXSquadController newTarget )
    {
        if( !newTarget )
        {
            Debug.LogError( "StartForcedAttacking: No newTarget!" );
            return;
        }

        if( this.ForcedTargetSquad && this.ForcedTargetSquad != newTarget )
        {
            this.ForcedTargetSquad = this.CurrentTargetSquad = null;
        }

        this.ForcedTargetSquad = newTarget;
        ForcedTargetSquadID = ForcedTargetSquad.NetID;

        // Passing this check resets both counters and the timers and clears exhaustion, including
        // the dragon's. The forced attack then starts a fresh series after the first-shot delay.
        if( this.TickCounterForDistantAttackCooldown > 0 || this.TickCounterForDistantAttackCooldown <= this.TickCountForDistantAttackCooldown )
        {
            this.TickCounterForDistantAttackCooldown = 0;
            this.TickCounterForDistantAttackSeries = 0;
            this.TimeToNextDistantAttack = 0f;
            this.TimeToFirstDistantAttack = DefaultTimeToFirstDistantAttack;
            this.TimeToFirstDistantAttackEffects = DefaultTimeToFirstDistantAttackEffects;
            this.IsDuringRegeneration = false;
            this.IsExhausted = false;
            if( this.OwnerSquad.ThisDragon )
            {
                this.OwnerSquad.ThisDragon.SetIsExhausted( false, false );
            }
        }

        this.AttackingForcedTargetSquadJustFinished = false;
    }

    /// <summary>
    /// Sets the just-finished flag, so the next tick is blocked, and turns off distant combat. The
    /// stored NetID is always cleared, while CurrentTargetSquad is left as it is.
    /// </summary>
    public void StopForcedAttacking()
    {
        if( ForcedTargetSquad || CurrentTargetSquad )
        {
            this.ForcedTargetSquad = null;
            this.AttackingForcedTargetSquadJustFinished = true;
            OwnerSquad.SetDistantCombat(false);
        }

        ForcedTargetSquadID = -1;
    }

    // !!!ATTENTION!!! In most cases you want to use both BeginDuringDistantAttack  AND FinishDuringDistantAttack, NOT only  BeginDuringDistantAttack without Finish
    public void BeginDuringDistantAttack( ELVONEXSquadController targetSquad )
    {
        if ( !this.DuringDistantAttack )
        {
            if( ELVONEXNetArmyController.Get() && !ThisIsBounceAttack && this.CanAttack() )
            {
                if ( !targetSquad )
                {
                    Debug.LogError("No targetSquad to attack from distant");
                }
                else
                {
                    ELVONEXNetArmyController.Get().DistantAttackStart( OwnerSquad, targetSquad );
                }
            }

            this.DuringDistantAttack = true;
        }
    }
    /// <summary>
    /// The counterpart of BeginDuringDistantAttack. It sends DistantAttackStop under the same
    /// conditions and resets ShooterID, so the next series starts from a random person.
    /// </summary>
    public void FinishDuringDistantAttack()
    {
        if ( this.DuringDistantAttack )
        {
            if( ELVONEXNetArmyController.Get() && !ThisIsBounceAttack && this.CanAttack() )
            {
                ELVONEXNetArmyController.Get().DistantAttackStop( OwnerSquad );
            }

            this.DuringDistantAttack = false;
            this.ShooterID = -1;
        }
    }

    public bool IsDuringDistantAttack()
    {
        return this.DuringDistantAttack;
    }

    
    /// <summary>
    /// Plays a random shot clip again each interval ± variance. If the last sound object has gone,
    /// the timer is zeroed so a new one starts at once.
    /// </summary>
    private void TickDistantAttackSound()
    {
        this.DistantAttackSoundTimer -= Time.deltaTime;
        if( !this.DistantAttackSoundObject )
        {
            this.DistantAttackSoundTimer = 0f;
        }

        if( this.DistantAttackSoundTimer <= 0f )
        {
            this.DistantAttackSoundTimer += this.DistantAttackSoundTimeInterval + UnityEngine.Random.Range(-this.DistantAttackSoundTimeVariance, this.DistantAttackSoundTimeVariance);

            if( this.DistantAttackSounds.Length > 0 )
            {
                this.LastDistantAttackSound = this.DistantAttackSounds[UnityEngine.Random.Range( 0, this.DistantAttackSounds.Length )];
                this.DistantAttackSoundObject = ELVONEXSoundManager.Get().SpawnSound( this.LastDistantAttackSound, this.transform.position, 1f, true, false, 0.2f );
            }

        }

        if( this.DistantAttackSoundObject && !ELVONEXMainConfig.Get().AudioSettings.SameVolumeAndMinDistanceForAllSounds )
        {
            // Hearing range scales with squad fullness: 0.4 + 0.7·(HP / cap). An empty squad gives
            // 0.4× the default and a full one 1.1×.
            this.DistantAttackSoundObject.GetComponent<ELVONEXSoundObject>().TargetMinDistance = (ELVONEXMainConfig.Get().AudioSettings.DefaultMinDistance) * ( 0.4f + 0.7f * ( this.OwnerSquad.PeopleHPSumValue / ELVONEXMainConfig.Get().GameplaySettings.PeopleCapPerSquad ) );
        }
    }
    private void FinishDistantAttackSound()
    {
        // Fades only while the sound object still plays this component's last clip, so a reused
        // object playing another sound is left alone.
        if( this.DistantAttackSoundObject && this.DistantAttackSoundObject.GetComponent<AudioSource>().clip == this.LastDistantAttackSound )
        {
            this.DistantAttackSoundTimer = 0f;

            if( this.DistantAttackSoundObject.GetComponent<ELVONEXSoundObject>() )
            {
                this.DistantAttackSoundObject.GetComponent<ELVONEXSoundObject>().doFadeOut = true;
                this.DistantAttackSoundObject.GetComponent<ELVONEXSoundObject>().FadeOutSpeed = 10f;
            }
        }
    }

    /// <summary>
    /// Fades the sound, destroys the reload bar with its runtime texture, removes the effects, and
    /// tells each cell in range that this squad has left.
    /// </summary>
    void OnDestroy()
    {
        this.FinishDistantAttackSound();

        // Checked on this object, so whether effects are destroyed at once or after 0.25 s follows
        // the component that is present.
        ELVONEXSquadDragonBoss thisDragon = GetComponent<ELVONEXSquadDragonBoss>();

        if ( this.VisualReloadObject )
        {
            // The bar's runtime sprite and texture go with it.
            SpriteRenderer imageComponent = this.VisualReloadObject.transform.GetChild( 0 ).GetComponent<SpriteRenderer>();
            if ( imageComponent && imageComponent.sprite )
            {
                Destroy( imageComponent.sprite.texture );
                Destroy( imageComponent.sprite );
            }
            Destroy( this.VisualReloadObject );
        }
        for ( int i = this.ActiveDistantAttackSFXs.Count - 1; i >= 0; i-- )
        {
            if( this.ActiveDistantAttackSFXs[i] != null )
            {
                if ( thisDragon ) Destroy( this.ActiveDistantAttackSFXs[i] );
                else Destroy( this.ActiveDistantAttackSFXs[i], 0.25f );
            }
        }

        if ( MyTile )
        {
            foreach( var enrty in this.DistantAttacks )
            {
                ELVONEXTileController tileController = ELVONEXWorldController.Get().GetTileControllerAt( MyTile.transform.position + new Vector3( enrty.Offset.x, enrty.Offset.y, 0 ) );
                if( tileController )
                {
                    tileController.OnSquadWithDistantAttackExit( OwnerSquad );
                }
            }
        }
    }
    
    /// <summary>
    /// Records the tile and notifies every cell at the entry offsets that this squad now covers it.
    /// </summary>
    public void EnterTile(ELVONEXTileController tile)
    {
        this.MyTile = tile;

        foreach( var enrty in this.DistantAttacks )
        {
            ELVONEXTileController tileController = ELVONEXWorldController.Get().GetTileControllerAt( tile.transform.position + new Vector3(enrty.Offset.x, enrty.Offset.y, 0 ) );
            if( tileController )
            {
                tileController.OnSquadWithDistantAttackEnter( OwnerSquad );
            }
        }
    }

    /// <summary>
    /// MyTile is cleared only when it matches the tile given, but the cells around that tile are
    /// notified either way.
    /// </summary>
    public void ExitTile( ELVONEXTileController tile )
    {
		if( this.MyTile == tile )
        {
            this.MyTile = null;
        }

        foreach( var enrty in this.DistantAttacks )
        {
            ELVONEXTileController tileController = ELVONEXWorldController.Get().GetTileControllerAt( tile.transform.position + new Vector3( enrty.Offset.x, enrty.Offset.y, 0 ) );
            if( tileController )
            {
                tileController.OnSquadWithDistantAttackExit( OwnerSquad );
            }
        }
    }


    /// <summary>
    /// Raises the fire flag for two Update frames, as counted down in Update.
    /// </summary>
    private void NotifiyWasSomeBulletFireNow()
    {
        this.WasSomeBulletFireNow = true;
        this.WasSomeBulletFireNowTick = 2;
    }

    public ELVONEXSquadController GetPreviousOwner()
    {
        return PreviousOwner;
    }
    public ELVONEXSquadDistantAttacks GetPreviousDistantAttacks()
    {
        return PreviousDistantAttacks;
    }

    /// <summary>
    /// Takes the owner from the given component, so the argument must not be null.
    /// </summary>
    public void SetPreviousDistantAttacks( ELVONEXSquadDistantAttacks sourceAttacks )
    {
        PreviousOwner = sourceAttacks.OwnerSquad;
        PreviousDistantAttacks = sourceAttacks;
    }

    /// <summary>
    /// Turning the bounce flag on for the first time swaps in the reflected sounds. Turning it off
    /// later does not bring the originals back.
    /// </summary>
    public void SetThisIsBounceAttack( bool value )
    {
        if( !ThisIsBounceAttack && value )
        {
            DistantAttackSounds = ReflectedDistantAttackSounds;
        }

        ThisIsBounceAttack = value;
    }
}
