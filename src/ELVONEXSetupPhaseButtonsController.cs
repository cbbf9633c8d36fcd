/*
 * Controls one setup-phase slot button, which either follows a slot placed on the map
 * (ConnectedSetupSlotControllerFromMap) or belongs to an item in a player's inventory bar
 * (MyInventoryItemController). Start fills inventory-bar slots from the item's limits by briefly
 * making the slot the selected one in ELVONEXMainSetupPhaseController. OnUISlotClick lets the
 * current player select the slot and opens the choice box for a category that still has stock.
 * LateUpdate keeps the button placed over its map slot, frees empty map slots and turns gamepad
 * navigation on or off. SetVisibleChildrens shows or hides the category buttons under the slot.
 * Quantity, prefab, name and sprite changes are passed on to the map slot and to the inventory
 * item.
 */
using UnityEngine;

using System.Collections.Generic;

using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ELVONEXSetupPhaseButtonsController : MonoBehaviour {

    public ELVONEX_PLAYER Player = ELVONEX_PLAYER.NULL;

    bool IsVisible = false;

    int Quantity = 0;
    GameObject AssignedPrefab = null;
    /// <summary>
    /// Recomputed each LateUpdate; while true, the assigned prefab and item data are cleared.
    /// </summary>
    bool IsFree = true;

    private Button MyButton;

    [HideInInspector]    public ELVONEXMainSetupPhaseController.ELVONEXSetupPhaseItemData AssignedSetupPhaseItemData = null;
    [HideInInspector]    public ELVONEXSetupSlotController ConnectedSetupSlotControllerFromMap = null;
    [HideInInspector]    public ELVONEXInventoryItemController MyInventoryItemController = null;

    /// <summary>
    /// Written when a category is chosen in OnUISlotClick; the shown code never reads it back.
    /// </summary>
    string LastShownCategory = string.Empty;

    void Awake() {
        MyInventoryItemController = GetComponent<ELVONEXInventoryItemController>();
        MyButton = GetComponent<Button>();
        SetVisibleChildrens(false);
    }



    /// <summary>
    /// Runs only for inventory-bar slots while the setup panel is open. It clamps the item's counts
    /// in three steps. For example, with AvailableCount 5, MaxAvailableCount 2, a per-battle limit
    /// of 3 and a battle cap of 4, MaxAvailableCount is first raised to 3. The battle cap then
    /// leaves AvailableCount at 4 and MaxAvailableCount at 3. Finally the per-battle limit brings
    /// AvailableCount down to 3.
    /// </summary>
    void Start ( ) {
        if(MyInventoryItemController && MyInventoryItemController.MyItemsController) {
            Player = MyInventoryItemController.MyItemsController.OwnerPlayer;
        }



        if(ELVONEXMainSetupPhaseController.Get() && ELVONEXMainSetupPhaseController.Get().SetupPhasePanel.GetActive() && MyInventoryItemController) {
            
            SetName(MyInventoryItemController.GetItemName());
            AssignNewPrefab(MyInventoryItemController.ItemPrefab);

            //max count per battle
            if(MyInventoryItemController.ItemPrefab && MyInventoryItemController.ItemPrefab.GetComponent<ELVONEXItem>()) {
                MyInventoryItemController.MaxAvailableCount = Mathf.Max(MyInventoryItemController.MaxAvailableCount, MyInventoryItemController.ItemPrefab.GetComponent<ELVONEXItem>().MaxQuantityToUsePerBattle);
            }



            if (MyInventoryItemController.MyItemsController) {
                // Only the first battle entry with the same prefab applies; without one, the
                // battle caps are skipped.
                foreach (ELVONEXAvailableItemInfoData ItemInfo in MyInventoryItemController.MyItemsController.AvailableItemsInBattle) {
                    if(ItemInfo != null && ItemInfo.ItemPrefab == MyInventoryItemController.ItemPrefab) {
                        MyInventoryItemController.AvailableCount = Mathf.Min(MyInventoryItemController.AvailableCount, ItemInfo.MaxQuantity);
                        MyInventoryItemController.MaxAvailableCount = Mathf.Min(MyInventoryItemController.MaxAvailableCount, ItemInfo.MaxQuantity);
                        break;
                    }
                }
            }



            //count limit
            if(MyInventoryItemController.ItemPrefab && MyInventoryItemController.ItemPrefab.GetComponent<ELVONEXItem>()) {
                MyInventoryItemController.AvailableCount = Mathf.Min(MyInventoryItemController.AvailableCount, MyInventoryItemController.ItemPrefab.GetComponent<ELVONEXItem>().MaxQuantityToUsePerBattle);
            }



            int AssignedQuantity = MyInventoryItemController.AvailableCount;
            // The slot is made the selected one only for the SetupSelectedSlot call, which works
            // on the current selection. It is cleared straight afterwards so that no slot is left
            // selected at startup.
            SetQuantity(MyInventoryItemController.AvailableCount);
            ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot = this;
            AssignedQuantity = ELVONEXMainSetupPhaseController.Get().SetupSelectedSlot(MyInventoryItemController.ItemPrefab, 0, false);
            ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot = null;
        }

        SetVisibleChildrens(false);
    }



    public void OnReadyClick () {
        ELVONEXMainSetupPhaseController.Get().ReadyAndStart(true);
    }



    /// <summary>
    /// Clicks on another player's slot do nothing. Clicking the slot that is already selected
    /// always closes it. Otherwise the click toggles IsVisible, and a slot that opens becomes the
    /// selected slot.
    /// </summary>
    public void OnUISlotClick() {

        if(Player != ELVONEXMainSetupPhaseController.Get().CurrentPlayer) {
            return;
        }

        IsVisible = !IsVisible;
        bool IsSelectedSlotClicked = false;
        if(ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot == this) {
            IsSelectedSlotClicked = true;
            IsVisible = false;
        }

        // The click sound is skipped while the choice box is open.
        if(ELVONEXMainSetupPhaseController.Get().CanPlayButtonClickSound && !ELVONEXMainSetupPhaseController.Get().ChoiceBox.GetActive()) {
            ELVONEXSoundManager.Get().PlaySoundType("button_click");
        }
        ELVONEXMainSetupPhaseController.Get().ClearCurrentSelection();

        if(IsVisible && !IsSelectedSlotClicked) {
            
            ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot = this;

            // A slot that already holds a shop-linked item reopens its own category. An empty slot
            // tries buildings first, then squads, and takes the first one with any
            // AvailableQuantity above 0; if neither has any, no choice box opens.
            if(AssignedSetupPhaseItemData != null && AssignedSetupPhaseItemData.ShopItemLink != null) {
                ELVONEXMainSetupPhaseController.Get().ShowChoiceBox(ELVONEXMainSetupPhaseController.Get().GetCategoryByObject(GetAssignedPrefab()));
            } else {



                bool IsChoiceBoxShown = false;

                List<ELVONEXMainSetupPhaseController.ELVONEXSetupPhaseItemData> TempList = ELVONEXMainSetupPhaseController.Get().GetInventoryForCurrentPlayer().GetItemsByCategory("buildings_category");
                if(TempList!=null && TempList.Count>0) {
                    foreach (ELVONEXMainSetupPhaseController.ELVONEXSetupPhaseItemData ItemData in TempList) {
                        if(ItemData.AvailableQuantity>0) {
                            LastShownCategory = "buildings_category";
                            ELVONEXMainSetupPhaseController.Get().ShowChoiceBox(LastShownCategory);
                            IsChoiceBoxShown = true;
                            break;
                        }
                    }
                }

                if(!IsChoiceBoxShown) {
                    TempList = ELVONEXMainSetupPhaseController.Get().GetInventoryForCurrentPlayer().GetItemsByCategory("squads_category");
                    if(TempList!=null && TempList.Count > 0) {
                        foreach (ELVONEXMainSetupPhaseController.ELVONEXSetupPhaseItemData ItemData in TempList) {
                            if(ItemData.AvailableQuantity>0) {
                                LastShownCategory = "squads_category";
                                ELVONEXMainSetupPhaseController.Get().ShowChoiceBox("squads_category");
                                IsChoiceBoxShown = true;
                                break;
                            }
                        }
                    }
                }


            }
        }
    }



    /// <summary>
    /// Runs every frame. An open slot that has lost the selection hides its children and skips the
    /// rest of this frame. Because hiding resets IsVisible, the next frame runs the full update.
    /// </summary>
    void LateUpdate() {
        if(IsVisible && ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot != this) {
            SetVisibleChildrens(false);
            return ;
        }
        if(ConnectedSetupSlotControllerFromMap) {
            // The button follows its map slot on screen, keeping its own z.
            Vector3 pos = Camera.main.WorldToScreenPoint(ConnectedSetupSlotControllerFromMap.transform.position);
            pos.z = transform.position.z;
            transform.position = pos;
        }

        // Slots that belong to an inventory item are never freed, even at 0.
        IsFree = Quantity <= 0 && !MyInventoryItemController;
        if(IsFree) {
            AssignedPrefab = null;
            AssignedSetupPhaseItemData = null;
        }

        if(ConnectedSetupSlotControllerFromMap && EventSystem.current && EventSystem.current.currentSelectedGameObject == gameObject) {
            ConnectedSetupSlotControllerFromMap.isHover = true;
        }

        bool MayBeActive = true;

        // A map slot button may only be navigated while its map slot is active in the hierarchy.
        if(!MyInventoryItemController && MyButton) {
            MayBeActive = ConnectedSetupSlotControllerFromMap && ConnectedSetupSlotControllerFromMap.gameObject.activeInHierarchy;
        }

        if(MyButton) {
            // Navigation is turned off on non-interactable buttons and on map slot buttons while
            // the choice box is open, so directional input skips them.
            if(MyButton.interactable && MayBeActive && (!ConnectedSetupSlotControllerFromMap || !ELVONEXMainSetupPhaseController.Get().ChoiceBox.GetActive())) {
                Navigation TempNav = MyButton.navigation;
                TempNav.mode = Navigation.Mode.Automatic;
                MyButton.navigation = TempNav;
            } else {
                Navigation TempNav = MyButton.navigation;
                TempNav.mode = Navigation.Mode.None;
                MyButton.navigation = TempNav;
            }
        }
    }



    /// <summary>
    /// Shows or hides the category buttons under this slot and returns whether any were shown,
    /// which can only happen when value is true.
    /// </summary>
    bool SetVisibleChildrens(bool value) {
        IsVisible = value;

        bool CanBuildingsBeShown = false;
        bool CanSquadsBeShown = false;
        bool CanItemsBeShown = false;

        int MaxItemsNumber = 0;
        ELVONEXItemsController LinkedItemsController = ELVONEXIngameUI.Get().GetItemsControllerForPlayer(Player);
        if(LinkedItemsController) {
            MaxItemsNumber = LinkedItemsController.MaxItemsInBar;
        }



        if(ELVONEXMainSetupPhaseController.Get()) {
            ELVONEXMainSetupPhaseController.ELVONEXSetupPhaseInventory SetupPhaseInventory = ELVONEXMainSetupPhaseController.Get().GetInventoryForPlayer(Player);
            if(SetupPhaseInventory != null) {
                // The buildings and squads buttons show whenever the inventory returns a list,
                // even an empty one.
                CanBuildingsBeShown = SetupPhaseInventory.GetItemsByCategory("buildings_category")!=null;
                CanSquadsBeShown = SetupPhaseInventory.GetItemsByCategory("squads_category") != null;


                List<ELVONEXMainSetupPhaseController.ELVONEXSetupPhaseItemData> TempList = SetupPhaseInventory.GetItemsByCategory("items_category");
                // The items button shows only when more items have stock than the bar holds. With
                // MaxItemsInBar 4, five items with TotalAvailableQuantity above 0 show it, while
                // four hide it.
                if (TempList != null && TempList.Count > MaxItemsNumber) {
                    int AvailableItemsCount = 0;
                    foreach (ELVONEXMainSetupPhaseController.ELVONEXSetupPhaseItemData ItemData in TempList) {
                        if(ItemData != null && ItemData.TotalAvailableQuantity>0) {
                            AvailableItemsCount++;
                        }
                    }

                    if(AvailableItemsCount > MaxItemsNumber) {
                        CanItemsBeShown = true;
                    }
                }



            }
        }
        int VisibleUIObjectsCounter = 0;
        GameObject ObjectToSelect = null;


        Transform[] AllChildren = gameObject.GetComponentsInChildren<Transform>(true);
        foreach(Transform TransformCompo in AllChildren) {
            // Only direct children with ELVONEXSetupPhaseUISlot count. Their names pick the category
            // they hide with.
            if(TransformCompo != transform && TransformCompo.parent == transform && TransformCompo.GetComponent<ELVONEXSetupPhaseUISlot>()) {
                // A button whose category is not allowed is always deactivated, even when showing.
                if((!CanBuildingsBeShown && TransformCompo.name.Contains("Buildings")) || (!CanSquadsBeShown && TransformCompo.name.Contains("Squads")) || (!CanItemsBeShown && TransformCompo.name.Contains("Items"))) {
                    TransformCompo.gameObject.SetActive(false);
                    continue;
                }
                TransformCompo.gameObject.SetActive(value);
                if (value) {
                    // The first visible button gets the focus, and ObjectToSelect ends up as the
                    // last visible one.
                    if(!ObjectToSelect) {
                        Selectable TempSelectableComponent = TransformCompo.gameObject.GetComponent<Selectable>();
                        if(TempSelectableComponent) {
                            TempSelectableComponent.Select();
                        }
                    }
                    ObjectToSelect = TransformCompo.gameObject;
                    VisibleUIObjectsCounter++;
                }
            }
        }

        // When just one category button is visible, it is clicked at once so that its choice box
        // opens directly.
        if(VisibleUIObjectsCounter == 1) {
            ELVONEXSetupPhaseUISlot TempUISlot = ObjectToSelect.GetComponent<ELVONEXSetupPhaseUISlot>();
            if(TempUISlot) {
                TempUISlot.OnClick();
            }
        }

        if(ObjectToSelect) {
            return true;
        }
        return false;
    }



    /// <summary>
    /// An inventory item is set up again with the current Quantity only when the new prefab carries
    /// ELVONEXItem and differs from its current prefab.
    /// </summary>
    public void AssignNewPrefab(GameObject new_prefab) {
        AssignedPrefab = new_prefab;
        if(ConnectedSetupSlotControllerFromMap) {
            ConnectedSetupSlotControllerFromMap.AssignNewPrefab(new_prefab);
        }
        if(new_prefab && MyInventoryItemController && new_prefab.GetComponent<ELVONEXItem>() && new_prefab != MyInventoryItemController.ItemPrefab) {
            MyInventoryItemController.Ini(new_prefab, null, Quantity);
        }
    }



    public GameObject GetAssignedPrefab() {
        return AssignedPrefab;
    }



    /// <summary>
    /// Stores a copy clamped to 0..999, while the map slot and the inventory item get new_count as
    /// passed.
    /// </summary>
    public void SetQuantity(int new_count) {
        Quantity = Mathf.Clamp(new_count, 0, 999);
        if(ConnectedSetupSlotControllerFromMap) {
            ConnectedSetupSlotControllerFromMap.SetQuantity(new_count);
        }
        if(MyInventoryItemController) {
            MyInventoryItemController.SetCount(new_count);
        }
    }



    public int GetQuantity() {
        return Quantity;
    }



    /// <summary>
    /// Both of these only reach the map slot, so they do nothing on inventory-bar slots.
    /// </summary>
    public void SetName(string new_name) {
        if (ConnectedSetupSlotControllerFromMap) {
            ConnectedSetupSlotControllerFromMap.SetName(new_name);
        }
    }



    public void SetNewSprite(Sprite new_sprite) {

        if(ConnectedSetupSlotControllerFromMap) {
            ConnectedSetupSlotControllerFromMap.SetNewSprite(new_sprite);
        }
    }


}
