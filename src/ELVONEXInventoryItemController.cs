/*
 * Drives one inventory button in an item bar. Awake finds the child texts and item image by name
 * and hides the slot circle. Ini binds a prefab, picking the sprite and name and setting placement
 * flags by which item controller component the prefab carries. Update runs every frame: it
 * recomputes whether the button is interactable and clickable, blinks the selected item, enables
 * the setup-phase helper only while the setup panel is shown, and colours the slot circle. OnClick
 * either forwards to the setup-phase helper or toggles this button as the items controller's
 * current selection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ELVONEXInventoryItemController:MonoBehaviour
{
  [HideInInspector]
  public bool OnlyOnMyTiles = false;
  [HideInInspector]
  public bool OnlyOnMyTilesOrSquad = false;
  [HideInInspector]
  public bool OnlyOnMySquad = false;
  [HideInInspector]
  public bool OnlyForBuildings = false;
  [HideInInspector]
  public string BuildingsType;
  [HideInInspector]
  public int AvailableCount = 0;
  [HideInInspector]
  public int MaxAvailableCount = 0;
  /// <summary>
  /// Set in Update and read by OnClick, so clickability reflects the last frame.
  /// </summary>
  private bool CanBeClicked = false;
  /// <summary>
  /// Kept in [0, 1). It gains 2 per second, so one full blink cycle lasts half a second.
  /// </summary>
  private float BlinkingSelectionTimer = 0;
  [HideInInspector]
  public GameObject ItemPrefab;
  private Button MyButton;
  [HideInInspector]
  public Image ItemImageElement;
  private Text ItemNameTextElement;
  private Text ItemCountTextElement;
  private Text ItemAllCountTextElement;
  public GameObject UISlotCircle;
  private Image UISlotCircleImage = null;
  public GameObject PadButtonImageContainer;
  public Image PadButtonImage;
  private bool IsHovered = false;
  private ELVONEXSetupPhaseButtonsController MySetupPhaseButtonsController = null;
  private ELVONEXGraphicIgnoreRaycast MyGraphicIgnoreRaycast = null;
  [HideInInspector]
  public ELVONEXItemsController MyItemsController = null;
  [HideInInspector]
  public bool CanBePlacedOnExist = true;
  [HideInInspector]
  public bool CanBePlacedOnTile = true;
  [HideInInspector]
  public bool CanBePlacedOnResources = true;
  [HideInInspector]
  public bool CanBePlacedOnBuilding = true;
  [HideInInspector]
  public bool CanBePlacedOnSquad = true;
  [HideInInspector]
  public bool CanBePlacedOnMySquad = true;
  [HideInInspector]
  public bool CanBePlacedOnLandmine = true;
  [HideInInspector]
  public bool CanBePlacedOnPortal = true;

  /// <summary>
  /// Set by SetVisibleCount to 1 when the shown count is above zero and to 0.5 when it is zero.
  /// Update applies it when the button is neither disabled nor selected.
  /// </summary>
  private float DefaultOpacity = 1.0F;

  /// <summary>
  /// Only the RGB of these colours is used; Update always draws the slot circle at alpha 0.5.
  /// </summary>
  public Color DefaultColor = new Color(1.0F, 0.75F, 0.2F, 1.0F);
  public Color HoverColor = new Color(0.8F, 1.0F, 1.0F, 1.0F);
  public Color SelectedColor = new Color(0.0F, 1.0F, 0.0F, 1.0F);

  void Awake()
  {
    // The search includes inactive children, and texts are matched by exact GameObject name. Any
    // text with another name is ignored.
    Text[] allTextComponents = GetComponentsInChildren<Text>(true);
    foreach(Text textI in allTextComponents)
    {
      if(textI.name.Equals("ItemName"))
        ItemNameTextElement = textI;
      else if(textI.name.Equals("ItemCount"))
        ItemCountTextElement = textI;
      else if(textI.name.Equals("ItemAllCount"))
        ItemAllCountTextElement = textI;
    }
    if(ItemCountTextElement)
      ItemCountTextElement.text = string.Empty;

    // UISlotCircle must be assigned in the inspector and needs a child named ItemImage.
    UISlotCircleImage = UISlotCircle.GetComponent<Image>();

    ItemImageElement = base.transform.Find("ItemImage").GetComponent<Image>();

    SetName(ItemNameTextElement.text);
    // Starts at zero, which also sets DefaultOpacity to 0.5 until Ini or SetCount gives a positive
    // count.
    SetCount(0);
    MyItemsController = null;

    MySetupPhaseButtonsController = GetComponent<ELVONEXSetupPhaseButtonsController>();

    // The circle starts hidden; Update shows it only while a setup slot is unavailable for this
    // player.
    if(UISlotCircle.GetActive())
      UISlotCircle.SetActive(false);

    if(PadButtonImageContainer && PadButtonImageContainer.GetActive())
      PadButtonImageContainer.SetActive(false);

    MyButton = GetComponent<Button>();
  }

  public void SetItemsController(ELVONEXItemsController newItemsController)
  {
    MyItemsController = newItemsController;
  }

  public bool IsSelected()
  {
    return MyItemsController.CurrentSelectedItem==this;
  }

  void Start()
  {
    if(MyItemsController)    {
      // Gamepad input objects under this button, inactive ones included, are restricted to the
      // owning player. This runs only if the controller was set before Start.
      ELVONEXGamePadInputUIObject[] foundAllObjects = GetComponentsInChildren<ELVONEXGamePadInputUIObject>(true);
      foreach(ELVONEXGamePadInputUIObject foundI in foundAllObjects)
      {
        foundI.OnlyForPlayer = MyItemsController.OwnerPlayer;
      }
    }
  }

	void Update()
	{
    // In local versus-human play, a player driven by ELVONEXPadController gets a raycast-ignore
    // component on this button, and it is removed for any other input controller. The check
    // compares exact types, so a subclass of the pad controller counts as other.
    if(ELVONEXGameStateController.LocalMultiplayerState == ELVONEXGameStateController.LocalMultiplayerStates.VersusHuman 
      && MyItemsController && ELVONEXWorldController.Get().GetHumanArmyController(MyItemsController.OwnerPlayer) && ELVONEXWorldController.Get().GetHumanArmyController(MyItemsController.OwnerPlayer).InputController) {
      if(ELVONEXWorldController.Get().GetHumanArmyController(MyItemsController.OwnerPlayer).InputController.GetType() == typeof(ELVONEXPadController)) {
        if(!MyGraphicIgnoreRaycast) {
          MyGraphicIgnoreRaycast = this.gameObject.AddComponent<ELVONEXGraphicIgnoreRaycast>();
        }
      }
      else {
        if(MyGraphicIgnoreRaycast) {
          DestroyImmediate(MyGraphicIgnoreRaycast);
          MyGraphicIgnoreRaycast = null;
        }
      }
    }

    if(MyButton)    {
      // Interactable when items remain or the setup panel is open. For example, a count of 0 with
      // the panel closed is off, and a count of 0 with the panel open is on. While the panel is
      // open, the other player's bar is always turned off.
      bool NewInteractable = (AvailableCount>0) || (ELVONEXMainSetupPhaseController.Get() && ELVONEXMainSetupPhaseController.Get().SetupPhasePanel.GetActive());
      if(ELVONEXMainSetupPhaseController.Get() && ELVONEXMainSetupPhaseController.Get().SetupPhasePanel.GetActive() && MyItemsController && ELVONEXMainSetupPhaseController.Get().CurrentPlayer!=MyItemsController.OwnerPlayer)
        NewInteractable = false;
      
      if(MyButton.interactable!=NewInteractable)
        MyButton.interactable = NewInteractable;
    }

    // Example: at timer 0, the cosine is 1, so BlinkingSelection is 1 and opacity is 1. At timer
    // 0.5, the cosine is -1, so BlinkingSelection is 0 and opacity is 0.5. Selected items
    // therefore pulse between 0.5 and 1, while disabled buttons stay at 0.5.
    BlinkingSelectionTimer+=Time.deltaTime*2.0F;
    if(BlinkingSelectionTimer>1.0F)
      BlinkingSelectionTimer-=1.0F;

    if(MyButton && !MyButton.interactable)
      SetOpacity(0.5F);
    else      {
      if(IsSelected())        {
        float BlinkingSelection = 0.5F + 0.5F * Mathf.Cos(BlinkingSelectionTimer * 2.0F * Mathf.PI);
        SetOpacity( (BlinkingSelection * 0.5F + 0.5F) );
      }
      else
        SetOpacity(DefaultOpacity);
    }
    // Clicks count only while time is running and no victory-screen countdown is in progress. That
    // means the countdown is either at or below zero or has reached TimeToShowVictoryScreen.
    CanBeClicked = Time.timeScale > 0.0F && (!ELVONEXIngameUI.Get() || ELVONEXIngameUI.Get().CurrentTimeToShowVictoryScreen<=0.0F || ELVONEXIngameUI.Get().CurrentTimeToShowVictoryScreen>=ELVONEXIngameUI.Get().TimeToShowVictoryScreen);
    // A button with a positive count that is not parented directly to an items controller cannot
    // be clicked.
    if(transform.parent.gameObject.GetComponent<ELVONEXItemsController>()==null && AvailableCount>0)
      CanBeClicked = false;

    // The setup helper stays enabled only while the setup panel is active, and is turned off
    // otherwise.
    if(MySetupPhaseButtonsController)    {
      if(!ELVONEXMainSetupPhaseController.Get() || !ELVONEXMainSetupPhaseController.Get().SetupPhasePanel.GetActive())      {
        if(MySetupPhaseButtonsController.enabled)
          MySetupPhaseButtonsController.enabled = false;
      }
      else if(ELVONEXMainSetupPhaseController.Get() && ELVONEXMainSetupPhaseController.Get().SetupPhasePanel.GetActive() && !MySetupPhaseButtonsController.enabled)
        MySetupPhaseButtonsController.enabled = true;
    }

    bool IsSetupSelected = false;
    if(MyItemsController)    {
      // A slot counts as available when there is no setup controller, when it is the other
      // player's setup turn, or once the game has started.
      bool IsSetupSlotAvailable = ((ELVONEXMainSetupPhaseController.Get()==null || ELVONEXMainSetupPhaseController.Get().CurrentPlayer!=MyItemsController.OwnerPlayer) || ELVONEXMainSetupPhaseController.Get().IsGameStarted);

      if(!IsSetupSlotAvailable && ELVONEXMainSetupPhaseController.Get() && !ELVONEXMainSetupPhaseController.Get().IsGameStarted)      {
        // During this player's setup turn, the slot is still available while the player's setup
        // total is at or below that bar's MaxItemsInBar.
        if(ELVONEXMainSetupPhaseController.Get().CurrentPlayer==ELVONEX_PLAYER.PLAYER1 && ELVONEXMainSetupPhaseController.Get().TotalItemsCountForPlayer1<=ELVONEXIngameUI.Get().ItemsControllerForPlayer1.MaxItemsInBar)
          IsSetupSlotAvailable = true;
        else if(ELVONEXMainSetupPhaseController.Get().CurrentPlayer==ELVONEX_PLAYER.PLAYER2 && ELVONEXMainSetupPhaseController.Get().TotalItemsCountForPlayer2<=ELVONEXIngameUI.Get().ItemsControllerForPlayer2.MaxItemsInBar)
          IsSetupSlotAvailable = true;
      }

      if(IsSetupSlotAvailable)      {
        if(UISlotCircle && UISlotCircle.GetActive())
          UISlotCircle.SetActive(false);
      }
      else if(!IsSetupSlotAvailable)      {
        if(UISlotCircle && !UISlotCircle.GetActive())
          UISlotCircle.SetActive(true);

        // Setup highlighting applies only when the selected setup box holds a ELVONEXItem and matches
        // this button's assigned setup data.
        if(ELVONEXMainSetupPhaseController.Get().CurrentSelectedItemBox!=null  && ELVONEXMainSetupPhaseController.Get().CurrentSelectedItemBox.MySetupPrefab.GetComponent<ELVONEXItem>()!=null  && MySetupPhaseButtonsController!=null && MySetupPhaseButtonsController.AssignedSetupPhaseItemData!=null && MySetupPhaseButtonsController.AssignedSetupPhaseItemData.MySetupController && MySetupPhaseButtonsController.AssignedSetupPhaseItemData.MySetupController.gameObject==ELVONEXMainSetupPhaseController.Get().CurrentSelectedItemBox.gameObject)
          IsSetupSelected = true;
        else
          IsSetupSelected = false;
      }

      // This runs after the interactable rule above and overrides it: before the game starts, an
      // available slot is switched off.
      if(MyButton && ELVONEXMainSetupPhaseController.Get() && !ELVONEXMainSetupPhaseController.Get().IsGameStarted && IsSetupSlotAvailable && MyButton.interactable)
        MyButton.interactable = false;
    }

    // Priority is setup-selected, then focused or hovered, then default. Because && binds tighter
    // than ||, IsHovered alone is enough even when there is no EventSystem.
    float CircleOpacity = 0.5F;
    if(IsSetupSelected)
      UISlotCircleImage.color = new Color(SelectedColor.r, SelectedColor.g, SelectedColor.b, CircleOpacity);
    else if(EventSystem.current && EventSystem.current.currentSelectedGameObject == MyButton.gameObject || IsHovered)
      UISlotCircleImage.color = new Color(HoverColor.r, HoverColor.g, HoverColor.b, CircleOpacity);
    else
      UISlotCircleImage.color = new Color(DefaultColor.r, DefaultColor.g, DefaultColor.b, CircleOpacity);
	}

  public void OnPointerEnter()
  {
    IsHovered = true;
  }

  public void OnPointerExit()
  {
    IsHovered = false;
  }

  public void OnClick()
  {
    // While the setup panel is open, clicks go only to the setup helper. The button click sound is
    // suppressed during OnUISlotClick and then turned back on.
    if(ELVONEXMainSetupPhaseController.Get() && ELVONEXMainSetupPhaseController.Get().SetupPhasePanel.GetActive())    {
      if(MySetupPhaseButtonsController)      {
        ELVONEXMainSetupPhaseController.Get().CanPlayButtonClickSound = false;
        MySetupPhaseButtonsController.OnUISlotClick();
        ELVONEXMainSetupPhaseController.Get().CanPlayButtonClickSound = true;
      }
    }
    else if(MyItemsController)    {
      // Clicking an empty or unclickable button clears any current selection and leaves input
      // mode.
      if(!CanBeClicked || AvailableCount<=0)      {
        if(MyItemsController.CurrentSelectedItem!=null)        {
          MyItemsController.CurrentSelectedItem = null;
          MyItemsController.DisableInputMode();
        }

        return;
      }
    
      // When switching from another button, both buttons' shown counts are reset to their real
      // AvailableCount.
      if(MyItemsController.CurrentSelectedItem!=null && MyItemsController.CurrentSelectedItem!=this)      {
        SetVisibleCount(AvailableCount);
        MyItemsController.CurrentSelectedItem.SetVisibleCount(MyItemsController.CurrentSelectedItem.AvailableCount);
      }
    
      // Clicking the selected button again deselects it. Clicking any other button selects it and
      // enters input mode.
      if(MyItemsController.CurrentSelectedItem==this)      {
        MyItemsController.CurrentSelectedItem = null;
        SetVisibleCount(AvailableCount);
        MyItemsController.DisableInputMode();
      }
      else      {
        MyItemsController.CurrentSelectedItem = this;
        MyItemsController.EnableInputMode();
      }
    }
  }

  public void Ini(GameObject newItemPrefab, Sprite newItemSprite, int new_count)
  {
    // Flags are reset first so that restrictions from a previously bound prefab do not carry over.
    ResetIniData();
    if(newItemPrefab!=null)    {
      ItemPrefab = newItemPrefab;
      // An explicit sprite wins; otherwise the ELVONEXItem's ItemSprite is used. If there is
      // neither, the sprite is left unchanged.
      if(newItemSprite!=null)
        SetItemSprite(newItemSprite);
      else if(newItemPrefab.GetComponent<ELVONEXItem>()!=null)
        SetItemSprite(newItemPrefab.GetComponent<ELVONEXItem>().ItemSprite);
      
      SetName(newItemPrefab.name);

      // Only the first matching controller type in this order applies, so a prefab with several of
      // them gets only the first one's rules.
      if(ItemPrefab.GetComponent<ELVONEXBoozeItemController>()!=null)      {
        OnlyOnMySquad = true;
        CanBePlacedOnExist = false;
      }
      else if(ItemPrefab.GetComponent<ELVONEXTentItemController>()!=null)      {
        CanBePlacedOnResources = false;
        OnlyForBuildings = false;
        CanBePlacedOnBuilding = false;
        CanBePlacedOnTile = true;
        OnlyOnMyTiles = true;
        CanBePlacedOnExist = false;
      }

      else if(ItemPrefab.GetComponent<ELVONEXDummyItemController>()!=null)      {
        ELVONEXDummyItemController dummyItemComp = ItemPrefab.GetComponent<ELVONEXDummyItemController>();

        OnlyForBuildings = false;
        CanBePlacedOnBuilding = true;
        CanBePlacedOnTile = true;
        // This stays false if the dummy component were missing, although the branch is entered
        // only when it exists.
        CanBePlacedOnSquad = dummyItemComp ? dummyItemComp.CanBePlacedOnSquads : false;
        CanBePlacedOnMySquad = false;
        OnlyOnMyTiles = false;
        CanBePlacedOnExist = false;
      }
      else if(ItemPrefab.GetComponent<ELVONEXSmokescreenItemController>()!=null)      {
        CanBePlacedOnExist = false;
        OnlyOnMyTiles = true;
        OnlyOnMyTilesOrSquad = true;
      }
      else if(ItemPrefab.GetComponent<ELVONEXLandmineItemController>()!=null)      {
        CanBePlacedOnExist = false;
        OnlyOnMyTiles = true;
        CanBePlacedOnPortal = false;
      }
      else if(ItemPrefab.GetComponent<ELVONEXPortalItemController>()!=null)      {
        CanBePlacedOnExist = false;
        CanBePlacedOnBuilding = false;
        CanBePlacedOnLandmine = false;
      }
    }

    // The count is applied even when the prefab is null, so a cleared slot still shows its number.
    SetCount(new_count);
  }

  public void SetName(string new_name)
  {
    if(ItemNameTextElement)
      ItemNameTextElement.text = new_name;
  }

  public void SetCount(int new_count)
  {
    // Clamped to 0..999, so 1200 becomes 999 and -3 becomes 0. The shown count and DefaultOpacity
    // follow the clamped value.
    AvailableCount = Mathf.Clamp(new_count, 0, 999);
    SetVisibleCount(AvailableCount);
  }

  void SetOpacity(float value)
  {
    if(ItemCountTextElement)
      ItemCountTextElement.color = new Color(1.0F, 1.0F, 1.0F, value);

    if(ItemImageElement)
      ItemImageElement.color = new Color(1.0F, 1.0F, 1.0F, value);
  }

  /// <summary>
  /// Changes only the displayed number and default opacity, never AvailableCount, so callers can
  /// show a preview value and restore it later.
  /// </summary>
  public void SetVisibleCount(int new_vis_count)
  {
    new_vis_count = Mathf.Clamp(new_vis_count, 0, 999);
    if(new_vis_count>0)    {
      if(ItemCountTextElement)
        ItemCountTextElement.text = new_vis_count.ToString();

      DefaultOpacity = 1.0F;
    }
    else    {
      if(ItemCountTextElement)
        ItemCountTextElement.text = "0";

      DefaultOpacity = 0.5F;
    }
  }

  public void SetVisibleAllCount(int new_vis_all_count)
  {
    new_vis_all_count = Mathf.Clamp(new_vis_all_count, 0, 999);
    // The text is written only while its object is active and enabled, so a hidden label keeps its
    // old value.
    if(ItemAllCountTextElement && ItemAllCountTextElement.isActiveAndEnabled)      
      ItemAllCountTextElement.text = "Have  " + new_vis_all_count.ToString();

  }

  /// <summary>
  /// Returns the ELVONEXItem NameID, or an empty string when no prefab is bound or it has no
  /// ELVONEXItem.
  /// </summary>
  public string GetItemType()
  {
    if(ItemPrefab)    {
      ELVONEXItem itemComp = ItemPrefab.GetComponent<ELVONEXItem>();
      if(itemComp)
        return itemComp.NameID;
    }

    return string.Empty;
  }

  public string GetItemName()
  {
    if(!ItemNameTextElement)
      return string.Empty;

    return ItemNameTextElement.text;
  }

  public void SetItemSprite(Sprite sprite)
  {
    if(ItemImageElement)    {
      ItemImageElement.sprite = sprite;
      // SetNativeSize resizes the image to the sprite's pixel size. A null sprite hides the image
      // object instead.
      ItemImageElement.SetNativeSize();
    }
    ItemImageElement.gameObject.SetActive(sprite!=null);
  }

  public Sprite GetItemSprite()
  {
    if(ItemImageElement)
      return ItemImageElement.sprite;

    return null;
  }

  public Sprite GetItemBigSprite()
  {
    if(ItemPrefab)    {
      ELVONEXItem itemComp = ItemPrefab.GetComponent<ELVONEXItem>();
      if(itemComp)
        return itemComp.ItemBigSprite;
    }
    return null;
  }

  /// <summary>
  /// Restores the same defaults as the field initializers, and also clears BuildingsType to null.
  /// </summary>
  private void ResetIniData()
  {
    CanBePlacedOnExist = true;
    CanBePlacedOnTile = true;
    OnlyOnMyTiles = false;
    OnlyOnMyTilesOrSquad = false;
    CanBePlacedOnResources = true;
    CanBePlacedOnBuilding = true;
    CanBePlacedOnSquad = true;
    CanBePlacedOnMySquad = true;
    CanBePlacedOnLandmine = true;
    CanBePlacedOnPortal = true;
    OnlyOnMySquad = false;
    OnlyForBuildings = false;
    BuildingsType = null;
  }
}
