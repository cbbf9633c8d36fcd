/// <summary>
/// The input modes of an ELVONEXInputController. The values index its InputModes array.
/// </summary>
public enum CYEINPUTMODE
{
	GAME = 0,
	SETUPPHASE = 1,
	ITEMS = 2,
	MAIN_MENU = 3,
	NONE = 4
}
