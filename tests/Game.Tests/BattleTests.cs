/*
 * Drives battles frame by frame through the engine host. Each test loads a battle scene and sets
 * up or picks squads. It then either sends mouse input or calls squad, path-cost and line-drawer
 * code directly. Afterwards it checks the world controller, the tiles, the effects and the UI.
 * Grid points are turned into screen points by projecting the world point (x, y, 0) through the
 * main camera. Every wait for an event is a loop capped at 1200 frames, so a battle that never
 * ends stops the loop and fails on the assertions that follow.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Fighting a battle: moving squads, seizing tiles and the end of the battle.
public class BattleTests : GameTest
{
	static ELVONEXTileController Tile(int x, int y)
	{
		return ELVONEXWorldController.Get().GetTileAtIndex(x, y);
	}

	/// <summary>
	/// Gives the screen point of world (x, y, 0), so SetMouse can press on the tile at that grid
	/// position.
	/// </summary>
	static Vector3 Screen(int x, int y)
	{
		return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
	}

	[Fact]
	public void SquadDraggedOntoTheEnemyWinsTheBattle()
	{
		Load("battle_1", 2);
		var setup = ELVONEXMainSetupPhaseController.Get();
		// Picks the setup slot whose map slot sits at world (0, 1). Single throws if no slot or
		// several slots are there.
		setup.CurrentSelectedSlot = setup.GetInventoryForPlayer(ELVONEX_PLAYER.PLAYER1).AvailableSetupPhaseSlots.Single(s => s.ConnectedSetupSlotControllerFromMap.transform.position == Vector3.zero + Vector3.up);
		setup.SetupSelectedSlot(SceneKit.Prefab("Warriors"), 20);
		setup.ReadyAndStart();
		EngineHost.Frame();
		var world = ELVONEXWorldController.Get();

		// Press on (0, 1), move to (2, 1) with the button still held, then release. A Frame runs
		// after each SetMouse, so press, drag and release fall on separate frames.
		EngineHost.SetMouse(Screen(0, 1), 0, true);
		EngineHost.Frame();
		EngineHost.SetMouse(Screen(2, 1), 0, true);
		EngineHost.Frame();
		EngineHost.SetMouse(Screen(2, 1), 0, false);
		EngineHost.Frame();
		// There must be exactly one moving PLAYER1 squad, and its path must end on (2, 1), where
		// the drag was released.
		var path = world.AllSquads.Single(s => s.Player == ELVONEX_PLAYER.PLAYER1 && s.IsDuringMovement).MovementPath;
		Assert.Equal(new Vector3(2, 1, 0), (Vector3)path[path.Count - 1]);

		// Stops as soon as FinishedGame is set, after at most 1200 frames. Then 150 more frames
		// run before the result, the tile owner, the statistics and the success splash are
		// checked.
		for (int i = 0; i < 1200 && !world.FinishedGame; i++)
			EngineHost.Frame();
		EngineHost.Frames(150);

		Assert.Equal(ELVONEX_GAMERESULTTYPE.PLAYER1WINS, world.GameResult);
		Assert.Equal(ELVONEX_PLAYER.PLAYER1, Tile(2, 1).Player);
		Assert.DoesNotContain(world.AllSquads, s => s.Player == ELVONEX_PLAYER.PLAYER2);
		Assert.True(world.BattleState.WasWon);
		Assert.Equal(1, world.BattleState.Statistics.Wins);
		Assert.True(ELVONEXIngameUI.Get().IsSuccessSplashActive());
	}

	[Fact]
	public void MoveWithPathFindingSendsOnlyTheChosenPart()
	{
		// LocalMultiplayerState is static, so the finally block resets it to None; otherwise the
		// versus-human mode would carry into other tests.
		ELVONEXGameStateController.LocalMultiplayerState = ELVONEXGameStateController.LocalMultiplayerStates.VersusHuman;
		try
		{
			Load("multi_battle", 2);
			ELVONEXMainSetupPhaseController.Get().ReadyAndStart();
			ELVONEXMainSetupPhaseController.Get().ReadyAndStart();
			EngineHost.Frame();
			var squad = Tile(1, 2).SquadsList.Single();

			// Sends 4 people from (1, 2) towards (3, 2). After 300 frames, 6 stay in the squad and
			// a squad of 4 holds (3, 2), so the squad started with 10.
			squad.MoveWithPathFinding(new[] { new Vector2(1, 2), new Vector2(3, 2) }, 4);
			EngineHost.Frames(300);

			Assert.Equal(6, squad.People.Count);
			Assert.Equal(4, Tile(3, 2).SquadsList.Single().People.Count);
			Assert.Equal(ELVONEX_PLAYER.PLAYER1, Tile(3, 2).Player);
		}
		finally
		{
			ELVONEXGameStateController.LocalMultiplayerState = ELVONEXGameStateController.LocalMultiplayerStates.None;
		}
	}

	[Fact]
	public void CrossingEnemyTilesCostsTheLeftTilesMorphTime()
	{
		Load("battle_1", 2);
		var graph = ELVONEXWorldController.Get().WalkingGraph;
		var evaluator = new ELVONEXFindPathCostEvaluatorForInput();
		evaluator.Squad = Tile(4, 1).SquadsList.Single();
		// Costs a single edge from (0, 0) to (1, 0) for the squad on (4, 1), with the search
		// running from (5, 0) to (0, 2).
		var edge = graph.GetVertex(new Vector2(0, 0)).Edges.Single(e => e.ConnectTo.Index2D == new Vector2(1, 0));
		var from = graph.GetVertex(new Vector2(5, 0));
		var to = graph.GetVertex(new Vector2(0, 2));

		float cost = evaluator.CalculateEdgeCost(edge, from, to);
		// Slowing the search's start tile leaves the cost unchanged. Slowing the tile the edge
		// leaves adds 0.018, compared at four decimal places. So only the tile being left counts.
		from.Tile.MorphingSpeedPerPerson = 0.25f;
		Assert.Equal(cost, evaluator.CalculateEdgeCost(edge, from, to));
		edge.ConnectFrom.Tile.MorphingSpeedPerPerson = 0.5f;
		Assert.Equal(cost + 0.018f, evaluator.CalculateEdgeCost(edge, from, to), 4);
	}

	[Fact]
	public void PathKeepsItsWrongStepsDimmedOnceItStopsBlinking()
	{
		Load("battle_1", 2);
		var drawer = ((GameObject)Object.Instantiate(SceneKit.Prefab("LineDrawer"))).GetComponent<ELVONEXLineDrawer>();
		// Only the third vertex is marked Correct = false.
		drawer.SetPath(new System.Collections.ArrayList {
			new ELVONEXLineDrawer.PathVertex { Position = new Vector3(0, 1, 0) },
			new ELVONEXLineDrawer.PathVertex { Position = new Vector3(1, 1, 0) },
			new ELVONEXLineDrawer.PathVertex { Position = new Vector3(2, 1, 0), Correct = false } });
		// The alphas are read five frames after NotifyBlinking. They are expected in child order
		// as 1, 0.5, 0.5.
		drawer.NotifyBlinking();
		EngineHost.Frames(5);
		float[] alphas = drawer.GetComponentsInChildren<SpriteRenderer>().Select(r => r.color.a).ToArray();
		Assert.Equal(new[] { 1f, 0.5f, 0.5f }, alphas);
	}

	// The archers' arrows fly on an arc; a straight shot would look the same in `show`.
	[Fact]
	public void ArchersArrowsFlyOnAnArc()
	{
		Load("battle_1", 2);
		var setup = ELVONEXMainSetupPhaseController.Get();
		// Archers go on the same slot at world (0, 1) as in the first test.
		setup.CurrentSelectedSlot = setup.GetInventoryForPlayer(ELVONEX_PLAYER.PLAYER1).AvailableSetupPhaseSlots.Single(s => s.ConnectedSetupSlotControllerFromMap.transform.position == Vector3.up);
		setup.SetupSelectedSlot(SceneKit.Prefab("Archers"), 10);
		setup.ReadyAndStart();
		var archers = ELVONEXWorldController.Get().AllSquads.Single(s => s.SquadType == "archers").GetComponent<ELVONEXSquadDistantAttacks>();
		// Waits at most 1200 frames for the first arrow. If none is shot, ActiveBullets[0] throws.
		for (int i = 0; i < 1200 && archers.ActiveBullets.Count == 0; i++)
			EngineHost.Frame();
		var arrow = archers.ActiveBullets[0].GetComponent<ELVONEXParabolicMove>();

		float startY = arrow.transform.position.y, topY = startY, endY = startY;
		// arrow becomes false once its object is destroyed, through Unity's overloaded bool
		// conversion, so the loop ends then or when it reports IsStopped. topY keeps the highest y
		// seen, and endY keeps the last.
		while (arrow && !arrow.IsStopped)
		{
			topY = Mathf.Max(topY, arrow.transform.position.y);
			endY = arrow.transform.position.y;
			EngineHost.Frame();
		}

		// The peak must rise more than 0.3 above the higher of the start and end heights. For
		// example, with start 1 and end 0.8, topY has to exceed 1.3.
		Assert.True(topY > Mathf.Max(startY, endY) + 0.3f, "the arrow flew straight");
	}
}
