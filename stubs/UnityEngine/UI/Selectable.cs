// Stand-in for the Unity engine's UI controls (UnityEngine.UI Selectable, Button, Toggle, InputField, Dropdown): plain data.
// Nothing is clicked by pointer here; a host clicks a Button with Press(), changes a Toggle with isOn,
// types with InputField.text (+ onEndEdit.Invoke) and picks a Dropdown entry with value.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		Graphic m_TargetGraphic;
		public bool interactable { get; set; } = true;

		// Unity's editor sets targetGraphic to the object's own Graphic when the control is added; same here on first use.
		public Graphic targetGraphic
		{
			get { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); return m_TargetGraphic; }
			set => m_TargetGraphic = value;
		}
		public Image image { get => targetGraphic as Image; set => targetGraphic = value; }

		// As Unity: interactable, and every enabled CanvasGroup on this object and its parents allows it.
		public virtual bool IsInteractable()
		{
			if (!interactable) return false;
			for (var t = transform; t != null; t = t.parent)
			{
				var g = t.GetComponent<CanvasGroup>();
				if (g != null && g.enabled && !g.interactable) return false;
			}
			return true;
		}
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

		// Stand-in for a player's tap: invokes onClick when the button is active, enabled and interactable (as Unity's
		// pointer click does); a listener's exception is logged, as Unity's event system does. Returns whether it clicked.
		public bool Press()
		{
			if (!IsActive() || !IsInteractable()) return false;
			try { onClick.Invoke(); }
			catch (Exception e) { Debug.LogException(e); }
			return true;
		}
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get => m_IsOn;
			set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
		}
	}

	public class InputField : Selectable
	{
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		string m_Text = "";
		public Text textComponent;
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();

		public string text
		{
			get => m_Text;
			set
			{
				value ??= "";
				if (m_Text == value) return;
				m_Text = value;
				if (textComponent != null) textComponent.text = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public string text;
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		int m_Value;
		List<OptionData> m_Options = new List<OptionData>();
		public Text captionText;
		public DropdownEvent onValueChanged = new DropdownEvent();

		public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }

		public int value
		{
			get => m_Value;
			set
			{
				if (value == m_Value || options.Count == 0) return;
				m_Value = Mathf.Clamp(value, 0, options.Count - 1);
				RefreshShownValue();
				onValueChanged.Invoke(m_Value);
			}
		}

		public void AddOptions(List<string> options) { foreach (var s in options) this.options.Add(new OptionData(s)); RefreshShownValue(); }
		public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }

		public void RefreshShownValue()
		{
			if (captionText != null) captionText.text = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)].text ?? "" : "";
		}
	}
}
