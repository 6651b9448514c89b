// Stand-in for Unity's UnityEngine.UI controls (engine not rebuilt): Selectable, Button, Toggle, Slider, Dropdown, InputField, ScrollRect keep their values and fire their events as Unity does.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler
	{
		public bool interactable { get; set; } = true;
		public virtual void Select() { EventSystem.current?.SetSelectedGameObject(this.gameObject); }
		// A left press on an interactable control selects it.
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && this.interactable) this.Select();
		}
		protected bool Clicked(PointerEventData eventData) { return eventData.button == PointerEventData.InputButton.Left && this.IsActive() && this.interactable; }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData) { if (this.Clicked(eventData)) this.onClick.Invoke(); }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on;
		public bool isOn { get { return this.on; } set { if (this.on != value) { this.on = value; this.onValueChanged.Invoke(value); } } }
		public void SetIsOnWithoutNotify(bool value) { this.on = value; }
		public virtual void OnPointerClick(PointerEventData eventData) { if (this.Clicked(eventData)) this.isOn = !this.isOn; }
	}

	public class ToggleGroup : UIBehaviour { }

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		float max = 1f, current;

		public float maxValue { get { return this.max; } set { this.max = value; this.value = this.current; } }
		// Kept within 0..maxValue; a change is told to the listeners.
		public float value
		{
			get { return this.current; }
			set { float v = Mathf.Clamp(value, Mathf.Min(0f, this.max), Mathf.Max(0f, this.max)); if (v != this.current) { this.current = v; this.onValueChanged.Invoke(v); } }
		}
		public void SetValueWithoutNotify(float input) { this.current = Mathf.Clamp(input, Mathf.Min(0f, this.max), Mathf.Max(0f, this.max)); }
	}

	public class Dropdown : Selectable, IPointerClickHandler
	{
		[Serializable] public class OptionData
		{
			public string text;
			public OptionData(string text) { this.text = text; }
		}
		public List<OptionData> options { get; set; } = new List<OptionData>();
		int current;
		public int value { get { return this.current; } set { this.current = Mathf.Clamp(value, 0, this.options.Count - 1); } }
		// The caption is not drawn.
		public void RefreshShownValue() { }
		public void AddOptions(List<OptionData> options) { this.options.AddRange(options); }
		public void AddOptions(List<string> options) { foreach (var s in options) this.options.Add(new OptionData(s)); }
		public void ClearOptions() { this.options.Clear(); this.current = 0; }
		// The list is not drawn: a click opens nothing; a choice is made by setting value.
		public virtual void OnPointerClick(PointerEventData eventData) { }
		protected virtual void DestroyDropdownList(GameObject dropdownList) { }
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
		// Typing comes from the start program setting text.
		public void ActivateInputField() { }
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
	}
}
