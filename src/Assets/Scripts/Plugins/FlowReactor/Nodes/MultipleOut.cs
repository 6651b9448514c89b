/*
 * A flow node that fires its outputs 0, 1 and 2 in order, one frame apart, passing 0 to each.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
	[NodeData("Flow", "Test for multiple outputs", false, 3)]
	public class MultipleOut : Node
	{
		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			// Fixed size of the node window in the editor.
			windowSize = new Vector2(100, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "MultipleOut", _editorSkin.GetStyle("Node"));
		}

		public void DoWindow(int _id)
		{
			GUILayout.FlexibleSpace();
			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}

		public override void DoNode<T>(T param)
		{
			// The coroutine runs on this node's MonoBehaviour, so the outputs fire over later
			// frames after DoNode returns.
			StartCoroutine(AddIE());
		}

		/// <summary>
		/// Output 0 fires at once, output 1 after one yield and output 2 after a second yield.
		/// </summary>
		System.Collections.IEnumerator AddIE()
		{
			flowReactor.DoNextNode(0, 0, this);
			yield return null;
			flowReactor.DoNextNode(0, 1, this);
			yield return null;
			flowReactor.DoNextNode(0, 2, this);
		}

		public override void OnEvent(string _value)
		{
		}
	}
}
