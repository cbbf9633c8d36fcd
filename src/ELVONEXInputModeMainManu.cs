/// <summary>
/// Main-menu input: Escape walks back through the menu panels (ELVONEXInputMode.Update).
/// </summary>
public class ELVONEXInputModeMainManu : ELVONEXInputMode
{
	public ELVONEXInputModeMainManu(CYEINPUTMODE mode, ELVONEXInputController controller) : base(mode, controller)
	{ }
}
