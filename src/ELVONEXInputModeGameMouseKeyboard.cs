using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Mouse play: drag from a squad with the left button, or click the squad and then its target.
/// </summary>
public class ELVONEXInputModeGameMouseKeyboard : ELVONEXInputModeGame
{
	public ELVONEXInputModeGameMouseKeyboard(CYEINPUTMODE mode, ELVONEXInputController controller) : base(mode, controller)
	{ }

	public override void Update()
	{
		base.Update();

		if(InputController.CurrentMode != this || !CanSendSquads())
		{
			return;
		}

		Vector3 mousePos = Input.mousePosition;
		if(Input.GetMouseButtonDown(0) && !(EventSystem.current && EventSystem.current.IsPointerOverGameObject()))
		{
			OnPointerDown(0, mousePos);
		}
		OnPointerMove(0, mousePos);
		if(Input.GetMouseButtonUp(0))
		{
			OnPointerUp(0, mousePos);
		}
	}
}
