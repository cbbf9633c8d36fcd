/*
 * When enabled, switches on the story map UI's epilogue screen if it exists and is hidden, then
 * immediately deactivates this object.
 */
using UnityEngine;

public class ELVONEXShowEpilogueScreen : MonoBehaviour
{
    public ELVONEXShowEpilogueScreen()
    {
    }

    private void OnEnable()
    {
        if (ELVONEXStoryMapUI.Get() && ELVONEXStoryMapUI.Get().EpilogueScreen && !ELVONEXStoryMapUI.Get().EpilogueScreen.GetActive())
            ELVONEXStoryMapUI.Get().EpilogueScreen.SetActive(true);
        this.gameObject.SetActive(false);
    }
}
