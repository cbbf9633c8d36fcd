using UnityEngine;

/// <summary>
/// A side played by a person. It uses the input controller set in the scene, or creates one: in
/// local versus play from the player's control setup, else a pad when the platform needs one,
/// touch on mobile, mouse and keyboard elsewhere. The controller follows the army's player.
/// </summary>
public class ELVONEXHumanArmyController : ELVONEXArmyController
{
	public ELVONEXInputController InputController;

	void Start()
	{
		base.Start();
		if (!InputController)
		{
			ELVONEXGameStateController.ControlSetup setup = null;
			if (ELVONEXGameStateController.LocalMultiplayerState == ELVONEXGameStateController.LocalMultiplayerStates.VersusHuman && ELVONEXGameStateController.Get())
				setup = Player == ELVONEX_PLAYER.PLAYER2 ? ELVONEXGameStateController.Get().GeneriaControlSetup : ELVONEXGameStateController.Get().BarbariansControlSetup;

			if ((setup != null && setup._ControlType == ELVONEXGameStateController.ControlSetup.ControlType.Gamepad) || (setup == null && ELVONEXGameStateController.HaveToDetectGamepad()))
			{
				ELVONEXPadController pad = gameObject.AddComponent<ELVONEXPadController>();
				pad.SetPadID(setup != null ? setup._InputID : Mathf.Max(ELVONEXGameStateController.Get().LastFirstGamePadID, 0));
				InputController = pad;
			}
			else if ((setup != null && setup._ControlType == ELVONEXGameStateController.ControlSetup.ControlType.Touch) || (setup == null && Application.isMobilePlatform))
			{
				InputController = gameObject.AddComponent<ELVONEXTouchInputController>();
			}
			else
			{
				InputController = gameObject.AddComponent<ELVONEXMouseKeyboardInputController>();
			}
		}
		InputController.Player = Player;
	}

	public override void ChangePlayer(ELVONEX_PLAYER player)
	{
		base.ChangePlayer(player);
		if (InputController)
			InputController.Player = player;
	}
}
