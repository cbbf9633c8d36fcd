/*
 * Runs a category button under a setup slot; a click opens the choice box for ItemsCategoryToShow.
 * Each frame Update turns its navigation on only while it is interactable, so directional input
 * skips disabled buttons. It also shows green sprites while the main controller's
 * CurrentGoodsCategory equals ItemsCategoryToShow and yellow sprites otherwise, so the open
 * category stands out.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ELVONEXSetupPhaseUISlot : MonoBehaviour {

    public string ItemsCategoryToShow = string.Empty;
    private Button MyButton;

	void Awake () {
        MyButton = GetComponent<Button>();
    }
	
	public void OnClick () {
        ELVONEXMainSetupPhaseController.Get().ShowChoiceBox(ItemsCategoryToShow);
    }

    void Update() {
        if (MyButton) {
            if(MyButton.interactable) {
                Navigation TempNav = MyButton.navigation;
                TempNav.mode = Navigation.Mode.Automatic;

                MyButton.navigation = TempNav;
            } else {
                Navigation TempNav = MyButton.navigation;
                TempNav.mode = Navigation.Mode.None;
                MyButton.navigation = TempNav;
            }

            if(ELVONEXMainSetupPhaseController.Get().CurrentGoodsCategory == ItemsCategoryToShow) {
                    MyButton.image.sprite = ELVONEXMainConfig.Get().InputSettings.GreenButtonSpriteState.NormalSprite;
                    MyButton.spriteState = ELVONEXMainConfig.Get().InputSettings.GreenButtonSpriteState.Set;
            } else {
                MyButton.image.sprite = ELVONEXMainConfig.Get().InputSettings.YellowButtonSpriteState.NormalSprite;
                MyButton.spriteState = ELVONEXMainConfig.Get().InputSettings.YellowButtonSpriteState.Set;
            }
        }

    }
}
