/*
 * A pass-through node that forwards its parameter unchanged to output 0. Its window shows a button
 * named after the type of the node connected there.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
	[NodeData("Flow", "Description", false, true)]
	public class Portal : Node
	{
		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(120, 60);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Portal", _editorSkin.GetStyle("Node"));
		}

		public void DoWindow(int _id)
		{
			// With nothing connected, flexible space keeps the window layout in place of the
			// button.
			if (nextNode[0] != null)
			{
				if (GUILayout.Button("" + nextNode[0].type))
				{
					// Clicking the button makes the connected node the editor's selection. The
					// index stored is this portal's own window id.
					flowReactor.selectedNodeGO = nextNode[0].gameObject;
					flowReactor.selectedNode = nextNode[0].gameObject.GetComponent<Node>();
					flowReactor.selectedNodeIndex = _id;
				}
			}
			else
			{
				GUILayout.FlexibleSpace();
			}

			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}

		public override void DoNode<T>(T param)
		{
			flowReactor.DoNextNode(param, 0, this);
		}
	}
}
