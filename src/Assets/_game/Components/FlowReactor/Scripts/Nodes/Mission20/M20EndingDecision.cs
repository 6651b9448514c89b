/*
 * Flow node with two outputs that branches on how many monoliths the mission manager reports as
 * collected. A count of 19 or more goes to output 0 (good ending), and fewer goes to output 1 (bad
 * ending).
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace calnelio.FlowReactor
{
	[NodeData("Mission20", "EndingDecision", false, 2)]
	public class M20EndingDecision: Node {

		public Mission20Debug missionManager;

		public override void Init (FlowReactor _flowReactor, int _nodeIndex)
		{
			base.Init(_flowReactor, _nodeIndex);
			windowSize = new Vector2(200, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "EndingDecision", _editorSkin.GetStyle("Node"), new GUILayoutOption[0]);
		}

		void DoWindow(int _id)
		{
			GUILayout.Label("good");
			GUILayout.Label("bad");

			GUILayout.FlexibleSpace();
			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}
	
		public override void DoNode<T>(T param)
		{
			base.DoNode (param);
			if (missionManager.collectedMonoliths >= 19)
			{
				Debug.Log("good ending");
				// The collected count is passed on as the parameter. For example, 19 follows
				// output 0 carrying 19, and 18 follows output 1 carrying 18.
				flowReactor.DoNextNode(missionManager.collectedMonoliths, 0, this);
			}else{
				Debug.Log("bad ending");
				flowReactor.DoNextNode(missionManager.collectedMonoliths, 1, this);
			}
		}
	}
}
