using UnityEngine;

/// <summary>
/// A resource deposit on a tile, with the quantity left.
/// </summary>
public class ELVONEXResourceController : ELVONEXStaticObjectController
{
	public float Quantity = 100f;

	void Start()
	{
		base.Start();
		if (MyTile)
			MyTile.ResourceOnTile = this;
	}

	void OnDestroy()
	{
		if (MyTile && MyTile.ResourceOnTile == this)
			MyTile.ResourceOnTile = null;
	}
}
