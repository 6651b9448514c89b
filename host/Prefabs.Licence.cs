// Scene parts of the licence gates, made in code (art is blank): in the main menu, on a canvas drawn over the menu's, the Steam
// ownership notice (SteamNotificationWindow: hidden until its Start finds the game not valid, then shown over the menu, blocking its
// clicks, and the game quits after its 30 s countdown or on its Exit button) and the build lock screen (BuildLocker, inert while
// DebugManager.enableBuildLockCheck keeps its default).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>Call from the main menu's build: the notice canvas with the Steam notice and the build lock screen.</summary>
	static void LicenceGates(Builder s)
	{
		const string N = "NoticeCanvas/";
		s.Add("NoticeCanvas", "Canvas", "CanvasScaler");
		s.Object("NoticeCanvas").GetComponent<Canvas>().sortingOrder = 10; // over the menu's canvas
		Component Window(string name, string type)
		{
			CanvasGroup group = Group(s, N + name); // hidden: alpha 0, no raycasts
			group.interactable = false;
			var rect = (RectTransform)UI(s, N + name, "Image").transform; // the background, stretched over the screen
			(rect.anchorMin, rect.anchorMax, rect.sizeDelta) = (Vector2.zero, Vector2.one, Vector2.zero);
			Component w = s.Add(N + name, type);
			s.Set(w, "group", group);
			((Button)UI(s, N + name + "/BtnExit", "Button")).onClick.AddListener(() => w.SendMessage("Exit"));
			return w;
		}
		Component notice = Window("SteamNotificationWindow", "SteamNotificationWindow");
		s.Set(notice, "txt", UI(s, N + "SteamNotificationWindow/Text", "TextMeshProUGUI"));
		s.Set(notice, "countdownTxt", UI(s, N + "SteamNotificationWindow/Countdown", "TextMeshProUGUI"));
		s.Set(Window("BuildLocker", "BuildLocker"), "url", "");
	}
}
