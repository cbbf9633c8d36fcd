using Soomla.Store;

/// <summary>
/// The store's catalogue: one lifetime good, the premium status, bought through the market.
/// </summary>
public class ELVONEXSoomlaStoreAssets : IStoreAssets
{
	public const string PREMIUM_STATUS_ITEM_ID = "premium_status_ID";

	public static LifetimeVG PREMIUM_STATUS = new LifetimeVG(
		"Premium status",
		"Removes the ads and unlocks the premium content",
		PREMIUM_STATUS_ITEM_ID,
		new PurchaseWithMarket(PREMIUM_STATUS_ITEM_ID, 2.99));

	public int GetVersion()
	{
		return 1;
	}

	public VirtualGood[] GetGoods()
	{
		return new VirtualGood[] { PREMIUM_STATUS };
	}
}
