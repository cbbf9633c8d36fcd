using UnityEngine;

/// <summary>
/// A building on a tile; its side is the tile's owner. It registers in the world and on its tile.
/// </summary>
public class ELVONEXBuildingController : ELVONEXStaticObjectController
{
	public Sprite Symbol;
	public Sprite SetupPhaseImage;
	public bool Incomplete = false;
	public bool SpawnsSquads = false;
	public SpriteRenderer MyBallistaSpriteRenderer;

	[HideInInspector]
	public ELVONEXBoostBuilding HelperBoostBuilding;

	/// <summary>
	/// This building when it spawns squads, else null.
	/// </summary>
	public ELVONEXBuildingController HelperSquadSpawn
	{
		get { return SpawnsSquads ? this : null; }
	}

	/// <summary>
	/// This building when it is a watchtower with a ballista, else null.
	/// </summary>
	public ELVONEXBuildingController HelperWatchtowerBuilding
	{
		get { return MyBallistaSpriteRenderer ? this : null; }
	}

	void Awake()
	{
		HelperBoostBuilding = GetComponent<ELVONEXBoostBuilding>();
		if (ELVONEXWorldController.Get())
			ELVONEXWorldController.Get().AllBuildings.Add(this);
	}

	void Start()
	{
		base.Start();
		if (MyTile)
			MyTile.BuildingOnTile = this;
	}

	void OnDestroy()
	{
		if (ELVONEXWorldController.Get())
			ELVONEXWorldController.Get().AllBuildings.Remove(this);
		if (MyTile && MyTile.BuildingOnTile == this)
			MyTile.BuildingOnTile = null;
	}
}
