/// <summary>
/// Main-menu input with a pad: Back walks back through the menu panels like Escape; stick and A
/// navigation runs in ELVONEXPadController.
/// </summary>
public class ELVONEXInputModeMainManuPad : ELVONEXInputModeMainManu
{
	public ELVONEXInputModeMainManuPad(CYEINPUTMODE mode, ELVONEXInputController controller) : base(mode, controller)
	{ }
}
