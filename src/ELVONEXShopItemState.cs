/*
 * Saved shop stock for one item; Merge joins two copies of the same item, keeping the larger
 * quantity and a fresh-delivery mark set in either.
 */
using UnityEngine;

[System.Serializable]
public class ELVONEXShopItemState 
{
	public string NameID;
	public int AvailableQuantity = 0;
	public bool IsFreshDelivery = false;

	public ELVONEXShopItemState()
	{

	}
    /// <summary>
    /// Returns false without changes for null or a different NameID.
    /// </summary>
    public bool Merge(ELVONEXShopItemState item)
    {
        if (item == null)
            return false;

        if (item.NameID != NameID)
            return false;

        AvailableQuantity = Mathf.Max(AvailableQuantity, item.AvailableQuantity);
        IsFreshDelivery = IsFreshDelivery || item.IsFreshDelivery;

        return true;
    }
}
