using UnityEngine;

/// <summary>
/// Pad play: the tile-snapping cursor follows the stick, and A works as the mouse button does.
/// </summary>
public class ELVONEXInputModeGamePad : ELVONEXInputModeGame
{
	public ELVONEXInputModeGamePad(CYEINPUTMODE mode, ELVONEXInputController controller) : base(mode, controller)
	{ }

	public override void Update()
	{
		base.Update();

		ELVONEXPadController pad = (ELVONEXPadController)InputController;
		pad.UpdateVirtualCursorPosition();

		if(pad.CurrentMode != this || !CanSendSquads() || !pad.PadCursor || !pad.PadCursor.GetActive())
		{
			return;
		}

		Vector3 cursorPos = pad.SnappedCursorPosition;
		if(pad.GetButtonDown(ELVONEXPadController.PAD_BUTTON.A))
		{
			OnPointerDown(0, cursorPos);
		}
		OnPointerMove(0, cursorPos);
		if(pad.GetButtonUp(ELVONEXPadController.PAD_BUTTON.A))
		{
			OnPointerUp(0, cursorPos);
		}
	}
}
