using UnityEngine;

/// <summary>
/// Building helper that multiplies the ranged attack of its owner's squads standing in it.
/// </summary>
public class ELVONEXBoostBuilding : MonoBehaviour
{
	public float AttackMultBoost = 1.5f;

	private ELVONEXBuildingController Building;

	void Awake()
	{
		Building = GetComponent<ELVONEXBuildingController>();
	}

	public float GetAttackMultBoost(ELVONEXSquadController squad)
	{
		if (Building && Building.Tile && !Building.Incomplete && Building.Tile.Player == squad.Player)
			return AttackMultBoost;
		return 1f;
	}
}
