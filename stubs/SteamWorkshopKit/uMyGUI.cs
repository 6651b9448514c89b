// Stand-in for the uMyGUI popup kit (TorsaNex.uMyGUI): the popup manager shows popups by name from the prefabs the scene gives it
// (m_popupNames / m_popupPrefabs); a popup hides by raising OnHide and is then destroyed or deactivated. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorsaNex.uMyGUI
{
	public class uMyGUI_Popup : MonoBehaviour
	{
		public bool DestroyOnHide { get; set; }
		public event Action OnHide;

		protected virtual void Start() { }

		public void Hide()
		{
			if (this.OnHide != null) this.OnHide();
			if (this.DestroyOnHide) Destroy(this.gameObject);
			else this.gameObject.SetActive(false);
		}
	}

	public class uMyGUI_PopupText : uMyGUI_Popup
	{
		public string title, text;
		public List<string> buttons = new List<string>();

		public uMyGUI_PopupText SetText(string title, string text)
		{
			this.title = title;
			this.text = text;
			return this;
		}

		/// <summary>
		/// The button name is only recorded here: no button is shown and no click can come, unlike
		/// the kit, which shows the named button on the popup.
		/// </summary>
		public uMyGUI_PopupText ShowButton(string name)
		{
			this.buttons.Add(name);
			return this;
		}
	}

	public class uMyGUI_PopupManager : MonoBehaviour
	{
		static uMyGUI_PopupManager instance;
		public string[] m_popupNames = new string[0];
		public uMyGUI_Popup[] m_popupPrefabs = new uMyGUI_Popup[0];
		readonly Dictionary<string, uMyGUI_Popup> shown = new Dictionary<string, uMyGUI_Popup>();

		public static uMyGUI_PopupManager Instance
		{
			get
			{
				if (instance == null) instance = FindObjectOfType<uMyGUI_PopupManager>() ?? new GameObject("uMyGUI_PopupManager").AddComponent<uMyGUI_PopupManager>();
				return instance;
			}
		}

		public uMyGUI_Popup ShowPopup(string name)
		{
			int i = Array.IndexOf(this.m_popupNames, name);
			if (i < 0 || i >= this.m_popupPrefabs.Length || this.m_popupPrefabs[i] == null)
			{
				Debug.LogError("uMyGUI_PopupManager: no popup named '" + name + "'");
				return null;
			}
			if (this.shown.TryGetValue(name, out var old) && old != null && old.gameObject.activeSelf) old.Hide();
			var popup = Instantiate(this.m_popupPrefabs[i], this.transform);
			popup.gameObject.SetActive(true);
			return this.shown[name] = popup;
		}

		public void HidePopup(string name)
		{
			if (this.shown.TryGetValue(name, out var popup) && popup != null && popup.gameObject.activeSelf) popup.Hide();
		}
	}
}
