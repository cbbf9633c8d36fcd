using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The state half of the squad: its people and HP sums, identity, the pooled flag, line and
/// clickable mesh, the tile it stands on, walking along Path tile by tile, seizing foreign tiles
/// and the melee state with hostile squads on its tile.
/// </summary>
public partial class ELVONEXSquadController
{
	[System.Serializable]
	public class UpgradeData
	{
		public float DistantAttackForceMultiplier = 1f;
	}

	public ELVONEX_PLAYER Player = ELVONEX_PLAYER.NONE;
	public string SquadType = string.Empty;
	public Sprite SquadSymbol;
	public GameObject PersonPrefab;
	public int StartPeopleCount = 0;
	/// <summary>
	/// Tiles per second of a walking person, multiplied by the MovementSpeedMultiplier of the tile
	/// under it.
	/// </summary>
	public float MovementSpeed = 1f;
	public float RealTileMorphingSpeed = 1f;
	public float DefenseAgainstDistantAttack = 1f;
	public float AttackBoostPerNeighbor = 0f;
	public bool ProvokeDistantAttacks = false;
	public bool CanMeleeWithHis = false;
	public bool CanBounceDistantAttacks = false;
	public bool AlwaysCanMoveOnAllTiles = false;
	public bool ThisIsDragon = false;
	public UpgradeData Upgrade = new UpgradeData();
	public ELVONEXSquadDistantAttacks WatchTowerDistantAttacks;

	[HideInInspector] public int NetID;
	[HideInInspector] public float AttackMultByBoozeItem = 1f;
	[HideInInspector] public float BoozeTimeLeft;
	[HideInInspector] public float FlagLifeTime;
	[HideInInspector] public Vector3 LookAtDir;
	[HideInInspector] public CYEAISquadHelper.TASK AITask = CYEAISquadHelper.TASK.NONE;

	[System.NonSerialized] public LinkedList<ELVONEXSquadPersonController> People = new LinkedList<ELVONEXSquadPersonController>();
	[System.NonSerialized] public LinkedList<ELVONEXSquadPersonController> InactivePeople = new LinkedList<ELVONEXSquadPersonController>();
	[System.NonSerialized] public float PeopleHPSum;
	[System.NonSerialized] public float InactivePeopleHPSum;
	[System.NonSerialized] public float HPSumFractureBeforeRound;
	[System.NonSerialized] public bool IsKilled;
	[System.NonSerialized] public ELVONEXSquadDragonBoss ThisDragon;
	[System.NonSerialized] public ELVONEXDummyItemController ThisDummy;
	[System.NonSerialized] public ELVONEXSquadController FromSquad;
	[System.NonSerialized] public ELVONEXFlagController SquadFlag;
	[System.NonSerialized] public ELVONEXFlagController MovementTargetSquadFlag;
	[System.NonSerialized] public GameObject ClickableMesh;
	[System.NonSerialized] public ELVONEXLineDrawer LineDrawer;
	[System.NonSerialized] public ELVONEXTileController MyTile;
	[System.NonSerialized] public ELVONEXTileController PreviousTile;
	[System.NonSerialized] public ELVONEXTileController RealPreviousTile;
	[System.NonSerialized] public ELVONEXTileController LastTeleportingTargetTile;
	[System.NonSerialized] public ELVONEXPortalItemController LastVisitedPortal;
	[System.NonSerialized] public Vector3 CurrentPosition;
	[System.NonSerialized] public Vector3 PreviousPosition;
	[System.NonSerialized] public Vector3 AvargePeoplePosition;
	[System.NonSerialized] public Vector3 PreviousAvargePeoplePosition;
	[System.NonSerialized] public Vector3 AvargeSpritePeoplePosition;
	[System.NonSerialized] public float TimeSinceReachTile;
	[System.NonSerialized] public ArrayList Path = new ArrayList();
	[System.NonSerialized] public ArrayList DrawPath = new ArrayList();
	[System.NonSerialized] public float PeopleToSend;
	[System.NonSerialized] public bool IsDuringControll;
	[System.NonSerialized] public bool WaitForTileSeizure;
	[System.NonSerialized] public bool DuringMovement;
	[System.NonSerialized] public bool PathByPathFinding;
	[System.NonSerialized] public bool IsDuringCombat;
	[System.NonSerialized] public float AttackBoostMultByNeighbors = 1f;
	[System.NonSerialized] public List<ELVONEXSquadDistantAttacks> AttackingDistantAttackSquads = new List<ELVONEXSquadDistantAttacks>();

	private ELVONEXSquadDistantAttacks HelperDistantAttacksCache;
	private TextMesh[] TargetFlagTextElements;
	private int LastFlagCount = -1;
	private float BlockingTimer;
	private float UnderActiveDistantAttackTimer;
	private bool IsRegisteredOnTile;
	private bool HasDeparted;

	public float PeopleHPSumValue { get { return PeopleHPSum; } }
	public float InactivePeopleHPSumValue { get { return InactivePeopleHPSum; } }
	public int ActiveCount { get { return People.Count; } }
	public ELVONEXTileController SquadTile { get { return MyTile; } }
	public ArrayList MovementPath { get { return Path; } }
	public bool IsDuringMovement { get { return DuringMovement; } }
	public bool IsJustReachTile { get { return InactivePeople.Count <= 0 && TimeSinceReachTile < 0.1f; } }
	/// <summary>
	/// Held by a blocking distant attack while its people are still walking onto the tile.
	/// </summary>
	public bool IsBlockedByDistantAttack { get { return IsUnderBlocking() && InactivePeople.Count > 0; } }
	public bool IsAttackBlocked { get { return IsInSmoke(); } }

	/// <summary>
	/// The main ranged attack, the watchtower one only when it is the squad's only attack.
	/// </summary>
	public ELVONEXSquadDistantAttacks HelperDistantAttacks
	{
		get
		{
			if (!HelperDistantAttacksCache) {
				foreach (ELVONEXSquadDistantAttacks attacks in GetComponents<ELVONEXSquadDistantAttacks>()) {
					if (!HelperDistantAttacksCache || HelperDistantAttacksCache == WatchTowerDistantAttacks) {
						HelperDistantAttacksCache = attacks;
					}
				}
			}
			return HelperDistantAttacksCache;
		}
	}

	/// <summary>
	/// Above 0 divides ranged damage, below 0 means immune: a smokescreen on the tile hides every
	/// squad on it, and the owner's tent multiplies the defense.
	/// </summary>
	public float MyDefenseAgainstDistantAttack
	{
		get
		{
			if (IsInSmoke()) return -1f;
			float defense = DefenseAgainstDistantAttack;
			if (MyTile) {
				foreach (ELVONEXItem item in MyTile.AllItemsList) {
					if (item && item.HelperTent && item.OwnerPlayer == Player) {
						defense *= item.HelperTent.DefenseMultiplier;
					}
				}
			}
			return defense;
		}
	}

	void Awake()
	{
		FindHelpers();
		AvargePeoplePosition = PreviousAvargePeoplePosition = AvargeSpritePeoplePosition = CurrentPosition = PreviousPosition = transform.position;
		ELVONEXPoolManager pool = ELVONEXPoolManager.Get();
		if (pool) {
			GameObject flag = pool.Pull(ELVONEXPoolManager.ObjectType.SQUAD_FLAG, Player);
			if (flag) {
				SquadFlag = flag.GetComponent<ELVONEXFlagController>();
				SquadFlag.Start();
				PlaceFollower(flag, transform.position + ELVONEXMainConfig.Get().GraphicsSettings.GetDefaultFlagOffset(), true);
			}
			PullLineDrawer(pool);
			ClickableMesh = pool.Pull(ELVONEXPoolManager.ObjectType.SQUAD_CLICKABLE_MESH, Player);
			if (ClickableMesh) {
				PlaceFollower(ClickableMesh, transform.position, true);
			}
		}
		if (ELVONEXWorldController.Get()) {
			ELVONEXWorldController.Get().AllSquads.Add(this);
		}
	}

	void Start()
	{
		FindHelpers();
		if (!IsRegisteredOnTile) {
			MyTile = ELVONEXWorldController.Get().GetTileControllerAt(transform.position);
			if (MyTile) {
				Vector3 position = MyTile.transform.position;
				position.z = transform.position.z;
				transform.position = CurrentPosition = position;
				OnEnterTile();
			}
		}
		if (People.Count + InactivePeople.Count <= 0 && StartPeopleCount > 0) {
			IniPersonsByCount(StartPeopleCount);
		}
		SetPlayer(Player);
		UpdateFlagGraphics();
		UpdateFlagText(true);
	}

	void FindHelpers()
	{
		if (!ThisDragon) ThisDragon = GetComponent<ELVONEXSquadDragonBoss>();
		if (!ThisDummy) ThisDummy = GetComponent<ELVONEXDummyItemController>();
	}

	void Update()
	{
		if (IsKilled) return;
		float deltaTime = Time.deltaTime;
		TimeSinceReachTile += deltaTime;
		BlockingTimer -= deltaTime;
		UnderActiveDistantAttackTimer -= deltaTime;
		if (BoozeTimeLeft > 0f) {
			BoozeTimeLeft -= deltaTime;
			if (BoozeTimeLeft <= 0f) AttackMultByBoozeItem = 1f;
		}
		AttackingDistantAttackSquads.RemoveAll(attacks => !attacks || attacks.CurrentTargetSquad != this);
		UpdateWatchTower();
		UpdateCombatState();
		UpdateSeizure(deltaTime);
		UpdateMovement();
	}

	void LateUpdate()
	{
		if (IsKilled) return;
		CalculateAvargePeoplePosition(false);
		FlagLifeTime = Mathf.Min(1f, FlagLifeTime + Time.deltaTime);
		if (SquadFlag) {
			PlaceFollower(SquadFlag.gameObject, AvargePeoplePosition + ELVONEXMainConfig.Get().GraphicsSettings.GetDefaultFlagOffset(), false);
			SquadFlag.SetOpacity(FlagLifeTime, false);
			SquadFlag.TileUnder = MyTile;
		}
		if (ClickableMesh) {
			PlaceFollower(ClickableMesh, ELVONEXWorldController.Get().StoryMapController ? transform.position : AvargePeoplePosition, false);
		}
		UpdateFlagText(false);
	}

	void OnDestroy()
	{
		if (ELVONEXWorldController.Get()) {
			ELVONEXWorldController.Get().AllSquads.Remove(this);
			OnExitTile();
		}
		DestroyOwnedObjects();
	}

	/// <summary>
	/// Moves a flag or clickable mesh through its ELVONEXSimpleMover when it has one.
	/// </summary>
	void PlaceFollower(GameObject follower, Vector3 position, bool instant)
	{
		ELVONEXSimpleMover mover = follower.GetComponent<ELVONEXSimpleMover>();
		if (mover && !instant) {
			mover.DestPos = position;
			mover.IsDuringMovement = true;
			return;
		}
		follower.transform.position = position;
		if (mover) {
			mover.StartPos = mover.DestPos = position;
			mover.IsDuringMovement = false;
		}
	}

	void PullLineDrawer(ELVONEXPoolManager pool)
	{
		GameObject drawer = pool.Pull(ELVONEXPoolManager.ObjectType.SQUAD_LINE_DRAWER, Player);
		LineDrawer = drawer ? drawer.GetComponent<ELVONEXLineDrawer>() : null;
	}

	public void SetPlayer(ELVONEX_PLAYER newPlayer)
	{
		Player = newPlayer;
		foreach (ELVONEXSquadPersonController person in People) person.SetPlayer(newPlayer);
		foreach (ELVONEXSquadPersonController person in InactivePeople) person.SetPlayer(newPlayer);
		// The pool keeps separate drawers for PLAYER2, so a change of side swaps the drawer.
		if (LineDrawer && (LineDrawer.Player == ELVONEX_PLAYER.PLAYER2) != (newPlayer == ELVONEX_PLAYER.PLAYER2) && ELVONEXPoolManager.Get()) {
			LineDrawer.SetPath(new ArrayList());
			ELVONEXPoolManager.Get().Push(LineDrawer.gameObject, ELVONEXPoolManager.ObjectType.SQUAD_LINE_DRAWER);
			PullLineDrawer(ELVONEXPoolManager.Get());
		}
		if (LineDrawer) {
			LineDrawer.Player = newPlayer;
			LineDrawer.SetPath(DrawPath);
		}
		UpdateFlagGraphics();
	}

	public ELVONEXSquadDistantAttacks GetActiveDistantAttacks()
	{
		if (WatchTowerDistantAttacks && WatchTowerDistantAttacks.enabled) return WatchTowerDistantAttacks;
		ELVONEXSquadDistantAttacks attacks = HelperDistantAttacks;
		return attacks && attacks.enabled ? attacks : null;
	}

	public ELVONEXSquadDistantAttacks[] GetAllActiveDistantAttacks()
	{
		List<ELVONEXSquadDistantAttacks> result = new List<ELVONEXSquadDistantAttacks>();
		foreach (ELVONEXSquadDistantAttacks attacks in GetComponents<ELVONEXSquadDistantAttacks>()) {
			if (attacks.enabled) result.Add(attacks);
		}
		return result.ToArray();
	}

	/// <summary>
	/// In its own watchtower the squad shoots with WatchTowerDistantAttacks instead of its own
	/// attack.
	/// </summary>
	void UpdateWatchTower()
	{
		if (!WatchTowerDistantAttacks || !MyTile) return;
		bool inTower = MyTile.BuildingOnTile && MyTile.BuildingOnTile.HelperWatchtowerBuilding && MyTile.Player == Player;
		if (WatchTowerDistantAttacks.enabled != inTower) WatchTowerDistantAttacks.enabled = inTower;
		ELVONEXSquadDistantAttacks own = HelperDistantAttacks;
		if (own && own != WatchTowerDistantAttacks && own.enabled == inTower) own.enabled = !inTower;
	}

	public UpgradeData GetUpgradeData()
	{
		return Upgrade;
	}

	// ------------------------------------------------------------------ people and HP

	public GameObject InstantiateNewPerson(Vector3 position, Quaternion rotation, GameObject prefab)
	{
		if (!prefab) prefab = PersonPrefab;
		GameObject newPerson = prefab ? Instantiate(prefab, position, rotation) as GameObject : new GameObject("Person", typeof(ELVONEXSquadPersonController));
		newPerson.transform.position = position;
		newPerson.transform.parent = transform.parent;
		ELVONEXSquadPersonController person = newPerson.GetComponent<ELVONEXSquadPersonController>();
		person.MySquad = this;
		person.SetPlayer(Player);
		person.HPFracture = ELVONEXMainConfig.Get().GameplaySettings.DefaultHPFracture;
		return newPerson;
	}

	public void IniPersonsByCount(int count)
	{
		DestroyPeople();
		for (int i = 0; i < count; ++i) {
			AddPerson(InstantiateNewPerson(transform.position, Quaternion.identity, null).GetComponent<ELVONEXSquadPersonController>(), true);
		}
		UpdateHPSum();
		LayoutPeople(true);
		CalculateAvargePeoplePosition(true);
		UpdateFlagText(true);
	}

	void AddPerson(ELVONEXSquadPersonController person, bool active)
	{
		person.MySquad = this;
		person.SetPlayer(Player);
		person.IsActive = active;
		person.LLNode = active ? People.AddLast(person) : InactivePeople.AddLast(person);
	}

	/// <summary>
	/// Called by a person that walked onto the squad's tile: it becomes active.
	/// </summary>
	public void OnPersonArrived(ELVONEXSquadPersonController person)
	{
		if (person.LLNode != null && person.LLNode.List == InactivePeople) {
			InactivePeople.Remove(person.LLNode);
			person.LLNode = People.AddLast(person);
		}
		person.IsActive = true;
		UpdateHPSum();
		if (InactivePeople.Count <= 0) TimeSinceReachTile = 0f;
	}

	public void CleanListOfPeople(LinkedList<ELVONEXSquadPersonController> list)
	{
		LinkedListNode<ELVONEXSquadPersonController> node = list.First;
		while (node != null) {
			LinkedListNode<ELVONEXSquadPersonController> next = node.Next;
			if (!node.Value || node.Value.HPFracture <= 0.0001f) {
				if (node.Value) Destroy(node.Value.gameObject);
				list.Remove(node);
			}
			node = next;
		}
	}

	public void ReorganizeSquadDuringBattle()
	{
		LayoutPeople(false);
	}

	/// <summary>
	/// Gives every person a place in a grid inside the tile (MoveOffset) and sends it there.
	/// </summary>
	void LayoutPeople(bool instant)
	{
		int count = People.Count + InactivePeople.Count;
		int columns = Mathf.Max(1, Mathf.CeilToInt(Mathf.Sqrt(count)));
		int rows = Mathf.Max(1, Mathf.CeilToInt((float)count / columns));
		float spacing = 0.7f / columns;
		int index = 0;
		foreach (LinkedList<ELVONEXSquadPersonController> list in new LinkedList<ELVONEXSquadPersonController>[] { People, InactivePeople }) {
			foreach (ELVONEXSquadPersonController person in list) {
				person.MoveOffset = new Vector3((index % columns - (columns - 1) * 0.5f) * spacing, ((rows - 1) * 0.5f - index / columns) * spacing, 0f);
				Vector3 destination = CurrentPosition + person.MoveOffset;
				if (instant) {
					person.transform.position = destination;
				}
				else if (person.IsActive) {
					person.BeginMoveWithoutActivationChange(destination, 1f, 1f, 1f, false, true);
				}
				else {
					person.BeginMove(destination);
				}
				++index;
			}
		}
	}

	/// <summary>
	/// Removes HP from the last active people (and from walking people when canKillDuringMove);
	/// the squad is killed when nothing is left. Returns the HP removed.
	/// </summary>
	public float KillPeople(float amount, float killForce, bool fromCombat, bool canKillDuringMove, Vector3 fromSide)
	{
		float killed = KillFromList(People, amount);
		if (canKillDuringMove) {
			killed += KillFromList(InactivePeople, amount - killed);
		}
		UpdateHPSum();
		UpdateFlagText(false);
		if (PeopleHPSum + InactivePeopleHPSum <= 0.0001f) {
			Kill();
		}
		return killed;
	}

	float KillFromList(LinkedList<ELVONEXSquadPersonController> list, float amount)
	{
		float killed = 0f;
		while (amount - killed > 0.0001f && list.Count > 0) {
			ELVONEXSquadPersonController person = list.Last.Value;
			float taken = Mathf.Min(person.HPFracture, amount - killed);
			person.HPFracture -= taken;
			killed += taken;
			if (person.HPFracture <= 0.0001f) {
				list.RemoveLast();
				person.MySquad = null;
				Destroy(person.gameObject);
			}
		}
		return killed;
	}

	/// <summary>
	/// Rounds the HP total to whole people (never below one) through the last person.
	/// </summary>
	public bool RoundHP()
	{
		float fracture = ELVONEXMainConfig.Get().GameplaySettings.DefaultHPFracture;
		float total = PeopleHPSum + InactivePeopleHPSum;
		float rounded = Mathf.Max(fracture, Mathf.Round(total / fracture) * fracture);
		LinkedList<ELVONEXSquadPersonController> list = People.Count > 0 ? People : InactivePeople;
		if (list.Count <= 0 || Mathf.Abs(rounded - total) < 0.0001f) {
			return false;
		}
		list.Last.Value.HPFracture += rounded - total;
		CleanListOfPeople(list);
		UpdateHPSum();
		UpdateFlagText(false);
		return true;
	}

	public void Kill()
	{
		if (IsKilled) return;
		StopMovement();
		RemoveSquad();
	}

	/// <summary>
	/// Takes the squad off the board: it leaves its tile, gives its flag, line and mesh back to the
	/// pool and is destroyed (at the end of the frame without a delay).
	/// </summary>
	void RemoveSquad(float delay = 0f)
	{
		IsKilled = true;
		OnExitTile();
		ReleasePooledObjects();
		Destroy(gameObject, delay);
	}

	void ReleasePooledObjects()
	{
		ELVONEXPoolManager pool = ELVONEXPoolManager.Get();
		if (!pool) return;
		if (SquadFlag) pool.Push(SquadFlag.gameObject, ELVONEXPoolManager.ObjectType.SQUAD_FLAG);
		if (LineDrawer) {
			LineDrawer.SetPath(new ArrayList());
			pool.Push(LineDrawer.gameObject, ELVONEXPoolManager.ObjectType.SQUAD_LINE_DRAWER);
		}
		if (ClickableMesh) pool.Push(ClickableMesh, ELVONEXPoolManager.ObjectType.SQUAD_CLICKABLE_MESH);
		SquadFlag = null;
		LineDrawer = null;
		ClickableMesh = null;
	}

	void DestroyOwnedObjects()
	{
		if (SquadFlag) Destroy(SquadFlag.gameObject);
		if (MovementTargetSquadFlag) Destroy(MovementTargetSquadFlag.gameObject);
		if (LineDrawer) Destroy(LineDrawer.gameObject);
		if (ClickableMesh) Destroy(ClickableMesh);
		DestroyPeople();
	}

	void DestroyPeople()
	{
		foreach (ELVONEXSquadPersonController person in People) if (person) Destroy(person.gameObject);
		foreach (ELVONEXSquadPersonController person in InactivePeople) if (person) Destroy(person.gameObject);
		People.Clear();
		InactivePeople.Clear();
	}

	public void CalculateAvargePeoplePosition(bool force)
	{
		Vector3 sum = Vector3.zero;
		Vector3 spriteSum = Vector3.zero;
		int count = 0;
		foreach (LinkedList<ELVONEXSquadPersonController> list in new LinkedList<ELVONEXSquadPersonController>[] { People, InactivePeople }) {
			foreach (ELVONEXSquadPersonController person in list) {
				if (!person) continue;
				sum += person.transform.position;
				spriteSum += person.AnimPersonObject ? person.AnimPersonObject.transform.position : person.VisualPersonObject ? person.VisualPersonObject.transform.position : person.transform.position;
				++count;
			}
		}
		PreviousAvargePeoplePosition = AvargePeoplePosition;
		if (count > 0) {
			AvargePeoplePosition = sum / count;
			AvargeSpritePeoplePosition = spriteSum / count;
		}
		else if (force) {
			AvargePeoplePosition = AvargeSpritePeoplePosition = transform.position;
		}
	}

	public void UpdateTileUnderPerson()
	{
		foreach (ELVONEXSquadPersonController person in People) person.TileUnder = ELVONEXWorldController.Get().GetTileControllerAt(person.transform.position);
		foreach (ELVONEXSquadPersonController person in InactivePeople) person.TileUnder = ELVONEXWorldController.Get().GetTileControllerAt(person.transform.position);
		if (SquadFlag) SquadFlag.TileUnder = MyTile;
	}

	// ------------------------------------------------------------------ flag

	public void UpdateFlagGraphics()
	{
		if (!SquadFlag) return;
		SquadFlag.gameObject.BroadcastMessage("SetPlayer", Player, SendMessageOptions.DontRequireReceiver);
		if (SquadFlag.SymbolObject && SquadSymbol) {
			SpriteRenderer symbol = SquadFlag.SymbolObject.GetComponent<SpriteRenderer>();
			if (symbol) symbol.sprite = SquadSymbol;
		}
	}

	/// <summary>
	/// Shows the number of people (the HP total rounded up) on the flag when it changed.
	/// </summary>
	public void UpdateFlagText(bool force)
	{
		int count = Mathf.CeilToInt(PeopleHPSum + InactivePeopleHPSum - 0.0001f);
		if (!force && count == LastFlagCount) return;
		LastFlagCount = count;
		if (!SquadFlag) return;
		TextMesh[] texts = SquadFlag.GetTextMeshes();
		if (texts == null) return;
		foreach (TextMesh text in texts) text.text = count.ToString();
	}

	/// <summary>
	/// Puts the target flag, with the number of people sent, on the last tile of the path, or
	/// removes it when the squad is not moving.
	/// </summary>
	public void RefreshDestinationTile()
	{
		if (!DuringMovement || Path.Count <= 0) {
			RemoveTargetFlag();
			return;
		}
		if (!MovementTargetSquadFlag && ELVONEXPoolManager.Get()) {
			GameObject flag = ELVONEXPoolManager.Get().Pull(ELVONEXPoolManager.ObjectType.SQUAD_FLAG, Player);
			if (flag) {
				MovementTargetSquadFlag = flag.GetComponent<ELVONEXFlagController>();
				MovementTargetSquadFlag.Start();
				flag.BroadcastMessage("SetPlayer", Player, SendMessageOptions.DontRequireReceiver);
			}
		}
		if (!MovementTargetSquadFlag) return;
		Vector3 destination = (Vector3)Path[Path.Count - 1];
		PlaceFollower(MovementTargetSquadFlag.gameObject, destination + ELVONEXMainConfig.Get().GraphicsSettings.GetDefaultFlagOffset(), true);
		MovementTargetSquadFlag.TileUnder = ELVONEXWorldController.Get().GetTileControllerAt(destination);
		TargetFlagTextElements = MovementTargetSquadFlag.GetTextMeshes();
		if (TargetFlagTextElements != null) {
			float total = PeopleHPSum + InactivePeopleHPSum;
			int sent = Mathf.CeilToInt((PeopleToSend > 0f ? Mathf.Min(PeopleToSend, total) : total) - 0.0001f);
			foreach (TextMesh text in TargetFlagTextElements) text.text = sent.ToString();
		}
	}

	public void ClearTargetFlagTextElements()
	{
		if (TargetFlagTextElements != null) {
			foreach (TextMesh text in TargetFlagTextElements) if (text) text.text = string.Empty;
		}
		TargetFlagTextElements = null;
	}

	// ------------------------------------------------------------------ tiles and movement

	public void OnEnterTile()
	{
		if (!MyTile || IsRegisteredOnTile) return;
		IsRegisteredOnTile = true;
		if (!ThisDummy) MyTile.SquadsList.Add(this);
		MyTile.AllSquadsList.Add(this);
		foreach (ELVONEXSquadDistantAttacks attacks in GetComponents<ELVONEXSquadDistantAttacks>()) attacks.EnterTile(MyTile);
		if (SquadFlag) SquadFlag.TileUnder = MyTile;
		TimeSinceReachTile = 0f;
		UpdateWatchTower();
	}

	public void OnExitTile()
	{
		if (!IsRegisteredOnTile) return;
		IsRegisteredOnTile = false;
		if (!MyTile) return;
		MyTile.SquadsList.Remove(this);
		MyTile.AllSquadsList.Remove(this);
		foreach (ELVONEXSquadDistantAttacks attacks in GetComponents<ELVONEXSquadDistantAttacks>()) attacks.ExitTile(MyTile);
		if (MyTile.LastMorphingSquad == this) MyTile.DuringMorph = false;
		if (IsDuringCombat) {
			IsDuringCombat = false;
			MyTile.DuringCombat = false;
		}
	}

	/// <summary>
	/// Sends PeopleToSend of the squad's HP (all of it when 0) along Path: those people leave as a
	/// new squad, made from this one, which is returned; this squad is removed when nobody stays.
	/// Null when nothing leaves, as for a dragon resting while exhausted (as StartMovement has it).
	/// </summary>
	public ELVONEXSquadController MoveAlongPath(bool overrideTask, CYEAISquadHelper.TASK task)
	{
		float total = PeopleHPSum + InactivePeopleHPSum;
		if (ThisDummy || Path.Count <= 0 || total <= 0f || (ThisDragon && ThisDragon.StopMovementDuringRegeneration && ThisDragon.IsExhausted)) {
			Path.Clear();
			DuringMovement = false;
			return null;
		}
		ELVONEXSquadController mover = SplitOff(PeopleToSend > 0f ? Mathf.Min(PeopleToSend, total) : total);
		if (overrideTask) mover.AITask = task;
		mover.StepToNextTile(NetID);
		if (PeopleHPSum + InactivePeopleHPSum <= 0.0001f) {
			// Kept a moment so the new squad's ranged attack can take over its timers in Start.
			RemoveSquad(0.1f);
		}
		return mover;
	}

	ELVONEXSquadController SplitOff(float amount)
	{
		List<ELVONEXSquadPersonController> moving = TransferPeople(amount);
		GameObject clone = Instantiate(gameObject, transform.position, transform.rotation) as GameObject;
		clone.SetActive(true);
		// Children are attack markers and reload bars of this squad; the new squad makes its own.
		for (int i = clone.transform.childCount - 1; i >= 0; --i) {
			Destroy(clone.transform.GetChild(i).gameObject);
		}
		clone.transform.parent = transform.parent;
		ELVONEXSquadController squad = clone.GetComponent<ELVONEXSquadController>();
		squad.FromSquad = this;
		if (ELVONEXNetArmyController.Get()) {
			squad.NetID = ELVONEXNetArmyController.Get().GetNextSquadNetId(Player);
		}
		squad.MyTile = MyTile;
		squad.CurrentPosition = CurrentPosition;
		squad.PreviousPosition = PreviousPosition;
		squad.OnEnterTile();
		foreach (ELVONEXSquadPersonController person in moving) {
			squad.AddPerson(person, person.IsActive);
		}
		squad.UpdateHPSum();
		squad.PeopleToSend = squad.PeopleHPSum + squad.InactivePeopleHPSum;
		squad.Path = new ArrayList(Path);
		squad.DrawPath = new ArrayList(DrawPath);
		squad.DuringMovement = true;
		squad.HasDeparted = true;
		squad.LayoutPeople(false);
		squad.CalculateAvargePeoplePosition(true);
		squad.UpdateFlagGraphics();
		squad.UpdateFlagText(true);
		if (SquadFlag && squad.SquadFlag) {
			PlaceFollower(squad.SquadFlag.gameObject, SquadFlag.transform.position, true);
		}

		Path.Clear();
		DrawPath.Clear();
		DuringMovement = false;
		if (LineDrawer) LineDrawer.SetPath(DrawPath);
		ReorganizeSquadDuringBattle();
		UpdateFlagText(true);
		squad.RefreshDestinationTile();
		RefreshDestinationTile();
		return squad;
	}

	/// <summary>
	/// The squad moves to the next tile of the path at once; its people walk there and become
	/// active as they arrive. Online, a step of this side's squad is sent from sourceNetID.
	/// </summary>
	void StepToNextTile(int sourceNetID)
	{
		ELVONEXTileController nextTile = null;
		while (Path.Count > 0 && (!nextTile || nextTile == MyTile)) {
			nextTile = ELVONEXWorldController.Get().GetTileControllerAt((Vector3)Path[0]);
			Path.RemoveAt(0);
		}
		if (!nextTile || nextTile == MyTile) return;

		PreviousPosition = transform.position;
		PreviousTile = RealPreviousTile = MyTile;
		OnExitTile();
		MyTile = nextTile;
		Vector3 position = nextTile.transform.position;
		position.z = transform.position.z;
		transform.position = CurrentPosition = position;
		OnEnterTile();

		foreach (ELVONEXSquadPersonController person in People) {
			person.IsActive = false;
			person.LLNode = InactivePeople.AddLast(person);
		}
		People.Clear();
		foreach (ELVONEXSquadPersonController person in InactivePeople) {
			person.BeginMove(position + person.MoveOffset);
		}
		UpdateHPSum();
		if (ELVONEXNetArmyController.Get() && Player != ELVONEXNetArmyController.Get().Player) {
			ELVONEXNetArmyController.Get().MoveSquad(sourceNetID, NetID, position, InactivePeopleHPSum);
		}

		int reached = -1;
		for (int i = 0; i < DrawPath.Count; ++i) {
			Vector3 drawn = ((ELVONEXLineDrawer.PathVertex)DrawPath[i]).Position;
			if (Mathf.Abs(drawn.x - position.x) < 0.01f && Mathf.Abs(drawn.y - position.y) < 0.01f) {
				reached = i;
				break;
			}
		}
		if (reached > 0) DrawPath.RemoveRange(0, reached);
		if (LineDrawer) LineDrawer.SetPath(Path.Count > 0 ? DrawPath : new ArrayList());
	}

	/// <summary>
	/// Goes on with the path once every person has arrived and the squad is neither fighting,
	/// pinned by a blocking distant attack nor waiting for its foreign tile to be seized.
	/// </summary>
	void UpdateMovement()
	{
		if (!DuringMovement || InactivePeople.Count > 0 || People.Count <= 0) return;
		if (Path.Count <= 0) {
			HasDeparted = false;
			StopMovement();
			JoinSquadOnTile();
			return;
		}
		if (IsDuringCombat || IsUnderBlocking()) return;
		if (ThisDragon && ThisDragon.StopMovementDuringRegeneration && ThisDragon.IsExhausted) return;
		WaitForTileSeizure = MustSeizeBeforeLeaving(ELVONEXWorldController.Get().GetTileControllerAt((Vector3)Path[0]));
		if (WaitForTileSeizure) return;
		if (HasDeparted) {
			StepToNextTile(NetID);
		}
		else {
			MoveAlongPath(false, AITask);
		}
	}

	bool CanSeize()
	{
		return !ThisDummy && (Player == ELVONEX_PLAYER.PLAYER1 || Player == ELVONEX_PLAYER.PLAYER2);
	}

	bool IsForeign(ELVONEXTileController tile)
	{
		return tile.Player != Player && tile.Player != ELVONEX_PLAYER.NEUTRAL;
	}

	bool MustSeizeBeforeLeaving(ELVONEXTileController nextTile)
	{
		if (!CanSeize() || AlwaysCanMoveOnAllTiles || ELVONEXMainConfig.Get().GameplaySettings.CanMoveFromEnemyToEnemyTile) return false;
		return MyTile && nextTile && IsForeign(MyTile) && IsForeign(nextTile);
	}

	/// <summary>
	/// Active people on a foreign tile convert it, faster with more HP; at full progress the tile
	/// changes owner. Fighting or being shot at pauses it.
	/// </summary>
	void UpdateSeizure(float deltaTime)
	{
		if (!MyTile || !CanSeize() || People.Count <= 0 || IsDuringCombat || UnderActiveDistantAttackTimer > 0f) return;
		if (!MyTile.Enterable || !IsForeign(MyTile)) return;
		if (MyTile.LastMorphingSquad != this) {
			if (!MyTile.LastMorphingSquad || MyTile.LastMorphingSquad.Player != Player) MyTile.MorphProgress = 0f;
			MyTile.LastMorphingSquad = this;
		}
		MyTile.DuringMorph = true;
		MyTile.MorphProgress += deltaTime * MyTile.MorphingSpeedPerPerson * RealTileMorphingSpeed * PeopleHPSum;
		if (MyTile.MorphProgress >= 1f) {
			MyTile.MorphProgress = 0f;
			MyTile.DuringMorph = false;
			MyTile.Player = Player;
		}
	}

	/// <summary>
	/// A squad that arrives where a resting squad of the same side and type stands joins it.
	/// </summary>
	void JoinSquadOnTile()
	{
		if (!MyTile || ThisDummy || ThisIsDragon) return;
		foreach (ELVONEXSquadController other in MyTile.SquadsList) {
			if (other == this || other.IsKilled || other.Player != Player || other.SquadType != SquadType || other.ThisIsDragon || other.DuringMovement) continue;
			foreach (ELVONEXSquadPersonController person in People) other.AddPerson(person, true);
			foreach (ELVONEXSquadPersonController person in InactivePeople) other.AddPerson(person, false);
			People.Clear();
			InactivePeople.Clear();
			other.UpdateHPSum();
			other.ReorganizeSquadDuringBattle();
			other.UpdateFlagText(true);
			UpdateHPSum();
			RemoveSquad();
			return;
		}
	}

	// ------------------------------------------------------------------ combat

	bool IsHostile(ELVONEXSquadController other)
	{
		return other && other != this && !other.IsKilled && other.Player != Player && Player != ELVONEX_PLAYER.NONE && other.Player != ELVONEX_PLAYER.NONE;
	}

	/// <summary>
	/// Marks the squad and its tile as in melee while a hostile squad with active people shares the
	/// tile; the world's combat tick deals the melee damage.
	/// </summary>
	void UpdateCombatState()
	{
		bool fighting = false;
		if (MyTile && People.Count > 0) {
			foreach (ELVONEXSquadController other in MyTile.SquadsList) {
				if (IsHostile(other) && other.People.Count > 0) fighting = true;
			}
		}
		if (fighting) MyTile.DuringCombat = true;
		else if (IsDuringCombat && MyTile) MyTile.DuringCombat = false;
		IsDuringCombat = fighting;
	}

	public bool IsUnderBlocking()
	{
		return BlockingTimer > 0f;
	}

	public void ResetAllBlockings()
	{
		BlockingTimer = 0f;
		AttackingDistantAttackSquads.Clear();
	}

	/// <summary>
	/// A blocking ranged attack pins the squad: it does not go on along its path until the attack
	/// stops renewing this for a combat tick and a half. True when the squad was not pinned yet.
	/// </summary>
	public bool NotifyUnderBlockingDistantAttack(ELVONEXSquadDistantAttacks attacks)
	{
		bool wasBlocked = IsUnderBlocking();
		BlockingTimer = ELVONEXMainConfig.Get().CombatSettings.CombatTickInterval * attacks.PeopleKillIntervalMult * 1.5f;
		return !wasBlocked;
	}

	public void NotifyUnderActiveDistantAttack()
	{
		UnderActiveDistantAttackTimer = ELVONEXMainConfig.Get().CombatSettings.CombatTickInterval * 1.5f;
	}

	/// <summary>
	/// Records an attacker shooting at this squad; true when it is a new one.
	/// </summary>
	public bool NotifyUnderDistantAttack(ELVONEXSquadDistantAttacks attacks)
	{
		if (AttackingDistantAttackSquads.Contains(attacks)) return false;
		AttackingDistantAttackSquads.Add(attacks);
		return true;
	}

	public void SetDistantCombat(bool value)
	{
		foreach (ELVONEXSquadPersonController person in People) if (person && person.InDistantCombat != value) person.SetDistantCombat(value);
		foreach (ELVONEXSquadPersonController person in InactivePeople) if (person && person.InDistantCombat != value) person.SetDistantCombat(value);
	}

	/// <summary>
	/// Friendly squads with people on the eight neighbour tiles each add AttackBoostPerNeighbor
	/// for the duration of one attack; ResetAttackMultiplier ends it.
	/// </summary>
	public void UpdateAttackMultiplier()
	{
		AttackBoostMultByNeighbors = 1f;
		if (AttackBoostPerNeighbor == 0f || !MyTile) return;
		for (int x = -1; x <= 1; ++x) {
			for (int y = -1; y <= 1; ++y) {
				if (x == 0 && y == 0) continue;
				ELVONEXTileController tile = ELVONEXWorldController.Get().GetTileControllerAt(MyTile.transform.position + new Vector3(x, y, 0f));
				if (!tile) continue;
				foreach (ELVONEXSquadController other in tile.SquadsList) {
					if (other.Player == Player && other.People.Count > 0) {
						AttackBoostMultByNeighbors += AttackBoostPerNeighbor;
						break;
					}
				}
			}
		}
	}

	public void ResetAttackMultiplier()
	{
		AttackBoostMultByNeighbors = 1f;
	}

	bool IsInSmoke()
	{
		if (!MyTile) return false;
		foreach (ELVONEXItem item in MyTile.AllItemsList) {
			if (item && item.HelperSmokescreen) return true;
		}
		return false;
	}
}
