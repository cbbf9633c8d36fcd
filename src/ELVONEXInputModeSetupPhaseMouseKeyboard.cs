/*
 * Each frame, after the base class has had its chance to leave the mode, sends the left mouse
 * button to the shared setup-phase click steps at the mouse position.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ELVONEXInputModeSetupPhaseMouseKeyboard : ELVONEXInputModeSetupPhase
{
	public ELVONEXInputModeSetupPhaseMouseKeyboard(CYEINPUTMODE mode, ELVONEXInputController controller) : base(mode, controller)
	{ }

	public override void Update()
	{
		base.Update();

		if(!CanClick())
		{
			return;
		}

		Vector3 mousePos = Input.mousePosition;
		if(EventSystem.current && EventSystem.current.IsPointerOverGameObject())
		{
			SetUIHover();
		}
		if(Input.GetMouseButtonDown(0))
		{
			ClickBegin(mousePos);
		}
		else if(Input.GetMouseButton(0))
		{
			ClickMove(mousePos);
		}
		// This is checked apart from the press, so a press and release in the same frame still
		// begin and end the click.
		if(Input.GetMouseButtonUp(0))
		{
			ClickEnd(mousePos);
		}
	}
}
