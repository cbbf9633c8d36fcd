// Stands in for UnityEngine.UI.Toggle and ToggleGroup: isOn with onValueChanged on change, one toggle on per group.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ToggleTransition
		{
			None,
			Fade
		}

		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleTransition toggleTransition = ToggleTransition.Fade;
		public Graphic graphic;
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] ToggleGroup m_Group;
		[SerializeField] bool m_IsOn;

		public ToggleGroup group { get { return m_Group; } set { SetToggleGroup(value, true); } }
		public bool isOn { get { return m_IsOn; } set { Set(value); } }

		protected override void OnEnable()
		{
			base.OnEnable();
			SetToggleGroup(m_Group, false);
			PlayEffect();
		}

		protected override void OnDisable()
		{
			SetToggleGroup(null, false);
			base.OnDisable();
		}

		void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			ToggleGroup old = m_Group;
			if (m_Group != null)
				m_Group.UnregisterToggle(this);
			if (setMemberValue)
				m_Group = newGroup;
			if (newGroup != null && IsActive())
			{
				newGroup.RegisterToggle(this);
				if (newGroup != old && m_IsOn)
					newGroup.NotifyToggleOn(this);
			}
		}

		void Set(bool value)
		{
			if (m_IsOn == value)
				return;
			m_IsOn = value;
			if (m_Group != null && IsActive() && (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
			{
				m_IsOn = true;
				m_Group.NotifyToggleOn(this);
			}
			PlayEffect();
			onValueChanged.Invoke(m_IsOn);
		}

		/// <summary>
		/// Always instant, ignoring toggleTransition. Unity fades over a short time unless the
		/// transition is None.
		/// </summary>
		void PlayEffect()
		{
			if (graphic != null)
				graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, 0f, true);
		}

		void InternalToggle()
		{
			if (IsActive() && IsInteractable())
				isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
				InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		readonly List<Toggle> toggles = new List<Toggle>();

		public void RegisterToggle(Toggle toggle)
		{
			if (!toggles.Contains(toggle))
				toggles.Add(toggle);
		}

		public void UnregisterToggle(Toggle toggle) { toggles.Remove(toggle); }

		/// <summary>
		/// Unity throws ArgumentException for a toggle not in the group. This stub turns the others
		/// off anyway.
		/// </summary>
		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in new List<Toggle>(toggles))
				if (t != toggle)
					t.isOn = false;
		}

		public bool AnyTogglesOn() { return toggles.Exists(t => t.isOn); }
		public IEnumerable<Toggle> ActiveToggles() { return toggles.FindAll(t => t.isOn); }

		public void SetAllTogglesOff()
		{
			bool old = allowSwitchOff;
			allowSwitchOff = true;
			foreach (Toggle t in new List<Toggle>(toggles))
				t.isOn = false;
			allowSwitchOff = old;
		}
	}
}
