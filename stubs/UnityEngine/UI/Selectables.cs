// Stand-in for Unity's UnityEngine.UI controls (engine not rebuilt): Selectable, Button, Toggle, ToggleGroup, Slider, Dropdown, InputField, ScrollRect keep their values and fire their events as Unity does.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler
	{
		public bool interactable { get; set; } = true;
		public Graphic targetGraphic { get; set; }
		public Image image { get { return this.targetGraphic as Image; } set { this.targetGraphic = value; } }
		public virtual bool IsInteractable() { return this.interactable; }
		public virtual void Select() { EventSystem.current?.SetSelectedGameObject(this.gameObject); }
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && this.IsInteractable()) this.Select();
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && this.IsActive() && this.IsInteractable()) this.onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		ToggleGroup toggleGroup;
		bool on;

		public ToggleGroup group
		{
			get { return this.toggleGroup; }
			set { this.toggleGroup?.toggles.Remove(this); this.toggleGroup = value; value?.toggles.Add(this); if (this.on) value?.NotifyToggleOn(this); }
		}

		public bool isOn { get { return this.on; } set { this.Set(value, true); } }
		public void SetIsOnWithoutNotify(bool value) { this.Set(value, false); }

		void Set(bool value, bool notify)
		{
			if (this.on == value) return;
			// A group that may not be empty keeps its last toggle on.
			if (!value && this.toggleGroup != null && !this.toggleGroup.allowSwitchOff && this.toggleGroup.isActiveAndEnabled && !this.toggleGroup.AnyOtherOn(this)) return;
			this.on = value;
			if (value) this.toggleGroup?.NotifyToggleOn(this, notify);
			if (notify) this.onValueChanged.Invoke(value);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && this.IsActive() && this.IsInteractable()) this.isOn = !this.isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		internal readonly List<Toggle> toggles = new List<Toggle>();
		internal bool AnyOtherOn(Toggle t) { return this.toggles.Exists(o => o != t && o.isOn); }
		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
		{
			foreach (var t in this.toggles.ToArray())
				if (t != toggle)
				{
					if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
				}
		}
		public bool AnyTogglesOn() { return this.toggles.Exists(t => t.isOn); }
		public void SetAllTogglesOff(bool sendCallback = true)
		{
			bool keep = this.allowSwitchOff;
			this.allowSwitchOff = true;
			foreach (var t in this.toggles.ToArray())
				if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
			this.allowSwitchOff = keep;
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		float min, max = 1f, current;
		bool whole;

		public float minValue { get { return this.min; } set { this.min = value; this.Set(this.current, true); } }
		public float maxValue { get { return this.max; } set { this.max = value; this.Set(this.current, true); } }
		public bool wholeNumbers { get { return this.whole; } set { this.whole = value; this.Set(this.current, true); } }
		public float value { get { return this.whole ? Mathf.Round(this.current) : this.current; } set { this.Set(value, true); } }
		public float normalizedValue
		{
			get { return Mathf.Approximately(this.min, this.max) ? 0f : Mathf.InverseLerp(this.min, this.max, this.value); }
			set { this.value = Mathf.Lerp(this.min, this.max, value); }
		}
		public void SetValueWithoutNotify(float input) { this.Set(input, false); }

		void Set(float input, bool notify)
		{
			float v = Mathf.Clamp(input, Mathf.Min(this.min, this.max), Mathf.Max(this.min, this.max));
			if (this.whole) v = Mathf.Round(v);
			if (this.current == v) return;
			this.current = v;
			if (notify) this.onValueChanged.Invoke(v);
		}
	}

	public class Dropdown : Selectable, IPointerClickHandler
	{
		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		[Serializable] public class OptionData
		{
			public string text;
			public Sprite image;
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public OptionData(Sprite image) { this.image = image; }
			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
		}
		public DropdownEvent onValueChanged = new DropdownEvent();
		public List<OptionData> options { get; set; } = new List<OptionData>();
		public Text captionText { get; set; }
		public Image captionImage { get; set; }
		int current;

		public int value { get { return this.current; } set { this.Set(value, true); } }
		public void SetValueWithoutNotify(int input) { this.Set(input, false); }

		void Set(int input, bool notify)
		{
			int v = Mathf.Clamp(input, 0, this.options.Count - 1);
			if (this.current == v) return;
			this.current = v;
			this.RefreshShownValue();
			if (notify) this.onValueChanged.Invoke(v);
		}

		public void RefreshShownValue()
		{
			var data = this.current >= 0 && this.current < this.options.Count ? this.options[this.current] : null;
			if (this.captionText != null) this.captionText.text = data?.text ?? "";
			if (this.captionImage != null) this.captionImage.sprite = data?.image;
		}

		public void AddOptions(List<OptionData> options) { this.options.AddRange(options); this.RefreshShownValue(); }
		public void AddOptions(List<string> options) { foreach (var s in options) this.options.Add(new OptionData(s)); this.RefreshShownValue(); }
		public void AddOptions(List<Sprite> options) { foreach (var s in options) this.options.Add(new OptionData(s)); this.RefreshShownValue(); }
		public void ClearOptions() { this.options.Clear(); this.current = 0; this.RefreshShownValue(); }

		// The list is not drawn: a click only shows it as open; a choice is made by setting value.
		public virtual void OnPointerClick(PointerEventData eventData) { }
		protected virtual void DestroyDropdownList(GameObject dropdownList) { }
	}

	public class InputField : Selectable
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public Text textComponent { get; set; }
		public int characterLimit { get; set; }
		public ContentType contentType { get; set; }
		public bool isFocused { get; private set; }
		string value = "";

		public string text
		{
			get { return this.value; }
			set
			{
				string v = value ?? "";
				if (this.characterLimit > 0 && v.Length > this.characterLimit) v = v.Substring(0, this.characterLimit);
				if (v == this.value) return;
				this.value = v;
				if (this.textComponent != null) this.textComponent.text = v;
				this.onValueChanged.Invoke(v);
			}
		}

		public void ActivateInputField() { this.isFocused = true; }
		public void DeactivateInputField() { if (this.isFocused) { this.isFocused = false; this.onEndEdit.Invoke(this.value); } }
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public Vector2 velocity { get; set; }
		public Vector2 normalizedPosition { get; set; }
		public float horizontalNormalizedPosition { get { return this.normalizedPosition.x; } set { this.normalizedPosition = new Vector2(value, this.normalizedPosition.y); } }
		public float verticalNormalizedPosition { get { return this.normalizedPosition.y; } set { this.normalizedPosition = new Vector2(this.normalizedPosition.x, value); } }
	}
}
