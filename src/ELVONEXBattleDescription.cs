using UnityEngine;

/// <summary>
/// A battle; its object name is the battle scene name and the NameID of its ELVONEXBattleState.
/// </summary>
public class ELVONEXBattleDescription : MonoBehaviour
{
	public bool AvailableOnFreeAccountStatus = true;
}
