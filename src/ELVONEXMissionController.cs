using UnityEngine;

/// <summary>
/// Per-battle singleton; BattleIsJustWon is set when the battle is won for the first time.
/// </summary>
public class ELVONEXMissionController : MonoBehaviour
{
	public bool BattleIsJustWon = false;

	private static ELVONEXMissionController Instance;

	public static ELVONEXMissionController Get()
	{
		return Instance;
	}

	void Awake()
	{
		Instance = this;
	}
}
