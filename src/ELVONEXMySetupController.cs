/*
 * Drives one item box in the setup-phase choice list: it shows a name and a count and, when
 * clicked, hands its prefab to the slot that ELVONEXMainSetupPhaseController has selected. Awake
 * binds the box's child widgets and resets it through Ini. OnClick gives any quantity held by the
 * selected slot back to its item data, makes this box the current one and asks the main controller
 * how many remain. LateUpdate then restyles the box each frame from whether it is current and
 * interactable. SetName and SetCount are the two ways its text changes; SetCount also reports the
 * number to the main controller.
 */
using UnityEngine;

using UnityEngine.UI;

public class ELVONEXMySetupController : MonoBehaviour {


    [HideInInspector]	public GameObject MySetupPrefab;
    [HideInInspector]	public Image SetupImage;
    private Selectable MySelectable;

    public int AvailableCount = 0;
    private string MyName;
    private Text MySetupNameTextElement;
    private Text MySetupCountTextElement;
    private Text MySetupAmountTextElement;

    private bool CanBeClicked = false;



    void Awake () {

        // The search includes inactive children, and the last child named "Amount" wins.
        Text[] TempTexts = gameObject.GetComponentsInChildren<Text>(true);
        foreach (Text txt in TempTexts) {
            if (txt.name.Equals("Amount")) {
                MySetupAmountTextElement = txt;
            }
        }
        // The amount label starts empty; the Ini call below then writes "0" into it.
        if(MySetupAmountTextElement) {
            MySetupAmountTextElement.text = string.Empty;
        }
        
        // Unlike the text search, this one skips inactive children and stops at the first child
        // named "Image".
        Image[] pictures = GetComponentsInChildren<Image>();
        foreach(Image pic in pictures) {
            if(pic.name == "Image") {
                SetupImage = pic;
                break;
            }
        }
        
        MySelectable = gameObject.GetComponent<Selectable>();


        // Runs before this box can be current, so SetName only stores the name and binds no label.
        Ini(this.name, 0);
    }



    /// <summary>
    /// A click on a different box gives the slot's stock back before switching. If the slot holds
    /// another prefab, its quantity returns to its item data's AvailableQuantity, the slot drops to
    /// 0 and the previously current box shows the new total. For example, a slot holding 3 of an
    /// item with 2 left makes that box show 5. A slot with no item data only marks the slot for the
    /// larger request below.
    /// </summary>
    public void OnClick ( ) {
    
        bool ShouldRefreshSlotInfo = false;
        if(ELVONEXMainSetupPhaseController.Get() && ELVONEXMainSetupPhaseController.Get().CurrentSelectedItemBox != this) {
            if(ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot && ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot.AssignedSetupPhaseItemData == null) {
                ShouldRefreshSlotInfo = true;
            }
            if(ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot && ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot.AssignedSetupPhaseItemData!=null && ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot.GetAssignedPrefab() != MySetupPrefab) {
                ShouldRefreshSlotInfo = true;
                ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot.AssignedSetupPhaseItemData.AvailableQuantity += ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot.GetQuantity();
                ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot.SetQuantity(0);
                if(ELVONEXMainSetupPhaseController.Get().CurrentSelectedItemBox) {
                    ELVONEXMainSetupPhaseController.Get().CurrentSelectedItemBox.SetCount(ELVONEXMainSetupPhaseController.Get().CurrentSelectedSlot.AssignedSetupPhaseItemData.AvailableQuantity);
                }
            }
            ELVONEXMainSetupPhaseController.Get().CurrentSelectedItemBox = this;
            ELVONEXMainSetupPhaseController.Get().CB_InfoBar.SetActive(true);
        }

        // Must follow the switch above: only the current box binds the shared name label.
        SetName(MyName);
            
        int RemainingCount = 0;
        if(ShouldRefreshSlotInfo) {
            RemainingCount = ELVONEXMainSetupPhaseController.Get().SetupSelectedSlot(MySetupPrefab, 999999, false);
        } else {
            RemainingCount = ELVONEXMainSetupPhaseController.Get().SetupSelectedSlot(MySetupPrefab, 0, false);
        }
        // A negative result from SetupSelectedSlot means no new count, so the box re-shows its own
        // AvailableCount, which also reports it to the main controller again.
        if(RemainingCount >= 0) {
            SetCount(RemainingCount);
        } else {
            SetCount(AvailableCount);            
        }
    }



    private void OnDestroy ( ) {
    }



    public void Ini( string new_name, int new_count ) {
        SetName(new_name);
        SetCount(new_count);
    }



    /// <summary>
    /// Restyles the box every frame, so styling applied elsewhere does not last. The current box
    /// takes its pressed color for normal and highlight and the green sprites. Other boxes copy
    /// their colors from CB_ItemBoxPrefab's Selectable and take the yellow sprites; without that
    /// component their colors and sprite stay as they are.
    /// </summary>
    private void LateUpdate ( ) {

        if(MySelectable && ELVONEXMainSetupPhaseController.Get()) {

            ColorBlock ResultColors = MySelectable.colors;

            if(ELVONEXMainSetupPhaseController.Get().CurrentSelectedItemBox && ELVONEXMainSetupPhaseController.Get().CurrentSelectedItemBox == this) {
                ResultColors.normalColor = ResultColors.pressedColor;
                ResultColors.highlightedColor = ResultColors.pressedColor;
            
                MySelectable.image.sprite = ELVONEXMainConfig.Get().InputSettings.GreenButtonSpriteState.NormalSprite;
                MySelectable.spriteState = ELVONEXMainConfig.Get().InputSettings.GreenButtonSpriteState.Set;
            }
            else if(ELVONEXMainSetupPhaseController.Get().CB_ItemBoxPrefab) {
                Selectable ItemBoxSelectableComponent = ELVONEXMainSetupPhaseController.Get().CB_ItemBoxPrefab.GetComponent<Selectable>();
                if(ItemBoxSelectableComponent) {
                    ResultColors.normalColor = ItemBoxSelectableComponent.colors.normalColor;
                    ResultColors.highlightedColor = ItemBoxSelectableComponent.colors.highlightedColor;
                
                MySelectable.image.sprite = ELVONEXMainConfig.Get().InputSettings.YellowButtonSpriteState.NormalSprite;
                MySelectable.spriteState = ELVONEXMainConfig.Get().InputSettings.YellowButtonSpriteState.Set;
                }
            }
            MySelectable.colors = ResultColors;



            // Non-interactable boxes fade their picture and count to one third opacity.
            float MyComponentAlpha = MySelectable.interactable ? 1f : 0.333f;
            if(SetupImage) {
                Color TempColor = SetupImage.color;
                TempColor.a = MyComponentAlpha;
                SetupImage.color = TempColor;
            }
            if(MySetupAmountTextElement) {
                Color TempColor = MySetupAmountTextElement.color;
                TempColor.a = MyComponentAlpha;
                MySetupAmountTextElement.color = TempColor;
            }
        }
    }



    /// <summary>
    /// Only the current box writes to the shared IB_ChoosenName label; any other box just keeps the
    /// name until it is clicked.
    /// </summary>
    public void SetName ( string new_name ) {
        MyName = new_name;
        if(ELVONEXMainSetupPhaseController.Get() && ELVONEXMainSetupPhaseController.Get().CurrentSelectedItemBox == this) {
            MySetupNameTextElement = ELVONEXMainSetupPhaseController.Get().IB_ChoosenName;
        } else {
            MySetupNameTextElement = null;
        }
        if(MySetupNameTextElement) {
            MySetupNameTextElement.text = new_name;
        }
    }



    /// <summary>
    /// Stores the count in the 0..999 range, for example 1500 becomes 999 and -3 becomes 0.
    /// </summary>
    public void SetCount ( int new_count ) {
        AvailableCount = Mathf.Clamp(new_count, 0, 999);
        SetVisibleCount(AvailableCount);
    }



    /// <summary>
    /// Clamps on its own as well, because callers can skip SetCount. The count goes to
    /// UpdateChoosenNumber whether or not this box is the current one.
    /// </summary>
    public void SetVisibleCount ( int new_vis_count ) {
        new_vis_count = Mathf.Clamp(new_vis_count, 0, 999);
        string count_str = "0";
        if(new_vis_count > 0) {
            count_str = new_vis_count.ToString();
        }
        if(MySetupAmountTextElement) {
            MySetupAmountTextElement.text = count_str;
        }
        if(ELVONEXMainSetupPhaseController.Get()) {
            ELVONEXMainSetupPhaseController.Get().UpdateChoosenNumber(new_vis_count);
        }
    }


}
