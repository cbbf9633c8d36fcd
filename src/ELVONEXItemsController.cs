using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player's item bar, the parent of its ELVONEXInventoryItemController buttons. It keeps the
/// selected button and switches the owner's input to the item mode while an item is selected.
/// </summary>
public class ELVONEXItemsController : MonoBehaviour
{
	public ELVONEX_PLAYER OwnerPlayer = ELVONEX_PLAYER.PLAYER1;
	public int MaxItemsInBar = 3;
	public List<ELVONEXAvailableItemInfoData> AvailableItemsInBattle = new List<ELVONEXAvailableItemInfoData>();
	public List<GameObject> ItemsButtons = new List<GameObject>();
	[System.NonSerialized] public ELVONEXInventoryItemController CurrentSelectedItem;

	/// <summary>
	/// The buttons in bar order.
	/// </summary>
	public ELVONEXInventoryItemController[] AllInventoryItemControllers
	{
		get { return gameObject.GetComponentsInChildren<ELVONEXInventoryItemController>(); }
	}

	void Awake()
	{
		CollectButtons();
	}

	void Start()
	{
		CollectButtons();
		bool inBattle = !ELVONEXMainSetupPhaseController.Get();
		// In a single-player battle PLAYER1 also has the campaign's items bought in the shop.
		ELVONEXShopController shop = ELVONEXShopController.Get();
		if (OwnerPlayer == ELVONEX_PLAYER.PLAYER1 && !ELVONEXNetArmyController.Get() && !ELVONEXGameStateController.IsLocalMultiplayer()) {
			foreach (ELVONEXMyItemState myItem in shop.GetAllItemsFromMyAssortment()) {
				AvailableItemsInBattle.Add(new ELVONEXAvailableItemInfoData { ItemPrefab = shop.GetShopItemByNameID(myItem.NameID).ObjectPrefab, BeginQuantity = myItem.Quantity });
			}
		}
		// Stocked during the setup phase too: the setup controller counts and swaps what the bar holds.
		{
			foreach (ELVONEXAvailableItemInfoData itemInfo in AvailableItemsInBattle) {
				if (itemInfo != null && itemInfo.ItemPrefab && itemInfo.BeginQuantity > 0 && !FindButton(itemInfo.ItemPrefab)) {
					AddToBar(itemInfo.ItemPrefab, itemInfo.BeginQuantity, true);
				}
			}
		}
		UpdateGamePadIcons(inBattle);
	}

	void CollectButtons()
	{
		foreach (ELVONEXInventoryItemController button in AllInventoryItemControllers) {
			if (!ItemsButtons.Contains(button.gameObject)) ItemsButtons.Add(button.gameObject);
			button.SetItemsController(this);
		}
	}

	/// <summary>
	/// While the portal item is in hand, the owner's unpaired portals wait for their partner.
	/// </summary>
	void Update()
	{
		if (!ELVONEXWorldController.Get() || !CurrentSelectedItem || CurrentSelectedItem.ItemPrefab != ELVONEXMainConfig.Get().GameplaySettings.PortalPrefab) return;
		foreach (ELVONEXItem item in ELVONEXWorldController.Get().AllItems) {
			if (item && item.HelperPortal && item.OwnerPlayer == OwnerPlayer && !item.HelperPortal.PairedPortal) {
				item.HelperPortal.HandledItem = CurrentSelectedItem;
			}
		}
	}

	ELVONEXInventoryItemController FindButton(GameObject prefab)
	{
		foreach (GameObject buttonObject in ItemsButtons) {
			ELVONEXInventoryItemController button = buttonObject ? buttonObject.GetComponent<ELVONEXInventoryItemController>() : null;
			if (button && button.ItemPrefab == prefab) return button;
		}
		return null;
	}

	void AddToBar(GameObject prefab, int quantity, bool fillToThisQuantity)
	{
		ELVONEXInventoryItemController button = FindButton(prefab);
		if (button) {
			button.SetCount(fillToThisQuantity ? Mathf.Max(button.AvailableCount, quantity) : button.AvailableCount + quantity);
			return;
		}
		button = FindButton(null);
		if (button) button.Ini(prefab, null, quantity);
	}

	/// <summary>
	/// Adds the items to the buttons that hold them, or to empty buttons; fillToThisQuantities
	/// raises a count to the given quantity instead of adding it.
	/// </summary>
	public void AddNewFreeItemsDuringBattle(ELVONEX_PLAYER player, List<ELVONEXFreeItemInfoData> items, bool fillToThisQuantities)
	{
		foreach (ELVONEXFreeItemInfoData item in items) {
			if (item != null && item.ItemPrefab) AddToBar(item.ItemPrefab, item.QuantityToAdd, fillToThisQuantities);
		}
	}

	/// <summary>
	/// The count on the button holding the prefab, or -1 when no button holds it.
	/// </summary>
	public int GetAvailableItemsCountByPrefab(GameObject prefab)
	{
		ELVONEXInventoryItemController button = FindButton(prefab);
		return button ? button.AvailableCount : -1;
	}

	public void EnableInputMode()
	{
		ELVONEXInputController.EnterModeForAllByPlayer(CYEINPUTMODE.ITEMS, OwnerPlayer);
	}

	public void DisableInputMode()
	{
		ELVONEXInputController.EnterModeForAllByPlayer(CYEINPUTMODE.GAME, OwnerPlayer);
	}

	/// <summary>
	/// Shows the pad button glyphs of the bar in battle when the owner plays with a pad.
	/// </summary>
	public void UpdateGamePadIcons(bool inBattle)
	{
		ELVONEXHumanArmyController army = ELVONEXWorldController.Get() ? ELVONEXWorldController.Get().GetHumanArmyController(OwnerPlayer) : null;
		bool show = inBattle && army && army.InputController && army.InputController.GetType() == typeof(ELVONEXPadController);
		foreach (ELVONEXInventoryItemController button in AllInventoryItemControllers) {
			if (button.PadButtonImageContainer && button.PadButtonImageContainer.activeSelf != show) button.PadButtonImageContainer.SetActive(show);
		}
	}
}
