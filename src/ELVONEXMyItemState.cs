/*
 * Saved count of one owned item, with totals bought and beer spent; Merge combines two copies of
 * the same item by taking the larger of each number.
 */
using UnityEngine;

[System.Serializable]
public class ELVONEXMyItemState 
{
	public string NameID;
	
	public int Quantity = 0;
	public int TotallyBuyedQuantity = 0;
	public int TotallySpendBeer = 0;
	
	public ELVONEXMyItemState()
	{

	}
    /// <summary>
    /// Returns false without changes for null or a different NameID; otherwise, e.g., quantities 2
    /// and 5 merge to 5.
    /// </summary>
    public bool Merge(ELVONEXMyItemState item)
    {
        if (item == null)
            return false;

        if (item.NameID != NameID)
            return false;

        Quantity = Mathf.Max(Quantity, item.Quantity);
        TotallyBuyedQuantity = Mathf.Max(TotallyBuyedQuantity, item.TotallyBuyedQuantity);
        TotallySpendBeer = Mathf.Max(TotallySpendBeer, item.TotallySpendBeer);

        return true;
    }
}
