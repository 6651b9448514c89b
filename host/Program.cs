// The start: plays the Unity player's part. Registers the scenes, loads scene 0 and runs the frame loop (60 frames a second),
// taking typed lines from standard input as the player's keyboard and mouse:
//   key <KeyCode>      press and release a key (e.g. key Escape)
//   click <name>       click the active object with that name: a UI object gets pointer enter/down/up/click; an object of the
//                      world (with a collider) is clicked with the mouse over it, through the camera's raycaster
//   type <name> <text> type the text into the active input field with that name and press Return; choose the option with that
//                      text (or index) of a dropdown; move a slider to the value; with no such control, type into the IMGUI
//                      text field of that control name (e.g. the developer console's "command")
//   gui <label>        press the IMGUI button with that label
//   frames <n>         let n frames pass
//   quit               Application.Quit()
// With input from a file or pipe the frames run only as the commands ask, and the end of the input ends the program. A click or typing
// that a panel drawn over the object takes is told (e.g. the Steam notice over the menu); so is the game's quitting.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Program
{
	public static void Main()
	{
		Scenes.Register();
		Engine.LoadScene(0);
		bool piped = System.Console.IsInputRedirected;
		var lines = new BlockingCollection<string>();
		new Thread(() => { string l; while ((l = System.Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
		var clock = Stopwatch.StartNew();
		while (!Engine.QuitRequested)
		{
			if (lines.TryTake(out string line, piped ? -1 : 0)) Command(line.Trim());
			else if (piped || lines.IsCompleted) break;
			else
			{
				Engine.Frame();
				int wait = (int)(Time.unscaledTime * 1000f - clock.ElapsedMilliseconds);
				if (wait > 0) Thread.Sleep(wait);
			}
		}
		if (Engine.QuitRequested) System.Console.Error.WriteLine("the game quit");
	}

	// Tells when a panel drawn over the object takes the pointer (Unity's raycast blocking): the click or typing does not reach it.
	static void Covered(string line, GameObject go)
	{
		GameObject cover = PointerInput.Blocker(go);
		if (cover != null) System.Console.Error.WriteLine(line + ": " + cover.name + " is drawn over it");
	}

	static void Command(string line)
	{
		string[] p = line.Split(new[] { ' ' }, 2);
		string arg = p.Length > 1 ? p[1].Trim() : "";
		switch (p[0])
		{
		case "": return;
		case "key":
			if (!Enum.TryParse(arg, true, out KeyCode key)) { System.Console.Error.WriteLine("unknown key: " + arg); return; }
			Input.SimulateKeyDown(key);
			Engine.RunFrames(2);
			return;
		case "click":
			GameObject go = GameObject.Find(arg);
			if (go == null) { System.Console.Error.WriteLine("no active object named " + arg); return; }
			Collider collider = go.GetComponent<Collider>();
			Covered(line, go);
			if (collider != null && go.GetComponentInParent<Canvas>() == null && Camera.main != null)
			{
				Input.SimulateMouse(Camera.main.WorldToScreenPoint(collider.bounds.center), 0);
				Engine.RunFrames(2);
				return;
			}
			PointerInput.Click(go);
			Engine.RunFrames(1);
			return;
		case "type":
			string[] typed = arg.Split(new[] { ' ' }, 2);
			GameObject control = GameObject.Find(typed[0]);
			string text = typed.Length > 1 ? typed[1] : "";
			Covered(line, control);
			if (control?.GetComponent<UnityEngine.UI.InputField>() is UnityEngine.UI.InputField field) field.Enter(text);
			else if (control?.GetComponent<UnityEngine.UI.Dropdown>() is UnityEngine.UI.Dropdown dropdown) dropdown.Enter(text);
			else if (control?.GetComponent<UnityEngine.UI.Slider>() is UnityEngine.UI.Slider slider) slider.Enter(text);
			else GUI.Type(typed[0], text);
			Engine.RunFrames(2);
			return;
		case "gui":
			GUI.PressButton(arg);
			Engine.RunFrames(1);
			return;
		case "frames":
			Engine.RunFrames(int.TryParse(arg, out int n) ? n : 1);
			return;
		case "quit":
			Application.Quit();
			return;
		default:
			System.Console.Error.WriteLine("commands: key <KeyCode> | click <object name> | type <name> <text> | gui <label> | frames <n> | quit");
			return;
		}
	}
}
