/*
 * A node with named states, one per output slot. A matching event selects a state, and each run
 * sends the stored state string to that state's output. The window lets the user remove states
 * together with their outputs, choose a state by hand and add new named states, each with a new
 * output.
 */
using System.Collections.Generic;
using UnityEngine;

namespace calnelio.FlowReactor
{
	[NodeData("Flow", "", true, 1)]
	public class Switch : Node
	{
		public FlowReactor fr;
		public List<string> states = new List<string>();
		public bool resetToDefault;

		int selectedState;
		string newStateName = string.Empty;

		/// <summary>
		/// Text forwarded on each run. It is empty until some event names a state.
		/// </summary>
		string state = string.Empty;

		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			fr = _fr;
			// State 0 is "default", the index that ResetStates returns to.
			states.Add("default");
			windowSize = new Vector2(200, 50);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Switch", _editorSkin.GetStyle("Node"));
		}

		void DoWindow(int _id)
		{
			GUILayout.BeginHorizontal();
			GUILayout.BeginVertical();
			for (int i = 0; i < states.Count; i++)
			{
				if (GUILayout.Button("x", GUILayout.Width(20)))
				{
					states.RemoveAt(i);
					fr.RemoveOutput(_id, i);
				}
			}
			GUILayout.EndVertical();
			// The grid sets only the index. The forwarded string still comes from the last
			// matching event.
			selectedState = GUILayout.SelectionGrid(selectedState, states.ToArray(), 1, GUILayout.Width(170));
			GUILayout.EndHorizontal();

			DefaultGUI(_id, windowRect, flowReactor);

			resetToDefault = GUILayout.Toggle(resetToDefault, "reset to default state");

			GUILayout.BeginVertical();
			GUILayout.Label("new state:");
			newStateName = GUILayout.TextField(newStateName);
			if (GUILayout.Button("Add new state"))
			{
				// Every add creates a matching output, so index i of `states` is output i. Empty
				// or repeated names are not rejected.
				states.Add(newStateName);
				fr.AddNewOutput(_id);
			}
			GUILayout.EndVertical();

			GUI.DragWindow();
		}

		public override void DoNode<T>(T param)
		{
			if (resetToDefault)
			{
				// The output fires first, so a reset affects only the next run.
				flowReactor.DoNextNode(state, selectedState, this);
				ResetStates();
			}
			else
			{
				flowReactor.DoNextNode(state, selectedState, this);
			}
		}

		public override void OnEvent(string _value)
		{
			// If several states share a name, the last one wins. Unmatched events change nothing.
			for (int i = 0; i < states.Count; i++)
			{
				if (states[i] == _value)
				{
					state = _value;
					selectedState = i;
				}
			}
		}

		void ResetStates()
		{
			selectedState = 0;
		}
	}
}
