/*
 * A flow node with one text condition per output slot. An event whose string equals a condition
 * fires that condition's output and passes the string on. Running the node directly does nothing.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
	[NodeData("Flow", "", true, 1)]
	public class OrMultiConditions : Node
	{
		public System.Collections.Generic.List<string> conditions = new System.Collections.Generic.List<string>();

		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			// Starts with one empty condition, which lines up with output 0.
			conditions.Add(string.Empty);
			windowSize = new Vector2(200, 50);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Condition switch", _editorSkin.GetStyle("Node"));
		}

		private void DoWindow(int _id)
		{
			for (int i = 0; i < conditions.Count; i++)
			{
				GUILayout.BeginHorizontal();
				conditions[i] = GUILayout.TextField(conditions[i]);
				if (GUILayout.Button("x"))
				{
					// Removing condition i also removes output i, so list indices and output slots
					// stay aligned. The window shrinks by one 20 px row.
					conditions.RemoveAt(i);
					flowReactor.RemoveOutput(_id, i);
					windowRect = new Rect(windowRect.x, windowRect.y, windowRect.width, windowRect.height - 20);
				}
				GUILayout.EndHorizontal();
			}

			if (GUILayout.Button("Add condition"))
			{
				conditions.Add(string.Empty);
				flowReactor.AddNewOutput(_id);
			}

			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}

		public override void OnEvent(string _value)
		{
			// Every match fires, so duplicate conditions trigger several outputs. An empty
			// condition matches an empty event string.
			for (int i = 0; i < conditions.Count; i++)
			{
				if (_value == conditions[i])
				{
					flowReactor.DoNextNode<string>(_value, i, this);
				}
			}
		}

		public override void DoNode<T>(T param)
		{
		}
	}
}
