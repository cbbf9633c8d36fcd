/*
 * Drives the setup-phase clicks from the pad's A button at the pad controller's snapped cursor, in
 * the same begin, move and end order the mouse mode uses.
 */
using UnityEngine;

/// <summary>
/// Setup phase with a pad: A at the tile-snapping cursor clicks the map.
/// </summary>
public class ELVONEXInputModeSetupPhasePad : ELVONEXInputModeSetupPhase
{
	public ELVONEXInputModeSetupPhasePad(CYEINPUTMODE mode, ELVONEXInputController controller) : base(mode, controller)
	{ }

	public override void Update()
	{
		base.Update();

		// The cast is unchecked, so this mode must run under an ELVONEXPadController or it throws.
		// The cursor is moved before the click check, so it follows the stick even when clicks are
		// not allowed.
		ELVONEXPadController pad = (ELVONEXPadController)InputController;
		pad.UpdateVirtualCursorPosition();

		if(!CanClick() || !pad.PadCursor || !pad.PadCursor.GetActive())
		{
			return;
		}

		Vector3 cursorPos = pad.SnappedCursorPosition;
		if(pad.GetButtonDown(ELVONEXPadController.PAD_BUTTON.A))
		{
			ClickBegin(cursorPos);
		}
		else if(pad.GetButton(ELVONEXPadController.PAD_BUTTON.A))
		{
			ClickMove(cursorPos);
		}
		if(pad.GetButtonUp(ELVONEXPadController.PAD_BUTTON.A))
		{
			ClickEnd(cursorPos);
		}
	}
}
