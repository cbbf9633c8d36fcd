/*
 * Turns the first touch's phase into setup-phase clicks: Began starts one, Moved or Stationary
 * drags it, and Ended or Canceled finishes it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Setup phase by touch: the first finger clicks the map.
/// </summary>
public class ELVONEXInputModeSetupPhaseTouch : ELVONEXInputModeSetupPhase
{
	public ELVONEXInputModeSetupPhaseTouch(CYEINPUTMODE mode, ELVONEXInputController controller) : base(mode, controller)
	{ }

	public override void Update()
	{
		base.Update();

		if(!CanClick() || Input.touchCount <= 0)
		{
			return;
		}

		Touch touch = Input.GetTouch(0);
		Vector3 touchPos = touch.position;
		// The finger id is passed so that the UI check is made for this touch and not for the
		// mouse.
		if(EventSystem.current && EventSystem.current.IsPointerOverGameObject(touch.fingerId))
		{
			SetUIHover();
		}
		if(touch.phase == TouchPhase.Began)
		{
			ClickBegin(touchPos);
		}
		else if(touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
		{
			ClickMove(touchPos);
		}
		else
		{
			ClickEnd(touchPos);
		}
	}
}
