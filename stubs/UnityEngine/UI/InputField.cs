// Stands in for UnityEngine.UI.InputField: text (characterLimit, onValueChanged), focus on select or click (isFocused from the
// next frame), Return or deselect ends the edit (onEndEdit). No typing: the host or tests set text.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ContentType
		{
			Standard,
			Autocorrected,
			IntegerNumber,
			DecimalNumber,
			Alphanumeric,
			Name,
			EmailAddress,
			Password,
			Pin,
			Custom
		}

		public enum LineType
		{
			SingleLine,
			MultiLineSubmit,
			MultiLineNewline
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		public Text textComponent;
		public Graphic placeholder;
		public ContentType contentType;
		public LineType lineType;
		public int characterLimit;
		public bool readOnly;
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		[SerializeField] string m_Text = string.Empty;
		bool allowInput, activateNextUpdate;

		public bool isFocused { get { return allowInput; } }

		public string text
		{
			get { return m_Text; }
			set
			{
				// Only characterLimit is applied; Unity also validates characters by content type
				// and strips newlines on single-line fields.
				string v = value ?? string.Empty;
				if (characterLimit > 0 && v.Length > characterLimit)
					v = v.Substring(0, characterLimit);
				if (v == m_Text)
					return;
				m_Text = v;
				UpdateLabel();
				onValueChanged.Invoke(m_Text);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			UpdateLabel();
		}

		protected override void OnDisable()
		{
			activateNextUpdate = false;
			DeactivateInputField();
			base.OnDisable();
		}

		void UpdateLabel()
		{
			if (textComponent != null)
				textComponent.text = contentType == ContentType.Password || contentType == ContentType.Pin ? new string('*', m_Text.Length) : m_Text;
			if (placeholder != null)
				placeholder.enabled = m_Text.Length == 0;
		}

		void LateUpdate()
		{
			if (activateNextUpdate)
			{
				activateNextUpdate = false;
				if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject)
					EventSystem.current.SetSelectedGameObject(gameObject);
				allowInput = true;
				return;
			}
			if (allowInput && lineType != LineType.MultiLineNewline && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
				DeactivateInputField();
		}

		public void ActivateInputField()
		{
			// Unity also refuses when textComponent or its font is missing; here a field without a
			// label still activates.
			if (IsActive() && IsInteractable() && !allowInput)
				activateNextUpdate = true;
		}

		public void DeactivateInputField()
		{
			if (!allowInput)
				return;
			allowInput = false;
			onEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData) { ActivateInputField(); }
		public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
				ActivateInputField();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (IsActive() && IsInteractable() && !allowInput)
				activateNextUpdate = true;
		}
	}
}
