/*
 * Saved progress of one campaign: unlock and finish flags, respect points, beer, shown markers,
 * visited battles, shop stock, owned items and the last world map position. Reset clears progress
 * and then reapplies the campaign's starting beer from the campaign description with the same
 * name. Merge joins another saved copy of the same campaign into this one, combining flags with
 * OR, numbers by maximum and lists by NameID, and hands each matched entry to that entry's own
 * Merge.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ELVONEXCampaignState 
{
	public string NameID;

	public bool IsUnlocked = false;
	public bool IsJustUnlocked = false;


	public bool IsFinished = false;
	public bool IsJustFinished = false;

	public int RespectPoints = 0;
	public int LastRespectPoints = 0;

	public int BeerCount = 0;
	public int LastBeerCount = 0;

	public bool IsCurrentStoryBattle = false;
    public string CurrentBattleNameID = string.Empty;

    public List<string> ShownStuff = new List<string>();

	public List<ELVONEXBattleState> VisitedBattles = new List<ELVONEXBattleState>();
    public List<ELVONEXShopItemState> ShopItems = new List<ELVONEXShopItemState>();
    public List<ELVONEXMyItemState> MyItems = new List<ELVONEXMyItemState>();

    /// <summary>
    /// A z of 666 marks the position as not yet known; Reset writes this marker and Merge checks
    /// for it.
    /// </summary>
    public Vector3 LastWorldMapPlayerPos = new Vector3(0f, 0f, 666f);

	public ELVONEXCampaignState()
	{
	
	}

	/// <summary>
	/// Resets progress but keeps NameID, IsUnlocked and IsJustUnlocked. Needs
	/// ELVONEXGameStateController to be present.
	/// </summary>
	public void Reset()
	{
		IsFinished = false;
		IsJustFinished = false;

		RespectPoints = 0;
		LastRespectPoints = 0;
		BeerCount = 0;
		LastBeerCount = 0;

		CurrentBattleNameID = string.Empty;

		IsCurrentStoryBattle = false;

		ShownStuff.Clear();

		VisitedBattles.Clear();
		ShopItems.Clear();
        MyItems.Clear();
        

        // Looks up the description whose object name equals NameID; GiveFreeBeerOnStart runs after
        // the counters and lists are cleared, so it works on an emptied state. If no description
        // matches, no beer is given.
        foreach (ELVONEXCampaignDescription tempCampDesc in ELVONEXGameStateController.Get().CampaignsList.Campaigns)
        {
            if (tempCampDesc.name == this.NameID)
            {
                ELVONEXCampaignDescription.GiveFreeBeerOnStart(tempCampDesc, this);
                break;
            }
        }


        LastWorldMapPlayerPos = new Vector3(0f, 0f, 666f);
	}

    /// <summary>
    /// Returns false without changes for null or a different NameID; otherwise returns false if any
    /// nested battle, shop item or owned item merge fails, though the rest of the merge still
    /// completes. Last counts, CurrentBattleNameID and IsCurrentStoryBattle keep this copy's
    /// values.
    /// </summary>
    public bool Merge(ELVONEXCampaignState state)
    {
        if (state == null)
            return false;

        bool isValid = true;

        if (this.NameID != state.NameID)
            return false;

        // Flags only ever switch on, so a just-unlocked or just-finished mark from either copy
        // survives.
        IsUnlocked = IsUnlocked || state.IsUnlocked;
        IsJustUnlocked = IsJustUnlocked || state.IsJustUnlocked;
        IsFinished = IsFinished || state.IsFinished;
        IsJustFinished = IsJustFinished || state.IsJustFinished;

        /// If we have old value i wanna keep it...
        RespectPoints = Mathf.Max(RespectPoints, state.RespectPoints);
        
        /// If we have old value i wanna keep it...
        BeerCount = Mathf.Max(BeerCount, state.BeerCount);

        // The other copy's position is taken when this one is unknown: z is 666, or x and y are
        // both zero. E.g. (0,0,5) and (2,0,666) both count as unknown.
        if (LastWorldMapPlayerPos.z == 666f || 
            (LastWorldMapPlayerPos.x == 0f && LastWorldMapPlayerPos.y == 0f))
        {
            /// If we do not know...
            LastWorldMapPlayerPos = state.LastWorldMapPlayerPos;
        }

        if(ShownStuff == null)
            ShownStuff = new List<string>();

        if (state.ShownStuff != null)
        {
            // ShownStuff acts as a set of strings: an entry is added only when missing.
            foreach (string cantShow in state.ShownStuff)
            {
                if (ShownStuff.Contains(cantShow) == false)
                    ShownStuff.Add(cantShow);
            }
        }

        if (VisitedBattles == null)
            VisitedBattles = new List<ELVONEXBattleState>();

        if (state.VisitedBattles != null)
        {
            foreach (ELVONEXBattleState battle in state.VisitedBattles)
            {
                bool found = false;
                foreach (ELVONEXBattleState myBat in VisitedBattles)
                {
                    // The empty-name check is on this list's battle, so an incoming battle never
                    // merges into an unnamed one; unmatched battles are added as the same objects,
                    // not copies.
                    if (myBat.NameID.Length > 0 && myBat.NameID == battle.NameID)
                    {
                        if (myBat.Merge(battle) == false)
                            isValid = false;
                        found = true;
                        break;
                    }
                }
                if (found == false)
                    VisitedBattles.Add(battle);
            }
        }

        if (ShopItems == null)
            ShopItems = new List<ELVONEXShopItemState>();

        if (state.ShopItems != null)
        {
            foreach (ELVONEXShopItemState item in state.ShopItems)
            {
                bool found = false;
                foreach (ELVONEXShopItemState myItem in ShopItems)
                {
                    // For shop and owned items the empty-name check is on the incoming item
                    // instead, so an incoming item without a NameID is always appended.
                    if (item.NameID.Length > 0 && item.NameID == myItem.NameID)
                    {
                        if (myItem.Merge(item) == false)
                            isValid = false;
                        found = true;
                        break;
                    }
                }
                if (found == false)
                    ShopItems.Add(item);
            }
        }


        if (MyItems == null)
            MyItems = new List<ELVONEXMyItemState>();

        if (state.MyItems != null)
        {
            foreach (ELVONEXMyItemState item in state.MyItems)
            {
                bool found = false;
                foreach (ELVONEXMyItemState myItem in MyItems)
                {
                    if (item.NameID.Length > 0 && item.NameID == myItem.NameID)
                    {
                        if (myItem.Merge(item) == false)
                            isValid = false;
                        found = true;
                        break;
                    }
                }
                if (found == false)
                    MyItems.Add(item);
            }
        }

        return isValid;

    }
}
