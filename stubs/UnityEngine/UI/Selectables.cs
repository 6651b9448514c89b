// Stand-in for Unity's UnityEngine.UI controls (engine not rebuilt): Selectable, Button, Toggle, Slider, Dropdown, InputField, ScrollRect keep their values and fire their events as Unity does.
// The player's input that is not a click comes through Enter (the start program's `type` and the tests): text typed and ended with Return,
// a dropdown option chosen, a slider moved; not when a panel is drawn over the control (PointerInput.Blocker).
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
		float min, max = 1f, current;
		public bool wholeNumbers;

		public float minValue { get { return this.min; } set { this.min = value; this.value = this.current; } }
		public float maxValue { get { return this.max; } set { this.max = value; this.value = this.current; } }
		float Clamp(float v)
		{
			v = Mathf.Clamp(v, Mathf.Min(this.min, this.max), Mathf.Max(this.min, this.max));
			return this.wholeNumbers ? Mathf.Round(v) : v;
		}
		// Kept within minValue..maxValue; a change is told to the listeners.
		public float value
		{
			get { return this.current; }
			set { float v = this.Clamp(value); if (v != this.current) { this.current = v; this.onValueChanged.Invoke(v); } }
		}
		public void SetValueWithoutNotify(float input) { this.current = this.Clamp(input); }
		// Stand-in extra: the player drags the handle to the value.
		public void Enter(string value) { if (this.IsActive() && this.interactable && PointerInput.Blocker(this.gameObject) == null) PointerInput.Run(() => this.value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture)); }
	}

	public class Dropdown : Selectable, IPointerClickHandler
	{
		[Serializable] public class OptionData
		{
			public string text;
			public OptionData(string text) { this.text = text; }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		public List<OptionData> options { get; set; } = new List<OptionData>();
		public DropdownEvent onValueChanged = new DropdownEvent();
		int current;
		// A change is told to the listeners.
		public int value
		{
			get { return this.current; }
			set { int v = Mathf.Clamp(value, 0, this.options.Count - 1); if (v != this.current) { this.current = v; this.onValueChanged.Invoke(v); } }
		}
		public void SetValueWithoutNotify(int input) { this.current = Mathf.Clamp(input, 0, this.options.Count - 1); }
		// Stand-in extra: the player opens the list and picks the option with that text (or at that index).
		public void Enter(string option)
		{
			if (!this.IsActive() || !this.interactable || PointerInput.Blocker(this.gameObject) != null) return;
			int i = this.options.FindIndex(o => o.text == option);
			if (i < 0 && !int.TryParse(option, out i)) return;
			PointerInput.Run(() => this.value = i);
		}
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
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		string current = "";
		// A change is told to the listeners.
		public string text
		{
			get { return this.current; }
			set { string v = value ?? ""; if (v != this.current) { this.current = v; this.onValueChanged.Invoke(v); } }
		}
		public void ActivateInputField() { this.Select(); }
		// Stand-in extra: the player selects the field, types the text over what it held and ends the edit with Return.
		public void Enter(string typed)
		{
			if (!this.IsActive() || !this.interactable || PointerInput.Blocker(this.gameObject) != null) return;
			this.Select();
			PointerInput.Run(() => this.text = typed);
			PointerInput.Run(() => this.onEndEdit.Invoke(this.current));
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
	}
}
