using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One board tile: its owner, the squads, items, building, resource and setup slot standing on it,
/// and the ranged squads covering it. Squads seize it by writing Player, which fires
/// PlayerChangeEvent.
/// </summary>
public class ELVONEXTileController : MonoBehaviour
{
	public class TilePlayerChangeEvent : EventArgs
	{
		public ELVONEX_PLAYER NewPlayer;
	}

	public event EventHandler<TilePlayerChangeEvent> PlayerChangeEvent;

	[SerializeField]
	private ELVONEX_PLAYER MyPlayer = ELVONEX_PLAYER.NONE;

	public bool Enterable = true;
	public bool IsWater = false;
	public bool IsSwamp = false;
	public float MovementSpeedMultiplier = 1f;
	public float MorphingSpeedPerPerson = 1f;
	public SpriteRenderer TileSpriteRender;
	public GameObject TileSpriteObject;
	public GameObject StoryMapPathController;

	[HideInInspector] public Vector2 TileIndex;
	[HideInInspector] public float MorphProgress = 0f;
	[HideInInspector] public bool DuringMorph = false;
	[HideInInspector] public ELVONEXSquadController LastMorphingSquad;
	[HideInInspector] public bool DuringCombat = false;
	[HideInInspector] public bool SubsidenceByDistantAttack = false;
	[HideInInspector] public float FreeDirPoints = 0f;

	[HideInInspector] public List<ELVONEXSquadController> SquadsList = new List<ELVONEXSquadController>();
	[HideInInspector] public List<ELVONEXSquadController> AllSquadsList = new List<ELVONEXSquadController>();
	[HideInInspector] public List<ELVONEXSquadController> SquadsWithDistantAttackList = new List<ELVONEXSquadController>();
	[HideInInspector] public List<ELVONEXItem> AllItemsList = new List<ELVONEXItem>();

	[HideInInspector] public ELVONEXBuildingController BuildingOnTile;
	[HideInInspector] public ELVONEXResourceController ResourceOnTile;
	[HideInInspector] public ELVONEXSetupSlotController SetupSlotOnTile;

	public ELVONEX_PLAYER Player
	{
		get { return MyPlayer; }
		set
		{
			if (MyPlayer == value)
				return;
			MyPlayer = value;
			if (PlayerChangeEvent != null)
			{
				TilePlayerChangeEvent data = new TilePlayerChangeEvent();
				data.NewPlayer = value;
				PlayerChangeEvent(this, data);
			}
		}
	}

	void Awake()
	{
		if (!TileSpriteRender)
			TileSpriteRender = GetComponentInChildren<SpriteRenderer>();
		if (!TileSpriteObject && TileSpriteRender)
			TileSpriteObject = TileSpriteRender.gameObject;
		// A tile made after the world has built its grid makes it rebuild on the next lookup.
		if (ELVONEXWorldController.Get())
			ELVONEXWorldController.Get().GridDirty = true;
	}

	public void OnItemEnter(ELVONEXItem item)
	{
		if (!AllItemsList.Contains(item))
			AllItemsList.Add(item);
	}

	public void OnItemExit(ELVONEXItem item)
	{
		AllItemsList.Remove(item);
	}

	public void OnSetupSlotEnter(ELVONEXSetupSlotController slot)
	{
		SetupSlotOnTile = slot;
	}

	public void OnSetupSlotExit(ELVONEXSetupSlotController slot)
	{
		if (SetupSlotOnTile == slot)
			SetupSlotOnTile = null;
	}

	/// <summary>
	/// One entry per attack offset that lands here, so a squad covering the tile twice is listed
	/// twice and Exit removes one entry.
	/// </summary>
	public void OnSquadWithDistantAttackEnter(ELVONEXSquadController squad)
	{
		SquadsWithDistantAttackList.Add(squad);
	}

	public void OnSquadWithDistantAttackExit(ELVONEXSquadController squad)
	{
		SquadsWithDistantAttackList.Remove(squad);
	}
}
