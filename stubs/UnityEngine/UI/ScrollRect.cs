// Stands in for UnityEngine.UI.ScrollRect and Mask: they keep their values; nothing scrolls or clips.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		public enum MovementType
		{
			Unrestricted,
			Elastic,
			Clamped
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public MovementType movementType = MovementType.Elastic;
		public float elasticity = 0.1f;
		public bool inertia = true;
		public float decelerationRate = 0.135f;
		public float scrollSensitivity = 1f;
		public Scrollbar horizontalScrollbar;
		public Scrollbar verticalScrollbar;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		public Vector2 velocity;
		Vector2 position = new Vector2(0f, 1f);

		/// <summary>
		/// Unity computes this from the content and viewport bounds and moves the content when it
		/// is set. Here the value is only stored, and reads (0, 1) until set.
		/// </summary>
		public Vector2 normalizedPosition
		{
			get { return position; }
			set
			{
				if (position == value)
					return;
				position = value;
				if (horizontalScrollbar != null)
					horizontalScrollbar.value = value.x;
				if (verticalScrollbar != null)
					verticalScrollbar.value = value.y;
				onValueChanged.Invoke(value);
			}
		}

		public float horizontalNormalizedPosition { get { return position.x; } set { normalizedPosition = new Vector2(value, position.y); } }
		public float verticalNormalizedPosition { get { return position.y; } set { normalizedPosition = new Vector2(position.x, value); } }

		public void StopMovement() { velocity = Vector2.zero; }
	}

	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic = true;
	}
}
