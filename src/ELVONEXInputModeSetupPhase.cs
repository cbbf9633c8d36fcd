using UnityEngine;

/// <summary>
/// Setup-phase input shared by the device modes: map clicks go to ELVONEXMainSetupPhaseController
/// while it is this player's turn; when the turn or the setup phase is over, the game mode takes over.
/// </summary>
public class ELVONEXInputModeSetupPhase : ELVONEXInputMode
{
	private bool IsClickDown = false;

	public ELVONEXInputModeSetupPhase(CYEINPUTMODE mode, ELVONEXInputController controller) : base(mode, controller)
	{ }

	protected ELVONEXMainSetupPhaseController SetupController { get { return ELVONEXMainSetupPhaseController.Get(); } }

	public override void Update()
	{
		base.Update();

		ELVONEXMainSetupPhaseController setup = SetupController;
		if(InputController.CurrentMode == this && (!setup || setup.IsGameStarted || setup.CurrentPlayer != InputController.Player))
		{
			InputController.EnterMode(CYEINPUTMODE.GAME);
		}
	}

	public override void OnExit()
	{
		IsClickDown = false;
		if(SetupController)
		{
			SetupController.ClearCurrentSelection();
		}
	}

	/// <summary>
	/// True while this mode may hand clicks to the setup controller.
	/// </summary>
	protected bool CanClick()
	{
		return InputController.CurrentMode == this && SetupController && !SetupController.IsGameStarted;
	}

	/// <summary>
	/// A pointer over the UI marks a hover, so the setup controller ignores the map click under it.
	/// </summary>
	protected void SetUIHover()
	{
		SetupController.IsCurrentlySomeHover = true;
	}

	protected void ClickBegin(Vector3 screenPos)
	{
		IsClickDown = true;
		SetupController.OnClickBegin(Camera.main.ScreenToWorldPoint(screenPos));
	}

	protected void ClickMove(Vector3 screenPos)
	{
		if(IsClickDown)
		{
			SetupController.OnClickMove(Camera.main.ScreenToWorldPoint(screenPos));
		}
	}

	protected void ClickEnd(Vector3 screenPos)
	{
		if(IsClickDown)
		{
			IsClickDown = false;
			SetupController.OnClickEnd(Camera.main.ScreenToWorldPoint(screenPos));
		}
	}
}
