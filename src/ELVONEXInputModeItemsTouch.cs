using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Item placement by touch: a tap on the map places the selected item.
/// </summary>
public class ELVONEXInputModeItemsTouch : ELVONEXInputModeItemsMouseKeyboard
{
	public ELVONEXInputModeItemsTouch(CYEINPUTMODE mode, ELVONEXInputController controller) : base(mode, controller)
	{ }

	protected override void UpdatePlacement()
	{
		for(int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if(touch.phase == TouchPhase.Began && !(EventSystem.current && EventSystem.current.IsPointerOverGameObject(touch.fingerId)))
			{
				TryPlaceSelectedItem(touch.position);
				return;
			}
		}
	}
}
