using UnityEngine;

/// <summary>
/// Tent: while it stands, the owner's squads on its tile defend better against ranged attacks
/// (read through ELVONEXSquadController.MyDefenseAgainstDistantAttack).
/// </summary>
public class ELVONEXTentItemController : MonoBehaviour
{
	public float DefenseMultiplier = 2f;
	public float OperatingTime = 20f;

	private float OperatingCounter;

	void Update()
	{
		OperatingCounter += Time.deltaTime;
		if (OperatingTime > 0f && OperatingCounter >= OperatingTime) Destroy(gameObject);
	}
}
