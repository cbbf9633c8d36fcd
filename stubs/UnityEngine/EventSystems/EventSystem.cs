// Stands in for UnityEngine.EventSystems.EventSystem (with the keyboard part of StandaloneInputModule built in: arrow keys
// or the Horizontal/Vertical axes send move events, Submit/Cancel send submit/cancel to the selection) and UIBehaviour.
// IsPointerOverGameObject asks the GraphicRaycasters. Mouse and touches send no pointer events: a host clicks a UI object by
// executing the pointer events on it (see ExecuteEvents).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();

		public GameObject firstSelectedGameObject;
		public bool sendNavigationEvents = true;
		public int pixelDragThreshold = 10;
		GameObject selected;
		Vector2 lastAxis;

		static EventSystem() { EngineHost.Resetting += systems.Clear; }

		public static EventSystem current
		{
			get
			{
				systems.RemoveAll(s => s == null);
				return systems.Count > 0 ? systems[0] : null;
			}
			set
			{
				// Any value is put first here, even one that is disabled or null; Unity logs an
				// error for an event system it does not know and keeps the order.
				systems.Remove(value);
				systems.Insert(0, value);
			}
		}

		public GameObject currentSelectedGameObject { get { return selected; } }

		[Obsolete("lastSelectedGameObject is no longer supported")]
		public GameObject lastSelectedGameObject { get { return null; } }

		public bool alreadySelecting { get; private set; }

		void OnEnable() { systems.Add(this); }
		void OnDisable() { systems.Remove(this); }

		void Start()
		{
			if (selected == null)
				SetSelectedGameObject(firstSelectedGameObject);
		}

		public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

		public void SetSelectedGameObject(GameObject go, BaseEventData pointer)
		{
			if (alreadySelecting)
			{
				Debug.LogError("Attempting to select " + go + " while already selecting an object.");
				return;
			}
			alreadySelecting = true;
			if (go != selected)
			{
				ExecuteEvents.Execute(selected, pointer, ExecuteEvents.deselectHandler);
				selected = go;
				ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
			}
			alreadySelecting = false;
		}

		public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }

		public bool IsPointerOverGameObject(int pointerId)
		{
			Vector2 pos = Input.mousePosition;
			if (pointerId >= 0)
			{
				Touch[] touches = Array.FindAll(Input.touches, t => t.fingerId == pointerId);
				if (touches.Length == 0)
					return false;
				pos = touches[0].position;
			}
			foreach (UI.GraphicRaycaster r in FindObjectsOfType<UI.GraphicRaycaster>())
				if (r.isActiveAndEnabled && r.Raycast(pos) != null)
					return true;
			return false;
		}

		void Update()
		{
			Vector2 axis = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
			// A held direction gives one move only, on the key press or when the axis first
			// reaches 0.5; Unity's StandaloneInputModule repeats moves while the input stays held.
			float x = Step(KeyCode.RightArrow, KeyCode.LeftArrow, axis.x, lastAxis.x), y = Step(KeyCode.UpArrow, KeyCode.DownArrow, axis.y, lastAxis.y);
			lastAxis = new Vector2(Mathf.Abs(axis.x) >= 0.5f ? 1f : 0f, Mathf.Abs(axis.y) >= 0.5f ? 1f : 0f);
			if (current != this || !sendNavigationEvents || selected == null)
				return;
			if (x != 0f || y != 0f)
			{
				AxisEventData e = new AxisEventData(this);
				e.moveVector = new Vector2(x, y);
				e.moveDir = Mathf.Abs(x) > Mathf.Abs(y) ? (x > 0f ? MoveDirection.Right : MoveDirection.Left) : (y > 0f ? MoveDirection.Up : MoveDirection.Down);
				ExecuteEvents.Execute(selected, e, ExecuteEvents.moveHandler);
			}
			BaseEventData b = new BaseEventData(this);
			if (Input.GetButtonDown("Submit"))
				ExecuteEvents.Execute(selected, b, ExecuteEvents.submitHandler);
			if (Input.GetButtonDown("Cancel"))
				ExecuteEvents.Execute(selected, b, ExecuteEvents.cancelHandler);
		}

		static float Step(KeyCode plus, KeyCode minus, float v, float wasHeld)
		{
			if (Input.GetKeyDown(plus))
				return 1f;
			if (Input.GetKeyDown(minus))
				return -1f;
			return wasHeld == 0f && Mathf.Abs(v) >= 0.5f ? Mathf.Sign(v) : 0f;
		}
	}
}
