/*
 * Turns pointer events from the device subclasses into movement orders for squads. Subclasses call
 * OnPointerDown, OnPointerMove, OnPointerUp and OnPointerCancel with a pointer ID, and each ID
 * holds at most one DragEntry: GetEntry returns the first match, and OnPointerDown adds an entry
 * only when none exists. SetTarget searches the world's walking graph again and redraws the result
 * on a pooled line drawer. Send hands a copy of the path to the squad, and RemoveEntry returns the
 * drawer to the pool and destroys any finger helper. Update drops every entry whenever
 * CanSendSquads fails.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battle and story-map input shared by the device modes: a pointer pressed on one of the player's
/// squads drags a path to the tile under it, and releasing it elsewhere sends the squad there.
/// Releasing on the squad's own tile keeps the squad picked until the next press names the target.
/// </summary>
public class ELVONEXInputModeGame : ELVONEXInputMode
{
	/// <summary>
	/// One pointer's pending order: the grabbed squad, the tile the press began on, the current
	/// target and the world positions of the found path. IsHeld turns false when the pointer is
	/// released on the start tile, and the entry then waits for another press.
	/// </summary>
	public class DragEntry
	{
		public int PointerID;
		public bool IsHeld = true;
		public ELVONEXSquadController Squad;
		public ELVONEXTileController StartTile;
		public ELVONEXTileController TargetTile;
		/// <summary>
		/// Set only for presses made with withFinger; in battle it makes SetTarget grow the
		/// existing path instead of searching again from the squad.
		/// </summary>
		public ELVONEXFingerDrawPath Finger;
		public ELVONEXLineDrawer LineDrawer;
		public List<Vector3> Path = new List<Vector3>();
	}

	private static readonly Vector3 UnsetPosition = new Vector3(-666.0f, -666.0f, 0.0f);
	private static Vector3 LastP1SquadPosition = UnsetPosition;
	private static Vector3 LastP2SquadPosition = UnsetPosition;
	/// <summary>
	/// Ties the two saved positions to the world controller present when they were saved, so after
	/// a scene change the getters return UnsetPosition.
	/// </summary>
	private static ELVONEXWorldController LastSquadPositionWorld = null;

	/// <summary>
	/// The squad of the newest entry; RemoveEntry falls back to the last remaining entry's squad,
	/// and CancelDrag clears it.
	/// </summary>
	public ELVONEXSquadController CurrentMovedSquad = null;

	protected List<DragEntry> DragEntries = new List<DragEntry>();

	public ELVONEXInputModeGame(CYEINPUTMODE mode, ELVONEXInputController controller) : base(mode, controller)
	{ }

	/// <summary>
	/// Where this scene's last squad ordered by player 1 (or 2) stood; x is -666 while none was.
	/// </summary>
	public Vector3 MyLastP1SquadPosition { get { return ReferenceEquals(LastSquadPositionWorld, ELVONEXWorldController.Get()) ? LastP1SquadPosition : UnsetPosition; } }
	public Vector3 MyLastP2SquadPosition { get { return ReferenceEquals(LastSquadPositionWorld, ELVONEXWorldController.Get()) ? LastP2SquadPosition : UnsetPosition; } }

	public List<DragEntry> GetDragEntries()
	{
		return DragEntries;
	}

	public override void Update()
	{
		base.Update();

		ELVONEXMainSetupPhaseController setup = ELVONEXMainSetupPhaseController.Get();
		if(setup && !setup.IsGameStarted && setup.CurrentPlayer == InputController.Player)
		{
			// While setup has not started the game and it is this controller's player's turn, the
			// setup controller gets the setup-phase mode of the same input controller.
			setup.SetInputMode((ELVONEXInputModeSetupPhase)InputController.GetInputMode(CYEINPUTMODE.SETUPPHASE));
		}

		if(!CanSendSquads())
		{
			// A pause sets timeScale to 0, so opening the pause menu drops half-drawn paths
			// without sending them.
			CancelDrag();
		}
	}

	public override void LateUpdate()
	{
		foreach(DragEntry entry in DragEntries)
		{
			if(entry.LineDrawer)
			{
				entry.LineDrawer.NotifyBlinking();
			}
		}
	}

	public override void OnExit()
	{
		CancelDrag();
	}

	/// <summary>
	/// Squads take orders only while the battle or the story map runs.
	/// </summary>
	protected bool CanSendSquads()
	{
		ELVONEXWorldController world = ELVONEXWorldController.Get();
		if(!world || world.FinishedGame || Time.timeScale <= 0.0f)
		{
			return false;
		}
		ELVONEXMainSetupPhaseController setup = ELVONEXMainSetupPhaseController.Get();
		// A scene with no setup controller has no setup phase, so orders are allowed there.
		return !setup || setup.IsGameStarted;
	}

	public void CancelDrag()
	{
		// Walks backwards because RemoveEntry removes from DragEntries.
		for(int i = DragEntries.Count - 1; i >= 0; i--)
		{
			RemoveEntry(DragEntries[i]);
		}
		CurrentMovedSquad = null;
	}

	protected DragEntry GetEntry(int pointerID)
	{
		foreach(DragEntry entry in DragEntries)
		{
			if(entry.PointerID == pointerID)
			{
				return entry;
			}
		}
		return null;
	}

	protected ELVONEXTileController GetTileAtScreen(Vector3 screenPos)
	{
		// Uses the main camera for the conversion; callers test the returned tile for null before
		// they use it.
		return ELVONEXWorldController.Get().GetTileControllerAt(Camera.main.ScreenToWorldPoint(screenPos));
	}

	protected ELVONEXSquadController GetMySquadOnTile(ELVONEXTileController tile)
	{
		if(tile)
		{
			foreach(ELVONEXSquadController squad in tile.SquadsList)
			{
				// Squads with no People are skipped, and the first live squad of this player in
				// the tile's list is used.
				if(squad && squad.Player == InputController.Player && squad.People.Count > 0)
				{
					return squad;
				}
			}
		}
		return null;
	}

	protected void OnPointerDown(int pointerID, Vector3 screenPos, bool withFinger = false)
	{
		ELVONEXTileController tile = GetTileAtScreen(screenPos);
		DragEntry entry = GetEntry(pointerID);

		if(entry != null)
		{
			// A picked squad waits for this press to name its target.
			if(tile && tile != entry.StartTile)
			{
				SetTarget(entry, tile);
				Send(entry);
			}
			else
			{
				// A press off the map, or on the start tile again, drops the picked squad without
				// an order.
				RemoveEntry(entry);
			}
			return;
		}

		// A new press does nothing unless one of the player's live squads stands on the tile; the
		// entry starts with an empty Path and the target set to the start tile.
		ELVONEXSquadController squad = GetMySquadOnTile(tile);
		if(squad)
		{
			entry = new DragEntry();
			entry.PointerID = pointerID;
			entry.Squad = squad;
			entry.StartTile = entry.TargetTile = tile;
			if(withFinger)
			{
				entry.Finger = new GameObject("FingerDrawPath").AddComponent<ELVONEXFingerDrawPath>();
				entry.Finger.TilesList.Add(tile);
			}
			// With no pool manager the entry has no line drawer: the path is still found and sent,
			// only not drawn.
			if(ELVONEXPoolManager.Get())
			{
				GameObject drawer = ELVONEXPoolManager.Get().Pull(ELVONEXPoolManager.ObjectType.SQUAD_LINE_DRAWER, squad.Player);
				entry.LineDrawer = drawer ? drawer.GetComponent<ELVONEXLineDrawer>() : null;
				if(entry.LineDrawer)
				{
					entry.LineDrawer.SetDeclarationMode(true);
				}
			}
			DragEntries.Add(entry);
			CurrentMovedSquad = squad;
		}
	}

	/// <summary>
	/// Searches again only when the pointer enters a different tile, so the search runs once per
	/// tile change and not once per frame.
	/// </summary>
	protected void OnPointerMove(int pointerID, Vector3 screenPos)
	{
		DragEntry entry = GetEntry(pointerID);
		if(entry != null)
		{
			ELVONEXTileController tile = GetTileAtScreen(screenPos);
			if(tile && tile != entry.TargetTile)
			{
				SetTarget(entry, tile);
			}
		}
	}

	/// <summary>
	/// Applies the release position as a final move first. Entries that are no longer held ignore
	/// the release, because their next press is handled in OnPointerDown. Example: press and
	/// release on the squad's tile sets IsHeld false, and a press on another tile then calls
	/// SetTarget and Send.
	/// </summary>
	protected void OnPointerUp(int pointerID, Vector3 screenPos)
	{
		DragEntry entry = GetEntry(pointerID);
		if(entry != null && entry.IsHeld)
		{
			OnPointerMove(pointerID, screenPos);
			if(entry.TargetTile == entry.StartTile)
			{
				entry.IsHeld = false;
			}
			else
			{
				Send(entry);
			}
		}
	}

	protected void OnPointerCancel(int pointerID)
	{
		DragEntry entry = GetEntry(pointerID);
		if(entry != null)
		{
			RemoveEntry(entry);
		}
	}

	/// <summary>
	/// Finds the path to the tile: a finger-drawn path grows from its last tile and never crosses
	/// itself, other paths are searched from the squad.
	/// </summary>
	private void SetTarget(DragEntry entry, ELVONEXTileController tile)
	{
		// The story map uses its own evaluator even for finger drags; in battle the input
		// evaluator is used, or it is wrapped by the finger evaluator.
		ELVONEXWorldController world = ELVONEXWorldController.Get();
		ELVONEXFindPathCostEvaluator evaluator;
		if(ELVONEXWorldController.IsStoryMap)
		{
			ELVONEXFindPathCostEvaluatorForStoryMap storyMapEvaluator = new ELVONEXFindPathCostEvaluatorForStoryMap();
			storyMapEvaluator.Squad = entry.Squad;
			evaluator = storyMapEvaluator;
		}
		else
		{
			ELVONEXFindPathCostEvaluatorForInput inputEvaluator = new ELVONEXFindPathCostEvaluatorForInput();
			inputEvaluator.Squad = entry.Squad;
			evaluator = inputEvaluator;
			if(entry.Finger)
			{
				ELVONEXFindPathCostEvaluatorForFinger fingerEvaluator = new ELVONEXFindPathCostEvaluatorForFinger();
				fingerEvaluator.Squad = entry.Squad;
				fingerEvaluator.Finger = entry.Finger;
				fingerEvaluator.CostEvaluatorForInput = inputEvaluator;
				evaluator = fingerEvaluator;
			}
		}

		// Only finger paths in battle extend. They search from the last finger tile and append to
		// Path; every other search starts at the squad and replaces Path.
		bool extend = entry.Finger && !ELVONEXWorldController.IsStoryMap;
		Vector3 from = extend ? entry.Finger.TilesList[entry.Finger.TilesList.Count - 1].transform.position : entry.Squad.transform.position;
		List<ELVONEXPathVertex> found = world.WalkingGraph.FindPath(world.CalculateIndexOfPositon(from), world.CalculateIndexOfPositon(tile.transform.position), entry.Squad.Player, 1f, evaluator, 0f);

		// When no path is found, an extension keeps the old path and target. Otherwise Path is
		// cleared but the target still moves, so the line shows one incorrect segment.
		if(found == null || found.Count == 0)
		{
			if(extend)
			{
				return;
			}
			entry.Path.Clear();
		}
		else
		{
			if(!extend)
			{
				entry.Path.Clear();
			}
			foreach(ELVONEXPathVertex pathVertex in found)
			{
				// Skips positions already in Path, such as the vertex where an extension joins the
				// earlier path.
				if(!entry.Path.Contains(pathVertex.Vertex.Position))
				{
					entry.Path.Add(pathVertex.Vertex.Position);
				}
				if(extend)
				{
					ELVONEXTileController pathTile = world.GetTileControllerAt(pathVertex.Vertex.Position);
					// Each tile the found path crosses is added to the finger's list, so the next
					// extension starts from the newest tile.
					if(pathTile && !entry.Finger.TilesList.Contains(pathTile))
					{
						entry.Finger.TilesList.Add(pathTile);
					}
				}
			}
		}
		entry.TargetTile = tile;

		if(entry.LineDrawer)
		{
			ArrayList drawPath = new ArrayList();
			AddDrawVertex(drawPath, entry.Squad.transform.position, true);
			foreach(Vector3 position in entry.Path)
			{
				AddDrawVertex(drawPath, position, true);
			}
			if(entry.Path.Count == 0 && tile != entry.StartTile)
			{
				AddDrawVertex(drawPath, tile.transform.position, false);
			}
			entry.LineDrawer.SetPath(drawPath);
		}
	}

	private void AddDrawVertex(ArrayList drawPath, Vector3 position, bool correct)
	{
		ELVONEXLineDrawer.PathVertex vertex = new ELVONEXLineDrawer.PathVertex();
		vertex.Position = position;
		vertex.Correct = correct;
		// Drops a vertex within 0.01 units of the previous one, for example a path's first vertex
		// under a squad standing on it.
		if(drawPath.Count > 0 && (vertex.Position - ((ELVONEXLineDrawer.PathVertex)drawPath[drawPath.Count - 1]).Position).magnitude <= 0.01f)
		{
			return;
		}
		drawPath.Add(vertex);
	}

	private void Send(DragEntry entry)
	{
		// Orders movement only when there is a path that leaves the start tile. The squad gets a
		// copy of Path, and the entry is removed either way.
		if(entry.Squad && entry.Path.Count > 0 && entry.TargetTile != entry.StartTile)
		{
			LastSquadPositionWorld = ELVONEXWorldController.Get();
			if(entry.Squad.Player == ELVONEX_PLAYER.PLAYER2)
			{
				// The squad's position is saved before it moves; any player other than PLAYER2 is
				// saved as player 1.
				LastP2SquadPosition = entry.Squad.transform.position;
			}
			else
			{
				LastP1SquadPosition = entry.Squad.transform.position;
			}
			entry.Squad.StartMovement(new List<Vector3>(entry.Path), entry.Squad.PeopleHPSum);
		}
		RemoveEntry(entry);
	}

	private void RemoveEntry(DragEntry entry)
	{
		if(entry.LineDrawer)
		{
			// Clears the drawn path and leaves declaration mode before the drawer goes back to the
			// pool.
			entry.LineDrawer.SetPath(new ArrayList());
			entry.LineDrawer.SetDeclarationMode(false);
			ELVONEXPoolManager.Get().Push(entry.LineDrawer.gameObject, ELVONEXPoolManager.ObjectType.SQUAD_LINE_DRAWER);
		}
		if(entry.Finger)
		{
			Object.Destroy(entry.Finger.gameObject);
		}
		DragEntries.Remove(entry);
		if(CurrentMovedSquad == entry.Squad)
		{
			CurrentMovedSquad = DragEntries.Count > 0 ? DragEntries[DragEntries.Count - 1].Squad : null;
		}
	}
}
