using UnityEngine;

/// <summary>
/// Touch variant of the input controller; it swaps in touch-specific modes for game, setup phase
/// and items.
/// </summary>
public class ELVONEXTouchInputController : ELVONEXInputController
{
	public ELVONEXTouchInputController()
	{ }


	private void Start()
	{
		base.Start();

		// This is somewhat a hack, so touch controls work how we want it, otherwise we would get mouse 
		// down left and right after touch inputs.
		Input.simulateMouseWithTouches = false;
	}

	/// <summary>
	/// Each mode is stored at the slot given by its enum value, so every CYEINPUTMODE the
	/// controller looks up must be filled here.
	/// </summary>
	protected override void CreateInputModes()
	{
		InputModes[(int)CYEINPUTMODE.GAME] = new ELVONEXInputModeGameTouch(CYEINPUTMODE.GAME, this);
		InputModes[(int)CYEINPUTMODE.SETUPPHASE] = new ELVONEXInputModeSetupPhaseTouch(CYEINPUTMODE.SETUPPHASE, this);
		InputModes[(int)CYEINPUTMODE.ITEMS] = new ELVONEXInputModeItemsTouch(CYEINPUTMODE.ITEMS, this);
		InputModes[(int)CYEINPUTMODE.MAIN_MENU] = new ELVONEXInputModeMainManu(CYEINPUTMODE.MAIN_MENU, this);
		InputModes[(int)CYEINPUTMODE.NONE] = new ELVONEXInputMode(CYEINPUTMODE.NONE, this);
	}
}
