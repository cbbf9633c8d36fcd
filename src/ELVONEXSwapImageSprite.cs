/*
 * Replaces the sprite of the Image on the same object with a configured sprite, remembering the
 * previous one and optionally resizing to the new sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class ELVONEXSwapImageSprite : MonoBehaviour {
    Image        MyImage;

    [HideInInspector] public Sprite   OldSprite;
     public Sprite   NewSprite;

     public bool     UpdateNativeSize = true;

     void Awake() {
        MyImage = GetComponent<Image>();
        UpdateOldSprite();
    }

    public void UpdateOldSprite() {
        if (MyImage) {
            OldSprite = MyImage.sprite;
        }
    }

    public void SetNewSprite(Sprite newSprite) {
        NewSprite = newSprite;
    }

    public void SwapSprite() {
        if (MyImage) {
            // Skipping this when the Image already shows NewSprite keeps a repeated swap from
            // overwriting OldSprite.
            if (NewSprite != MyImage.sprite) {
                UpdateOldSprite();
            }

            MyImage.sprite = NewSprite;

            if (UpdateNativeSize && MyImage.sprite) {
                MyImage.SetNativeSize();
            }
        }
    }
}
