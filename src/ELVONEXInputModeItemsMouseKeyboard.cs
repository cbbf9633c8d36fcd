/*
 * Each frame, Update sends the controller back to GAME mode once the player's bar is missing or
 * has no selected item; otherwise it calls UpdatePlacement, which each device mode overrides.
 * TryPlaceSelectedItem checks the pause and CanPlaceItem, spawns the item's prefab on the tile,
 * sets its owner and, in an online match, reports the use with a new net ID. A portal pair costs
 * one count: the first portal stays in PendingPortal, and the selection clears only after its
 * partner is placed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Item placement with the mouse; the pad and touch item modes reuse its placement. A click puts
/// the item selected in the player's bar on the tile under the pointer when the item's placement
/// rules allow that tile.
/// </summary>
public class ELVONEXInputModeItemsMouseKeyboard : ELVONEXInputMode
{
	/// <summary>
	/// The first portal of a pair, kept in hand until its partner is placed.
	/// </summary>
	private ELVONEXPortalItemController PendingPortal = null;

	public ELVONEXInputModeItemsMouseKeyboard(CYEINPUTMODE mode, ELVONEXInputController controller) : base(mode, controller)
	{ }

	protected ELVONEXItemsController GetItemsController()
	{
		return ELVONEXIngameUI.Get() ? ELVONEXIngameUI.Get().GetItemsControllerForPlayer(InputController.Player) : null;
	}

	public override void Update()
	{
		base.Update();

		ELVONEXItemsController items = GetItemsController();
		if(InputController.CurrentMode == this && (!items || !items.CurrentSelectedItem))
		{
			InputController.EnterMode(CYEINPUTMODE.GAME);
			return;
		}

		UpdatePlacement();
	}

	protected virtual void UpdatePlacement()
	{
		if(Input.GetMouseButtonDown(0) && !(EventSystem.current && EventSystem.current.IsPointerOverGameObject()))
		{
			TryPlaceSelectedItem(Input.mousePosition);
		}
	}

	public override void OnExit()
	{
		// A portal left without its partner is no longer in hand and disappears.
		if(PendingPortal)
		{
			PendingPortal.HandledItem = null;
		}
		PendingPortal = null;
	}

	protected bool CanPlaceItem(ELVONEXInventoryItemController item, ELVONEXTileController tile)
	{
		if(!item || !item.ItemPrefab || !tile || !tile.Enterable)
		{
			return false;
		}

		ELVONEX_PLAYER player = InputController.Player;
		bool mySquad = false;
		bool anySquad = false;
		foreach(ELVONEXSquadController squad in tile.SquadsList)
		{
			if(squad && squad.People.Count > 0)
			{
				anySquad = true;
				// Only squads with people count; mySquad is true when any of them belongs to this
				// player.
				mySquad |= squad.Player == player;
			}
		}
		bool myTile = tile.Player == player;

		if(item.OnlyOnMySquad && !mySquad)
		{
			return false;
		}
		// With OnlyOnMyTilesOrSquad, a tile owned by the player or holding one of its squads
		// passes; without it, OnlyOnMyTiles alone requires ownership.
		if(item.OnlyOnMyTilesOrSquad ? !(myTile || mySquad) : item.OnlyOnMyTiles && !myTile)
		{
			return false;
		}
		if(item.OnlyForBuildings && !tile.BuildingOnTile)
		{
			return false;
		}
		if((!item.CanBePlacedOnBuilding && tile.BuildingOnTile) || (!item.CanBePlacedOnResources && tile.ResourceOnTile))
		{
			return false;
		}
		if((!item.CanBePlacedOnSquad && anySquad) || (!item.CanBePlacedOnMySquad && mySquad))
		{
			return false;
		}
		// Items that cannot go on a bare tile need a squad, building or resource there.
		if(!item.CanBePlacedOnTile && !anySquad && !tile.BuildingOnTile && !tile.ResourceOnTile)
		{
			return false;
		}
		foreach(ELVONEXItem existing in tile.AllItemsList)
		{
			// Any existing item blocks placement when CanBePlacedOnExist is false; landmines and
			// portals block it according to their own flags.
			if(!item.CanBePlacedOnExist || (!item.CanBePlacedOnLandmine && existing.HelperLandmine) || (!item.CanBePlacedOnPortal && existing.HelperPortal))
			{
				return false;
			}
		}
		return true;
	}

	protected bool TryPlaceSelectedItem(Vector3 screenPos)
	{
		ELVONEXItemsController items = GetItemsController();
		if(!items || Time.timeScale <= 0.0f)
		{
			return false;
		}
		ELVONEXInventoryItemController item = items.CurrentSelectedItem;
		ELVONEXTileController tile = ELVONEXWorldController.Get().GetTileControllerAt(Camera.main.ScreenToWorldPoint(screenPos));
		// The second portal is placed even at a count of 0, because the first portal already took
		// the count.
		if(!CanPlaceItem(item, tile) || (item.AvailableCount <= 0 && !PendingPortal))
		{
			return false;
		}

		GameObject placed = Object.Instantiate(item.ItemPrefab, tile.transform.position, Quaternion.identity);
		ELVONEXItem placedItem = placed.GetComponent<ELVONEXItem>();
		if(placedItem)
		{
			placedItem.OwnerPlayer = InputController.Player;
			if(ELVONEXNetArmyController.Get())
			{
				placedItem.NetID = ELVONEXNetArmyController.Get().GetNextItemNetId(InputController.Player);
				ELVONEXNetArmyController.Get().UseItem(placedItem.NameID, tile, InputController.Player, placedItem.StartPos, placedItem.NetID, -1);
			}
		}

		ELVONEXPortalItemController portal = placed.GetComponent<ELVONEXPortalItemController>();
		if(portal && !PendingPortal)
		{
			// The first portal takes one count and keeps the selection, so the next click places
			// its partner.
			portal.HandledItem = item;
			PendingPortal = portal;
			item.SetCount(item.AvailableCount - 1);
			return true;
		}
		if(PendingPortal)
		{
			// The partner portal takes no further count.
			PendingPortal = null;
		}
		else
		{
			item.SetCount(item.AvailableCount - 1);
		}

		items.CurrentSelectedItem = null;
		items.DisableInputMode();
		return true;
	}
}
