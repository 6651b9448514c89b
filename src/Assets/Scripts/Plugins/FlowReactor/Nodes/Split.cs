using UnityEngine;

namespace calnelio.FlowReactor
{
	[NodeData("Flow", "", false, 2)]
	public class Split : Node
	{
		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(100, 80);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Split", _editorSkin.GetStyle("Node"));
		}

		void DoWindow(int _id)
		{
			GUILayout.FlexibleSpace();
			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}

		public override void DoNode<T>(T param)
		{
			flowReactor.DoNextNode(param, 0, this);
			flowReactor.DoNextNode(param, 1, this);
		}
	}
}
