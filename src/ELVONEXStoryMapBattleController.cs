using UnityEngine;

/// <summary>
/// A battle on the story map, bound to the tile under it; it is open while its object is active.
/// BattleNameID is the battle's scene.
/// </summary>
public class ELVONEXStoryMapBattleController : ELVONEXStaticObjectController
{
	public string BattleNameID = string.Empty;
}
