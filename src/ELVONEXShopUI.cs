using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene singleton for the story-map shop. ShowShop opens the shop panel at an item; the buying
/// panel shows it, and Buy pays its price in the campaign's beer and adds it to the owned items.
/// </summary>
public class ELVONEXShopUI : MonoBehaviour
{
	public ScrollRect PagesScrollRect;
	public GameObject BuyingPanel;
	public Text ItemNameText;
	public Text ItemDescriptionText;
	public Text ItemPriceText;
	public Text ItemQuantityText;
	public Text BeerText;
	public Image ItemIcon;
	public Selectable BuyingPanelBuyButton;

	[HideInInspector]
	public ELVONEXShopItem SelectedItem;

	private static ELVONEXShopUI Instance;

	public static ELVONEXShopUI Get()
	{
		return Instance;
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	void Start()
	{
		Button buyButton = BuyingPanelBuyButton ? BuyingPanelBuyButton.GetComponent<Button>() : null;
		if (buyButton)
			buyButton.onClick.AddListener(OnBuyButtonClick);
	}

	/// <summary>
	/// Opens the shop with the item of that NameID in the buying panel.
	/// </summary>
	public void ShowShop(string itemNameID)
	{
		if (ELVONEXStoryMapUI.Get() && !ELVONEXStoryMapUI.Get().IsShopPanelActive())
			ELVONEXStoryMapUI.Get().OnShopButtonClick();

		SelectedItem = ELVONEXShopController.Get() ? ELVONEXShopController.Get().GetShopItemByNameID(itemNameID) : null;
		if (SelectedItem && SelectedItem.ShopItemState != null && SelectedItem.ShopItemState.IsFreshDelivery)
		{
			SelectedItem.ShopItemState.IsFreshDelivery = false;
			UpdateFreshDelivery();
		}
		UpdateBuyingPanel();
	}

	public bool CanBuySelectedItem()
	{
		ELVONEXCampaignState campaign = ELVONEXGameStateController.Get().CurrentCampaign;
		return SelectedItem && campaign != null && campaign.BeerCount >= SelectedItem.Price;
	}

	/// <summary>
	/// Buys one of the selected item; refused when the beer is short. Nothing in the game delivers
	/// stock, so a delivered stock only counts down.
	/// </summary>
	public void OnBuyButtonClick()
	{
		if (!CanBuySelectedItem())
		{
			UpdateBuyingPanel();
			return;
		}

		ELVONEXCampaignState campaign = ELVONEXGameStateController.Get().CurrentCampaign;
		campaign.BeerCount -= SelectedItem.Price;
		if (SelectedItem.ShopItemState != null && SelectedItem.ShopItemState.AvailableQuantity > 0)
			SelectedItem.ShopItemState.AvailableQuantity--;

		ELVONEXMyItemState myItem = ELVONEXShopController.Get().AddItemToMyAssortment(SelectedItem.NameID, 1);
		if (myItem != null)
		{
			myItem.TotallyBuyedQuantity++;
			myItem.TotallySpendBeer += SelectedItem.Price;
		}

		ELVONEXShopController.Get().UpdateAvailableItemsToBuy();
		ELVONEXGameStateController.Get().NotifySaveState();
		UpdateBuyingPanel();
	}

	private void UpdateFreshDelivery()
	{
		bool isSomeFresh = false;
		foreach (ELVONEXShopItem item in ELVONEXShopController.Get().AllShopItems)
		{
			if (item.ShopItemState != null && item.ShopItemState.IsFreshDelivery)
				isSomeFresh = true;
		}
		ELVONEXShopController.Get().IsSomeFreshDelivery = isSomeFresh;
	}

	private void UpdateBuyingPanel()
	{
		if (BuyingPanel)
			BuyingPanel.SetActive(SelectedItem != null);

		ELVONEXCampaignState campaign = ELVONEXGameStateController.Get().CurrentCampaign;
		if (BeerText && campaign != null)
			BeerText.text = campaign.BeerCount.ToString();

		if (!SelectedItem)
			return;

		ELVONEXMyItemState myItem = ELVONEXShopController.Get().GetItemFromMyAssortment(SelectedItem.NameID);
		if (ItemNameText)
			ItemNameText.text = SelectedItem.Name;
		if (ItemDescriptionText)
			ItemDescriptionText.text = SelectedItem.Description;
		if (ItemPriceText)
			ItemPriceText.text = SelectedItem.Price.ToString();
		if (ItemQuantityText)
			ItemQuantityText.text = (myItem != null ? myItem.Quantity : 0).ToString();
		if (ItemIcon)
			ItemIcon.sprite = SelectedItem.IconBig;
		if (BuyingPanelBuyButton)
			BuyingPanelBuyButton.interactable = CanBuySelectedItem();
	}
}
