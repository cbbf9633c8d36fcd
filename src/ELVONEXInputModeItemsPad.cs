using UnityEngine;

/// <summary>
/// Item placement with a pad: A places the selected item at the tile-snapping cursor.
/// </summary>
public class ELVONEXInputModeItemsPad : ELVONEXInputModeItemsMouseKeyboard
{
	public ELVONEXInputModeItemsPad(CYEINPUTMODE mode, ELVONEXInputController controller) : base(mode, controller)
	{ }

	protected override void UpdatePlacement()
	{
		ELVONEXPadController pad = (ELVONEXPadController)InputController;
		pad.UpdateVirtualCursorPosition();

		if(pad.PadCursor && pad.PadCursor.GetActive() && pad.GetButtonDown(ELVONEXPadController.PAD_BUTTON.A))
		{
			TryPlaceSelectedItem(pad.SnappedCursorPosition);
		}
	}
}
