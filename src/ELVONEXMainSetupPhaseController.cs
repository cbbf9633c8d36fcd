/*
 * Runs the pre-battle setup phase, in which each player puts buildings, squads and items from
 * their own stock into setup slots on the map and into item-bar buttons. Start collects quantities
 * from the items controllers, the campaign save and free-item lists into two
 * ELVONEXSetupPhaseInventory objects, then builds one UI slot for each map slot of the leading
 * player. Map clicks go through OnClickBegin and OnClickEnd to select a UI slot, ShowChoiceBox
 * lists the matching category, and SetupSelectedSlot moves units between an inventory entry and
 * that slot. While setup lasts, Update keeps game time at zero and drives the amount bar, and
 * LateUpdate times the ready button. ReadyAndStart spawns what both players assigned, destroys the
 * slots and hands over to BeginBattle, which may first wait for a network opponent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;

public class ELVONEXMainSetupPhaseController : MonoBehaviour
{
	/// <summary>
	/// One placeable entry in a player's stock. SetupSelectedSlot lowers AvailableQuantity as units
	/// go into a slot and raises it when they are taken back, while TotalAvailableQuantity keeps
	/// the full stock and is the denominator in UpdateChoosenNumber. ShowChoiceBox fills
	/// MySetupController with the box it spawns for this entry, and ShowChoiceBox uses that box
	/// later to decide which entries stay interactable.
	/// </summary>
	[Serializable]
	public class ELVONEXSetupPhaseItemData
	{
		public GameObject						ItemPrefab;
		public string							NameID;
		public int								TotalAvailableQuantity;		// All count of items type
		public int								AvailableQuantity;			// Item count of items that can be setupped to slots
		public ELVONEXShopItem						ShopItemLink;
		public ELVONEXMySetupController				MySetupController;
	}

	/// <summary>
	/// A free grant read by ReloadFreeItemsForPlayer. NameID is matched against shop item NameIDs
	/// and QuantityToAdd is added to both counts of the matching entry. Grants with QuantityToAdd
	/// of zero or less never match and are skipped without an error.
	/// </summary>
	[Serializable]
	public class ELVONEXSetupPhaseFreeItemData
	{
		public string							NameID;
		public int								QuantityToAdd;
	}

	/// <summary>
	/// Groups entries under one category string. GetCategoryByObject produces "buildings_category",
	/// "squads_category" or "items_category", and ShowChoiceBox also looks categories up by shop
	/// category NameID, so the two naming schemes must agree for entries to appear.
	/// </summary>
	[Serializable]
	public class ELVONEXSetupPhaseItemCategoryData
	{
		public string							CategoryNameID;
		public List<ELVONEXSetupPhaseItemData>		Items = new List<ELVONEXSetupPhaseItemData>();		// Items list of Category
	}

	/// <summary>
	/// Everything one player can place: the map slots on that player's tiles, the UI slot
	/// controllers built for them, entries grouped by category and free grants. There is one
	/// instance per player, and GetInventoryForPlayer picks between them.
	/// </summary>
	[Serializable]
	public class ELVONEXSetupPhaseInventory
	{
		public List<ELVONEXSetupSlotController>					AvailableSetupSlotsOnMap = new List<ELVONEXSetupSlotController>();		// list of all setup slots just on the map
		public List<ELVONEXSetupPhaseButtonsController>			AvailableSetupPhaseSlots = new List<ELVONEXSetupPhaseButtonsController>();		// list of all setup slots in GUI (if need setup item)
		public List<ELVONEXSetupPhaseItemCategoryData>			ItemsByCategory = new List<ELVONEXSetupPhaseItemCategoryData>();    // list of all items to setup slots by categories
		public List<ELVONEXSetupPhaseFreeItemData>				FreeItems = new List<ELVONEXSetupPhaseFreeItemData>();      // list of all free items by NameID

		/// <summary>
		/// Returns true as soon as any category other than "items_category" has an entry with
		/// TotalAvailableQuantity above zero. Item-bar stock is ignored, so a player who holds only
		/// items gets false, and Start and ReadyAndStart then deactivate that player's map slots.
		/// Null categories and empty lists are skipped.
		/// </summary>
		public bool IsSomeItemsForSlots()
		{
			foreach (ELVONEXSetupPhaseItemCategoryData items_category in ItemsByCategory)
			{
				if (items_category != null && items_category.CategoryNameID != "items_category" && items_category.Items.Count > 0)
				{
					foreach (ELVONEXSetupPhaseItemData setup_phase_item_data in items_category.Items)
					{
						if (setup_phase_item_data.TotalAvailableQuantity > 0)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Linear search by category name. It returns the inventory's own list, so callers that add
		/// to or change entries change the inventory itself, and it returns null when no category
		/// has that name. Null categories are skipped.
		/// </summary>
		public List<ELVONEXSetupPhaseItemData> GetItemsByCategory(string category_name_id)
		{
			foreach (ELVONEXSetupPhaseItemCategoryData items_category in ItemsByCategory)
			{
				if (items_category != null && items_category.CategoryNameID == category_name_id)
				{
					return items_category.Items;
				}
			}
			return null;
		}

		/// <summary>
		/// Merges by NameID. If the category already holds an entry with the same NameID, both of
		/// its quantities grow by the incoming ones and item_to_add is discarded, so later edits to
		/// item_to_add have no effect. For example, an existing 3/3 plus an incoming 2/2 gives 5/5.
		/// Otherwise item_to_add itself is appended. A missing category is created and registered
		/// first, so the merge step always has a list to work on.
		/// </summary>
		public bool AddNewItemToListByCategory(string category_name_id, ELVONEXSetupPhaseItemData item_to_add)
		{
			List<ELVONEXSetupPhaseItemData> items = GetItemsByCategory(category_name_id);
			if (items == null)
			{
				ELVONEXSetupPhaseItemCategoryData category = new ELVONEXSetupPhaseItemCategoryData();
				category.CategoryNameID = category_name_id;
				items = new List<ELVONEXSetupPhaseItemData>();
				category.Items = items;
				ItemsByCategory.Add(category);
			}
			if (items != null)
			{
				bool found = false;
				foreach (ELVONEXSetupPhaseItemData item in items)
				{
					if (item != null && item.NameID == item_to_add.NameID)
					{
						item.AvailableQuantity += item_to_add.AvailableQuantity;
						item.TotalAvailableQuantity += item_to_add.TotalAvailableQuantity;
						found = true;
						break;
					}
				}
				if (!found)
				{
					items.Add(item_to_add);
				}
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Instance cached by Awake, or found by Get through a scene search.
	/// </summary>
	static private ELVONEXMainSetupPhaseController		m_Instance = null;
	/// <summary>
	/// While false, Get returns the cached value without searching. Get turns it off on story maps
	/// or when no world controller exists. Awake, ResetInstance, OnDestroy and OnApplicationQuit
	/// turn it back on.
	/// </summary>
	static public bool								CanFindInstance = true;
	/// <summary>
	/// LateUpdate resets this to false every frame. While it is true, OnClickBegin ignores map
	/// clicks.
	/// </summary>
	[HideInInspector]
	public bool										IsCurrentlySomeHover = false;
	private int										MyTouchId = -1;
	/// <summary>
	/// Lets LateUpdate restore the last chosen items exactly once, on its first run.
	/// </summary>
	private bool									WasLastUsedItemsReload = false;

	/// <summary>
	/// Category whose entries the choice box lists. "items_category" shows the header instead of
	/// category buttons, and Update then hides the info and amount bars while no box is selected.
	/// </summary>
	public string									CurrentGoodsCategory = "";

	/// <summary>
	/// Set by ReadyAndStart. From then on, Update only handles the opponent-wait splash and returns
	/// before any setup logic.
	/// </summary>
	[HideInInspector]
	public bool										IsGameStarted = false;
	/// <summary>
	/// Set in Start for networked games. If it is still true when ReadyAndStart finishes,
	/// BeginBattle waits until SetupPhaseOpponentIsReady clears it.
	/// </summary>
	[HideInInspector]
	public bool										WaitForOpponent = false;
	/// <summary>
	/// World-space pointer position, taken from the mouse, a pad cursor or the last click. Update
	/// uses it to find the hovered tile.
	/// </summary>
	private Vector3									CursorPos = Vector3.zero;
	/// <summary>
	/// Player whose inventory the UI currently works on. RebuildUISlotsForPlayer and ReadyAndStart
	/// change it, and LateUpdate switches it briefly to the opponent while restoring saved items.
	/// </summary>
	public ELVONEX_PLAYER								CurrentPlayer = ELVONEX_PLAYER.PLAYER1;
	public GameObject								SetupPhasePanel;
	public GameObject								SetupPhaseReadyButton;
	public Button									SetupPhaseReadyButtonUI;
	public Animator                                 SetupPhaseReadyButtonAnimator;
	/// <summary>
	/// Added by Update while the current local versus player uses a pad, and removed otherwise.
	/// PlayLetRollButtonPingAnimation skips the ping while this component is on the button.
	/// </summary>
	private ELVONEXGraphicIgnoreRaycast					ReadyButtonGraphicIgnoreRaycast = null;
	public GameObject								SlotContainer;
	public GameObject								UI_SlotPrefab;			// Prefab of slot of setup items
	public GameObject								ChoiceBox;
	public Text										CB_Header;				// Header text of choice box
	public GameObject								CB_CategoryButtons;		// Root container for buttons of types of items
	public GameObject								CB_CategoryButtonPrefab;
	public GameObject								SetupsInInventory;		// Container items that choice user to setup
	public GridLayoutGroup							SetupsInInventoryGridLayoutGroup;
	public GameObject								CB_ItemBoxPrefab;		// Prefab of item prototype for setup to slot
	public GameObject								CB_InfoBar;				// Choiced title of setup object
	public Text										IB_ChoosenName;			// Center text where will shown name of item that choiced
	public GameObject								CB_AmountBar;			// Objects for spin available items panel
	public Text										AB_ChoosenNumber;		// Center text where will shown number of items that choiced
	public Selectable								AB_MinusButton;
	public Selectable								AB_PlusButton;
	public GameObject								SetupPhaseDescription;
	/// <summary>
	/// Once true, LateUpdate deactivates this object. UpdateChoiceBoxVisibility also stops showing
	/// the description.
	/// </summary>
	[HideInInspector]
	public bool										WasReadyAndStart = false;
	/// <summary>
	/// Set at the start of the final part of ReadyAndStart and passed to UpdateGamePadIcons each
	/// time slots are rebuilt after that.
	/// </summary>
	private bool									FinalizingReadyAndStart = false;
	/// <summary>
	/// Makes the first Update decide once whether the setup phase is skipped.
	/// </summary>
	private bool									WasFirstUpdate = false;
	/// <summary>
	/// Stays false during the first LateUpdate, which clears the UI selection and cannot yet enable
	/// the ready button.
	/// </summary>
	private bool									WasFirstLateUpdate = false;

	/// <summary>
	/// LateUpdate turns this on once the splash, dialogue and splash timer are out of the way. It
	/// starts the ready-button countdown.
	/// </summary>
	[HideInInspector]
	public bool										CanShowReadyButton = false;
	/// <summary>
	/// Seconds left before the ready button appears. LateUpdate counts it down in unscaled time and
	/// keeps going below zero, so the button shows at 0 and becomes clickable at -0.8.
	/// </summary>
	private float									TimeToShowReadyButton = 0.0f;
	/// <summary>
	/// Cached inventory of CurrentPlayer. Most handlers refresh it first because CurrentPlayer can
	/// change between calls.
	/// </summary>
	protected ELVONEXSetupPhaseInventory				InventoryForCurrentPlayer = null;
	/// <summary>
	/// Becomes true once the EventSystem selection changes. Until then, LateUpdate clears a
	/// selection that rests on the exit button.
	/// </summary>
	private bool									WasSomeUINavigation = false;
	private bool									DoUpdateRectClamp = false;

	public ELVONEXSetupPhaseInventory					InventoryForPlayer1 = new ELVONEXSetupPhaseInventory();
	public ELVONEXSetupPhaseInventory					InventoryForPlayer2 = new ELVONEXSetupPhaseInventory();

	/// <summary>
	/// Set by Start when the world has setup slots and either player has stock for them.
	/// </summary>
	[HideInInspector]
	public bool										IsSomeSlotToSetup = false;
	/// <summary>
	/// Number of distinct item prefabs available to player 1. Start compares it with that player's
	/// bar capacity.
	/// </summary>
	[HideInInspector]
	public int 										TotalItemsCountForPlayer1 = 0;
	[HideInInspector]
	public int                                      TotalItemsCountForPlayer2 = 0;
	/// <summary>
	/// True when player 1 has more distinct items than fit in the bar, so a choice has to be made.
	/// </summary>
	[HideInInspector]
	public bool                                     IsSomeItemToSetupForPlayer1 = false;
	[HideInInspector]
	public bool                                     IsSomeItemToSetupForPlayer2 = false;
	/// <summary>
	/// Entry box chosen in the choice box. IncreaseOnClick, DecreaseOnClick and DecreaseByCount
	/// take their prefab from it.
	/// </summary>
	public ELVONEXMySetupController						CurrentSelectedItemBox = null;
	/// <summary>
	/// UI slot being filled. Null means nothing is selected, and Update then hides the choice box.
	/// </summary>
	public ELVONEXSetupPhaseButtonsController			CurrentSelectedSlot = null;
	/// <summary>
	/// Selection as it was when the click began. OnClickEnd compares it with the current selection
	/// to decide whether visibility must change.
	/// </summary>
	private ELVONEXSetupPhaseButtonsController			PreviousSelectedSlot = null;
	private ELVONEXInputModeSetupPhase					InputMode = null;

	/// <summary>
	/// Makes sure HidePrepareSlpash is called only once after the game starts.
	/// </summary>
	private bool									WasHidePrepareSlpash = false;
	/// <summary>
	/// Read by the first Update. If it is false, the setup phase ends at once without showing the
	/// UI.
	/// </summary>
	private bool									IsSomethingToSetup = false;

	private bool _CanPlayButtonClickSound = true;

	/// <summary>
	/// Spawns recorded by ReleaseSlots in networked games. BeginBattle replays them through the net
	/// army controller and nothing clears them before that.
	/// </summary>
	private List<NetObjectSpawnData>                NetObjectSpawnList = new List<NetObjectSpawnData>();
	
	/// <summary>
	/// ObjectID is the shop NameID of the prefab, TileIndex is the value from
	/// CalculateIndexOfPositon, and Quantity is the slot's count.
	/// </summary>
	public class NetObjectSpawnData
	{
		public string ObjectID;
		public Vector3 TileIndex;
		public int Quantity;
		public ELVONEX_PLAYER DestPlayer;
	}

	/// <summary>
	/// Lazy singleton lookup. While searching is allowed and nothing is cached, a missing world
	/// controller or a story map switches searching off, so that call and later ones return null
	/// cheaply. Otherwise the scene is searched once. Any allowed call that still ends with no
	/// instance hides the in-game setup panel.
	/// </summary>
	static public ELVONEXMainSetupPhaseController Get()
	{
		if (CanFindInstance)
		{
			if (m_Instance == null)
			{
				if (!ELVONEXWorldController.Get() || (ELVONEXWorldController.Get() && ELVONEXWorldController.Get().StoryMapController))
				{
					CanFindInstance = false;
				}
				else
				{
					m_Instance = (ELVONEXMainSetupPhaseController)FindObjectOfType(typeof(ELVONEXMainSetupPhaseController));
				}
			}
			if (m_Instance == null)
			{
				if (ELVONEXIngameUI.Get() && ELVONEXIngameUI.Get().SetupPhasePanel)
				{
					ELVONEXIngameUI.Get().SetupPhasePanel.SetActive(false);
				}
			}
		}
		return m_Instance;
	}

	/// <summary>
	/// Forgets the cached instance and allows the next Get to search again.
	/// </summary>
	static public void ResetInstance()
	{
		m_Instance = null;
		CanFindInstance = true;
	}

	/// <summary>
	/// Lets the next scene's Get search again after this object is gone.
	/// </summary>
	private void OnDestroy()
	{
		CanFindInstance = true;
	}

	private void OnApplicationQuit()
	{
		CanFindInstance = true;
	}

	/// <summary>
	/// Registers itself before any Start runs, so other objects find it in their own Start. It
	/// hides the choice box, ready button, description and challenges bar until Start or LateUpdate
	/// decide to show them.
	/// </summary>
	void Awake()
	{
		m_Instance = this;
		CanFindInstance = true;

		ChoiceBox.SetActive(false);
		SetupPhaseReadyButton.SetActive(false);
		SetupPhaseDescription.SetActive(false);
		ELVONEXIngameUI.Get().ChallengesBar.SetActive(false);

		// Replaces any value set in the inspector with the GridLayoutGroup found on
		// SetupsInInventory.
		SetupsInInventoryGridLayoutGroup = SetupsInInventory.GetComponent<GridLayoutGroup>();

		// The template stays hidden. ShowChoiceBox activates each clone on its own.
		CB_CategoryButtonPrefab.SetActive(false);
	}

	/// <summary>
	/// Stores the mode and, only when the current inventory already has UI slots, puts all of the
	/// owner player's input controllers into NONE, then only the owner into SETUPPHASE, and shows
	/// the panel. InventoryForCurrentPlayer is null until Update, ShowChoiceBox or a click handler
	/// fills it, so an earlier call only stores the mode.
	/// </summary>
	public void SetInputMode(ELVONEXInputModeSetupPhase inputMode)
	{
		InputMode = inputMode;
		if (InventoryForCurrentPlayer != null && InventoryForCurrentPlayer.AvailableSetupPhaseSlots != null && InventoryForCurrentPlayer.AvailableSetupPhaseSlots.Count > 0)
		{
			ELVONEXInputController.EnterModeForAllByPlayer(CYEINPUTMODE.NONE, InputMode.OwnerController.OwningPlayer);
			InputMode.OwnerController.EnterMode(CYEINPUTMODE.SETUPPHASE);
			ELVONEXIngameUI.Get().SetupPhasePanel.SetActive(true);
		}
	}

	/// <summary>
	/// Same gate as SetInputMode. It returns the owner controller to SETUPPHASE, for example after
	/// something else took input away.
	/// </summary>
	public void EnableInputMode()
	{
		if (InputMode != null && InventoryForCurrentPlayer != null && InventoryForCurrentPlayer.AvailableSetupPhaseSlots != null && InventoryForCurrentPlayer.AvailableSetupPhaseSlots.Count > 0)
		{
			ELVONEXInputController.EnterModeForAllByPlayer(CYEINPUTMODE.NONE, InputMode.OwnerController.OwningPlayer);
			InputMode.OwnerController.EnterMode(CYEINPUTMODE.SETUPPHASE);
		}
	}

	/// <summary>
	/// Same gate. It moves the owner controller to GAME input while setup is still running.
	/// </summary>
	public void DisableInputMode()
	{
		if (InputMode != null && InventoryForCurrentPlayer != null && InventoryForCurrentPlayer.AvailableSetupPhaseSlots != null && InventoryForCurrentPlayer.AvailableSetupPhaseSlots.Count > 0)
		{
			ELVONEXInputController.EnterModeForAllByPlayer(CYEINPUTMODE.NONE, InputMode.OwnerController.OwningPlayer);
			InputMode.OwnerController.EnterMode(CYEINPUTMODE.GAME);
		}
	}

	/// <summary>
	/// Rebuilds the list of map slots from every world setup slot whose tile belongs to the player.
	/// Slots that are not on any tile are skipped. RebuildUISlotsForPlayer later builds one UI slot
	/// for each entry.
	/// </summary>
	private void ReloadAvailableSetupSlotsFromWorldForPlayer(ELVONEX_PLAYER player)
	{
		ELVONEXSetupPhaseInventory player_inventory = GetInventoryForPlayer(player);

		player_inventory.AvailableSetupSlotsOnMap.Clear();
		foreach (ELVONEXSetupSlotController slot in ELVONEXWorldController.Get().AllSetupSlots)
		{
			ELVONEXTileController tile = ELVONEXWorldController.Get().GetTileControllerAt(slot.transform.position);
			if (tile && tile.Player == player)
			{
				player_inventory.AvailableSetupSlotsOnMap.Add(slot);
			}
		}
	}

	/// <summary>
	/// Classifies by component in a fixed order: building first, then squad, then item. So a prefab
	/// with both building and item components counts as a building. Null or unmatched objects give
	/// an empty string, which callers treat as an unknown category.
	/// </summary>
	public string GetCategoryByObject(GameObject obj)
	{
		if (!obj)
		{
			return "";
		}
		if (obj.GetComponent<ELVONEXBuildingController>())
		{
			return "buildings_category";
		}
		if (obj.GetComponent<ELVONEXSquadController>())
		{
			return "squads_category";
		}
		if (obj.GetComponent<ELVONEXItem>())
		{
			return "items_category";
		}
		return "";
	}

	// Add items to available lists
	public int AddItemsToListsByCategory(ELVONEX_PLAYER player, string itemNameID, int quantity, bool ignoreItems = false)
	{
		// Looks up the first shop item with this NameID, builds an entry that uses quantity for
		// both counts and merges it into the player's inventory. It returns the quantity added. It
		// returns 0 when no shop item matches, the prefab is missing, the category is unknown, or
		// ignoreItems is set and the prefab is an item. For example, a squad NameID with quantity
		// 4 returns 4.
		int totalAddedQuantity = 0;
		ELVONEXSetupPhaseInventory inventory_for_player = GetInventoryForPlayer(player);

		foreach (ELVONEXShopItem shop_item in ELVONEXShopController.Get().AllShopItems)
		{
			if (itemNameID == shop_item.NameID)
			{
				if (shop_item.ObjectPrefab)
				{
					// continue moves on to the next shop item instead of stopping, so a later shop
					// item with the same NameID could still be added.
					if (ignoreItems && shop_item.ObjectPrefab.GetComponent<ELVONEXItem>()) continue;

					string itemCategory = GetCategoryByObject(shop_item.ObjectPrefab);
					if (itemCategory != "")
					{
						ELVONEXSetupPhaseItemData new_item_data = new ELVONEXSetupPhaseItemData();
						new_item_data.ItemPrefab = shop_item.ObjectPrefab;
						new_item_data.NameID = itemNameID;
						new_item_data.TotalAvailableQuantity = quantity;
						new_item_data.AvailableQuantity = new_item_data.TotalAvailableQuantity;
						new_item_data.ShopItemLink = shop_item;
						if (inventory_for_player.AddNewItemToListByCategory(itemCategory, new_item_data))
						{
							totalAddedQuantity += new_item_data.TotalAvailableQuantity;
						}
						else
						{
							Debug.LogError("Can't AddNewItemToListByCategory - category:" + itemCategory + " NameID:" + new_item_data.NameID);
						}
					}
					else
					{
						Debug.LogError("Can't define shopItem category for "+ itemNameID);
					}
				}
				else
				{
					Debug.LogError("No shopItem.ObjectPrefab for "+ shop_item.NameID);
				}
				// Stops after the first NameID match, including matches that only logged an error.
				break;
			}
		}

		return totalAddedQuantity;
	}

	/// <summary>
	/// Single-player only: networked or local multiplayer games return 0. Each campaign MyItems
	/// record goes to player 1, and ignoreItems skips item-type prefabs, so only buildings and
	/// squads come from the save here.
	/// </summary>
	private int ReloadMySetupsFromSave()
	{
		if (ELVONEXNetArmyController.Get() || ELVONEXGameStateController.IsLocalMultiplayer())
		{
			return 0;
		}

		int totalAddedQuantity = 0;

		//Reload Items
		foreach (ELVONEXMyItemState my_item_state in ELVONEXGameStateController.Get().CurrentCampaign.MyItems)
		{
			totalAddedQuantity += AddItemsToListsByCategory(ELVONEX_PLAYER.PLAYER1, my_item_state.NameID, my_item_state.Quantity, true);
		}
		return totalAddedQuantity;
	}

	/// <summary>
	/// Copies the BeginQuantity of each AvailableItemsInBattle entry into the player's inventory
	/// and returns the sum. An existing entry is matched by prefab reference rather than NameID and
	/// both of its counts grow. Otherwise a new entry is made whose NameID comes from the shop item
	/// with that prefab, and NameID stays null when there is no such shop item.
	/// </summary>
	private int UpdateStateOfItemsInventoryInSetupPhaseForPlayer(ELVONEX_PLAYER forPlayer)
	{
		int totalFound = 0;

		ELVONEXItemsController save_player_items_controller = ELVONEXIngameUI.Get().GetItemsControllerForPlayer(forPlayer);
		if (save_player_items_controller)
		{
			ELVONEXSetupPhaseInventory inventory_for_player = GetInventoryForPlayer(forPlayer);
			if (inventory_for_player != null)
			{
				foreach (ELVONEXAvailableItemInfoData av_item_info in save_player_items_controller.AvailableItemsInBattle)
				{
					if (av_item_info != null && av_item_info.ItemPrefab)
					{
						string itemCategory = GetCategoryByObject(av_item_info.ItemPrefab);
						if (itemCategory != "")
						{
							bool found_item_in_inventory = false;
							List<ELVONEXSetupPhaseItemData> setup_phase_items_in_category = inventory_for_player.GetItemsByCategory(itemCategory);
							if (setup_phase_items_in_category != null && setup_phase_items_in_category.Count > 0)
							{
								foreach (ELVONEXSetupPhaseItemData setup_phase_item_data in setup_phase_items_in_category)
								{
									if (setup_phase_item_data != null && setup_phase_item_data.ItemPrefab == av_item_info.ItemPrefab)
									{
										found_item_in_inventory = true;
										setup_phase_item_data.AvailableQuantity = setup_phase_item_data.AvailableQuantity + av_item_info.BeginQuantity;
										setup_phase_item_data.TotalAvailableQuantity = setup_phase_item_data.TotalAvailableQuantity + av_item_info.BeginQuantity;
										totalFound += av_item_info.BeginQuantity;
										break;
									}
								}
							}
							if (!found_item_in_inventory)
							{
								ELVONEXSetupPhaseItemData new_item_data = new ELVONEXSetupPhaseItemData();
								new_item_data.ItemPrefab = av_item_info.ItemPrefab;
								new_item_data.ShopItemLink = ELVONEXShopController.Get().GetShopItemByPrefab(av_item_info.ItemPrefab);
								if (new_item_data.ShopItemLink)
								{
									new_item_data.NameID = new_item_data.ShopItemLink.NameID;
								}
								new_item_data.TotalAvailableQuantity = av_item_info.BeginQuantity;
								new_item_data.AvailableQuantity = new_item_data.TotalAvailableQuantity;
								
								if (inventory_for_player.AddNewItemToListByCategory(itemCategory, new_item_data))
								{
									totalFound += new_item_data.TotalAvailableQuantity;
								}
							}
						}
					}
				}
			}
		}

		return totalFound;
	}

	/// <summary>
	/// Sums AvailableQuantity over all categories except "items_category", counting only entries
	/// that have a prefab. Start adds both players' sums and, together with the world having slots,
	/// uses a result above zero to mark slot work.
	/// </summary>
	private int GetSlotItemsCountForPlayer(ELVONEX_PLAYER forPlayer)
	{
		int totalAvailableCount = 0;
		ELVONEXSetupPhaseInventory inventory_for_player = GetInventoryForPlayer(forPlayer);
		if (inventory_for_player != null)
		{
			foreach (ELVONEXSetupPhaseItemCategoryData items_category in inventory_for_player.ItemsByCategory)
			{
				if (items_category != null && items_category.Items.Count >= 0 && items_category.CategoryNameID != "items_category")
				{
					foreach (ELVONEXSetupPhaseItemData setup_phase_item_data in items_category.Items)
					{
						if (setup_phase_item_data != null && setup_phase_item_data.ItemPrefab)
						{
							totalAvailableCount += setup_phase_item_data.AvailableQuantity;
						}
					}
				}
			}
		}
		return totalAvailableCount;
	}

	/// <summary>
	/// Counts distinct item prefab names that either have AvailableQuantity above zero in
	/// "items_category" or BeginQuantity above zero in the player's items controller. Names are
	/// deduplicated across both sources. For example, inventory A(2) and B(0) with controller A(1)
	/// and C(3) gives {A, C}, so 2.
	/// </summary>
	private int GetTopBarItemsTypeCountForPlayer(ELVONEX_PLAYER forPlayer)
	{
		int totalCount = 0;
		List<string> availableItems = new List<string>();

		ELVONEXSetupPhaseInventory inventory_for_player = GetInventoryForPlayer(forPlayer);
		if (inventory_for_player != null)
		{
			foreach (ELVONEXSetupPhaseItemCategoryData items_category in inventory_for_player.ItemsByCategory)
			{
				if (items_category != null && items_category.Items.Count >= 0 && items_category.CategoryNameID == "items_category")
				{
					foreach (ELVONEXSetupPhaseItemData setup_phase_item_data in items_category.Items)
					{	
						if (setup_phase_item_data != null && setup_phase_item_data.ItemPrefab && setup_phase_item_data.AvailableQuantity > 0 && !availableItems.Contains(setup_phase_item_data.ItemPrefab.name))
						{
							availableItems.Add(setup_phase_item_data.ItemPrefab.name);
						}
					}
				}
			}
		}

		ELVONEXItemsController items_controller = ELVONEXIngameUI.Get().GetItemsControllerForPlayer(forPlayer);
		if (items_controller)
		{
			foreach (ELVONEXAvailableItemInfoData av_item_info in items_controller.AvailableItemsInBattle)
			{
				if (av_item_info != null && av_item_info.ItemPrefab && av_item_info.BeginQuantity > 0 && !availableItems.Contains(av_item_info.ItemPrefab.name))
				{
					availableItems.Add(av_item_info.ItemPrefab.name);
				}
			}
		}

		totalCount = availableItems.Count;

		return totalCount;
	}

	/// <summary>
	/// For each free grant, finds the first shop item with the same NameID. If an entry with that
	/// NameID exists, both counts grow by QuantityToAdd, and an item prefab is also passed to the
	/// items controller through AddNewFreeItemsDuringBattle. If not, a new entry is added. The
	/// return value is the total added.
	/// </summary>
	private int ReloadFreeItemsForPlayer(ELVONEX_PLAYER forPlayer)
	{
		int totalFreeItems = 0;
		ELVONEXSetupPhaseInventory inventory_for_player = GetInventoryForPlayer(forPlayer);
		if (inventory_for_player != null && inventory_for_player.FreeItems != null)
		{
			foreach (ELVONEXSetupPhaseFreeItemData free_item_data in inventory_for_player.FreeItems)
			{
				foreach (ELVONEXShopItem shop_item in ELVONEXShopController.Get().AllShopItems)
				{
					// The positive-quantity check sits inside the shop loop, so a zero grant
					// matches nothing and logs nothing.
					if (free_item_data.QuantityToAdd > 0 && free_item_data.NameID == shop_item.NameID)
					{
						if (shop_item.ObjectPrefab)
						{
							string itemCategory = GetCategoryByObject(shop_item.ObjectPrefab);
							if (itemCategory != "")
							{
								bool found_item_in_inventory = false;
								List<ELVONEXSetupPhaseItemData> setup_phase_items_in_category = inventory_for_player.GetItemsByCategory(itemCategory);
								if (setup_phase_items_in_category != null && setup_phase_items_in_category.Count > 0)
								{
									foreach (ELVONEXSetupPhaseItemData setup_phase_item_data in setup_phase_items_in_category)
									{
										if (setup_phase_item_data != null && setup_phase_item_data.NameID == free_item_data.NameID)
										{
											found_item_in_inventory = true;
											setup_phase_item_data.AvailableQuantity = setup_phase_item_data.AvailableQuantity + free_item_data.QuantityToAdd;
											setup_phase_item_data.TotalAvailableQuantity = setup_phase_item_data.TotalAvailableQuantity + free_item_data.QuantityToAdd;
											totalFreeItems += free_item_data.QuantityToAdd;

											// Item grants added to an existing entry are also
											// reported to the items controller, so its bar counts
											// include them.
											if (setup_phase_item_data.ItemPrefab.GetComponent<ELVONEXItem>())
											{
												ELVONEXItemsController items_controller = ELVONEXIngameUI.Get().GetItemsControllerForPlayer(forPlayer);
												if (items_controller)
												{
													List<ELVONEXFreeItemInfoData> free_items = new List<ELVONEXFreeItemInfoData>();

													ELVONEXFreeItemInfoData new_free_item = new ELVONEXFreeItemInfoData();
													new_free_item.ItemPrefab = setup_phase_item_data.ItemPrefab;
													new_free_item.QuantityToAdd = free_item_data.QuantityToAdd;
													free_items.Add(new_free_item);
													items_controller.AddNewFreeItemsDuringBattle(forPlayer, free_items, false);
												}
											}
											break;
										}
									}
								}
								if (!found_item_in_inventory)
								{
									ELVONEXSetupPhaseItemData new_item_data = new ELVONEXSetupPhaseItemData();
									new_item_data.ItemPrefab = shop_item.ObjectPrefab;
									new_item_data.NameID = free_item_data.NameID;
									new_item_data.TotalAvailableQuantity = free_item_data.QuantityToAdd;
									
									// For a new item entry, the stock is replaced by the
									// controller's GetAvailableItemsCountByPrefab when that is
									// zero or more. The controller is not passed this grant here.
									if (shop_item.ObjectPrefab.GetComponent<ELVONEXItem>())
									{
										ELVONEXItemsController item_controller = ELVONEXIngameUI.Get().GetItemsControllerForPlayer(forPlayer);
										if (item_controller)
										{
											int total_item_count = item_controller.GetAvailableItemsCountByPrefab(shop_item.ObjectPrefab);
											if (total_item_count >= 0)
											{
												new_item_data.TotalAvailableQuantity = total_item_count;
											}
										}
									}
									new_item_data.AvailableQuantity = new_item_data.TotalAvailableQuantity;
									new_item_data.ShopItemLink = shop_item;
									if (inventory_for_player.AddNewItemToListByCategory(itemCategory, new_item_data))
									{
										totalFreeItems += new_item_data.TotalAvailableQuantity;
									}
									else
									{
										Debug.LogError("Can't AddNewItemToListByCategory - category:" + itemCategory + " NameID:" + new_item_data.NameID);
									}
								}
							}
							else
							{
								Debug.LogError("Can't define shopItem category for "+ free_item_data.NameID);
							}
						}
						else
						{
							Debug.LogError("No shopItem.ObjectPrefab for "+ shop_item.NameID);
						}
						break;
					}
				}
			}
		}
		return totalFreeItems;
	}

	/// <summary>
	/// Does nothing, not even changing CurrentPlayer, when the container or template is missing.
	/// Otherwise it makes player the current player, hides the choice box, clears the selection,
	/// destroys the old UI slots, refreshes pad icons and creates one UI slot per map slot in
	/// AvailableSetupSlotsOnMap. Each slot is linked both ways to its map slot and shows the prefab
	/// already assigned there.
	/// </summary>
	private void RebuildUISlotsForPlayer(ELVONEX_PLAYER player)
	{
		if (!SlotContainer || !UI_SlotPrefab) return;
		
		CurrentPlayer = player;
		HideChoiceBox();
		ClearCurrentSelection();

		//  Clear UI_SlotPrefab instances
		UI_SlotPrefab.SetActive(false);
		// GetComponentsInChildren with true also returns inactive objects, the container itself
		// and deeper descendants. The filter keeps only direct children other than the template.
		// Destroy takes effect at the end of the frame.
		Transform[] TransChildren = SlotContainer.GetComponentsInChildren<Transform>(true);
		int numChildren = TransChildren.Length; // to be faster
		if (numChildren > 0)
		{
			for (int i = numChildren - 1; i >= 0; i--)                             // cycling from finish to start
			{
				Transform child = TransChildren[i];
				if (child.gameObject != UI_SlotPrefab && child.gameObject != SlotContainer && child.transform.parent == SlotContainer.transform)
				{
					Destroy(child.gameObject);
				}
			}
		}
		
		// Update UISelectGUIElement for updating gamepad icons
		ELVONEXItemsController items_controller = ELVONEXIngameUI.Get().GetItemsControllerForPlayer(player);
		if (items_controller)
		{
			items_controller.UpdateGamePadIcons(FinalizingReadyAndStart);
		}

		// Creating ui slots of setup slots for player
		ELVONEXSetupPhaseInventory playerInventory = GetInventoryForPlayer(player);
		if (playerInventory == null) return;

		// Dropping the references here means the list holds only the slots created below, and
		// never the ones just destroyed.
		playerInventory.AvailableSetupPhaseSlots.Clear();
		int totalCreated = 0;
		foreach (ELVONEXSetupSlotController setup_slot in playerInventory.AvailableSetupSlotsOnMap)
		{
			if (setup_slot)
			{
				GameObject new_ui_slot = Instantiate(UI_SlotPrefab);
				new_ui_slot.SetActive(true);
				// Passing false keeps the prefab's local layout values instead of keeping its
				// world position.
				new_ui_slot.transform.SetParent(SlotContainer.transform, false);
				ELVONEXSetupPhaseButtonsController slot_controller = new_ui_slot.GetComponent<ELVONEXSetupPhaseButtonsController>();
				if (slot_controller) // Assign data to it
				{
					slot_controller.Player = player;
					slot_controller.AssignNewPrefab(setup_slot.GetAssignedPrefab());
					slot_controller.ConnectedSetupSlotControllerFromMap = setup_slot;
					setup_slot.ConnectedSetupPhaseButtonsController = slot_controller;
					if (slot_controller.MyInventoryItemController)
					{
						// Bar inventory counters on these new slots start at zero.
						slot_controller.MyInventoryItemController.SetCount(0);
					}
					totalCreated++;

					playerInventory.AvailableSetupPhaseSlots.Add(slot_controller);
				}
			}
		}
	}

	/// <summary>
	/// Needs both the items controller and the inventory, otherwise it does nothing. Every category
	/// is sorted by the sibling index of each entry's shop item, and entries without a shop link
	/// compare equal. Then each item entry whose prefab is already on a bar button has the
	/// controller's available count taken off its AvailableQuantity. For example, 5 available minus
	/// 3 on the bar leaves 2 for the choice box.
	/// </summary>
	private void FinalPrepareItemsForPlayer(ELVONEX_PLAYER player)
	{
		ELVONEXItemsController items_controller = ELVONEXIngameUI.Get().GetItemsControllerForPlayer(player);
		ELVONEXSetupPhaseInventory playerInventory = GetInventoryForPlayer(player);
		if (items_controller != null && playerInventory != null)
		{
			foreach (ELVONEXSetupPhaseItemCategoryData items_category in playerInventory.ItemsByCategory)
			{
				if (items_category.Items != null)
				{
					// List.Sort is not stable, so entries that compare equal may change order.
					items_category.Items.Sort(new Comparison<ELVONEXSetupPhaseItemData>(
						(ELVONEXSetupPhaseItemData p1, ELVONEXSetupPhaseItemData p2) => {
							int output = 0;
							if (p1 != null && p2 != null && p1.ShopItemLink && p2.ShopItemLink)
							{
								if(p1.ShopItemLink.transform.GetSiblingIndex() > p2.ShopItemLink.transform.GetSiblingIndex())
								{
									return 1;
								}
								if(p1.ShopItemLink.transform.GetSiblingIndex() < p2.ShopItemLink.transform.GetSiblingIndex())
								{
									return -1;
								}
							}
							return output;
						}));
				}
			}

			List<ELVONEXSetupPhaseItemData> all_items_from_items_category = playerInventory.GetItemsByCategory("items_category");
			if (all_items_from_items_category != null)
			{
				foreach (ELVONEXSetupPhaseItemData setup_phase_item_data in all_items_from_items_category)
				{
					if (setup_phase_item_data != null)
					{
						bool found_button_in_inventory = false;
						foreach (GameObject item_button_in_items in items_controller.ItemsButtons)
						{
							ELVONEXSetupPhaseButtonsController setup_phase_buttons_controller = item_button_in_items.GetComponent<ELVONEXSetupPhaseButtonsController>();
							if (setup_phase_buttons_controller != null && setup_phase_buttons_controller.MyInventoryItemController && setup_phase_item_data.ItemPrefab == setup_phase_buttons_controller.MyInventoryItemController.ItemPrefab)
							{
								found_button_in_inventory = true;
								break;
							}
						}
						if (found_button_in_inventory)
						{
							int currentAvailableItems = items_controller.GetAvailableItemsCountByPrefab(setup_phase_item_data.ItemPrefab);
							// A negative count from the controller is treated as unknown and
							// leaves the entry unchanged.
							if (currentAvailableItems >= 0)
							{
								setup_phase_item_data.AvailableQuantity -= currentAvailableItems;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The order of steps matters. Map slots are reloaded before RebuildUISlotsForPlayer reads
	/// them, and all stock sources are merged before FinalPrepareItemsForPlayer subtracts what is
	/// already on the bar. Flags, the slot-hiding check and the splash come last, after the stock
	/// totals exist.
	/// </summary>
	void Start()
	{
		if (!SetupPhasePanel && ELVONEXGameStateController.ShowOtherLogs)
		{
			Debug.Log("SetupPhasePanel not found!");
		}

		// Calls the world controller's Start directly, before the setup-slot and tile queries
		// below.
		if (ELVONEXWorldController.Get())
		{
			ELVONEXWorldController.Get().Start();
		}

		// Start Level Helpers
		int totalSetupItemsCount = 0;
		ELVONEXFreeItemsGiver[] freeItemsOnLevelObjects = FindObjectsOfType<ELVONEXFreeItemsGiver>();
		// Only givers that are enabled and active in the hierarchy are started here, and each
		// one's reported setup-slot count is added to the running total.
		foreach (ELVONEXFreeItemsGiver freeItemsOnLevelObject in freeItemsOnLevelObjects)
		{
			if (freeItemsOnLevelObject.enabled && freeItemsOnLevelObject.gameObject.activeInHierarchy)
			{
				freeItemsOnLevelObject.Start();
				totalSetupItemsCount += freeItemsOnLevelObject.GetAddedSetupSlotItemsCount();
			}
		}

		if (ELVONEXIngameUI.Get().PauseButton)
		{
			ELVONEXIngameUI.Get().PauseButton.SetActive(false);
		}
		if (ELVONEXIngameUI.Get().ExitButton)
		{
			ELVONEXIngameUI.Get().ExitButton.SetActive(true);
		}
		if (ELVONEXIngameUI.Get().FasterButton)
		{
			ELVONEXIngameUI.Get().FasterButton.SetActive(false);
		}

		SetupPhaseReadyButton.SetActive(false);

		// Rebuilds both players' map-slot lists before anything reads AvailableSetupSlotsOnMap.
		ReloadAvailableSetupSlotsFromWorldForPlayer(ELVONEX_PLAYER.PLAYER1);
		ReloadAvailableSetupSlotsFromWorldForPlayer(ELVONEX_PLAYER.PLAYER2);

		// Update inventory by availabe budget
		totalSetupItemsCount += UpdateStateOfItemsInventoryInSetupPhaseForPlayer(ELVONEX_PLAYER.PLAYER1);
		totalSetupItemsCount += UpdateStateOfItemsInventoryInSetupPhaseForPlayer(ELVONEX_PLAYER.PLAYER2);
		totalSetupItemsCount += ReloadMySetupsFromSave();
		totalSetupItemsCount += ReloadFreeItemsForPlayer(ELVONEX_PLAYER.PLAYER1);
		totalSetupItemsCount += ReloadFreeItemsForPlayer(ELVONEX_PLAYER.PLAYER2);

		// Only the leading player's UI slots are built now. The other player's are built when
		// SwitchCurrentPlayer or ReadyAndStart rebuilds them.
		RebuildUISlotsForPlayer(ELVONEXWorldController.Get().GetLeadingPlayer());

		// Both players are prepared even though only one player's slots exist in the UI yet.
		FinalPrepareItemsForPlayer(ELVONEX_PLAYER.PLAYER1);
		FinalPrepareItemsForPlayer(ELVONEX_PLAYER.PLAYER2);

		IsSomethingToSetup = false;

		// Non-item stock of both players together. The world must also have at least one setup
		// slot for slot work to be flagged.
		int totalCreatedAvailableForPlayer = GetSlotItemsCountForPlayer(ELVONEX_PLAYER.PLAYER1);
		totalCreatedAvailableForPlayer += GetSlotItemsCountForPlayer(ELVONEX_PLAYER.PLAYER2);
		if (ELVONEXWorldController.Get().AllSetupSlots.Count > 0 && totalCreatedAvailableForPlayer > 0)
		{
			IsSomeSlotToSetup = true;
			IsSomethingToSetup = true;
		}

		// A leading player with no non-item stock cannot use map slots, so their map slot objects
		// are deactivated. ReadyAndStart applies the same rule to the second player when the
		// hot-seat handoff happens.
		if (!GetInventoryForPlayer(ELVONEXWorldController.Get().GetLeadingPlayer()).IsSomeItemsForSlots())
		{
			foreach (ELVONEXSetupPhaseButtonsController slot_controller in GetInventoryForPlayer(ELVONEXWorldController.Get().GetLeadingPlayer()).AvailableSetupPhaseSlots)
			{
				if (slot_controller && slot_controller.ConnectedSetupSlotControllerFromMap)
				{
					slot_controller.ConnectedSetupSlotControllerFromMap.gameObject.SetActive(false);
				}
			}
		}

		// Item work exists only when a player owns more distinct items than their bar holds. For
		// example, 5 distinct items with a bar of 4 leaves one to choose.
		TotalItemsCountForPlayer1 = GetTopBarItemsTypeCountForPlayer(ELVONEX_PLAYER.PLAYER1);
		if (TotalItemsCountForPlayer1 > ELVONEXIngameUI.Get().ItemsControllerForPlayer1.MaxItemsInBar)
		{
			IsSomeItemToSetupForPlayer1 = true;
			IsSomethingToSetup = true;
		}
		TotalItemsCountForPlayer2 = GetTopBarItemsTypeCountForPlayer(ELVONEX_PLAYER.PLAYER2);
		if (TotalItemsCountForPlayer2 > ELVONEXIngameUI.Get().ItemsControllerForPlayer2.MaxItemsInBar)
		{
			IsSomeItemToSetupForPlayer2 = true;
			IsSomethingToSetup = true;
		}

		IsSomethingToSetup = true;

		// Picks the splash owner. With two human armies it is CurrentPlayer, which
		// RebuildUISlotsForPlayer just set to the leading player. Networked or local multiplayer
		// uses the leading player, and single player uses NONE.
		if (IsSomethingToSetup)
		{
			if (ELVONEXWorldController.Get().IsHumanArmyControllerForPlayer1 && ELVONEXWorldController.Get().IsHumanArmyControllerForPlayer2)
			{ // both players are human
				ELVONEXIngameUI.Get().ShowPrepareSlpash(CurrentPlayer);
			}
			else 
			{
				if (ELVONEXNetArmyController.Get() || ELVONEXGameStateController.IsLocalMultiplayer()) // multiplayer
				{
					ELVONEXIngameUI.Get().ShowPrepareSlpash(ELVONEXWorldController.Get().GetLeadingPlayer());
				}
				else // single player
				{
					ELVONEXIngameUI.Get().ShowPrepareSlpash(ELVONEX_PLAYER.NONE);
				}

				// Networked games start out waiting for the opponent, with the waiting box hidden
				// while this side is still setting up.
				if (ELVONEXNetArmyController.Get())
				{
					WaitForOpponent = true;
					if (ELVONEXNetArmyController.Get().MultiWaitingBox)
					{
						ELVONEXNetArmyController.Get().MultiWaitingBox.gameObject.SetActive(false);
					}
				}
			}

			SetupPhaseDescription.SetActive(true);
		}
	}

	/// <summary>
	/// Any player other than PLAYER1 rebuilds for PLAYER1, so NONE also goes to player 1.
	/// </summary>
	public void SwitchCurrentPlayer()
	{
		if (CurrentPlayer == ELVONEX_PLAYER.PLAYER1)
		{
			RebuildUISlotsForPlayer(ELVONEX_PLAYER.PLAYER2);
		}
		else
		{
			RebuildUISlotsForPlayer(ELVONEX_PLAYER.PLAYER1);
		}
	}

	/// <summary>
	/// Rebuilds the choice box for goodsCategory. It destroys old boxes and category buttons, shows
	/// either the header or category buttons, spawns one box per entry with stock, sets the column
	/// count and which boxes are interactable, then places the box next to the selected slot. If no
	/// box was spawned, the choice box is hidden again.
	/// </summary>
	public void ShowChoiceBox(string goodsCategory = "")
	{
		if (!SetupPhasePanel || !ChoiceBox || !SetupsInInventory) return;

		// Switching to another category while the box is open drops the selected box, because it
		// belongs to the previous list.
		if (GameObjectExtensions.GetActive(ChoiceBox) && CurrentGoodsCategory != goodsCategory)
		{
			CurrentSelectedItemBox = null;
		}

		CurrentGoodsCategory = goodsCategory;
		ChoiceBox.SetActive(true);

		if (CB_ItemBoxPrefab)
		{
			CB_ItemBoxPrefab.SetActive(false);
		}

		// Clear all instantiated items in list
		Transform[] setupTemsTransforms = SetupsInInventory.GetComponentsInChildren<Transform>(true);
		// Same cleanup rule as for UI slots: only direct children other than the template are
		// destroyed, going backwards through the array.
		int numSetupTemsChildren = setupTemsTransforms.Length; // to be faster
		if (numSetupTemsChildren > 0)
		{
			for (int i = numSetupTemsChildren - 1; i >= 0; i--)                             // cycling from finish to start
			{
				Transform child = setupTemsTransforms[i];
				if (child.gameObject != CB_ItemBoxPrefab && child.gameObject != SetupsInInventory && child.transform.parent == SetupsInInventory.transform)
				{
					Destroy(child.gameObject);
				}
			}
		}

		// Clear all instantiated category buttons
		Transform[] categoryButtonTransforms = CB_CategoryButtons.GetComponentsInChildren<Transform>(true);
		int numCategoryButtonChildren = categoryButtonTransforms.Length; // to be faster
		if (numCategoryButtonChildren > 0)
		{
			for (int i = numCategoryButtonChildren - 1; i >= 0; i--)                             // cycling from finish to start
			{
				Transform child = categoryButtonTransforms[i];
				if (child.gameObject != CB_CategoryButtonPrefab && child.gameObject != CB_CategoryButtons && child.transform.parent == CB_CategoryButtons.transform)
				{
					Destroy(child.gameObject);
				}
			}
		}

		// Refreshed here because SetupsInInventory is filled from CurrentPlayer's inventory, which
		// may have changed since the last frame.
		InventoryForCurrentPlayer = GetInventoryForCurrentPlayer();

		bool spawned_items = false;

		GameObject currentSelectedPrefab = null;
		List<ELVONEXSetupPhaseItemData> itemsByCategory = null;

		// In the items category the header stays visible and the category buttons are hidden.
		// Otherwise a button is created for each shop category that has stock.
		if (CurrentGoodsCategory == "items_category")
		{
			CB_Header.gameObject.SetActive(true);
			CB_CategoryButtons.SetActive(false);
		}
		else
		{
			CB_Header.gameObject.SetActive(false);
			CB_CategoryButtons.SetActive(true);

			if (CB_CategoryButtonPrefab)
			{
				// A button is made only for shop categories with a non-empty NameID other than
				// "items_category" that have at least one entry with TotalAvailableQuantity above
				// zero.
				foreach (ELVONEXShopCategory shop_category in ELVONEXShopController.Get().ShopCategories)
				{
					if (shop_category.NameID.Length <= 0)
					{
						continue;
					}
					if (shop_category.NameID == "items_category")
					{
						continue;
					}

					List<ELVONEXSetupPhaseItemData> itemsByCategoryForCategoryButton = InventoryForCurrentPlayer.GetItemsByCategory(shop_category.NameID);
					if (itemsByCategoryForCategoryButton != null && itemsByCategoryForCategoryButton.Count > 0)
					{
						bool found_category_item = false;
						foreach (ELVONEXSetupPhaseItemData item_data in itemsByCategoryForCategoryButton)
						{
							if (item_data.TotalAvailableQuantity > 0)
							{
								found_category_item = true;
								break;
							}
						}

						if (found_category_item)
						{
							GameObject category_button = Instantiate(CB_CategoryButtonPrefab);
							category_button.transform.SetParent(CB_CategoryButtonPrefab.transform.parent, false);
							category_button.gameObject.SetActive(true);
							category_button.name = shop_category.NameID + "_button";

							// Category caption
							Text category_text = category_button.GetComponentInChildren<Text>();
							if (category_text)
							{
								category_text.text = shop_category.GetCompiledName();
							}

							// Category icon
							Image[] categoryImages = CB_CategoryButtons.GetComponentsInChildren<Image>(true);
							// The icon goes to the last Image, in hierarchy order, anywhere under
							// CB_CategoryButtons whose GameObject is not the new button's root.
							if (categoryImages.Length > 0)
							{
								for (int i = categoryImages.Length - 1; i >= 0; i--)  // cycling from finish to start
								{
									Image categoryImage = categoryImages[i];
									if (categoryImage.gameObject != category_button)
									{
										categoryImage.sprite = shop_category.ChoiceBoxCategoryButtonIcon;
										break;
									}
								}
							}

							// Category to show on click
							ELVONEXSetupPhaseUISlot categoryUISlot = category_button.GetComponent<ELVONEXSetupPhaseUISlot>();
							// The button keeps the category name on its ELVONEXSetupPhaseUISlot
							// component.
							if (categoryUISlot)
							{
								categoryUISlot.ItemsCategoryToShow = shop_category.NameID;
							}
						}
					}
				}
			}
		}

		if (InventoryForCurrentPlayer != null)
		{
			// The prefab already in the selected slot decides which spawned box gets clicked
			// below, so reopening keeps the slot's choice highlighted.
			if (InventoryForCurrentPlayer != null && CurrentSelectedSlot && CurrentSelectedSlot.GetAssignedPrefab())
			{
				currentSelectedPrefab = CurrentSelectedSlot.GetAssignedPrefab();
			}

			// Spawn from List
			itemsByCategory = InventoryForCurrentPlayer.GetItemsByCategory(goodsCategory);
			if (itemsByCategory != null && itemsByCategory.Count > 0)
			{
				foreach (ELVONEXSetupPhaseItemData item_data in itemsByCategory)
				{
					// Entries with no total stock get no box. Entries with stock that are all used
					// up still appear and are made non-interactable below.
					if (item_data.TotalAvailableQuantity <= 0)
					{
						continue;
					}

					GameObject new_box = Instantiate(CB_ItemBoxPrefab);
					new_box.SetActive(true);
					ELVONEXMySetupController myController = new_box.GetComponent<ELVONEXMySetupController>();
					// Update texts
					string my_name_on_button = item_data.ItemPrefab.name;
					// The button name falls back to the prefab's name when there is no shop item
					// or its Name is empty.
					bool found_shop_item = (item_data.ShopItemLink && item_data.ShopItemLink.Name.Length > 0);
					// The header starts as the GetCategoryByObject string and becomes the compiled
					// shop category name when one is found. The last spawned entry sets the final
					// text.
					CB_Header.text = GetCategoryByObject(item_data.ItemPrefab);
					if (found_shop_item)
					{
						my_name_on_button = item_data.ShopItemLink.Name;
						if (ELVONEXShopController.Get())
						{
							ELVONEXShopCategory shop_category_of_item = ELVONEXShopController.Get().GetShopCategoryFromItemNameID(item_data.NameID);
							if (shop_category_of_item)
							{
								string category_name = shop_category_of_item.GetCompiledName();
								if (category_name.Length > 0)
								{
									CB_Header.text = category_name;
								}
							}
						}
					}

					if (CurrentSelectedItemBox && CurrentSelectedItemBox.MySetupPrefab == item_data.ItemPrefab)
					{
						IB_ChoosenName.text = my_name_on_button;
					}

					// The box shows what is still free, not the total stock.
					myController.Ini(my_name_on_button, item_data.AvailableQuantity);
					new_box.transform.SetParent(SetupsInInventory.transform, false);

					// Assign data to it
					myController.MySetupPrefab = item_data.ItemPrefab;
					// This back-link lets the interactability pass below reach each entry's box.
					item_data.MySetupController = myController;
					if (found_shop_item)
					{
						// Player 2 uses IconBigGeneria when it is set, and otherwise IconBig like
						// player 1.
						if (CurrentPlayer == ELVONEX_PLAYER.PLAYER2 && item_data.ShopItemLink.IconBigGeneria)
						{
							myController.SetupImage.sprite = item_data.ShopItemLink.IconBigGeneria;
						}
						else
						{
							myController.SetupImage.sprite = item_data.ShopItemLink.IconBig;
						}
						myController.SetupImage.SetNativeSize();
					}

					if (currentSelectedPrefab && currentSelectedPrefab == item_data.ItemPrefab)
					{
						myController.OnClick();
					}
					spawned_items = true;
				}
			}
			if (SetupsInInventoryGridLayoutGroup)
			{
				// Uses 4 columns for more than 6 entries and 3 otherwise. The count includes
				// entries skipped for zero stock, so 7 entries give 4 columns even if only 5 boxes
				// appear.
				if (itemsByCategory != null && itemsByCategory.Count > 6)
				{
					SetupsInInventoryGridLayoutGroup.constraintCount = 4;
				}
				else
				{
					SetupsInInventoryGridLayoutGroup.constraintCount = 3;
				}
			}
		}

		if (itemsByCategory != null)
		{
			bool the_first_is_selected = false;
			foreach (ELVONEXSetupPhaseItemData item_data in itemsByCategory)
			{
				if (item_data == null)
				{
					continue;
				}
				bool is_in_bar = false;
				// When the selected box is an item, every other item entry whose prefab is already
				// on one of the player's bar buttons is marked as in the bar.
				if (CurrentSelectedItemBox && CurrentSelectedItemBox.MySetupPrefab.GetComponent<ELVONEXItem>() && item_data.MySetupController != null && item_data.MySetupController.gameObject != CurrentSelectedItemBox.gameObject)
				{
					ELVONEXItemsController items_controller = ELVONEXIngameUI.Get().GetItemsControllerForPlayer(CurrentPlayer);
					if (items_controller)
					{
						ELVONEXSetupPhaseButtonsController[] BarSlotControllers = items_controller.GetComponentsInChildren<ELVONEXSetupPhaseButtonsController>();
						foreach (ELVONEXSetupPhaseButtonsController bar_slot_controller in BarSlotControllers)
						{
							if (item_data.ItemPrefab == bar_slot_controller.GetAssignedPrefab())
							{
								is_in_bar = true;
								break;
							}
						}
					}
				}

				if (item_data.MySetupController)
				{
					Selectable mySelectable = item_data.MySetupController.GetComponent<Selectable>();
					if (mySelectable)
					{
						// A box is disabled when it is in the bar, or when it has no free units
						// and is not the selected box. The first box still interactable gets
						// focus, so pad navigation starts on a usable entry.
						if (is_in_bar || (item_data.AvailableQuantity <= 0 && item_data.MySetupController != CurrentSelectedItemBox))
						{
							mySelectable.interactable = false;
						}
						if (!the_first_is_selected && mySelectable.interactable)
						{
							mySelectable.Select();
							the_first_is_selected = true;
						}
					}
				}
			}
		}

		if (spawned_items)
		{
			// An already selected box that is active takes focus back from that first interactable
			// box.
			if (CurrentSelectedItemBox && CurrentSelectedItemBox.gameObject.activeInHierarchy)
			{
				Selectable selectedSelectable = CurrentSelectedItemBox.GetComponent<Selectable>();
				if (selectedSelectable)
				{
					Debug.Log(selectedSelectable);
					selectedSelectable.Select();
				}
			}
			if (CurrentSelectedSlot)
			{
				// A bar slot on the left half of the UI root gets a top-left pivot and is placed
				// one slot width to its left. A bar slot on the right half gets a top-right pivot
				// one width to its right. Both sit one slot height plus 35 units lower.
				RectTransform choiceBoxRect = (RectTransform)ChoiceBox.transform;
				RectTransform selectedSlotRect = (RectTransform)CurrentSelectedSlot.transform;
				if (CurrentSelectedSlot.MyInventoryItemController)
				{
					if (CurrentSelectedSlot.MyInventoryItemController.transform.position.x < ELVONEXIngameUI.Get().transform.position.x)
					{
						choiceBoxRect.pivot = new Vector2(0.0f, 1.0f);
						choiceBoxRect.position = new Vector2(selectedSlotRect.position.x - selectedSlotRect.rect.width, selectedSlotRect.position.y - selectedSlotRect.rect.height - 35.0f);
					}
					else if (CurrentSelectedSlot.MyInventoryItemController.transform.position.x >= ELVONEXIngameUI.Get().transform.position.x)
					{
						choiceBoxRect.pivot = new Vector2(1.0f, 1.0f);
						choiceBoxRect.position = new Vector2(selectedSlotRect.position.x + selectedSlotRect.rect.width, selectedSlotRect.position.y - selectedSlotRect.rect.height - 35.0f);
					}
				}
				else
				{
					// For a map slot the offset is the on-screen width of half a world unit. The
					// quadrant of the slot, measured from the UI root, picks the pivot corner
					// nearest the slot, so the box grows toward the screen centre. For example, a
					// slot at lower left gets pivot (0,0) at (x+offset, y-offset).
					float single_width_on_screen = Camera.main.WorldToScreenPoint(new Vector3(0.5f, 0, 0)).x - Camera.main.WorldToScreenPoint(new Vector3(0, 0, 0)).x;
					Vector2 offsetWorldPos = new Vector2(single_width_on_screen, single_width_on_screen);
					if (CurrentSelectedSlot.transform.position.y < ELVONEXIngameUI.Get().transform.position.y)
					{
						if (CurrentSelectedSlot.transform.position.x < ELVONEXIngameUI.Get().transform.position.x)
						{
							choiceBoxRect.pivot = new Vector2(0.0f, 0.0f);
							choiceBoxRect.position = new Vector2(CurrentSelectedSlot.transform.position.x + offsetWorldPos.x, CurrentSelectedSlot.transform.position.y - offsetWorldPos.y);
						}
						else if (CurrentSelectedSlot.transform.position.x >= ELVONEXIngameUI.Get().transform.position.x)
						{
							choiceBoxRect.pivot = new Vector2(1.0f, 0.0f);
							choiceBoxRect.position = new Vector2(CurrentSelectedSlot.transform.position.x - offsetWorldPos.x, CurrentSelectedSlot.transform.position.y - offsetWorldPos.y);
						}
					}
					else if (CurrentSelectedSlot.transform.position.y >= ELVONEXIngameUI.Get().transform.position.y)
					{
						if (CurrentSelectedSlot.transform.position.x < ELVONEXIngameUI.Get().transform.position.x)
						{
							choiceBoxRect.pivot = new Vector2(0.0f, 1.0f);
							choiceBoxRect.position = new Vector2(CurrentSelectedSlot.transform.position.x + offsetWorldPos.x, CurrentSelectedSlot.transform.position.y + offsetWorldPos.y);
						}
						else if (CurrentSelectedSlot.transform.position.x >= ELVONEXIngameUI.Get().transform.position.x)
						{
							choiceBoxRect.pivot = new Vector2(1.0f, 1.0f);
							choiceBoxRect.position = new Vector2(CurrentSelectedSlot.transform.position.x - offsetWorldPos.x, CurrentSelectedSlot.transform.position.y + offsetWorldPos.y);
						}
					}
					// Forces a layout pass so the off-screen clamp in LateUpdate reads the new
					// offsets this frame.
					Canvas.ForceUpdateCanvases();

					DoUpdateRectClamp = true;
				}
			}
		}
		else
		{
			// With no boxes to show, the choice box is hidden again right after being activated.
			HideChoiceBox();
		}
	}

	/// <summary>
	/// Per-frame setup logic: the first-frame skip, pad-only ready button handling, the opponent
	/// wait, freezing time, hover and selection flags on map slots, and the enabled state of the
	/// amount bar buttons.
	/// </summary>
	void Update()
	{
		if (!WasFirstUpdate)
		{
			// With nothing to set up, the phase ends on the first frame without a splash, and game
			// speed is restored right away instead of waiting for BeginBattle.
			if (!IsSomethingToSetup)
			{
				Debug.Log("Finish On Start ReadyAndStart");
				ReadyAndStart(false);
				SetupPhasePanel.SetActive(false);
				ELVONEXWorldController.Get().MainCamera.DarkeningSprite.gameObject.SetActive(false);
				SetupPhaseReadyButton.SetActive(false);
				WasReadyAndStart = true;
				Time.timeScale = ELVONEXMainConfig.Get().GameplaySettings.GameSpeed;
			}
			else
			{
				ELVONEXWorldController.Get().MainCamera.DarkeningSprite.gameObject.SetActive(true);
			}
			WasFirstUpdate = true;
		}

		// Only in local versus play: while the current player's human army uses a pad and the game
		// has not started, the ready button gets the raycast-ignore component, and it loses it
		// otherwise.
		if (ELVONEXGameStateController.LocalMultiplayerState == ELVONEXGameStateController.LocalMultiplayerStates.VersusHuman && ELVONEXWorldController.Get().GetHumanArmyController(CurrentPlayer) && ELVONEXWorldController.Get().GetHumanArmyController(CurrentPlayer).InputController)
		{
			if (ELVONEXWorldController.Get().GetHumanArmyController(CurrentPlayer).InputController.GetType() == typeof(ELVONEXPadController) && !IsGameStarted)
			{
				if (!ReadyButtonGraphicIgnoreRaycast)
				{
					ReadyButtonGraphicIgnoreRaycast = SetupPhaseReadyButton.AddComponent<ELVONEXGraphicIgnoreRaycast>();
				}
			}
			else
			{
				if (ReadyButtonGraphicIgnoreRaycast)
				{
					DestroyImmediate(ReadyButtonGraphicIgnoreRaycast);
					ReadyButtonGraphicIgnoreRaycast = null;
				}
			}
		}

		if (IsGameStarted)
		{
			// Waiting keeps time stopped and the splash shown every frame. Otherwise the splash is
			// hidden once.
			if (WaitForOpponent)
			{
				Time.timeScale = 0.0f;
				ELVONEXIngameUI.Get().ShowPrepareSlpash(CurrentPlayer);
				if (ELVONEXNetArmyController.Get() && ELVONEXNetArmyController.Get().MultiWaitingBox)
				{
					ELVONEXNetArmyController.Get().MultiWaitingBox.gameObject.SetActive(false);
				}
			}
			else if (!WasHidePrepareSlpash)
			{
				ELVONEXIngameUI.Get().HidePrepareSlpash();
				WasHidePrepareSlpash = true;
			}
			// Nothing below runs after the game has started.
			return;
		}

		if (!SetupPhasePanel || !ChoiceBox || !SetupsInInventory) return;

		InventoryForCurrentPlayer = GetInventoryForCurrentPlayer();
		if (InventoryForCurrentPlayer == null) return;

		// The mouse is used only when it exists, is visible and the game is not local versus.
		// Otherwise the current player's pad cursor is used if it is active, and if not, CursorPos
		// keeps its last value.
		if (Input.mousePresent && Cursor.visible && ELVONEXGameStateController.LocalMultiplayerState != ELVONEXGameStateController.LocalMultiplayerStates.VersusHuman)
		{
			CursorPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
		else if (ELVONEXIngameUI.Get())
		{
			GameObject padCursor = null;
			if (CurrentPlayer == ELVONEX_PLAYER.PLAYER2)
			{
				padCursor = ELVONEXIngameUI.Get().P2PadCursor;
			}
			else
			{
				padCursor = ELVONEXIngameUI.Get().P1PadCursor;
			}
			if (padCursor && GameObjectExtensions.GetActive(padCursor))
			{
				CursorPos = Camera.main.ScreenToWorldPoint(padCursor.transform.position);
			}
		}
		
		// Game time stays frozen on every frame of the setup phase.
		Time.timeScale = 0.0f;
		if (InventoryForCurrentPlayer.AvailableSetupPhaseSlots != null && InventoryForCurrentPlayer.AvailableSetupPhaseSlots.Count > 0)
		{
			ELVONEXTileController tileController = ELVONEXWorldController.Get().GetTileControllerAt(CursorPos);

			ELVONEXSetupSlotController setupSlotControllerOnTile = null;
			// Hover is reported only for tiles owned by the current player.
			if (tileController && tileController.Player == CurrentPlayer)
			{
				setupSlotControllerOnTile = tileController.SetupSlotOnTile;
			}

			foreach (ELVONEXSetupPhaseButtonsController ui_slot in InventoryForCurrentPlayer.AvailableSetupPhaseSlots)
			{
				if (!ui_slot)
				{
					continue;
				}
				if (!ui_slot.ConnectedSetupSlotControllerFromMap)
				{
					continue;
				}

				// Every frame each linked map slot is told whether it is hovered and whether it is
				// the selected one, so at most one slot is marked selected.
				ui_slot.ConnectedSetupSlotControllerFromMap.isHover = setupSlotControllerOnTile && setupSlotControllerOnTile.gameObject == ui_slot.ConnectedSetupSlotControllerFromMap.gameObject;
				ui_slot.ConnectedSetupSlotControllerFromMap.isSelected = ui_slot == CurrentSelectedSlot;
			}
		}

		bool allowToIncrease = false;
		bool allowToDecrease = false;
		if (GameObjectExtensions.GetActive(ChoiceBox) || CurrentSelectedSlot)
		{
			// Cancel drops the selection while a slot is selected or the box is open.
			if (Input.GetButtonDown("Cancel"))
			{
				ClearCurrentSelection();
			}
		}
		// Without a selected slot the choice box is closed, and the plus and minus buttons end up
		// disabled below.
		if (!CurrentSelectedSlot)
		{
			if (GameObjectExtensions.GetActive(ChoiceBox))
			{
				HideChoiceBox();
			}
		}
		else if (CurrentSelectedItemBox)
		{
			if (!GameObjectExtensions.GetActive(CB_InfoBar))
			{
				CB_InfoBar.SetActive(true);
			}
			// The amount bar is shown only for map slots. Bar slots have an inventory item
			// controller and never show it.
			if (!GameObjectExtensions.GetActive(CB_AmountBar.gameObject) && !CurrentSelectedSlot.MyInventoryItemController)
			{
				CB_AmountBar.SetActive(true);
			}
			if (CurrentSelectedSlot != null)
			{
				ELVONEXSetupPhaseButtonsController assigned_container = CurrentSelectedSlot;
				if (assigned_container)
				{
					// A slot holding the same prefab can always be decreased. Its increase limit
					// is PeopleCapPerSquad for squads, MaxQuantityToUsePerBattle for items and
					// zero for buildings. A slot holding another prefab cannot be increased. An
					// empty slot can be increased while the box has units left. For example, a
					// squad slot at 10 with a cap of 15 and 5 free allows plus.
					if (assigned_container.GetQuantity() > 0)
					{
						if (assigned_container.GetAssignedPrefab() == CurrentSelectedItemBox.MySetupPrefab)
						{
							allowToDecrease = true;
							if (CurrentSelectedItemBox.MySetupPrefab.GetComponent<ELVONEXSquadController>())
							{
								allowToIncrease = (CurrentSelectedItemBox.AvailableCount > 0 && assigned_container.GetQuantity() < ELVONEXMainConfig.Get().GameplaySettings.PeopleCapPerSquad);
							}
							else if (CurrentSelectedItemBox.MySetupPrefab.GetComponent<ELVONEXItem>())
							{
								allowToIncrease = (CurrentSelectedItemBox.AvailableCount > 0 && assigned_container.GetQuantity() < CurrentSelectedItemBox.MySetupPrefab.GetComponent<ELVONEXItem>().MaxQuantityToUsePerBattle);
							}
							else
							{
								allowToIncrease = false;
							}
						}
						else
						{
							allowToIncrease = false;
						}
					}
					else
					{
						allowToIncrease = (CurrentSelectedItemBox.AvailableCount > 0);
					}
				}
			}
		}
		else
		{
			// With a slot but no box selected, the info bar is hidden and both texts are cleared.
			if (GameObjectExtensions.GetActive(CB_InfoBar))
			{
				CB_InfoBar.SetActive(false);
			}
			if (IB_ChoosenName.text.Length > 0)
			{
				IB_ChoosenName.text = "";
			}
			if (AB_ChoosenNumber.text.Length > 0)
			{
				AB_ChoosenNumber.text = "";
			}
		}

		// Outside the items category the amount bar stays visible even with no box selected, with
		// blank texts. In the items category both bars are hidden until a box is chosen.
		if (CurrentGoodsCategory != "items_category")
		{
			if (!GameObjectExtensions.GetActive(CB_AmountBar))
			{
				CB_AmountBar.SetActive(true);
			}
			if (!CurrentSelectedItemBox)
			{
				IB_ChoosenName.text = "";
				AB_ChoosenNumber.text = "";
				AB_MinusButton.interactable = false;
				AB_MinusButton.interactable = false;
			}
		}
		else
		{
			if (!CurrentSelectedItemBox)
			{
				if (GameObjectExtensions.GetActive(CB_InfoBar))
				{
					CB_InfoBar.SetActive(false);
				}
				if (GameObjectExtensions.GetActive(CB_AmountBar))
				{
					CB_AmountBar.SetActive(false);
				}
			}
		}

		// Bar slots never keep the amount bar, even if an earlier step in this frame activated it.
		if (GameObjectExtensions.GetActive(CB_AmountBar) && CurrentSelectedSlot && CurrentSelectedSlot.MyInventoryItemController)
		{
			CB_AmountBar.SetActive(false);
		}
		// The flags computed above are applied last and override any earlier interactable changes
		// made this frame.
		if (AB_PlusButton)
		{
			AB_PlusButton.interactable = allowToIncrease;
		}
		if (AB_MinusButton)
		{
			AB_MinusButton.interactable = allowToDecrease;
		}
	}

	/// <summary>
	/// Restores the saved bar choices for forPlayer and returns false only when the player has no
	/// items controller. It collects saved NameIDs that have stock in "items_category", lets bar
	/// buttons already holding one of them use up that name, and treats the other item buttons as
	/// free. It then assigns the remaining names to free buttons by clicking the button and then
	/// the matching choice box entry, and finally reorders the buttons to match the save.
	/// </summary>
	private bool ReloadLastUsedItems(ELVONEX_PLAYER forPlayer)
	{
		ELVONEXItemsController items_controller = ELVONEXIngameUI.Get().GetItemsControllerForPlayer(forPlayer);
		if (items_controller)
		{
			int curIndex = 0;
			List<string>	LastChoosedItems = ELVONEXGameStateController.Get().GameState.LastChoosedItems;
			// An items controller owned by the opponent player reads the second player's saved
			// list.
			if (items_controller.OwnerPlayer == ELVONEXWorldController.Get().GetOpponentPlayer())
			{
				LastChoosedItems = ELVONEXGameStateController.Get().GameState.LastChoosedItemsBySecondPlayer;
			}

			List<string> createdItemsToRemoveFromButtons = new List<string>();

			bool wasFoundSomeItem = false;
			ELVONEXSetupPhaseInventory playerInventory = GetInventoryForPlayer(forPlayer);
			// A saved name is added once for each stocked entry in "items_category" with that
			// NameID.
			foreach (ELVONEXSetupPhaseItemCategoryData items_category in playerInventory.ItemsByCategory)
			{
				if (items_category != null && items_category.Items.Count > 0 && items_category.CategoryNameID == "items_category")
				{
					foreach (ELVONEXSetupPhaseItemData item in items_category.Items)
					{
						if (item != null && item.TotalAvailableQuantity > 0)
						{
							foreach (string loadedItem in LastChoosedItems)
							{
								if (item.NameID == loadedItem)
								{
									createdItemsToRemoveFromButtons.Add(loadedItem);
								}
							}
						}
					}
				}
			}

			List<string> createdItemsToReloadToControl = new List<string>();
			List<GameObject> createdItemsToProcess = new List<GameObject>();

			foreach (GameObject item_button in items_controller.ItemsButtons)
			{
				ELVONEXInventoryItemController inventoryItemController = item_button.GetComponent<ELVONEXInventoryItemController>();
				if (inventoryItemController && inventoryItemController.ItemPrefab)
				{
					ELVONEXItem itemController = inventoryItemController.ItemPrefab.GetComponent<ELVONEXItem>();
					if (itemController)
					{
						bool found_loaded_item = false;
						// A button whose item matches a collected name removes that one name, so a
						// duplicate name can still claim another button.
						foreach (string search_item_nameID in createdItemsToRemoveFromButtons)
						{
							if (search_item_nameID == itemController.NameID)
							{
								found_loaded_item = true;
								createdItemsToRemoveFromButtons.Remove(search_item_nameID);
								break;
							}
						}
						
						if (!found_loaded_item)
						{
							createdItemsToProcess.Add(item_button);
						}
					}
				}
			}

			// Copies the leftover names in reverse order. For example, [A, B] is reloaded as B,
			// then A.
			for (int i = createdItemsToRemoveFromButtons.Count - 1; i >= 0; i--)
			{
				createdItemsToReloadToControl.Add(createdItemsToRemoveFromButtons[i]);
				createdItemsToRemoveFromButtons.Remove(createdItemsToRemoveFromButtons[i]);
			}

			for(int reload_index = 0; reload_index < createdItemsToReloadToControl.Count; ++reload_index)
			{
				string search_item_nameID = createdItemsToReloadToControl[reload_index];
				// Stops when there are no free buttons left, so extra saved names are dropped.
				if (curIndex < createdItemsToProcess.Count)
				{
					if (createdItemsToProcess[curIndex])
					{
						ELVONEXInventoryItemController inventoryItemController = createdItemsToProcess[curIndex].GetComponent<ELVONEXInventoryItemController>();
						if (inventoryItemController)
						{
							// Clicking the free bar button is expected to select it and fill the
							// choice box. The entry box with the saved NameID is then clicked to
							// assign it.
							inventoryItemController.OnClick();
							
							ELVONEXMySetupController[] SetupBoxes = ChoiceBox.GetComponentsInChildren<ELVONEXMySetupController>();
							if (SetupBoxes != null && SetupBoxes.Length > 0)
							{
								foreach (ELVONEXMySetupController SetupBox in SetupBoxes)
								{
									if (SetupBox && SetupBox.MySetupPrefab)
									{
										ELVONEXItem itemController = SetupBox.MySetupPrefab.GetComponent<ELVONEXItem>();
										if (itemController && itemController.NameID == search_item_nameID)
										{
											SetupBox.OnClick();
											break;
										}
									}
								}
							}
						}
					}
				}
				else
				{
					break;
				}
				curIndex++;
			}

			// Moving each matching button to the end, in saved order, leaves the saved items last
			// in the bar and in the same order as the save.
			foreach (string item in LastChoosedItems)
			{
				foreach (GameObject item_button in items_controller.ItemsButtons)
				{
					ELVONEXInventoryItemController control = item_button.GetComponent<ELVONEXInventoryItemController>();
					if (control && control.ItemPrefab)
					{
						ELVONEXItem itemController = control.ItemPrefab.GetComponent<ELVONEXItem>();
						if (itemController && itemController.NameID == item)
						{
							item_button.transform.SetAsLastSibling();
							break;
						}
					}
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs the one-time restore of saved items, counts down and shows the ready button, manages
	/// the UI selection and keeps the choice box inside its anchors.
	/// </summary>
	void LateUpdate()
	{
		if (WasReadyAndStart)
		{
			// The object is deactivated after start, but the rest of this method still runs this
			// frame.
			gameObject.SetActive(false);
		}

		IsCurrentlySomeHover = false;
		if (!WasLastUsedItemsReload)
		{
			WasLastUsedItemsReload = true;

			// In local versus mode CurrentPlayer is briefly switched to the opponent, because the
			// choice box and SetupSelectedSlot work on CurrentPlayer's inventory, and is then set
			// back. Any selection left by the simulated clicks is cleared afterwards.
			bool was_reloaded = ReloadLastUsedItems(ELVONEXWorldController.Get().GetLeadingPlayer());

			if (ELVONEXGameStateController.LocalMultiplayerState == ELVONEXGameStateController.LocalMultiplayerStates.VersusHuman)
			{
				CurrentPlayer = ELVONEXWorldController.Get().GetOpponentPlayer();
				if (ReloadLastUsedItems(ELVONEXWorldController.Get().GetOpponentPlayer()))
				{
					was_reloaded = true;
				}
				CurrentPlayer = ELVONEXWorldController.Get().GetLeadingPlayer();
			}
			if (was_reloaded)
			{
				ClearCurrentSelection();
			}
		}

		// Moves the selected map UI slot to the end of its siblings so it draws above the others.
		if (CurrentSelectedSlot && !CurrentSelectedSlot.MyInventoryItemController)
		{
			CurrentSelectedSlot.transform.SetAsLastSibling();
		}

		if (CanShowReadyButton && SetupPhaseReadyButton && !IsGameStarted && !WasReadyAndStart)
		{
			// The timer runs while it is positive and the button is hidden, and always while the
			// button is visible. Each step is capped at 1/60 s, so one long frame cannot skip the
			// delay. For example, a 0.1 s frame only takes 0.0167 off.
			if ((TimeToShowReadyButton > 0.0f && !GameObjectExtensions.GetActive(SetupPhaseReadyButton)) || GameObjectExtensions.GetActive(SetupPhaseReadyButton))
			{
				TimeToShowReadyButton = TimeToShowReadyButton - Mathf.Clamp(Time.unscaledDeltaTime, 0.0f, 0.016666668f);
			}
		}
		// The button becomes clickable once the timer reaches -0.8, which takes at least 48 capped
		// frames after it is shown.
		if (TimeToShowReadyButton <= -0.8f && SetupPhaseReadyButtonUI && !SetupPhaseReadyButtonUI.interactable)
		{
			SetupPhaseReadyButtonUI.interactable = true;
		}

		if (CanShowReadyButton && SetupPhaseReadyButton && !GameObjectExtensions.GetActive(SetupPhaseReadyButton) && !IsGameStarted && !WasReadyAndStart)
		{ 
			// Offline the button may show at once. In networked games it shows only while an
			// online battle is in progress.
			if (!ELVONEXNetArmyController.Get() || (ELVONEXNetArmyController.Get() && ELVONEXNetController.Get().IsDuringOnlineBattle()))
			{ 
				if (TimeToShowReadyButton <= 0.0f)
				{
					if (!GameObjectExtensions.GetActive(SetupPhaseReadyButton))
					{
						SetupPhaseReadyButton.SetActive(true);
						if (SetupPhaseReadyButtonUI)
						{
							SetupPhaseReadyButtonUI.interactable = false;
						}
					}
					Animator animatorComponent = SetupPhaseReadyButton.GetComponent<Animator>();
					// The animator is moved forward 0.04 s by hand only on the frame the button is
					// activated, and not on iPhone.
					if (animatorComponent && animatorComponent.isInitialized && Application.platform != RuntimePlatform.IPhonePlayer)
					{
						animatorComponent.Update(0.04f);
					}
				}
			}
		}
		if (SetupPhaseReadyButton && CanShowReadyButton)
		{
			if (IsGameStarted || WasReadyAndStart)
			{
				if (GameObjectExtensions.GetActive(SetupPhaseReadyButton))
				{
					SetupPhaseReadyButton.SetActive(false);
				}
			}
		}

		// The countdown is only enabled after the first LateUpdate, with no splash on screen, the
		// game panel active, the splash timer run out and no dialogue open.
		if (WasFirstLateUpdate && !WasReadyAndStart && !IsGameStarted && SetupPhaseReadyButton && !GameObjectExtensions.GetActive(SetupPhaseReadyButton) && !CanShowReadyButton && !GameObjectExtensions.GetActive(ELVONEXIngameUI.Get().PrepareSplash) && !ELVONEXIngameUI.Get().IsPrepareSplashPanelActive() && ELVONEXIngameUI.Get().IsGamePanelActive() && ELVONEXIngameUI.Get().PrepareSplashTimer <= 0.0f && !ELVONEXDialogueUI.Get().IsDialoguePanelActive())
		{
			CanShowReadyButton = true;
		}

		if (EventSystem.current)
		{
			// Nothing stays selected on the first frame, while the splash is shown, or while the
			// exit button is selected before the player has navigated.
			if (!WasFirstLateUpdate || GameObjectExtensions.GetActive(ELVONEXIngameUI.Get().PrepareSplash) || (EventSystem.current.currentSelectedGameObject == ELVONEXIngameUI.Get().ExitButton && !WasSomeUINavigation))
			{
				EventSystem.current.SetSelectedGameObject(null);
			}
			else
			{
				if (EventSystem.current.currentSelectedGameObject != EventSystem.current.lastSelectedGameObject)
				{
					WasSomeUINavigation = true;
				}
			}
		}

		DoUpdateRectClamp = false;
		// After a forced layout pass, each edge of the box that goes past its anchors on either
		// axis makes the pivot snap to that side and resets the anchored position on that axis to
		// 0, so the box lines up with that anchor edge.
		if (ChoiceBox && GameObjectExtensions.GetActive(ChoiceBox))
		{
			Canvas.ForceUpdateCanvases();
			// Clamp if offscreen
			if (((RectTransform)ChoiceBox.transform).offsetMin.x < 0.0f)
			{
				((RectTransform)ChoiceBox.transform).pivot = new Vector2(0.0f, ((RectTransform)ChoiceBox.transform).pivot.y);
				((RectTransform)ChoiceBox.transform).anchoredPosition = new Vector2(0.0f, ((RectTransform)ChoiceBox.transform).anchoredPosition.y);
			}
			if (((RectTransform)ChoiceBox.transform).offsetMax.x > 0)
			{
				((RectTransform)ChoiceBox.transform).pivot = new Vector2(1.0f, ((RectTransform)ChoiceBox.transform).pivot.y);
				((RectTransform)ChoiceBox.transform).anchoredPosition = new Vector2(0.0f, ((RectTransform)ChoiceBox.transform).anchoredPosition.y);
			}
			if (((RectTransform)ChoiceBox.transform).offsetMin.y < 0.0f)
			{
				((RectTransform)ChoiceBox.transform).pivot = new Vector2(((RectTransform)ChoiceBox.transform).pivot.x, 0.0f);
				((RectTransform)ChoiceBox.transform).anchoredPosition = new Vector2(((RectTransform)ChoiceBox.transform).anchoredPosition.x, 0.0f);
			}
			if (((RectTransform)ChoiceBox.transform).offsetMax.y > 0)
			{
				((RectTransform)ChoiceBox.transform).pivot = new Vector2(((RectTransform)ChoiceBox.transform).pivot.x, 1.0f);
				((RectTransform)ChoiceBox.transform).anchoredPosition = new Vector2(((RectTransform)ChoiceBox.transform).anchoredPosition.x, 0.0f);
			}
		}

		WasFirstLateUpdate = true;
	}

	/// <summary>
	/// The ping is skipped while the ready button has the raycast-ignore component, meaning a pad
	/// player in local versus.
	/// </summary>
	public void PlayLetRollButtonPingAnimation()
	{
		if (SetupPhaseReadyButtonAnimator && !SetupPhaseReadyButton.GetComponent<ELVONEXGraphicIgnoreRaycast>())
		{
			SetupPhaseReadyButtonAnimator.Play("Let_Roll_Ping");
		}
	}

	/// <summary>
	/// Clicks that arrive while the splash is still visible are ignored.
	/// </summary>
	public void OnReadyButtonClick()
	{
		if (GameObjectExtensions.GetActive(ELVONEXIngameUI.Get().PrepareSplash))
		{
			return;
		}

		ReadyAndStart();
	}

	/// <summary>
	/// Saves the bar items as the last chosen list. With two human players, the first call coming
	/// from player 1 hands over to player 2 and returns. Otherwise it spawns both players' slot
	/// contents, lets the AI fill player 2's empty slots in single player, destroys all map slots,
	/// hides the setup UI and starts the battle unless still waiting for the opponent.
	/// </summary>
	public void ReadyAndStart(bool with_prepare_splash = true)
	{
		if (ELVONEXGameStateController.ShowOtherLogs)
		{
			Debug.Log("ReadyAndStart()");
		}
		ELVONEXItemsController items_controller = ELVONEXIngameUI.Get().GetItemsControllerForPlayer(CurrentPlayer);
		// The save list is rewritten only when the current player's controller has items in
		// battle.
		if (items_controller && items_controller.AvailableItemsInBattle.Count > 0)
		{
			List<string> LastChoosedItems = null;
			if (items_controller.OwnerPlayer == ELVONEXWorldController.Get().GetLeadingPlayer())
			{
				LastChoosedItems = ELVONEXGameStateController.Get().GameState.LastChoosedItems;
			}
			else if(ELVONEXGameStateController.LocalMultiplayerState == ELVONEXGameStateController.LocalMultiplayerStates.VersusHuman)
			{
				LastChoosedItems = ELVONEXGameStateController.Get().GameState.LastChoosedItemsBySecondPlayer;
			}

			if (LastChoosedItems != null)
			{
				LastChoosedItems.Clear();
				// Up to MaxItemsInBar children are looked at. Children without an item prefab
				// still use up one place, so they can shorten the saved list.
				int buttonsLeftToSave = items_controller.MaxItemsInBar;
				ELVONEXInventoryItemController[] children = items_controller.GetComponentsInChildren<ELVONEXInventoryItemController>();
				foreach (ELVONEXInventoryItemController inventory_item_controller in children)
				{
					if (inventory_item_controller.ItemPrefab)
					{
						ELVONEXItem itemPrefabController = inventory_item_controller.ItemPrefab.GetComponent<ELVONEXItem>();
						if (itemPrefabController)
						{
							LastChoosedItems.Add(itemPrefabController.NameID);
						}	
					}
					buttonsLeftToSave--;
					if (buttonsLeftToSave <= 0)
					{
						break;
					}
				}
			}
		}
		if (ELVONEXWorldController.Get().IsHumanArmyControllerForPlayer1 && ELVONEXWorldController.Get().IsHumanArmyControllerForPlayer2)
		{
			if (with_prepare_splash)
			{
				// Hot-seat handoff: player 2's UI is built and their splash shown, and the phase
				// ends only when player 2 presses ready. Player 2's map slots are hidden when they
				// have no stock for them.
				if (CurrentPlayer == ELVONEX_PLAYER.PLAYER1)
				{
					SwitchCurrentPlayer();
					ELVONEXIngameUI.Get().ShowPrepareSlpash(CurrentPlayer);
					if (!GetInventoryForPlayer(CurrentPlayer).IsSomeItemsForSlots())
					{
						foreach (ELVONEXSetupPhaseButtonsController slotController in GetInventoryForPlayer(CurrentPlayer).AvailableSetupPhaseSlots)
						{
							if (slotController && slotController.ConnectedSetupSlotControllerFromMap)
							{
								slotController.ConnectedSetupSlotControllerFromMap.gameObject.SetActive(false);
							}
						}
					}
					return;
				}
			}
		}
		else
		{
			if (!ELVONEXNetArmyController.Get() && !ELVONEXGameStateController.IsLocalMultiplayer())
			{
				ELVONEXIngameUI.Get().ChallengesBar.SetActive(true);
			}
		}

		// From here on slots are rebuilt for each player in turn. Pad icons are refreshed with the
		// finalizing flag.
		FinalizingReadyAndStart = true;
		NetObjectSpawnList.Clear();

		// Player 1's slots are rebuilt from the map and released, which spawns their contents and
		// destroys those map slots.
		CurrentPlayer = ELVONEX_PLAYER.PLAYER1;
		RebuildUISlotsForPlayer(CurrentPlayer);
		ReleaseSlots(CurrentPlayer);
		
		CurrentPlayer = ELVONEX_PLAYER.PLAYER2;
		RebuildUISlotsForPlayer(CurrentPlayer);
		if (!ELVONEXNetArmyController.Get())
		{ // Prepare AI for SinglePlayer
			// Without a network controller an enabled AI army fills every slot on player 2's tiles
			// that has no prefab. This runs before player 2's slots are released, so the AI's
			// choices are spawned too.
			CYEAIArmyController aiArmyController = FindObjectOfType<CYEAIArmyController>();
			if (aiArmyController && aiArmyController.enabled && ELVONEXWorldController.Get().AllSetupSlots.Count > 0)
			{
				for (int setup_slot_index = ELVONEXWorldController.Get().AllSetupSlots.Count - 1; setup_slot_index >= 0; setup_slot_index--) // count is dynamic
				{
					if (ELVONEXWorldController.Get().AllSetupSlots[setup_slot_index] && ELVONEXWorldController.Get().AllSetupSlots[setup_slot_index].Tile && ELVONEXWorldController.Get().AllSetupSlots[setup_slot_index].Tile.Player == CurrentPlayer && !ELVONEXWorldController.Get().AllSetupSlots[setup_slot_index].GetAssignedPrefab())
					{
						ELVONEXWorldController.Get().AllSetupSlots[setup_slot_index].SetupForAI(aiArmyController);
					}
				}
			}
		}

		ReleaseSlots(CurrentPlayer);

		// Every map slot that is left is destroyed and the world list emptied, so no setup slot
		// survives into the battle.
		if (ELVONEXWorldController.Get().AllSetupSlots.Count > 0)
		{
			for (int setup_slot_index = ELVONEXWorldController.Get().AllSetupSlots.Count - 1; setup_slot_index >= 0; setup_slot_index--) // count is dynamic
			{
				if (ELVONEXWorldController.Get().AllSetupSlots[setup_slot_index])
				{
					Destroy(ELVONEXWorldController.Get().AllSetupSlots[setup_slot_index].gameObject);
				}
			}
			ELVONEXWorldController.Get().AllSetupSlots.Clear();
		}

		// Selection and visibility are reset before the game is marked as started.
		CurrentSelectedSlot = null;
		PreviousSelectedSlot = null;

		if (ChoiceBox)
		{
			HideChoiceBox();
		}
		if (SetupPhaseDescription)
		{
			SetupPhaseDescription.SetActive(false);
		}
		if (SetupPhaseReadyButton)
		{
			SetupPhaseReadyButton.SetActive(false);
		}

		WasReadyAndStart = true;

		ClearCurrentSelection();

		UpdateChoiceBoxVisibility();

		IsGameStarted = true;
		
		// Offline games show pause and hide exit. Networked games do the opposite.
		if (!ELVONEXNetArmyController.Get())
		{
			if (ELVONEXIngameUI.Get().PauseButton)
			{
				ELVONEXIngameUI.Get().PauseButton.SetActive(true);
			}
			if (ELVONEXIngameUI.Get().ExitButton)
			{
				ELVONEXIngameUI.Get().ExitButton.SetActive(false);
			}
		}
		else
		{
			if (ELVONEXIngameUI.Get().PauseButton)
			{
				ELVONEXIngameUI.Get().PauseButton.SetActive(false);
			}
			if (ELVONEXIngameUI.Get().ExitButton)
			{
				ELVONEXIngameUI.Get().ExitButton.SetActive(true);
			}
		}

		if (ELVONEXIngameUI.Get().FasterButton)
		{
			ELVONEXIngameUI.Get().FasterButton.SetActive(true);
		}

		if (ELVONEXNetArmyController.Get())
		{
			if (ELVONEXNetArmyController.Get().MultiWaitingBox)
			{
				ELVONEXNetArmyController.Get().MultiWaitingBox.gameObject.SetActive(true);
			}

			// Tells the net army controller that this side has finished setup.
			ELVONEXNetArmyController.Get().OnSetupPhaseOpponentIsReady();
		}

		// When still waiting, SetupPhaseOpponentIsReady calls BeginBattle later.
		if (!WaitForOpponent)
		{
			BeginBattle();
		}
	}

	/// <summary>
	/// Replays the recorded spawns and prepares the scene in networked games, hides the setup panel
	/// and darkening, and restores game speed only offline. It also switches the owner player's
	/// input to GAME and hides the splash.
	/// </summary>
	private void BeginBattle()
	{
		if (ELVONEXNetArmyController.Get())
		{
			foreach(NetObjectSpawnData spawnData in NetObjectSpawnList)
			{
				ELVONEXNetArmyController.Get().SpawnSetupPhaseObject(spawnData.ObjectID, spawnData.TileIndex, spawnData.Quantity, spawnData.DestPlayer);
			}
			ELVONEXNetArmyController.Get().PrepareSceneToBattle();
		}
		
		if (SetupPhasePanel)
		{
			SetupPhasePanel.SetActive(false);
			ELVONEXWorldController.Get().MainCamera.DarkeningSprite.gameObject.SetActive(false);
		}

		if (!ELVONEXNetArmyController.Get())
		{
			Time.timeScale = ELVONEXMainConfig.Get().GameplaySettings.GameSpeed;
		}

		if (InputMode != null)
		{
			ELVONEXInputController.EnterModeForAllByPlayer(CYEINPUTMODE.GAME, InputMode.OwnerController.OwningPlayer);
		}
		ELVONEXIngameUI.Get().HidePrepareSlpash();
		WasHidePrepareSlpash = true;
	}

	/// <summary>
	/// If this side has not pressed ready yet, it only clears the wait so ReadyAndStart begins the
	/// battle itself. Otherwise the battle begins now.
	/// </summary>
	public void SetupPhaseOpponentIsReady()
	{
		WaitForOpponent = false;
		if (IsGameStarted)
		{
			if (ELVONEXNetArmyController.Get() && ELVONEXNetArmyController.Get().MultiWaitingBox)
			{
				ELVONEXNetArmyController.Get().MultiWaitingBox.gameObject.SetActive(true);
			}
			BeginBattle();
		}
	}

	/// <summary>
	/// Only toggles visibility and never fills the box. With no slot the box is hidden and the
	/// description comes back until the game starts. With a slot, an inactive box is shown as it
	/// was last filled, and the description is hidden.
	/// </summary>
	private void UpdateChoiceBoxVisibility()
	{
		if (!ChoiceBox) return;

		if (CurrentSelectedSlot == null)
		{
			if (GameObjectExtensions.GetActive(ChoiceBox))
			{
				HideChoiceBox();
				if (SetupPhaseDescription && !WasReadyAndStart)
				{
					SetupPhaseDescription.SetActive(true);
				}
			}
		}
		else if (!GameObjectExtensions.GetActive(ChoiceBox))
		{
			ChoiceBox.SetActive(true);
			if (SetupPhaseDescription)
			{
				SetupPhaseDescription.SetActive(false);
			}
		}
	}

	public void OnClickBegin(Vector3 worldPos)
	{
		// Clicks are ignored without an input mode, while the UI is hovered or when the game panel
		// is inactive.
		if (InputMode == null || IsCurrentlySomeHover || !ELVONEXIngameUI.Get().IsGamePanelActive()) return;

		InventoryForCurrentPlayer = GetInventoryForCurrentPlayer();
		if (InventoryForCurrentPlayer == null || InventoryForCurrentPlayer.AvailableSetupPhaseSlots == null || InventoryForCurrentPlayer.AvailableSetupPhaseSlots.Count <= 0) return;
		if (!SetupsInInventory) return;

		// While a slot is selected and its box is open, map clicks do not change the selection.
		if (CurrentSelectedSlot && GameObjectExtensions.GetActive(ChoiceBox)) return;

		PreviousSelectedSlot = CurrentSelectedSlot;

		CursorPos = worldPos;
		ELVONEXTileController tileController = ELVONEXWorldController.Get().GetTileControllerAt(CursorPos);
		ELVONEXSetupSlotController setupSlotControllerOnTile = null;
		// Clicking the selected slot's tile deselects it, and clicking another matching slot
		// selects that one. A slot that is not in the current player's list leaves the selection
		// as it is. A tile without a slot, or no tile at all, clears the selection below.
		if (tileController)
		{
			setupSlotControllerOnTile = tileController.SetupSlotOnTile;
			if (setupSlotControllerOnTile)
			{
				foreach (ELVONEXSetupPhaseButtonsController ui_slot in InventoryForCurrentPlayer.AvailableSetupPhaseSlots)
				{
					if (ui_slot.ConnectedSetupSlotControllerFromMap == setupSlotControllerOnTile)
					{
						if (CurrentSelectedSlot == ui_slot)
						{
							CurrentSelectedSlot = null;
						}
						else
						{
							CurrentSelectedSlot = ui_slot;
						}
						break;
					}
				}
			}
		}
		if (!tileController || !setupSlotControllerOnTile)
		{
			CurrentSelectedSlot = null;
		}

		Debug.Log("OnClickBegin CurrentSelectedSlot = " + CurrentSelectedSlot);
	}

	public void OnClickMove(Vector3 worldPos)
	{
		InventoryForCurrentPlayer = GetInventoryForCurrentPlayer();
		if (InventoryForCurrentPlayer == null || InventoryForCurrentPlayer.AvailableSetupPhaseSlots == null || InventoryForCurrentPlayer.AvailableSetupPhaseSlots.Count <= 0) return;
		if (!SetupsInInventory) return;

		CursorPos = worldPos;
	}

	/// <summary>
	/// Visibility is updated only if the click changed the selection.
	/// </summary>
	public void OnClickEnd(Vector3 worldPos)
	{
		InventoryForCurrentPlayer = GetInventoryForCurrentPlayer();
		if (InventoryForCurrentPlayer == null || InventoryForCurrentPlayer.AvailableSetupPhaseSlots == null || InventoryForCurrentPlayer.AvailableSetupPhaseSlots.Count <= 0) return;
		if (!SetupsInInventory) return;

		if (PreviousSelectedSlot != CurrentSelectedSlot)
		{
			UpdateChoiceBoxVisibility();
		}
	}

	// Return result free avalue of current setup item
	public int SetupSelectedSlot(GameObject selected_prefab, int quantity2set, bool mustHave = false)
	{
		// Moves quantity2set units between the selected slot and the current player's entry whose
		// prefab has the same name, so slot count plus AvailableQuantity stays the same, and
		// returns the new AvailableQuantity. It returns -1 when there is no inventory, prefab or
		// slot, when the slot holds another prefab, or when no entry matches. With mustHave it
		// also returns -1 when nothing changed. On success it names the slot, assigns the prefab
		// and sprite, and replaces the visual of a map slot.
		InventoryForCurrentPlayer = GetInventoryForCurrentPlayer();
		if (InventoryForCurrentPlayer == null) return -1;

		if (selected_prefab && CurrentSelectedSlot != null)
		{
			int resultAvailableItemCount = 0;

			GameObject playerSetupObjects = null;
			Sprite sprite = null;
			GameObject visual_parts = null;
			bool was_found_item = false;
			if (selected_prefab.GetComponent<ELVONEXBuildingController>())
			{
				playerSetupObjects = ELVONEXWorldController.Get().BuildingsContainerObject;
				List<ELVONEXSetupPhaseItemData> itemsByCategory = InventoryForCurrentPlayer.GetItemsByCategory(GetCategoryByObject(selected_prefab));
				if (itemsByCategory != null)
				{
					foreach (ELVONEXSetupPhaseItemData item_data in itemsByCategory)
					{
						if (item_data.ItemPrefab.name == selected_prefab.name)
						{
							// A slot accepts a prefab only when it is empty or already holds that
							// prefab.
							if (CurrentSelectedSlot.GetQuantity() <= 0 || CurrentSelectedSlot.GetAssignedPrefab() == selected_prefab)
							{
								CurrentSelectedSlot.AssignedSetupPhaseItemData = item_data;
							
								if (item_data.ShopItemLink)
								{
									// Buildings with a VisualParts child are shown on the map
									// through a copy of that child, and their sprite stays null.
									Transform visual_parts_transform = item_data.ItemPrefab.transform.FindChild("VisualParts");
									if (visual_parts_transform)
									{
										visual_parts = visual_parts_transform.gameObject;
									}
									else if (CurrentPlayer == ELVONEX_PLAYER.PLAYER2 && item_data.ShopItemLink.IconBigGeneria)
									{
										sprite = item_data.ShopItemLink.IconBigGeneria;
									}
									else
									{
										sprite = item_data.ShopItemLink.IconBig;
									}
								}
								else
								{
									sprite = item_data.ItemPrefab.GetComponent<ELVONEXBuildingController>().SetupPhaseImage;
								}
								// Buildings switch between 0 and 1. The step is clamped to -1..1,
								// adding works only into an empty slot with stock, and removing
								// works only from a filled slot. For example, +1 on an empty slot
								// with 2 free leaves the slot at 1 and 1 free.
								quantity2set = Mathf.Clamp(quantity2set, -1, 1);
								was_found_item = true;
								if ((quantity2set > 0 && CurrentSelectedSlot.GetQuantity() <= 0 && item_data.AvailableQuantity > 0) || (quantity2set < 0 && CurrentSelectedSlot.GetQuantity() > 0))
								{
									CurrentSelectedSlot.SetQuantity(CurrentSelectedSlot.GetQuantity() + quantity2set);
									// The chained assignment takes the step off the entry first,
									// then returns the new value.
									resultAvailableItemCount = item_data.AvailableQuantity -= quantity2set;
								}
								else
								{
									resultAvailableItemCount = item_data.AvailableQuantity;
									if (mustHave)
									{
										was_found_item = false;
									}
								}
								break;
							}
						}
					}
				}
			}
			else if (selected_prefab.GetComponent<ELVONEXSquadController>())
			{
				playerSetupObjects = ELVONEXWorldController.Get().SquadsContainerObject;
				List<ELVONEXSetupPhaseItemData> itemsByCategory = InventoryForCurrentPlayer.GetItemsByCategory(GetCategoryByObject(selected_prefab));
				if (itemsByCategory != null)
				{
					foreach (ELVONEXSetupPhaseItemData item_data in itemsByCategory)
					{
						if (item_data.ItemPrefab.name == selected_prefab.name)
						{
							if (CurrentSelectedSlot.GetQuantity() <= 0 || CurrentSelectedSlot.GetAssignedPrefab() == selected_prefab)
							{
								CurrentSelectedSlot.AssignedSetupPhaseItemData = item_data;

								if (item_data.ShopItemLink)
								{
									if (CurrentPlayer == ELVONEX_PLAYER.PLAYER2 && item_data.ShopItemLink.IconBigGeneria)
									{
										sprite = item_data.ShopItemLink.IconBigGeneria;
									}
									else
									{
										sprite = item_data.ShopItemLink.IconBig;
									}
								}
								else
								{
									sprite = item_data.ItemPrefab.GetComponent<ELVONEXSquadController>().GetComponent<SpriteRenderer>().sprite;
								}

								// Squads clamp the step to [-current, cap], trim it to the space
								// left under the cap and then to the free stock. For example, with
								// cap 15, slot 12 and +5, the step stays 5, is trimmed to 3, then
								// to 2 free, and the slot ends at 14 with 0 free.
								quantity2set = Mathf.Clamp(quantity2set, -CurrentSelectedSlot.GetQuantity(), (int)ELVONEXMainConfig.Get().GameplaySettings.PeopleCapPerSquad);
								if (CurrentSelectedSlot.GetQuantity() < ELVONEXMainConfig.Get().GameplaySettings.PeopleCapPerSquad && quantity2set > 0 && CurrentSelectedSlot.GetQuantity() + quantity2set > ELVONEXMainConfig.Get().GameplaySettings.PeopleCapPerSquad)
								{
									quantity2set = Mathf.Min((int)ELVONEXMainConfig.Get().GameplaySettings.PeopleCapPerSquad - CurrentSelectedSlot.GetQuantity(), quantity2set);
								}
								if (quantity2set > 0)
								{
									quantity2set = Mathf.Min(item_data.AvailableQuantity, quantity2set);
								}
								else if (quantity2set < 0)
								{
									// After the clamp a negative step is never below -current, so
									// Min keeps it as it is.
									quantity2set = Mathf.Min(CurrentSelectedSlot.GetQuantity(), quantity2set);
								}
								was_found_item = true;
								// A step that ends at zero takes the else branch: nothing changes
								// and the free count is returned.
								if ((quantity2set > 0 && CurrentSelectedSlot.GetQuantity() + quantity2set <= ELVONEXMainConfig.Get().GameplaySettings.PeopleCapPerSquad) || (quantity2set < 0 && CurrentSelectedSlot.GetQuantity() > 0))
								{
									CurrentSelectedSlot.SetQuantity(CurrentSelectedSlot.GetQuantity() + quantity2set);
									resultAvailableItemCount = item_data.AvailableQuantity -= quantity2set;
								}
								else
								{
									resultAvailableItemCount = item_data.AvailableQuantity;
									if (mustHave)
									{
										was_found_item = false;
									}
								}
								break;
							}
						}
					}
				}
			}
			else if (selected_prefab.GetComponent<ELVONEXItem>())
			{
				playerSetupObjects = ELVONEXWorldController.Get().BuildingsContainerObject;

				List<ELVONEXSetupPhaseItemData> itemsByCategory = InventoryForCurrentPlayer.GetItemsByCategory(GetCategoryByObject(selected_prefab));
				if (itemsByCategory != null)
				{
					foreach (ELVONEXSetupPhaseItemData item_data in itemsByCategory)
					{
						ELVONEXItem item_prefab_controller = null;
						if (item_data.ItemPrefab)
						{
							item_prefab_controller = item_data.ItemPrefab.GetComponent<ELVONEXItem>();
						}
						if (item_prefab_controller && item_data.ItemPrefab.name == selected_prefab.name)
						{
							if (CurrentSelectedSlot.GetQuantity() <= 0 || CurrentSelectedSlot.GetAssignedPrefab() == selected_prefab)
							{
								CurrentSelectedSlot.AssignedSetupPhaseItemData = item_data;

								if (item_data.ShopItemLink)
								{
									sprite = item_data.ShopItemLink.IconBig;
								}
								else
								{
									sprite = item_data.ItemPrefab.GetComponent<ELVONEXItem>().ItemBigSprite;
								}

								// Items are capped by MaxQuantityToUsePerBattle, then by the bar
								// slot's MaxAvailableCount when it is zero or more, and at 1 on a
								// map slot.
								int max_receive_item_count = item_prefab_controller.MaxQuantityToUsePerBattle;
								if (CurrentSelectedSlot.MyInventoryItemController && CurrentSelectedSlot.MyInventoryItemController.MaxAvailableCount >= 0)
								{
									max_receive_item_count = Mathf.Min(max_receive_item_count, CurrentSelectedSlot.MyInventoryItemController.MaxAvailableCount);
								}

								// Activator slot
								if (CurrentSelectedSlot.ConnectedSetupSlotControllerFromMap)
								{
									max_receive_item_count = Mathf.Min(max_receive_item_count, 1);
								}

								// The same clamp, trim and stock steps as for squads, applied to
								// the item cap.
								quantity2set = Mathf.Clamp(quantity2set, -CurrentSelectedSlot.GetQuantity(), max_receive_item_count);
								if (CurrentSelectedSlot.GetQuantity() < max_receive_item_count && quantity2set > 0 && CurrentSelectedSlot.GetQuantity() + quantity2set > max_receive_item_count)
								{
									quantity2set = Mathf.Min(max_receive_item_count - CurrentSelectedSlot.GetQuantity(), quantity2set);
								}
								if (quantity2set > 0)
								{
									quantity2set = Mathf.Min(item_data.AvailableQuantity, quantity2set);
								}
								else if (quantity2set < 0)
								{
									quantity2set = Mathf.Min(CurrentSelectedSlot.GetQuantity(), quantity2set);
								}
								was_found_item = true;
								if ((quantity2set > 0 && CurrentSelectedSlot.GetQuantity() + quantity2set <= max_receive_item_count) || (quantity2set < 0 && CurrentSelectedSlot.GetQuantity() > 0))
								{
									CurrentSelectedSlot.SetQuantity(CurrentSelectedSlot.GetQuantity() + quantity2set);
									
									// Bar slots also write the slot's new count into the
									// BeginQuantity of the matching AvailableItemsInBattle entry.
									if (CurrentSelectedSlot.MyInventoryItemController && CurrentSelectedSlot.MyInventoryItemController.MyItemsController)
									{
										foreach (ELVONEXAvailableItemInfoData av_item_info in CurrentSelectedSlot.MyInventoryItemController.MyItemsController.AvailableItemsInBattle)
										{
											if (av_item_info != null && av_item_info.ItemPrefab == selected_prefab)
											{
												av_item_info.BeginQuantity = CurrentSelectedSlot.GetQuantity();
												break;
											}
										}
									}

									resultAvailableItemCount = item_data.AvailableQuantity -= quantity2set;
								}
								else
								{
									resultAvailableItemCount = item_data.AvailableQuantity;
									if (mustHave)
									{
										was_found_item = false;
									}
								}
								break;
							}
						}
					}
				}
			}
			// An unknown prefab, a slot holding another prefab, or mustHave with no change leaves
			// the slot untouched.
			if (!was_found_item)
			{
				Debug.Log("No Setup changes: " + selected_prefab.name + "on " + CurrentSelectedSlot.transform.position);
				return -1;
			}
			// The prefab name is replaced by the shop item's compiled name when that name is not
			// empty.
			IB_ChoosenName.text = selected_prefab.name;
			CurrentSelectedSlot.SetName(selected_prefab.name);

			if (CurrentSelectedSlot.AssignedSetupPhaseItemData != null && CurrentSelectedSlot.AssignedSetupPhaseItemData.ShopItemLink)
			{
				string compiledName = CurrentSelectedSlot.AssignedSetupPhaseItemData.ShopItemLink.GetCompiledName();
				if (compiledName.Length > 0)
				{
					IB_ChoosenName.text = compiledName;
					CurrentSelectedSlot.SetName(compiledName);
				}
			}

			CurrentSelectedSlot.AssignNewPrefab(selected_prefab);
			CurrentSelectedSlot.SetQuantity(CurrentSelectedSlot.GetQuantity()); // prefab min check
			CurrentSelectedSlot.SetNewSprite(sprite);

			// On a map slot the old visual is always destroyed. A building with VisualParts gets a
			// copy placed at the slot plus the child's local offset, parented to the slot, told
			// its player through SetPlayer, and drawn on the "Over4" sorting layer.
			if (CurrentSelectedSlot.ConnectedSetupSlotControllerFromMap)
			{
				if (CurrentSelectedSlot.ConnectedSetupSlotControllerFromMap.VisualObject)
				{
					Destroy(CurrentSelectedSlot.ConnectedSetupSlotControllerFromMap.VisualObject);
				}
				if (visual_parts)
				{
					GameObject updateVisualParts = Instantiate(visual_parts);
					updateVisualParts.transform.position = CurrentSelectedSlot.ConnectedSetupSlotControllerFromMap.transform.position + visual_parts.transform.localPosition;
					updateVisualParts.transform.parent = CurrentSelectedSlot.ConnectedSetupSlotControllerFromMap.transform;
					updateVisualParts.BroadcastMessage("SetPlayer", CurrentPlayer, SendMessageOptions.DontRequireReceiver);
					CurrentSelectedSlot.ConnectedSetupSlotControllerFromMap.VisualObject = updateVisualParts;
					SpriteRenderer[] updateVisualPartsSpriteRenderers = updateVisualParts.GetComponentsInChildren<SpriteRenderer>();
					foreach (SpriteRenderer new_sprite_renderer in updateVisualPartsSpriteRenderers)
					{
						new_sprite_renderer.sortingLayerName = "Over4";
						ELVONEXSpriteSorter visualObjectSpriteSorter = new_sprite_renderer.GetComponent<ELVONEXSpriteSorter>();
						if (visualObjectSpriteSorter)
						{
							// The sorter update is forced even though the copy may be invisible.
							// Snap-to-ground sorters then lower AddZToSorting by the renderer's
							// height above the copy's root.
							visualObjectSpriteSorter.ForceUpdateForInvisible = true;
							visualObjectSpriteSorter.UpdateSorter();
							visualObjectSpriteSorter.ForceUpdateForInvisible = false;
							if (visualObjectSpriteSorter.SnapToGround)
							{
								visualObjectSpriteSorter.AddZToSorting -= visualObjectSpriteSorter.transform.position.y - updateVisualParts.transform.position.y;
							}
						}
					}
				}
			}
			return resultAvailableItemCount;
		}
		return -1;
	}

	/// <summary>
	/// Clears the selection, spawns the contents of every map slot that holds a prefab with a count
	/// above zero, records each spawn for BeginBattle in networked games, and destroys every linked
	/// map slot. Bar slots are only logged here. The player's UI slot list is emptied at the end.
	/// </summary>
	public void ReleaseSlots(ELVONEX_PLAYER player)
	{
		if (ELVONEXGameStateController.ShowOtherLogs)
		{
			Debug.Log("ReleaseSlots for player " + player);
		}

		ELVONEXSetupPhaseInventory playerInventory = GetInventoryForPlayer(player);
		CurrentSelectedSlot = null;
		if (playerInventory != null)
		{
			foreach (ELVONEXSetupPhaseButtonsController ui_slot in playerInventory.AvailableSetupPhaseSlots)
			{
				if (!ui_slot)
				{
					continue;
				}
				ELVONEXSetupSlotController slot = ui_slot.ConnectedSetupSlotControllerFromMap;
				if (slot)
				{
					GameObject slot_prefab = slot.GetAssignedPrefab();
					if (slot_prefab && slot.GetQuantity() > 0)
					{
						ELVONEXSetupSlotController.SpawnObject(slot, player);
						if (ELVONEXNetArmyController.Get())
						{
							NetObjectSpawnData spawnData = new NetObjectSpawnData();
							// The shop NameID is found through the slot's prefab, and the tile
							// index from the slot's world position.
							spawnData.ObjectID = ELVONEXShopController.Get().GetShopItemByPrefab(slot_prefab).NameID;
							spawnData.TileIndex = ELVONEXWorldController.Get().CalculateIndexOfPositon(slot.transform.position);
							spawnData.Quantity = slot.GetQuantity();
							spawnData.DestPlayer = player;
							NetObjectSpawnList.Add(spawnData);
						}
						UpdateChoiceBoxVisibility();
					}
				}
				else
				{
					ELVONEXInventoryItemController inventory_item_controller = ui_slot.MyInventoryItemController;
					if (inventory_item_controller)
					{
						ELVONEXItemsController player_items_controller = ELVONEXIngameUI.Get().GetItemsControllerForPlayer(ui_slot.Player);
						if (player_items_controller)
						{
							Debug.Log("Settuped Items " + inventory_item_controller.name + "on GUI");
							UpdateChoiceBoxVisibility();
						}
						else
						{
							Debug.Log("No ELVONEXItemsController for player " + ui_slot.Player + " !");
						}
					}
				}
				if (ui_slot.ConnectedSetupSlotControllerFromMap)
				{
					Destroy(ui_slot.ConnectedSetupSlotControllerFromMap.gameObject);
				}
			}
			// After this the player has no UI slots, so the click handlers and Update skip slot
			// work for them.
			playerInventory.AvailableSetupPhaseSlots.Clear();
		}
	}

	/// <summary>
	/// The slot's Selectable gets focus before the selection is dropped, so pad focus goes back to
	/// the slot. Then the box is hidden and both selections are cleared.
	/// </summary>
	public void ClearCurrentSelection()
	{
		if (CurrentSelectedSlot)
		{
			Selectable mySelectable = CurrentSelectedSlot.GetComponent<Selectable>();
			if (mySelectable)
			{
				mySelectable.Select();
			}
		}
		if (GameObjectExtensions.GetActive(ChoiceBox))
		{
			HideChoiceBox();
		}
		CurrentSelectedSlot = null;
		CurrentSelectedItemBox = null;
	}

	/// <summary>
	/// value is ignored. The text is "current/total", for example "3/5", or only the current count
	/// when the slot has no entry data.
	/// </summary>
	public void UpdateChoosenNumber(float value)
	{
		if (!AB_ChoosenNumber) return;
		if (CurrentSelectedSlot)
		{
			if (CurrentSelectedSlot.AssignedSetupPhaseItemData != null)
			{
				AB_ChoosenNumber.text = CurrentSelectedSlot.GetQuantity().ToString() + "/" + CurrentSelectedSlot.AssignedSetupPhaseItemData.TotalAvailableQuantity.ToString();
			}
			else
			{
				AB_ChoosenNumber.text = CurrentSelectedSlot.GetQuantity().ToString();
			}
		}
	}

	/// <summary>
	/// Step size for the plus and minus buttons: 5 for squads, 1 for buildings and items, and 0
	/// otherwise. A step of 0 makes SetupSelectedSlot change nothing.
	/// </summary>
	private int GetDiffCount()
	{
		if (CurrentSelectedItemBox && CurrentSelectedItemBox.MySetupPrefab)
		{
			if (CurrentSelectedItemBox.MySetupPrefab.GetComponent<ELVONEXSquadController>())
			{
				return 5;
			}
			else if (CurrentSelectedItemBox.MySetupPrefab.GetComponent<ELVONEXBuildingController>())
			{
				return 1;
			}
			else if (CurrentSelectedItemBox.MySetupPrefab.GetComponent<ELVONEXItem>())
			{
				return 1;
			}
		}
		return 0;
	}

	/// <summary>
	/// The box shows the remaining free count. A result of -1 leaves it unchanged.
	/// </summary>
	public void IncreaseOnClick()
	{
		if (CurrentSelectedItemBox)
		{
			int value = SetupSelectedSlot(CurrentSelectedItemBox.MySetupPrefab, GetDiffCount());
			if (value >= 0)
			{
				CurrentSelectedItemBox.SetCount(value);
			}
		}
	}

	public void DecreaseOnClick()
	{
		if (CurrentSelectedItemBox)
		{
			int value = SetupSelectedSlot(CurrentSelectedItemBox.MySetupPrefab, -GetDiffCount());
			if (value >= 0)
			{
				CurrentSelectedItemBox.SetCount(value);
			}
		}
	}

	/// <summary>
	/// Takes away an exact count. SetupSelectedSlot still clamps it, for example to one for
	/// buildings.
	/// </summary>
	public void DecreaseByCount(int count)
	{
		if (CurrentSelectedItemBox)
		{
			int value = SetupSelectedSlot(CurrentSelectedItemBox.MySetupPrefab, -count);
			if (value >= 0)
			{
				CurrentSelectedItemBox.SetCount(value);
			}
		}
	}

	/// <summary>
	/// Only acts when the box is active. It plays the click sound unless CanPlayButtonClickSound is
	/// off.
	/// </summary>
	private void HideChoiceBox()
	{
		if (GameObjectExtensions.GetActive(ChoiceBox))
		{
			Debug.Log("HideChoiceBox");
			if (CanPlayButtonClickSound)
			{
				ELVONEXSoundManager.Get().PlaySoundType("button_click");
			}
			ChoiceBox.SetActive(false);
		}
	}

	/// <summary>
	/// LateUpdate counts this down once CanShowReadyButton is set.
	/// </summary>
	public void SetTimeToShowReadyButton(float value)
	{
		TimeToShowReadyButton = value;
	}

	public float GetTimeToShowReadyButton()
	{
		return TimeToShowReadyButton;
	}

	/// <summary>
	/// Any value other than PLAYER2, including NONE, returns player 1's inventory.
	/// </summary>
	public ELVONEXSetupPhaseInventory GetInventoryForPlayer(ELVONEX_PLAYER player)
	{
		if (player == ELVONEX_PLAYER.PLAYER2)
		{
			return InventoryForPlayer2;
		}
		return InventoryForPlayer1;
	}

	public ELVONEXSetupPhaseInventory GetInventoryForCurrentPlayer()
	{
		return GetInventoryForPlayer(CurrentPlayer);
	}

	/// <summary>
	/// Controls whether HideChoiceBox plays the click sound.
	/// </summary>
	public bool CanPlayButtonClickSound
	{
		get
		{
			return _CanPlayButtonClickSound;
		}
		set
		{
			_CanPlayButtonClickSound = value;
		}
	}
}
