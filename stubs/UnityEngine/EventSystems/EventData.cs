// Stands in for UnityEngine.EventSystems event data and handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public enum MoveDirection
	{
		Left,
		Up,
		Right,
		Down,
		None
	}

	public abstract class AbstractEventData
	{
		public bool used { get; private set; }
		public virtual void Use() { used = true; }
		public virtual void Reset() { used = false; }
	}

	public class BaseEventData : AbstractEventData
	{
		readonly EventSystem system;

		public BaseEventData(EventSystem eventSystem) { system = eventSystem; }

		public GameObject selectedObject
		{
			// With no event system, this getter gives null and the setter does nothing; Unity's
			// BaseEventData throws a NullReferenceException in both cases.
			get { return system != null ? system.currentSelectedGameObject : null; }
			set { if (system != null) system.SetSelectedGameObject(value, this); }
		}
	}

	public class AxisEventData : BaseEventData
	{
		public Vector2 moveVector;
		public MoveDirection moveDir;

		public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left,
			Right,
			Middle
		}

		public InputButton button;
		public int pointerId = -1;
		public Vector2 position;
		public Vector2 delta;
		public Vector2 pressPosition;
		public Vector2 scrollDelta;
		public int clickCount;
		public float clickTime;
		public bool eligibleForClick;
		public bool dragging;
		public GameObject pointerEnter;
		public GameObject pointerPress;
		public GameObject pointerDrag;
		public List<GameObject> hovered = new List<GameObject>();

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
	public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
}
