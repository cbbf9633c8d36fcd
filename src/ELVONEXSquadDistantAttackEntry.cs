using UnityEngine;

/// <summary>
/// One ranged-attack entry of a squad: the tile offset it covers.
/// </summary>
[System.Serializable]
public class ELVONEXSquadDistantAttackEntry
{
	public Vector2 Offset;
}
