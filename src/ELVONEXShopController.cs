/*
 * Singleton shop registry, found with FindObjectOfType on the first Get. Ini runs once from Awake
 * or Start and builds the category and item lists from the child hierarchy: categories are direct
 * children and items are their children. It then links each item to its saved state in the current
 * campaign. The other methods scan AllShopItems by NameID or prefab and edit the campaign's
 * ShopItems (shop stock) and MyItems (owned items), creating a state entry the first time an item
 * appears.
 */
using UnityEngine;
using I2.Loc;
using System;
using System.Collections.Generic;

public class ELVONEXShopController : MonoBehaviour
{
	[HideInInspector]
	public List<ELVONEXShopCategory> ShopCategories = new List<ELVONEXShopCategory>();
	
	/// <summary>
	/// One entry is made per category child, in the same order as ShopCategories. ShopCategory is
	/// set only when the category has at least one item, so an empty category's entry holds null.
	/// </summary>
	public class ItemsByCategory
	{
		public ELVONEXShopCategory ShopCategory;
		
		public List<ELVONEXShopItem> ShopItems = new List<ELVONEXShopItem>();
	}
	[HideInInspector]
	public List<ItemsByCategory> ShopItemsByCategory = new List<ItemsByCategory>();

	[HideInInspector]
	public List<ELVONEXShopItem> AllShopItems = new List<ELVONEXShopItem>();

	[HideInInspector]
	public int AvailableItemsToBuy;

	[HideInInspector]
	public bool IsSomeFreshDelivery;
	
	static ELVONEXShopController m_Instance = null;
	private bool WasIni;

	public static ELVONEXShopController Get()
	{
		if(m_Instance == null)
		{
			m_Instance = (ELVONEXShopController)FindObjectOfType(typeof(ELVONEXShopController));
		}
		return m_Instance;
	}
	
	void Awake()
	{
		// Awake and Start both call Ini; WasIni makes the later call return at once.
		Ini();
    }
 
	public void Ini()	
	{
		if(WasIni)
			return;

		ShopCategories.Clear();
		// Shop Categories Find
		foreach (Transform child in transform) 
		{			
			ELVONEXShopCategory shopCategoryComponent = child.GetComponent<ELVONEXShopCategory>();
			if(shopCategoryComponent)
			{
				ShopCategories.Add(shopCategoryComponent);

				ItemsByCategory ibc = new ItemsByCategory();
				ShopItemsByCategory.Add(ibc);

				foreach (Transform child_item in child.transform)
				{
					ELVONEXShopItem shopItem = child_item.GetComponent<ELVONEXShopItem>();
					if(shopItem)
					{
						ibc.ShopCategory = shopCategoryComponent;
						
						ibc.ShopItems.Add(shopItem);
						
						AllShopItems.Add(shopItem);
					}
				}
			}
			else
			{
				// An item placed directly under the controller belongs to no category, so it is
				// logged and left out of AllShopItems.
				if(child.GetComponent<ELVONEXShopItem>())
					Debug.LogError("No categroy for shop item: "+ child.GetComponent<ELVONEXShopItem>().NameID);
			}
		}

		foreach(ELVONEXShopItemState shopItemState in ELVONEXGameStateController.Get().CurrentCampaign.ShopItems)
		{
			foreach(ELVONEXShopItem shopItem in AllShopItems)
			{
				if(shopItemState.NameID == shopItem.NameID)
				{
					shopItem.ShopItemState = shopItemState;

					if(shopItemState.IsFreshDelivery)
						IsSomeFreshDelivery = true;

					break;
				}
			}
		}

		// For campaigns with this text in their NameID, every shop item in the scene gets one unit
		// of stock.
		if(ELVONEXGameStateController.Get().CurrentCampaign.NameID.Contains("GUI_MapArchetype_Scene"))
		{
			Debug.LogError("CreateFakeShop");
			ELVONEXShopItem[] shopItems = GameObject.FindObjectsOfType<ELVONEXShopItem>();
			foreach(ELVONEXShopItem si in shopItems)
			{
				AddNewItemToShopAssortment(si.NameID , 1);
			}
		}
		
		UpdateAvailableItemsToBuy();

		WasIni = true;
	}
	
	// Use this for initialization
	void Start () 
	{
		Ini();
	}	

	/// <summary>
	/// Counts distinct states with positive stock, not total units: stocks of 3, 0 and 1 give 2.
	/// </summary>
	public int UpdateAvailableItemsToBuy()
	{
		AvailableItemsToBuy = 0;

		foreach(ELVONEXShopItemState itemState in ELVONEXGameStateController.Get().CurrentCampaign.ShopItems)
		{	
			if(itemState.AvailableQuantity > 0)
				AvailableItemsToBuy++;
		}
		
		return AvailableItemsToBuy;
	}

	/// <summary>
	/// Does nothing for an empty ID, a non-positive quantity or an ID no shop item has. Existing
	/// stock grows (2 plus 3 gives 5) and a missing state is created; in both cases the item is
	/// marked as a fresh delivery.
	/// </summary>
	public void AddNewItemToShopAssortment(string itemNameID, int quantity)
	{
		if(itemNameID.Length <= 0 || quantity <= 0)
			return;

		foreach(ELVONEXShopItem shopItem in AllShopItems)
		{
			if(shopItem.NameID != itemNameID)
				continue;

			bool foundedAndAdded = false;
			//add item
			foreach(ELVONEXShopItemState shopItemState in ELVONEXGameStateController.Get().CurrentCampaign.ShopItems)
			{
				if(shopItemState.NameID == shopItem.NameID)
				{
					shopItemState.AvailableQuantity += quantity;
					shopItemState.IsFreshDelivery = true;
					shopItem.ShopItemState = shopItemState;
					foundedAndAdded = true;
					IsSomeFreshDelivery = true;
					break;
				}
			}

			if(!foundedAndAdded)
			{
				ELVONEXShopItemState newItemState = new ELVONEXShopItemState();
				newItemState.NameID = shopItem.NameID;
				newItemState.AvailableQuantity += quantity;
				newItemState.IsFreshDelivery = true;
				IsSomeFreshDelivery = true;
				shopItem.ShopItemState = newItemState;

				ELVONEXGameStateController.Get().CurrentCampaign.ShopItems.Add(newItemState);
			}

			break;
		}
	}

	/// <summary>
	/// Matches by prefab reference and returns the first item found, or null.
	/// </summary>
	public ELVONEXShopItem GetShopItemByPrefab(GameObject prefab)
	{
		if(prefab == null)
			return null;

		foreach(ELVONEXShopItem shopItem in AllShopItems)
		{
			if(shopItem.ObjectPrefab != prefab)
				continue;

			return shopItem;
		}

		return null;
	}

    public ELVONEXShopItem GetShopItemByNameID(string itemNameID)
    {
        if (itemNameID == null || itemNameID.Length <= 0)
            return null;

        foreach (ELVONEXShopItem shopItem in AllShopItems)
        {
            if (shopItem.NameID != itemNameID)
                continue;

            return shopItem;
        }

        return null;
    }

    public string GetItemNameIDByPrefab(GameObject prefab)
	{
		if(prefab == null)
			return string.Empty;
		
		foreach(ELVONEXShopItem shopItem in AllShopItems)
		{
			if(shopItem.ObjectPrefab != prefab)
				continue;

			return shopItem.NameID;
		}

		return string.Empty;
	}

	/// <summary>
	/// Lists the owned states whose NameID belongs to a known shop item, in AllShopItems order.
	/// Several owned entries with the same ID are all included.
	/// </summary>
	public List<ELVONEXMyItemState> GetAllItemsFromMyAssortment()
	{		
		List<ELVONEXMyItemState> myItemStates = new List<ELVONEXMyItemState>();
		foreach(ELVONEXShopItem shopItem in AllShopItems)
		{
			foreach(ELVONEXMyItemState itemState in ELVONEXGameStateController.Get().CurrentCampaign.MyItems)
			{
				if(itemState.NameID == shopItem.NameID)
				{
					myItemStates.Add(itemState);
				}
			}
		}

		return myItemStates;
	}

	/// <summary>
	/// Returns the first owned state for a known item, and null when the item is unknown or not
	/// owned.
	/// </summary>
	public ELVONEXMyItemState GetItemFromMyAssortment(string itemNameID)
	{
		if(itemNameID.Length <= 0)
			return null;

		foreach(ELVONEXShopItem shopItem in AllShopItems)
		{
			if(shopItem.NameID != itemNameID)
				continue;
			
			//is in my assortmane?
			bool founded = false;
			foreach(ELVONEXMyItemState itemState in ELVONEXGameStateController.Get().CurrentCampaign.MyItems)
			{
				if(itemState.NameID == shopItem.NameID)
				{
					founded = true;
					return itemState;
				}
			}

			break;
		}
		
		return null;
	}

	/// <summary>
	/// Returns the first category whose item list holds this ID.
	/// </summary>
	public ELVONEXShopCategory GetShopCategoryFromItemNameID(string itemNameID)
	{
		if(itemNameID.Length <= 0)
			return null;

		foreach(ItemsByCategory ibc in ShopItemsByCategory)
		{
			foreach(ELVONEXShopItem shopItem in ibc.ShopItems)
			{
				if(shopItem.NameID != itemNameID)
					continue;
				
				return ibc.ShopCategory;
			}
		}
		
		return null;
	}

	public ELVONEXShopCategory GetShopCategoryFromItem(ELVONEXShopItem item)
	{
		if(item != null)	
		{
			return GetShopCategoryFromItemNameID(item.NameID);
		}
		
		return null;
	}

	public ELVONEXShopCategory GetShopCategoryByID(string category_id)
	{
		if(category_id.Length > 0)	
		{
			foreach(ELVONEXShopCategory shopCategory in ShopCategories)
			{
				if(shopCategory.NameID == category_id)
				{
					return shopCategory;
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Adds to an existing owned count or creates a new entry, and returns that state. It returns
	/// null for an empty or unknown ID or a non-positive quantity.
	/// </summary>
	public ELVONEXMyItemState AddItemToMyAssortment(string itemNameID, int quantity)
	{
		if(itemNameID.Length <= 0 || quantity <= 0)
			return null;

		foreach(ELVONEXShopItem shopItem in AllShopItems)
		{
			if(shopItem.NameID != itemNameID)
				continue;
			
			//is in my assortment?

			bool founded = false;
			foreach(ELVONEXMyItemState itemState in ELVONEXGameStateController.Get().CurrentCampaign.MyItems)
			{
				if(itemState.NameID == shopItem.NameID)
				{
					itemState.Quantity += quantity;

					founded = true;
					return itemState;
				}
			}

			if(!founded)
			{
				ELVONEXMyItemState newItemState = new ELVONEXMyItemState();
				newItemState.NameID = shopItem.NameID;
				newItemState.Quantity = quantity;

				ELVONEXGameStateController.Get().CurrentCampaign.MyItems.Add(newItemState);
				return newItemState;
			}

			break;
		}
		
		return null;
	}

	/// <summary>
	/// Overwrites the owned count with no range check, so 0 or negative values are stored as given.
	/// A missing entry is created with that count.
	/// </summary>
	public ELVONEXMyItemState SetItemInMyAssortment(string itemNameID, int quantity)
	{
		if(itemNameID.Length <= 0)
			return null;

		foreach(ELVONEXShopItem shopItem in AllShopItems)
		{
			if(shopItem.NameID != itemNameID)
				continue;
			
			//is in my assortment?

			bool founded = false;
			foreach(ELVONEXMyItemState itemState in ELVONEXGameStateController.Get().CurrentCampaign.MyItems)
			{
				if(itemState.NameID == shopItem.NameID)
				{
					itemState.Quantity = quantity;
					
					founded = true;
					return itemState;
				}
			}
			
			if(!founded)
			{
				ELVONEXMyItemState newItemState = new ELVONEXMyItemState();
				newItemState.NameID = shopItem.NameID;
				newItemState.Quantity = quantity;
				
				ELVONEXGameStateController.Get().CurrentCampaign.MyItems.Add(newItemState);
				return newItemState;
			}

			break;
		}
		
		return null;
	}

	void Update () 
	{
	}
}
