using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scene singleton of a battle or of the story map. It holds the tile grid and its walking graph,
/// the lists the squads, buildings, items, setup slots and ranged squads register in, the sides,
/// the combat tick and the end of the battle.
/// </summary>
public class ELVONEXWorldController : MonoBehaviour
{
	/// <summary>
	/// Damage one ranged shot does; queued by RegisterDistantCombatDamage and applied after the
	/// frame's ticks.
	/// </summary>
	public class DistantCombatDamage
	{
		public ELVONEXSquadDistantAttacks DamagerDistantAttacksSquad;
		public ELVONEXSquadController SquadToDamage;
		public int SquadToDamageNetID;
		public float KillCount;
		public float KillForce;
		public ELVONEX_PLAYER KillerPlayer;
		public string KillerSquadType;
		public Vector3 AttackFromSide;
	}

	/// <summary>
	/// The walking graph: one vertex per tile, edges to the 8 neighbours.
	/// </summary>
	public class Graph
	{
		public ELVONEXWalkingVertex[] Vertices = new ELVONEXWalkingVertex[0];
		public int SizeX;
		public int SizeY;
		static ELVONEXFindPathCostEvaluator BaseEvaluator = new ELVONEXFindPathCostEvaluator();

		public ELVONEXWalkingVertex GetVertex(Vector2 index)
		{
			int x = Mathf.RoundToInt(index.x);
			int y = Mathf.RoundToInt(index.y);
			if (x < 0 || y < 0 || x >= SizeX || y >= SizeY)
				return null;
			return Vertices[x + y * SizeX];
		}

		/// <summary>
		/// Cheapest route by the evaluator, found with A*. The start is left out, so the list holds
		/// the steps to walk; it is empty when there is no route. With no evaluator every step costs
		/// 1 and the heuristic is heuristicWeight times the step distance; an evaluator may make
		/// steps cheaper than 1, so its search runs without heuristic (Dijkstra) to stay exact.
		/// maxCost above 0 drops longer routes.
		/// </summary>
		public List<ELVONEXPathVertex> FindPath(Vector2 fromIndex, Vector2 toIndex, ELVONEX_PLAYER player, float heuristicWeight, ELVONEXFindPathCostEvaluator evaluator, float maxCost)
		{
			List<ELVONEXPathVertex> result = new List<ELVONEXPathVertex>();
			ELVONEXWalkingVertex from = GetVertex(fromIndex);
			ELVONEXWalkingVertex to = GetVertex(toIndex);
			if (from == null || to == null || from == to)
				return result;
			if (evaluator == null)
				evaluator = BaseEvaluator;
			else
				heuristicWeight = 0f;

			int count = Vertices.Length;
			float[] cost = new float[count];
			ELVONEXWalkingEdge[] via = new ELVONEXWalkingEdge[count];
			bool[] closed = new bool[count];
			for (int i = 0; i < count; i++)
				cost[i] = float.MaxValue;
			List<ELVONEXWalkingVertex> open = new List<ELVONEXWalkingVertex>();
			cost[from.Index] = 0f;
			open.Add(from);

			while (open.Count > 0)
			{
				int best = 0;
				float bestValue = float.MaxValue;
				for (int i = 0; i < open.Count; i++)
				{
					Vector2 d = open[i].Index2D - to.Index2D;
					float value = cost[open[i].Index] + heuristicWeight * Mathf.Max(Mathf.Abs(d.x), Mathf.Abs(d.y));
					if (value < bestValue)
					{
						bestValue = value;
						best = i;
					}
				}
				ELVONEXWalkingVertex v = open[best];
				open.RemoveAt(best);
				if (v == to)
					break;
				closed[v.Index] = true;

				foreach (ELVONEXWalkingEdge edge in v.Edges)
				{
					int n = edge.ConnectTo.Index;
					if (closed[n] || !evaluator.IsEdgePossible(edge, from, to))
						continue;
					float c = cost[v.Index] + evaluator.CalculateEdgeCost(edge, from, to);
					if ((maxCost > 0f && c > maxCost) || c >= cost[n])
						continue;
					if (cost[n] == float.MaxValue)
						open.Add(edge.ConnectTo);
					cost[n] = c;
					via[n] = edge;
				}
			}

			for (ELVONEXWalkingEdge e = via[to.Index]; e != null; e = via[e.ConnectFrom.Index])
			{
				ELVONEXPathVertex step = new ELVONEXPathVertex();
				step.Vertex = e.ConnectTo;
				result.Insert(0, step);
			}
			return result;
		}
	}

	private static ELVONEXWorldController m_Instance;

	public static bool IsStoryMap
	{
		get { return Get() && Get().StoryMapController; }
	}

	public static ELVONEXWorldController Get()
	{
		if (!m_Instance)
		{
			m_Instance = FindObjectOfType<ELVONEXWorldController>();
		}
		return m_Instance;
	}

	public ELVONEXStoryMapController StoryMapController;
	public ELVONEXCameraController MainCamera;
	public GameObject BuildingsContainerObject;
	public GameObject SquadsContainerObject;
	public float MeleeDamagePerTick = 0.25f;

	[HideInInspector] public ELVONEXBattleState BattleState;
	[HideInInspector] public bool FinishedGame = false;
	[HideInInspector] public ELVONEX_GAMERESULTTYPE GameResult = ELVONEX_GAMERESULTTYPE.DRAW;
	[HideInInspector] public float TimeSinceAwake = 0f;
	[HideInInspector] public float UnscaledTimeSinceAwake = 0f;
	[HideInInspector] public ELVONEXSquadController FinalStrikeSquadForPlayer1;
	[HideInInspector] public ELVONEXSquadController FinalStrikeSquadForPlayer2;

	[HideInInspector] public List<ELVONEXSquadController> AllSquads = new List<ELVONEXSquadController>();
	[HideInInspector] public List<ELVONEXBuildingController> AllBuildings = new List<ELVONEXBuildingController>();
	[HideInInspector] public List<ELVONEXItem> AllItems = new List<ELVONEXItem>();
	[HideInInspector] public List<ELVONEXSetupSlotController> AllSetupSlots = new List<ELVONEXSetupSlotController>();
	[HideInInspector] public List<ELVONEXSquadDistantAttacks> AllDistantAttackSquads = new List<ELVONEXSquadDistantAttacks>();

	[HideInInspector] public bool GridDirty = true;
	private Graph Walking = new Graph();
	private ELVONEXTileController[] Tiles = new ELVONEXTileController[0];
	private Vector2 GridOrigin = Vector2.zero;
	private Bounds Bounds;

	private ELVONEX_PLAYER LeadingPlayer = ELVONEX_PLAYER.PLAYER1;
	private List<DistantCombatDamage> PendingDamages = new List<DistantCombatDamage>();
	private float CombatTickTimer = 0f;
	private bool WasStart = false;
	private List<ELVONEXStuffToShow> QueuedStuff = new List<ELVONEXStuffToShow>();
	private ELVONEXStuffToShow CurrentStuff;

	void Awake()
	{
		m_Instance = this;
		FindSceneControllers();
		// Before the scene's other Awakes: the shop reads the campaign in its Awake.
		ELVONEXGameStateController gsc = ELVONEXGameStateController.Get();
		if (gsc && gsc.CurrentCampaign == null)
			gsc.UpdateCurrentCampaign();
	}

	private void FindSceneControllers()
	{
		if (!StoryMapController)
			StoryMapController = FindObjectOfType<ELVONEXStoryMapController>();
		if (!MainCamera && Camera.main)
			MainCamera = Camera.main.GetComponent<ELVONEXCameraController>();
	}

	/// <summary>
	/// Also called by the setup phase before its own start, so it runs only once.
	/// </summary>
	public void Start()
	{
		if (WasStart)
			return;
		WasStart = true;
		FindSceneControllers();
		EnsureGrid();

		ELVONEXGameStateController gsc = ELVONEXGameStateController.Get();
		if (!gsc)
			return;
		if (IsStoryMap)
			return;

		string sceneName = Application.loadedLevelName;
		if (gsc.CurrentCampaign != null)
		{
			foreach (ELVONEXBattleState s in gsc.CurrentCampaign.VisitedBattles)
			{
				if (s != null && s.NameID == sceneName)
					BattleState = s;
			}
		}
		if (BattleState == null)
		{
			BattleState = new ELVONEXBattleState();
			BattleState.NameID = sceneName;
			if (gsc.CurrentCampaign != null)
				gsc.CurrentCampaign.VisitedBattles.Add(BattleState);
		}
		gsc.WasUpdateStatisticsBeforeBattle = false;
		gsc.WasUpdateStatisticsAfterBattle = false;
		gsc.UpdateStatisticsBeforeBattle();
	}

	void OnDestroy()
	{
		if (m_Instance == this)
			m_Instance = null;
	}

	void Update()
	{
		TimeSinceAwake += Time.deltaTime;
		UnscaledTimeSinceAwake += Time.unscaledDeltaTime;
		UpdateStuffQueue();

		if (FinishedGame || Time.timeScale <= 0f)
			return;

		// Ranged squads keep their own tick timers, so they are ticked every frame; damage is
		// applied after the loop because a killed squad leaves the list.
		foreach (ELVONEXSquadDistantAttacks da in AllDistantAttackSquads.ToArray())
		{
			if (da)
				da.TickDistantAttacks();
		}
		ApplyPendingDamages();

		CombatTickTimer += Time.deltaTime;
		float interval = ELVONEXMainConfig.Get().CombatSettings.CombatTickInterval;
		if (CombatTickTimer >= interval)
		{
			CombatTickTimer = 0f;
			TickMelee();
		}

		CheckEndOfBattle();
	}

	///////////////////////////////////////////////////////////
	// GRID
	///////////////////////////////////////////////////////////

	public Graph WalkingGraph
	{
		get { EnsureGrid(); return Walking; }
	}

	public int SizeX
	{
		get { EnsureGrid(); return Walking.SizeX; }
	}

	public int SizeY
	{
		get { EnsureGrid(); return Walking.SizeY; }
	}

	public Bounds GlobalBounds
	{
		get { EnsureGrid(); return Bounds; }
	}

	/// <summary>
	/// Collects the scene's tiles (one unit apart) into the grid and links every tile to its 8
	/// neighbours.
	/// </summary>
	private void EnsureGrid()
	{
		if (!GridDirty)
			return;
		GridDirty = false;
		ELVONEXTileController[] found = FindObjectsOfType<ELVONEXTileController>();
		if (found.Length == 0)
		{
			Tiles = new ELVONEXTileController[0];
			Walking = new Graph();
			return;
		}
		Vector2 min = found[0].transform.position;
		Vector2 max = min;
		foreach (ELVONEXTileController t in found)
		{
			Vector3 p = t.transform.position;
			min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
			max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
		}
		GridOrigin = min;
		Bounds = new Bounds((min + max) * 0.5f, new Vector3(max.x - min.x + 1f, max.y - min.y + 1f, 0f));

		Graph graph = new Graph();
		graph.SizeX = Mathf.RoundToInt(max.x - min.x) + 1;
		graph.SizeY = Mathf.RoundToInt(max.y - min.y) + 1;
		graph.Vertices = new ELVONEXWalkingVertex[graph.SizeX * graph.SizeY];
		Tiles = new ELVONEXTileController[graph.Vertices.Length];
		foreach (ELVONEXTileController t in found)
		{
			Vector3 index = CalculateIndexOfPositon(t.transform.position);
			ELVONEXWalkingVertex v = new ELVONEXWalkingVertex();
			v.Tile = t;
			v.Index = (int)index.x + (int)index.y * graph.SizeX;
			v.Index2D = index;
			v.Position = t.transform.position;
			t.TileIndex = index;
			Tiles[v.Index] = t;
			graph.Vertices[v.Index] = v;
		}
		foreach (ELVONEXWalkingVertex v in graph.Vertices)
		{
			if (v == null)
				continue;
			for (int dx = -1; dx <= 1; dx++)
			{
				for (int dy = -1; dy <= 1; dy++)
				{
					ELVONEXWalkingVertex n = (dx == 0 && dy == 0) ? null : graph.GetVertex(v.Index2D + new Vector2(dx, dy));
					if (n != null)
					{
						ELVONEXWalkingEdge edge = new ELVONEXWalkingEdge();
						edge.ConnectFrom = v;
						edge.ConnectTo = n;
						v.Edges.Add(edge);
					}
				}
			}
		}
		Walking = graph;
	}

	public Vector3 CalculateIndexOfPositon(Vector3 position)
	{
		EnsureGrid();
		return new Vector3(Mathf.Round(position.x - GridOrigin.x), Mathf.Round(position.y - GridOrigin.y), 0f);
	}

	public Vector3 SnapToEveryTile(Vector3 position)
	{
		Vector3 index = CalculateIndexOfPositon(position);
		return new Vector3(GridOrigin.x + index.x, GridOrigin.y + index.y, position.z);
	}

	public ELVONEXTileController GetTileAtIndex(int x, int y)
	{
		EnsureGrid();
		if (x < 0 || y < 0 || x >= Walking.SizeX || y >= Walking.SizeY)
			return null;
		return Tiles[x + y * Walking.SizeX];
	}

	public ELVONEXTileController GetTileControllerAt(Vector3 position)
	{
		EnsureGrid();
		Vector3 index = CalculateIndexOfPositon(position);
		return GetTileAtIndex((int)index.x, (int)index.y);
	}

	/// <summary>
	/// The squads on the tile at position; without dummies only the real squads. Null off the grid.
	/// </summary>
	public List<ELVONEXSquadController> GetSquadAt(Vector3 position, bool withDummies = true)
	{
		ELVONEXTileController tile = GetTileControllerAt(position);
		if (!tile)
			return null;
		return withDummies ? tile.AllSquadsList : tile.SquadsList;
	}

	public List<ELVONEXItem> GetItemsAt(Vector3 position)
	{
		ELVONEXTileController tile = GetTileControllerAt(position);
		return tile ? tile.AllItemsList : null;
	}

	/// <summary>
	/// Cuts the sprite to the given fraction of its height, from the bottom (or the top), moved by
	/// yOffset world units, keeping the kept part where it was.
	/// </summary>
	public void UpdateMorphSprite(SpriteRenderer target, Sprite sprite, float fraction, bool fromTop, float yOffset)
	{
		if (!target || !sprite)
			return;
		Rect full = sprite.rect;
		Rect part = full;
		part.height = Mathf.Clamp(full.height * fraction + yOffset * sprite.pixelsPerUnit, 1f, full.height);
		if (fromTop)
			part.y = full.y + full.height - part.height;
		Vector2 pivot = sprite.pivot - new Vector2(0f, part.y - full.y);
		target.sprite = Sprite.Create(sprite.texture, part, new Vector2(pivot.x / part.width, pivot.y / part.height), sprite.pixelsPerUnit);
	}

	///////////////////////////////////////////////////////////
	// SIDES
	///////////////////////////////////////////////////////////

	public ELVONEX_PLAYER GetLeadingPlayer()
	{
		return LeadingPlayer;
	}

	public void SetLeadingPlayer(ELVONEX_PLAYER player)
	{
		LeadingPlayer = player;
	}

	public ELVONEX_PLAYER GetOpponentPlayer()
	{
		return LeadingPlayer == ELVONEX_PLAYER.PLAYER2 ? ELVONEX_PLAYER.PLAYER1 : ELVONEX_PLAYER.PLAYER2;
	}

	/// <summary>
	/// The enabled human army on this object that plays the player, or null.
	/// </summary>
	public ELVONEXHumanArmyController GetHumanArmyController(ELVONEX_PLAYER player)
	{
		foreach (ELVONEXHumanArmyController human in GetComponents<ELVONEXHumanArmyController>())
		{
			if (human.enabled && human.Player == player)
				return human;
		}
		return null;
	}

	public bool IsHumanArmyControllerForPlayer1
	{
		get { return GetHumanArmyController(ELVONEX_PLAYER.PLAYER1); }
	}

	public bool IsHumanArmyControllerForPlayer2
	{
		get { return GetHumanArmyController(ELVONEX_PLAYER.PLAYER2); }
	}

	///////////////////////////////////////////////////////////
	// COMBAT
	///////////////////////////////////////////////////////////

	public void RegisterDistantCombatDamage(DistantCombatDamage damage)
	{
		PendingDamages.Add(damage);
	}

	public void DamageSquad(DistantCombatDamage damage)
	{
		ELVONEXSquadController squad = damage.SquadToDamage;
		if (!squad && ELVONEXNetArmyController.Get() && ELVONEXNetArmyController.Get().GetNetViewController())
			squad = ELVONEXNetArmyController.Get().GetNetViewController().GetSquadByNetId(damage.SquadToDamageNetID);
		if (!squad || squad.IsKilled || damage.KillCount <= 0f)
			return;
		ELVONEXSquadDistantAttacks damager = damage.DamagerDistantAttacksSquad;
		bool inMove = damager && damager.AttackTargetsInMove;
		bool byBoss = damager && damager.OwnerSquad && damager.OwnerSquad.ThisIsDragon;
		CountKills(damage.KillerPlayer, squad, squad.KillPeople(damage.KillCount, damage.KillForce, false, inMove, damage.AttackFromSide));
		if (ELVONEXNetArmyController.Get())
			ELVONEXNetArmyController.Get().KillPeopleComplex(squad.NetID, damage.KillCount, damage.KillForce, false, inMove, damage.AttackFromSide.x, damage.AttackFromSide.y, byBoss);
	}

	private void ApplyPendingDamages()
	{
		List<DistantCombatDamage> damages = PendingDamages;
		PendingDamages = new List<DistantCombatDamage>();
		foreach (DistantCombatDamage damage in damages)
			DamageSquad(damage);
	}

	/// <summary>
	/// On every tile in combat each squad hits the enemy squads there with MeleeDamagePerTick of
	/// its HP, split between them and at least MinimumKillCountPerSquad (+25%) like a ranged hit;
	/// all hits of a tick are worked out before any is dealt.
	/// </summary>
	private void TickMelee()
	{
		List<DistantCombatDamage> hits = new List<DistantCombatDamage>();
		foreach (ELVONEXTileController tile in Tiles)
		{
			if (!tile || !tile.DuringCombat)
				continue;
			foreach (ELVONEXSquadController attacker in tile.SquadsList)
			{
				if (!attacker || attacker.IsKilled || attacker.Player == ELVONEX_PLAYER.NONE)
					continue;
				List<ELVONEXSquadController> enemies = new List<ELVONEXSquadController>();
				foreach (ELVONEXSquadController s in tile.SquadsList)
				{
					if (s && !s.IsKilled && s.Player != attacker.Player && s.Player != ELVONEX_PLAYER.NONE)
						enemies.Add(s);
				}
				float killCount = attacker.PeopleHPSumValue * MeleeDamagePerTick / Mathf.Max(enemies.Count, 1);
				if (killCount > 0f)
					killCount = Mathf.Max(killCount, ELVONEXMainConfig.Get().GameplaySettings.MinimumKillCountPerSquad + killCount * 0.25f);
				foreach (ELVONEXSquadController enemy in enemies)
				{
					DistantCombatDamage hit = new DistantCombatDamage();
					hit.SquadToDamage = enemy;
					hit.KillCount = hit.KillForce = killCount;
					hit.KillerPlayer = attacker.Player;
					hit.AttackFromSide = enemy.transform.position - attacker.transform.position;
					hits.Add(hit);
				}
			}
		}
		foreach (DistantCombatDamage hit in hits)
		{
			if (hit.SquadToDamage && !hit.SquadToDamage.IsKilled && hit.KillCount > 0f)
				CountKills(hit.KillerPlayer, hit.SquadToDamage, hit.SquadToDamage.KillPeople(hit.KillCount, hit.KillForce, true, false, hit.AttackFromSide));
		}
	}

	/// <summary>
	/// Each person of another side that a human player's squads kill counts one: in TotalMultiKills
	/// in an online match, in TotalSingleKills otherwise.
	/// </summary>
	private void CountKills(ELVONEX_PLAYER killer, ELVONEXSquadController squad, float killedHP)
	{
		ELVONEXGameStateController gsc = ELVONEXGameStateController.Get();
		if (!gsc || squad.Player == killer || !GetHumanArmyController(killer))
			return;
		float people = killedHP / ELVONEXMainConfig.Get().GameplaySettings.DefaultHPFracture;
		if (ELVONEXNetArmyController.Get())
			gsc.GameState.GlobalStatistics.TotalMultiKills += people;
		else
			gsc.GameState.GlobalStatistics.TotalSingleKills += people;
	}

	///////////////////////////////////////////////////////////
	// END OF BATTLE
	///////////////////////////////////////////////////////////

	private bool HasForces(ELVONEX_PLAYER player)
	{
		foreach (ELVONEXSquadController squad in AllSquads)
		{
			if (squad && !squad.IsKilled && squad.Player == player && squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue > 0f)
				return true;
		}
		foreach (ELVONEXBuildingController building in AllBuildings)
		{
			if (building && building.Tile && building.Tile.Player == player)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Once the setup phase is over, a side with no squads and no buildings left loses.
	/// </summary>
	private void CheckEndOfBattle()
	{
		ELVONEXMainSetupPhaseController setup = ELVONEXMainSetupPhaseController.Get();
		if (IsStoryMap || (setup && setup.enabled && !setup.IsGameStarted))
			return;
		bool player1HasForces = HasForces(ELVONEX_PLAYER.PLAYER1);
		bool player2HasForces = HasForces(ELVONEX_PLAYER.PLAYER2);
		if (player1HasForces && player2HasForces)
			return;
		FinishGame(player1HasForces ? ELVONEX_GAMERESULTTYPE.PLAYER1WINS : (player2HasForces ? ELVONEX_GAMERESULTTYPE.PLAYER2WINS : ELVONEX_GAMERESULTTYPE.DRAW));
	}

	/// <summary>
	/// Sets the result (from PLAYER1's side), marks the battle won when the human side won, counts
	/// the statistics and shows the success or failure splash.
	/// </summary>
	private void FinishGame(ELVONEX_GAMERESULTTYPE result)
	{
		if (FinishedGame)
			return;
		FinishedGame = true;
		GameResult = result;

		ELVONEXHumanArmyController[] humans = GetComponents<ELVONEXHumanArmyController>();
		ELVONEX_PLAYER myPlayer = humans.Length == 1 ? humans[0].Player : GetLeadingPlayer();
		bool won = (result == ELVONEX_GAMERESULTTYPE.PLAYER1WINS && myPlayer == ELVONEX_PLAYER.PLAYER1)
			|| (result == ELVONEX_GAMERESULTTYPE.PLAYER2WINS && myPlayer == ELVONEX_PLAYER.PLAYER2);
		if (won && BattleState != null)
			BattleState.SetWon();

		ELVONEXGameStateController gsc = ELVONEXGameStateController.Get();
		if (gsc)
		{
			gsc.UpdateStatisticsAfterBattle();
			// The campaign rules run at once, so a won finishing battle finishes its campaign now.
			gsc.UpdateCurrentCampaign(gsc.CurrentCampaign.NameID);
			gsc.NotifySaveState();
		}
		if (ELVONEXIngameUI.Get())
			ELVONEXIngameUI.Get().ShowEndSplash(won);
	}

	///////////////////////////////////////////////////////////
	// HINTS
	///////////////////////////////////////////////////////////

	public bool CheckWasShown(string stuffName, bool isGlobal)
	{
		ELVONEXGameStateController gsc = ELVONEXGameStateController.Get();
		if (gsc.CurrentCampaign != null && gsc.CurrentCampaign.ShownStuff.Contains(stuffName))
			return true;
		return isGlobal && gsc.GameState != null && gsc.GameState.ShownGlobalStuff.Contains(stuffName);
	}

	public void QueueStuffToShow(ELVONEXStuffToShow next)
	{
		if (!QueuedStuff.Contains(next))
			QueuedStuff.Add(next);
	}

	/// <summary>
	/// Shows the hint by activating its children; one queued after it waits until it is closed.
	/// </summary>
	public void ShowUIStuff(ELVONEXStuffToShow stuff)
	{
		CurrentStuff = stuff;
		for (int i = 0; i < stuff.transform.childCount; i++)
			stuff.transform.GetChild(i).gameObject.SetActive(true);
	}

	private void UpdateStuffQueue()
	{
		if (QueuedStuff.Count == 0)
			return;
		if (CurrentStuff)
		{
			for (int i = 0; i < CurrentStuff.transform.childCount; i++)
			{
				if (CurrentStuff.transform.GetChild(i).gameObject.activeSelf)
					return;
			}
		}
		ELVONEXStuffToShow next = QueuedStuff[0];
		QueuedStuff.RemoveAt(0);
		CurrentStuff = null;
		if (next)
			next.gameObject.SetActive(true);
	}
}
