// Stands in for UnityEngine.UI.Dropdown: options, value (clamped, onValueChanged on change), caption refresh. Show() builds a
// plain "Dropdown List" child (a ScrollRect holding one Toggle per option, explicit up/down navigation); picking an item sets
// the value and Hide() removes the list. The template is not used.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
	{
		[Serializable]
		public class OptionData
		{
			public string text;
			public Sprite image;

			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public OptionData(Sprite image) { this.image = image; }
			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		public RectTransform template;
		public Text captionText;
		public Image captionImage;
		public Text itemText;
		public Image itemImage;
		public List<OptionData> options = new List<OptionData>();
		public DropdownEvent onValueChanged = new DropdownEvent();
		[SerializeField] int m_Value;
		GameObject list;

		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || options.Count == 0)
					return;
				m_Value = Mathf.Clamp(value, 0, options.Count - 1);
				RefreshShownValue();
				onValueChanged.Invoke(m_Value);
			}
		}

		void Start() { RefreshShownValue(); }

		public void RefreshShownValue()
		{
			OptionData data = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : new OptionData();
			if (captionText != null)
				captionText.text = data.text ?? string.Empty;
			if (captionImage != null)
			{
				captionImage.sprite = data.image;
				captionImage.enabled = captionImage.sprite != null;
			}
		}

		public void AddOptions(List<OptionData> options) { this.options.AddRange(options); RefreshShownValue(); }
		public void AddOptions(List<string> options) { foreach (string s in options) this.options.Add(new OptionData(s)); RefreshShownValue(); }
		public void AddOptions(List<Sprite> options) { foreach (Sprite s in options) this.options.Add(new OptionData(s)); RefreshShownValue(); }
		public void ClearOptions() { options.Clear(); RefreshShownValue(); }

		public void Show()
		{
			if (!IsActive() || !IsInteractable() || list != null)
				return;
			// No blocker is made, so a click outside the list does not close it as it does in
			// Unity.
			list = new GameObject("Dropdown List");
			list.transform.SetParent(transform, false);
			list.AddComponent<ScrollRect>();
			Toggle previous = null, current = null;
			for (int i = 0; i < options.Count; i++)
			{
				GameObject item = new GameObject("Item " + i + ": " + options[i].text);
				item.transform.SetParent(list.transform, false);
				GameObject label = new GameObject("Item Label");
				label.transform.SetParent(item.transform, false);
				label.AddComponent<Text>().text = options[i].text;
				Toggle toggle = item.AddComponent<Toggle>();
				toggle.isOn = i == m_Value;
				int index = i;
				toggle.onValueChanged.AddListener(on => OnSelectItem(toggle, index));
				Navigation nav = new Navigation();
				nav.mode = Navigation.Mode.Explicit;
				nav.selectOnUp = previous;
				toggle.navigation = nav;
				if (previous != null)
					previous.navigation.selectOnDown = toggle;
				previous = toggle;
				if (i == m_Value)
					current = toggle;
			}
			if (current != null)
				current.Select();
		}

		void OnSelectItem(Toggle toggle, int index)
		{
			if (!toggle.isOn)
				toggle.isOn = true;
			value = index;
			Hide();
		}

		public void Hide()
		{
			if (list != null)
			{
				// The list goes at once here; Unity fades it out over a short delay before
				// destroying it.
				list.SetActive(false);
				Destroy(list);
				list = null;
			}
			Select();
		}

		public virtual void OnPointerClick(PointerEventData eventData) { Show(); }
		public virtual void OnSubmit(BaseEventData eventData) { Show(); }
		public virtual void OnCancel(BaseEventData eventData) { Hide(); }
	}
}
