// Stands in for UnityEngine.UI.Slider and Scrollbar: values clamped to their range, onValueChanged on change.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Slider : Selectable
	{
		public enum Direction
		{
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom
		}

		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		/// <summary>
		/// fillRect and handleRect are never resized or moved, and there is no pointer press or
		/// drag handling, both of which Unity has. The value changes only through code or OnMove.
		/// </summary>
		public RectTransform fillRect;
		public RectTransform handleRect;
		public Direction direction;
		public SliderEvent onValueChanged = new SliderEvent();
		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] bool m_WholeNumbers;
		[SerializeField] float m_Value;

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
		public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }
		public float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value); } }

		public float normalizedValue
		{
			get { return m_MaxValue == m_MinValue ? 0f : Mathf.Clamp01((value - m_MinValue) / (m_MaxValue - m_MinValue)); }
			set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
		}

		void Set(float input)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_WholeNumbers)
				v = Mathf.Round(v);
			if (m_Value == v)
				return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}

		bool Horizontal { get { return direction == Direction.LeftToRight || direction == Direction.RightToLeft; } }
		bool Reversed { get { return direction == Direction.RightToLeft || direction == Direction.TopToBottom; } }
		bool Auto(bool horizontal) { return navigation.mode == Navigation.Mode.Automatic && Horizontal == horizontal; }

		public override Selectable FindSelectableOnLeft() { return Auto(true) ? null : base.FindSelectableOnLeft(); }
		public override Selectable FindSelectableOnRight() { return Auto(true) ? null : base.FindSelectableOnRight(); }
		public override Selectable FindSelectableOnUp() { return Auto(false) ? null : base.FindSelectableOnUp(); }
		public override Selectable FindSelectableOnDown() { return Auto(false) ? null : base.FindSelectableOnDown(); }

		public override void OnMove(AxisEventData eventData)
		{
			MoveDirection d = eventData.moveDir;
			bool along = Horizontal ? d == MoveDirection.Left || d == MoveDirection.Right : d == MoveDirection.Up || d == MoveDirection.Down;
			Selectable next = d == MoveDirection.Left ? FindSelectableOnLeft() : d == MoveDirection.Right ? FindSelectableOnRight() : d == MoveDirection.Up ? FindSelectableOnUp() : FindSelectableOnDown();
			if (!IsActive() || !IsInteractable() || !along || next != null)
			{
				base.OnMove(eventData);
				return;
			}
			float step = m_WholeNumbers ? 1f : (m_MaxValue - m_MinValue) * 0.1f;
			value += (d == MoveDirection.Right || d == MoveDirection.Up) != Reversed ? step : -step;
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		/// <summary>
		/// Unlike Unity's Scrollbar, this one has no direction, never moves handleRect and does not
		/// step its value on move input.
		/// </summary>
		public RectTransform handleRect;
		public int numberOfSteps;
		public ScrollEvent onValueChanged = new ScrollEvent();
		[SerializeField] float m_Value;
		[SerializeField] float m_Size = 0.2f;

		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }

		public float value
		{
			get { return numberOfSteps > 1 ? Mathf.Round(m_Value * (numberOfSteps - 1)) / (numberOfSteps - 1) : m_Value; }
			set
			{
				float v = Mathf.Clamp01(value);
				if (m_Value == v)
					return;
				m_Value = v;
				onValueChanged.Invoke(this.value);
			}
		}
	}
}
