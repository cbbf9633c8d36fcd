// Stands in for UnityEngine.UI.Selectable and Button: interactable, selection through the EventSystem, explicit or
// automatic navigation (the nearest active selectable in that direction, by position), onClick on click or submit.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct Navigation
	{
		[Flags]
		public enum Mode
		{
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4
		}

		public Mode mode;
		public Selectable selectOnUp;
		public Selectable selectOnDown;
		public Selectable selectOnLeft;
		public Selectable selectOnRight;

		public static Navigation defaultNavigation { get { Navigation n = new Navigation(); n.mode = Mode.Automatic; return n; } }
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color disabledColor;
		public float colorMultiplier;
		public float fadeDuration;

		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock c = new ColorBlock();
				c.normalColor = Color.white;
				c.highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f);
				c.pressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 1f);
				c.disabledColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.5019608f);
				c.colorMultiplier = 1f;
				c.fadeDuration = 0.1f;
				return c;
			}
		}
	}

	[Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite;
		public Sprite pressedSprite;
		public Sprite disabledSprite;
	}

	public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition
		{
			None,
			ColorTint,
			SpriteSwap,
			Animation
		}

		public static readonly List<Selectable> allSelectables = new List<Selectable>();

		/// <summary>
		/// Unlike Unity, the list is also emptied when EngineHost raises Resetting.
		/// </summary>
		static Selectable() { EngineHost.Resetting += allSelectables.Clear; }

		public Navigation navigation = Navigation.defaultNavigation;
		/// <summary>
		/// transition, colors, spriteState and targetGraphic are only stored. Unity tints, swaps
		/// sprites or triggers animations as a selectable is highlighted, pressed, selected or
		/// disabled, but this stub never changes the graphic.
		/// </summary>
		public Transition transition = Transition.ColorTint;
		public ColorBlock colors = ColorBlock.defaultColorBlock;
		public SpriteState spriteState;
		public Graphic targetGraphic;
		[SerializeField] bool m_Interactable = true;

		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				m_Interactable = value;
				if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
					EventSystem.current.SetSelectedGameObject(null);
			}
		}

		protected virtual void OnEnable() { allSelectables.Add(this); }
		protected virtual void OnDisable() { allSelectables.Remove(this); }

		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
				return false;
			for (Transform t = transform; t != null; t = t.parent)
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (g.enabled && !g.interactable)
						return false;
					if (g.enabled && g.ignoreParentGroups)
						return true;
				}
			return true;
		}

		public virtual void Select()
		{
			if (EventSystem.current == null || EventSystem.current.alreadySelecting)
				return;
			EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public Selectable FindSelectable(Vector3 dir)
		{
			dir = dir.normalized;
			RectTransform rt = transform as RectTransform;
			Vector3 pos = rt != null ? transform.TransformPoint(Edge(rt.rect, Quaternion.Inverse(transform.rotation) * dir)) : transform.position;
			float best = float.NegativeInfinity;
			Selectable found = null;
			foreach (Selectable sel in allSelectables)
			{
				if (sel == this || sel == null || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None)
					continue;
				RectTransform srt = sel.transform as RectTransform;
				Vector3 v = sel.transform.TransformPoint(srt != null ? (Vector3)srt.rect.center : Vector3.zero) - pos;
				float dot = Vector3.Dot(dir, v);
				if (dot <= 0f || dot / v.sqrMagnitude <= best)
					continue;
				best = dot / v.sqrMagnitude;
				found = sel;
			}
			return found;
		}

		static Vector3 Edge(Rect r, Vector3 d)
		{
			d /= Mathf.Max(Mathf.Abs(d.x), Mathf.Abs(d.y));
			return r.center + Vector2.Scale(r.size, new Vector2(d.x, d.y) * 0.5f);
		}

		Selectable Find(Navigation.Mode axis, Selectable explicitTarget, Vector3 dir)
		{
			if (navigation.mode == Navigation.Mode.Explicit)
				return explicitTarget;
			return (navigation.mode & axis) != 0 ? FindSelectable(transform.rotation * dir) : null;
		}

		public virtual Selectable FindSelectableOnLeft() { return Find(Navigation.Mode.Horizontal, navigation.selectOnLeft, Vector3.left); }
		public virtual Selectable FindSelectableOnRight() { return Find(Navigation.Mode.Horizontal, navigation.selectOnRight, Vector3.right); }
		public virtual Selectable FindSelectableOnUp() { return Find(Navigation.Mode.Vertical, navigation.selectOnUp, Vector3.up); }
		public virtual Selectable FindSelectableOnDown() { return Find(Navigation.Mode.Vertical, navigation.selectOnDown, Vector3.down); }

		public virtual void OnMove(AxisEventData eventData)
		{
			Selectable sel = null;
			switch (eventData.moveDir)
			{
			case MoveDirection.Left: sel = FindSelectableOnLeft(); break;
			case MoveDirection.Right: sel = FindSelectableOnRight(); break;
			case MoveDirection.Up: sel = FindSelectableOnUp(); break;
			case MoveDirection.Down: sel = FindSelectableOnDown(); break;
			}
			if (sel != null && sel.IsActive())
				eventData.selectedObject = sel.gameObject;
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
		}

		/// <summary>
		/// Unity records the selection here and switches to the selected look. These bodies are
		/// empty, and there is no pointer enter, exit or up handling either.
		/// </summary>
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		void Press()
		{
			if (IsActive() && IsInteractable())
				onClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
				Press();
		}

		public virtual void OnSubmit(BaseEventData eventData) { Press(); }
	}
}
