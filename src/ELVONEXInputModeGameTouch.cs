/*
 * Passes every touch to the pointer handlers of ELVONEXInputModeGame, using the finger ID as the
 * pointer ID, so each finger can hold its own drag at the same time.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Touch play: each finger draws its own path from a squad; the path follows the finger's tiles.
/// </summary>
public class ELVONEXInputModeGameTouch : ELVONEXInputModeGame
{
	public ELVONEXInputModeGameTouch(CYEINPUTMODE mode, ELVONEXInputController controller) : base(mode, controller)
	{ }

	public override void Update()
	{
		base.Update();

		if(InputController.CurrentMode != this || !CanSendSquads())
		{
			return;
		}

		for(int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			Vector3 touchPos = touch.position;
			switch(touch.phase)
			{
				case TouchPhase.Began:
					// Touches that begin over UI start no drag, and their later events meet no
					// entry and are ignored.
					if(!(EventSystem.current && EventSystem.current.IsPointerOverGameObject(touch.fingerId)))
					{
						OnPointerDown(touch.fingerId, touchPos, true);
					}
					break;
				case TouchPhase.Moved:
				// Stationary counts as a move; OnPointerMove does nothing until the tile changes.
				case TouchPhase.Stationary:
					OnPointerMove(touch.fingerId, touchPos);
					break;
				case TouchPhase.Ended:
					OnPointerUp(touch.fingerId, touchPos);
					break;
				case TouchPhase.Canceled:
					// A cancelled touch drops its entry without sending.
					OnPointerCancel(touch.fingerId);
					break;
			}
		}
	}
}
