/*
 * Drives a computer-controlled side. Start switches it off when the online opponent or a human
 * controller plays its player. Update waits for a running, unpaused battle past the setup phase.
 * Then, every ThinkInterval seconds, it hands each idle squad standing on its own ground to
 * SendSquad, which orders it toward the closest tile of another side that it can path to.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The computer side. Every ThinkInterval seconds of battle it sends each idle squad that stands
/// on its own ground toward the nearest reachable tile of another side. It switches itself off
/// when a person or the online opponent plays its player.
/// </summary>
public class CYEAIArmyController : ELVONEXArmyController
{
	public float ThinkInterval = 1f;
	public int TargetsToTry = 5;

	private float ThinkTimer = 0f;

	void Start()
	{
		base.Start();
		if (ELVONEXNetArmyController.Get() || (ELVONEXWorldController.Get() && ELVONEXWorldController.Get().GetHumanArmyController(Player)))
			enabled = false;
	}

	void Update()
	{
		base.Update();
		ELVONEXWorldController world = ELVONEXWorldController.Get();
		ELVONEXMainSetupPhaseController setup = ELVONEXMainSetupPhaseController.Get();
		if (!world || world.FinishedGame || Time.timeScale <= 0f || (setup && setup.enabled && !setup.IsGameStarted))
			return;
		ThinkTimer += Time.deltaTime;
		if (ThinkTimer < ThinkInterval)
			return;
		// The timer is reset to zero on each think, so any overshoot is dropped: with
		// ThinkInterval 1 and 0.3-second frames, thinks fall at 1.2 s and 2.4 s.
		ThinkTimer = 0f;
		foreach (ELVONEXSquadController squad in MySquads)
		{
			if (squad.IsDuringMovement || squad.IsDuringCombat || squad.People.Count <= 0 || squad.InactivePeople.Count > 0 || !squad.SquadTile || squad.SquadTile.Player != Player)
				continue;
			SendSquad(world, squad);
		}
	}

	private void SendSquad(ELVONEXWorldController world, ELVONEXSquadController squad)
	{
		List<ELVONEXTileController> targets = new List<ELVONEXTileController>();
		for (int x = 0; x < world.SizeX; x++)
		{
			for (int y = 0; y < world.SizeY; y++)
			{
				ELVONEXTileController tile = world.GetTileAtIndex(x, y);
				if (tile && tile.Enterable && tile.Player != Player)
					targets.Add(tile);
			}
		}
		Vector3 from = squad.transform.position;
		// Squared distances keep the straight-line order without square roots; walking distance
		// may differ.
		targets.Sort((a, b) => (a.transform.position - from).sqrMagnitude.CompareTo((b.transform.position - from).sqrMagnitude));

		ELVONEXFindPathCostEvaluatorForInput evaluator = new ELVONEXFindPathCostEvaluatorForInput();
		evaluator.Squad = squad;
		// If none of the nearest TargetsToTry tiles yields a path, the squad waits for the next
		// think.
		for (int i = 0; i < targets.Count && i < TargetsToTry; i++)
		{
			List<ELVONEXPathVertex> path = world.WalkingGraph.FindPath(squad.SquadTile.TileIndex, targets[i].TileIndex, Player, 1f, evaluator, 0f);
			if (path.Count > 0)
			{
				squad.MoveAlongPath(path, squad.PeopleHPSumValue, CYEAISquadHelper.TASK.CAPTURE_TILE);
				return;
			}
		}
	}
}
