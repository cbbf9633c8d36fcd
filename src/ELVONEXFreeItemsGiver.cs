/*
 * Gives one player a configured set of free items once, when Start runs, and then removes its own
 * GameObject. Awake picks that player's items controller from the in-game UI. Start can first
 * discard the giver based on the world's battle state. It then chooses the regular or free-account
 * list, drops items not allowed in the current match, and sends ELVONEXItem prefabs to the battle
 * bar and all other prefabs to the setup-phase lists. Optionally it pins an exclamation mark to
 * the first matching inventory button. The running count of setup items added can be read through
 * GetAddedSetupSlotItemsCount until the object is destroyed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class ELVONEXFreeItemsGiver:MonoBehaviour
{
  /// <summary>
  /// Start is public and can also be called by hand; this flag makes every call after the first
  /// return at once, even if the first call gave nothing.
  /// </summary>
  private bool WasStart = false;
  /// <summary>
  /// Sum of the values returned by AddItemsToListsByCategory for every setup-phase item given.
  /// </summary>
  private int AddedSetupSlotItemsCount = 0;
  private ELVONEXItemsController MyItemsController = null;
  public ELVONEX_PLAYER ForPlayer;
  public bool OnlyIfBattleWasWon = false;
  public bool OnlyIfBattleIsStillNotWon = false;
  public UnityEngine.Vector3 ExclamationMarkOffset = Vector3.zero;
  public bool FillToThisQuantities = false;
  public GameObject PrefabExclamationMarkToAssign;
  [HideInInspector]public GameObject ExclamationMarkToAssign;
  private bool WasInstantiatedExclamationMark = false;
  public List<GameObject> HideObjectsWhenExclamationMarkGone = new List<GameObject>();

  public List<ELVONEXFreeItemInfoData> FreeItemsToGive = new List<ELVONEXFreeItemInfoData>();
  public bool UseAboveItemsOnFreeAccount = true;
  public List<ELVONEXFreeItemInfoData> FreeItemsToGiveOnFreeAccount = new List<ELVONEXFreeItemInfoData>();

  void Awake()
  {
    if(ELVONEXIngameUI.Get())      {
      if(ForPlayer == ELVONEX_PLAYER.PLAYER1)
        MyItemsController = ELVONEXIngameUI.Get().ItemsControllerForPlayer1;
      else
        MyItemsController = ELVONEXIngameUI.Get().ItemsControllerForPlayer2;
    }
  }

	public void Start()
	{
    if(WasStart)
      return;
    WasStart = true;

    if(ELVONEXGameStateController.ShowOtherLogs)
      Debug.LogError("ELVONEXFreeItemsGiver Start()" + this.name);

    if(OnlyIfBattleWasWon || OnlyIfBattleIsStillNotWon)      {
      bool DestroyFreeItemsGiver = true;

      // The giver survives under OnlyIfBattleWasWon only when a battle state exists, its NameID is
      // not empty and WasWon is set.
      if(OnlyIfBattleWasWon && ELVONEXWorldController.Get().BattleState!=null && ELVONEXWorldController.Get().BattleState.NameID.Length>0 && ELVONEXWorldController.Get().BattleState.WasWon)
        DestroyFreeItemsGiver = false;

      else if(OnlyIfBattleIsStillNotWon)        {
        // The giver survives under OnlyIfBattleIsStillNotWon when there is no battle state, its
        // NameID is empty, or the battle is neither won nor just won.
        if(ELVONEXWorldController.Get().BattleState==null || ELVONEXWorldController.Get().BattleState.NameID.Length<=0 || (!ELVONEXWorldController.Get().BattleState.WasWon && !ELVONEXWorldController.Get().BattleState.IsJustWon))
          DestroyFreeItemsGiver = false;
      }

      // Both lists are emptied before Destroy, so a later call on this instance has nothing to
      // hand out.
      if(DestroyFreeItemsGiver)        {
        FreeItemsToGiveOnFreeAccount.Clear();
        FreeItemsToGive.Clear();
        Destroy(this.gameObject);
        return;
      }
    }

    // If the world controller or items controller is missing, nothing is given and the object is
    // not destroyed. Because WasStart is already set, a later Start call will not try again.
    if(ELVONEXWorldController.Get() && MyItemsController)    {
      // This holds a reference to the configured list itself, so the filtering below removes
      // entries from the serialized list.
      List<ELVONEXFreeItemInfoData> FreeItemsSelected = FreeItemsToGive;
      if(UseAboveItemsOnFreeAccount==false && ELVONEXGameStateController.Get() && ELVONEXGameStateController.Get().IsFreeAccount())
        FreeItemsSelected = FreeItemsToGiveOnFreeAccount;

      if(ELVONEXNetController.Get() && ELVONEXNetArmyController.Get())      {
        List<string> AllowedItemNames = ELVONEXMainConfig.Get().GetAllowedItemsForCurrentMatch();
        if(FreeItemsSelected.Count>0)        {
          // The loop runs backwards so that RemoveAt does not shift the entries that are still to
          // be checked.
          for(int ItemsI=FreeItemsSelected.Count-1; ItemsI>=0; --ItemsI)
          {
            if(FreeItemsSelected[ItemsI].ItemPrefab)            {
              ELVONEXItem foundItem = FreeItemsSelected[ItemsI].ItemPrefab.GetComponent<ELVONEXItem>();
              if(foundItem && !AllowedItemNames.Contains(foundItem.NameID))
                FreeItemsSelected.RemoveAt(ItemsI);
            }
          }
        }
      }

      if(FreeItemsSelected.Count>0)      {
        List<ELVONEXFreeItemInfoData> InGameFreeItems = new List<ELVONEXFreeItemInfoData>();
        List<ELVONEXFreeItemInfoData> ForSetupFreeItems = new List<ELVONEXFreeItemInfoData>();
        foreach(ELVONEXFreeItemInfoData itemPrefabI in FreeItemsSelected)
        {
          if(itemPrefabI!=null && itemPrefabI.ItemPrefab!=null)          {
            // Prefabs with a ELVONEXItem go straight to the battle bar; anything else goes to the
            // setup phase lists.
            if(itemPrefabI.ItemPrefab.GetComponent<ELVONEXItem>()!=null) //Note: Only Items are fully supported
              InGameFreeItems.Add(itemPrefabI);
            else
              ForSetupFreeItems.Add(itemPrefabI);
          }
        }

        if(ForSetupFreeItems.Count>0)        {
          foreach(ELVONEXFreeItemInfoData itemPrefabI in ForSetupFreeItems)
          {
            string ItemNameID = ELVONEXShopController.Get().GetItemNameIDByPrefab(itemPrefabI.ItemPrefab);
            // A prefab the shop cannot resolve returns an empty NameID and is skipped.
            if(ItemNameID!=string.Empty)
              AddedSetupSlotItemsCount+=ELVONEXMainSetupPhaseController.Get().AddItemsToListsByCategory(ForPlayer, ItemNameID, itemPrefabI.QuantityToAdd, false);
          }
        }

        if(InGameFreeItems.Count>0)
          MyItemsController.AddNewFreeItemsDuringBattle(ForPlayer, InGameFreeItems, FillToThisQuantities);
      }

      // The marker is instantiated at most once per giver, and only when none was assigned
      // beforehand.
      if(!WasInstantiatedExclamationMark && PrefabExclamationMarkToAssign && !ExclamationMarkToAssign)      {
        ExclamationMarkToAssign = Instantiate(PrefabExclamationMarkToAssign);
        if(ExclamationMarkToAssign)        {
          Image foundImage = ExclamationMarkToAssign.GetComponent<Image>();
          if(foundImage) {
            if(ELVONEXIngameUI.Get()) {
              // This is a temporary parent under whichever UI canvas exists. If a matching button
              // is found below, the marker is moved under that button.
              ExclamationMarkToAssign.transform.parent = ELVONEXIngameUI.Get().transform;
            }
            else if (ELVONEXStoryMapUI.Get()) {
              ExclamationMarkToAssign.transform.parent = ELVONEXStoryMapUI.Get().transform;
            }
          }
        }

        WasInstantiatedExclamationMark = true;
      }

      if(ExclamationMarkToAssign)      {
        bool FoundAddedInventoryItem = false;
        foreach(ELVONEXFreeItemInfoData itemPrefabI in FreeItemsSelected)
        {
          // Only the first selected item with a positive quantity and a matching button gets the
          // marker. The inner break and the outer break stop both loops.
          if(itemPrefabI!=null && itemPrefabI.ItemPrefab && itemPrefabI.QuantityToAdd>0)          {
            foreach(GameObject itemUIObjI in MyItemsController.ItemsButtons)
            {
              ELVONEXInventoryItemController otherItemComp = itemUIObjI.GetComponent<ELVONEXInventoryItemController>();
              if(otherItemComp && otherItemComp.ItemPrefab && otherItemComp.ItemPrefab==itemPrefabI.ItemPrefab)              {
                ExclamationMarkToAssign.SetActive(true);
                ExclamationMarkToAssign.transform.parent = otherItemComp.transform;
                // The marker's anchored position uses only the X and Y of ExclamationMarkOffset; Z
                // is ignored.
                ExclamationMarkToAssign.GetComponent<RectTransform>().anchoredPosition = new Vector2(ExclamationMarkOffset.x, ExclamationMarkOffset.y);
                ExclamationMarkToAssign.transform.localScale = itemUIObjI.transform.localScale;

                ELVONEXSetObjectVisible setObjectVisible = ExclamationMarkToAssign.AddComponent<ELVONEXSetObjectVisible>();
                setObjectVisible.ObjectToControll = ExclamationMarkToAssign;

                setObjectVisible.OtherObject = itemUIObjI;
                setObjectVisible.DestroyIfObjectToControllMissing = true;
                setObjectVisible.DestroyIfOtherObjectInvisible = true;
                setObjectVisible.DestroyIfOtherObjectMissing = true;

                // This passes a list reference, not a copy, so later edits to
                // HideObjectsWhenExclamationMarkGone are visible to the component.
                setObjectVisible.ObjectsToHideOnDisable = HideObjectsWhenExclamationMarkGone;

                // FindChild looks up the child by name. The hide-image link is set only when the
                // button has a child named UISlotCircle.
                Transform transSlotCircle = otherItemComp.transform.FindChild("UISlotCircle");
                if(transSlotCircle)
                  setObjectVisible.HideImageWhenObjectIsActive = transSlotCircle.gameObject;

                FoundAddedInventoryItem = true;
          
                break;
              }
            }
          }

          if(FoundAddedInventoryItem)
            break;
        }
      }

      // Reached only after a successful give. Clearing the lists and destroying the object makes
      // the grant one-shot.
      FreeItemsToGiveOnFreeAccount.Clear();
      FreeItemsToGive.Clear();
      Destroy(this.gameObject);
    }
	}

  /// <summary>
  /// Returns the total added by Start. It stays zero if Start exited early or gave no setup items.
  /// </summary>
  public int GetAddedSetupSlotItemsCount()
  {
    return AddedSetupSlotItemsCount;
  }
}
