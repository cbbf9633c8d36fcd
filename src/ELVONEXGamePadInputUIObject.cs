using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A gamepad button glyph: its graphics show only while OnlyForPlayer plays with a gamepad, or,
/// for no particular player, while any gamepad is in use.
/// </summary>
public class ELVONEXGamePadInputUIObject : MonoBehaviour
{
	public ELVONEX_PLAYER OnlyForPlayer = ELVONEX_PLAYER.NONE;

	private bool IsShown = true;

	void Update()
	{
		bool show = IsGamePadInUse();
		if (show == IsShown)
			return;

		IsShown = show;
		foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
			graphic.enabled = show;
	}

	private bool IsGamePadInUse()
	{
		if ((OnlyForPlayer == ELVONEX_PLAYER.PLAYER1 || OnlyForPlayer == ELVONEX_PLAYER.PLAYER2) && ELVONEXWorldController.Get())
		{
			ELVONEXHumanArmyController army = ELVONEXWorldController.Get().GetHumanArmyController(OnlyForPlayer);
			return army && army.InputController != null && army.InputController.GetType() == typeof(ELVONEXPadController);
		}
		return ELVONEXPadController.IsSomeGamePad();
	}
}
