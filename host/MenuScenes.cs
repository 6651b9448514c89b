// The menu side of the scene table: the persistent managers, the main menu (01_main), the campaign map, the loading scenes and
// the level scene "Init". The menus are FlowReactor graphs: a node per screen, its outputs, and event listeners that hand the
// buttons' events to the screen showing.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>A FlowReactor with one sequence; the first node added is where it starts.</summary>
	sealed class Flow
	{
		readonly Builder s;
		readonly string path;
		readonly Component fr, sq;

		public Flow(Builder s, string path)
		{
			this.s = s;
			this.path = path;
			this.fr = s.Add(path, "FlowReactor");
			this.sq = s.Add(path + "/Main", "Sequence");
			s.Set(this.sq, "sqname", "Main");
			Append(this.fr, "sequences", this.sq);
		}

		public Component Node(string name, string type = null)
		{
			Component n = this.s.Add(this.path + "/Main/" + name, type ?? name);
			this.s.Set(n, "flowReactor", this.fr);
			this.s.Set(n, "ID", n.gameObject.GetInstanceID());
			Append(this.sq, "nodes", n);
			return n;
		}

		/// <summary>The node's outputs, in slot order.</summary>
		public void Next(Component from, params Component[] to) { foreach (Component t in to) Append(from, "nextNode", t); }

		/// <summary>An event listener handing these events to the node while it is the current one.</summary>
		public void Listen(Component node, params string[] events)
		{
			Component l = this.Node(node.name + "Events", "EventListener");
			foreach (string e in events) { Append(l, "events", e); Append(l, "nextNode", node); }
		}
	}

	static void Append(Component c, string field, object item)
	{
		var f = c.GetType().GetField(field);
		var list = (IList)f.GetValue(c) ?? (IList)Activator.CreateInstance(f.FieldType);
		list.Add(item);
		f.SetValue(c, list);
	}

	/// <summary>A UI object (RectTransform) with the component.</summary>
	static Component UI(Builder s, string path, string type) { s.Add(path, "RectTransform"); return s.Add(path, type); }

	static CanvasGroup Group(Builder s, string path, float alpha = 0f)
	{
		var g = (CanvasGroup)UI(s, path, "CanvasGroup");
		g.alpha = alpha;
		g.blocksRaycasts = alpha > 0f;
		return g;
	}

	/// <summary>The managers that live through every scene (one Singleton root, kept on load): profiles and the chosen level.</summary>
	static void Managers(Builder s)
	{
		s.Set(s.Add("_Managers", "Singleton"), "id", "Managers");
		s.Add("_Managers/_ProfileManager", "ProfileManager", "Profile");
		s.Add("_Managers/LevelName", "LevelName");
	}

	/// <summary>01_main: the main menu and its screens.</summary>
	static void MainMenu(Builder s)
	{
		s.Add("Main Camera", "PostProcessingBehaviour", "GaussianBlur");
		s.Add("Canvas", "Canvas", "CanvasScaler");
		CanvasGroup main = Group(s, "Canvas/MainScreen"), logo = Group(s, "Canvas/Logo");
		var screens = new Dictionary<string, CanvasGroup>();
		foreach (string n in new[] { "Campaign", "NewGame", "Load", "Delete", "Loading", "Credits", "Quit", "Demo", "Skirmish", "Options" })
			screens[n] = Group(s, "Canvas/" + n + "Screen");
		var flow = new Flow(s, "MenuFlow");
		Component mainNode = flow.Node("MainScreen"), campaign = flow.Node("CampaignScreen"), newGame = flow.Node("NewGameScreen"),
			load = flow.Node("LoadScreen"), delete = flow.Node("DeleteProfileScreen"), loading = flow.Node("LoadingScreen"),
			credits = flow.Node("CreditsScreen"), quit = flow.Node("QuitScreen"), demo = flow.Node("DemoScreen"),
			skirmish = flow.Node("SkirmishScreen"), options = flow.Node("OptionsScreen");
		string[] items = { "CAMPAIGN", "SKIRMISH", "OPTIONS", "CREDITS", "QUIT", "MARSFORM" };
		s.Set(mainNode, "menuItems", new List<string>(items));
		flow.Next(mainNode, campaign, skirmish, options, credits, quit, loading);
		flow.Next(campaign, loading, newGame, load, mainNode);
		flow.Next(newGame, campaign, loading);
		flow.Next(load, campaign, loading, delete);
		flow.Next(delete, load);
		foreach (Component n in new[] { credits, quit, skirmish, options, demo }) flow.Next(n, mainNode);
		flow.Next(quit, demo);
		flow.Listen(mainNode, items);
		flow.Listen(campaign, "CONTINUE", "NEWGAME", "LOADGAME", "BACK");
		flow.Listen(newGame, "BACK", "STARTGAME");
		flow.Listen(load, "BACK", "LOADPROFILE", "DELETE");
		flow.Listen(delete, "YES", "NO");
		flow.Listen(quit, "BACK", "QUITAPPLICATION");
		foreach (Component n in new[] { credits, skirmish, options, demo }) flow.Listen(n, "BACK");

		// what the screens share: the main screen, logo, lines, camera
		GameObject cam = s.Object("Main Camera");
		s.Set(mainNode, "mainCam", cam);
		s.Set(mainNode, "cameraBlur", cam.GetComponent("GaussianBlur"));
		RectTransform lines = s.Add("Canvas/Lines", "RectTransform").GetComponent<RectTransform>();
		RectTransform lineL = s.Add("Canvas/Lines/L", "RectTransform").GetComponent<RectTransform>(), lineR = s.Add("Canvas/Lines/R", "RectTransform").GetComponent<RectTransform>();
		foreach (Component n in new[] { mainNode, campaign, newGame, load, loading, credits, quit, demo, skirmish, options })
		{
			foreach (var f in new (string, object)[] { ("mainScreen", main), ("logo", logo), ("lines", lines), ("lineL", lineL), ("lineR", lineR), ("scaler", s.Object("Canvas").GetComponent("CanvasScaler")) })
				if (n.GetType().GetField(f.Item1) != null) s.Set(n, f.Item1, f.Item2);
		}
		// campaign, new game and load screens follow the campaign screen, not the main one
		foreach (Component n in new[] { newGame, load }) s.Set(n, "mainScreen", screens["Campaign"]);
		s.Set(mainNode, "mainScreen", main);
		s.Set(campaign, "campaignScreen", screens["Campaign"]);
		s.Set(newGame, "newGameScreen", screens["NewGame"]);
		s.Set(load, "loadScreen", screens["Load"]);
		s.Set(delete, "loadScreen", screens["Load"]);
		s.Set(delete, "deleteScreen", screens["Delete"]);
		s.Set(loading, "loadingScreen", screens["Loading"]);
		s.Set(credits, "creditsScreen", screens["Credits"]);
		s.Set(quit, "quitScreen", screens["Quit"]);
		s.Set(demo, "demoScreen", screens["Demo"]);
		s.Set(options, "optionsScreen", screens["Options"]);
		s.Set(demo, "ump", s.Add("Canvas/DemoScreen/Video", "UniversalMediaPlayer"));

		// the buttons: each raises its event; Escape raises QUIT on the main screen and BACK on the others
		Component Button(string path, string type, string evt, CanvasGroup group)
		{
			Component b = UI(s, path, type);
			foreach (var f in new (string, object)[] { ("onClickEvent", evt), ("canvasGrp", group), ("rect", b.GetComponent<RectTransform>()), ("lines", lines) })
				if (f.Item2 != null && b.GetType().GetField(f.Item1) != null) s.Set(b, f.Item1, f.Item2);
			return b;
		}
		foreach (string item in items)
		{
			Component b = Button("Canvas/MainScreen/Btn" + item, "UIBtnMainMenu", item, main);
			s.Set(b, "textRect", s.Add("Canvas/MainScreen/Btn" + item + "/Text", "RectTransform", "Text").GetComponent<RectTransform>());
			s.Set(b, "onDemoLocked", item == "SKIRMISH" || item == "MARSFORM");
			s.Set(b, "enableEscapKey", item == "QUIT");
		}
		s.Set(mainNode, "skirmishButtonText", s.Object("Canvas/MainScreen/BtnSKIRMISH/Text").GetComponent("Text"));
		s.Set(mainNode, "marsformButtonText", s.Object("Canvas/MainScreen/BtnMARSFORM/Text").GetComponent("Text"));
		foreach (string item in new[] { "CONTINUE", "NEWGAME", "LOADGAME" })
			s.Set(campaign, "btnRect" + (item == "CONTINUE" ? "continueGame" : item == "NEWGAME" ? "NewGame" : "LoadGame"),
				Button("Canvas/CampaignScreen/Btn" + item, "UIBtnMainMenu", item, screens["Campaign"]).GetComponent<RectTransform>());
		foreach (string n in new[] { "Campaign", "NewGame", "Load", "Credits", "Quit", "Demo", "Skirmish", "Options" })
			Button("Canvas/" + n + "Screen/BtnBack", "UIBtnMainMenuBack", null, screens[n]);
		Button("Canvas/QuitScreen/BtnQuit", "UIBtnMainMenuContinueQuit", "QUITAPPLICATION", null);
		Button("Canvas/DeleteScreen/BtnYes", "UIBtnMainMenuDeleteYes", null, null);
		Button("Canvas/DeleteScreen/BtnNo", "UIBtnMainMenuDeleteNo", null, null);
		Button("Canvas/LoadScreen/BtnDelete", "UIBtnMainMenuDeleteProfile", null, null);
		var input = (InputField)s.Add("Canvas/NewGameScreen/Name", "InputField");
		s.Set(newGame, "inputField", input);
		s.Set(Button("Canvas/NewGameScreen/BtnStart", "UIBtnMainMenuStartGame", "STARTGAME", null), "inputField", input);

		// the load screen's list: an entry per profile (name, a toggle that selects it, a delete mark), load and delete buttons
		s.Set(load, "menuParent", s.Add("Canvas/LoadScreen/List/Content", "RectTransform").GetComponent<RectTransform>());
		s.Set(load, "listGroup", Group(s, "Canvas/LoadScreen/List", 1f));
		s.Set(load, "deleteGroup", Group(s, "Canvas/LoadScreen/Confirm"));
		s.Add("Canvas/LoadScreen/Profile", "RectTransform", "Toggle");
		s.Add("Canvas/LoadScreen/Profile/Name", "RectTransform", "Text");
		s.Add("Canvas/LoadScreen/Profile/Delete", "RectTransform", "EventTrigger");
		s.Set(load, "profileBtn", s.Inactive("Canvas/LoadScreen/Profile"));
		foreach (var b in new[] { ("List/BtnLoad", "LoadGame"), ("Confirm/BtnYes", "ConfirmDeletion"), ("Confirm/BtnNo", "HideDeleteProfile") })
			((Button)UI(s, "Canvas/LoadScreen/" + b.Item1, "Button")).onClick.AddListener(() => load.SendMessage(b.Item2));
	}
}
