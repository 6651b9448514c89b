/*
 * A routing node with no screen of its own. If LevelName's returnFromSkirmishMode flag is set, it
 * clears the flag and sends SKIRMISH to output 1; otherwise it sends MAIN to output 0.
 */
using calnelio.FlowReactor;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace calnelio.FlowReactor
{
	[NodeData("MainScene", "Check if should open skirmish screen", false, 2)]
	public class SkirmishEnterTest : Node
	{
		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(100, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Skirmish Enter Test", _editorSkin.GetStyle("Node"));
		}

		public void DoWindow(int _id)
		{
			DefaultGUI(_id, windowRect, flowReactor);

			GUI.DragWindow();
		}

		public override void DoNode<T>(T param)
		{
			if (LevelName.Instance.returnFromSkirmishMode)
			{
				// The flag is cleared before routing, so the skirmish screen is chosen only once
				// per return.
				LevelName.Instance.returnFromSkirmishMode = false;
				flowReactor.DoNextNode<string>("SKIRMISH", 1, this);
			}
			else
				flowReactor.DoNextNode<string>("MAIN", 0, this);
		}

		public override void OnEvent(string _value)
		{

		}
	}
}
