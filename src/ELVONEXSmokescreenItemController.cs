using UnityEngine;

/// <summary>
/// Smokescreen: while it lasts, squads on its tile can neither be shot at nor shoot (read through
/// ELVONEXSquadController.MyDefenseAgainstDistantAttack and IsAttackBlocked).
/// </summary>
public class ELVONEXSmokescreenItemController : MonoBehaviour
{
	public float OperatingTime = 10f;

	private float OperatingCounter;

	void Update()
	{
		OperatingCounter += Time.deltaTime;
		if (OperatingTime > 0f && OperatingCounter >= OperatingTime) Destroy(gameObject);
	}
}
