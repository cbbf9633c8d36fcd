using UnityEngine;

/// <summary>
/// Base of objects that stand on one tile (buildings, resources, setup slots, story-map battles):
/// Start binds the object to the tile under it.
/// </summary>
public class ELVONEXStaticObjectController : MonoBehaviour
{
	protected ELVONEXTileController MyTile;

	public ELVONEXTileController Tile
	{
		get { return MyTile; }
	}

	protected void Start()
	{
		if (ELVONEXWorldController.Get())
			MyTile = ELVONEXWorldController.Get().GetTileControllerAt(transform.position);
	}
}
