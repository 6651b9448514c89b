/*
 * A node that, once run, checks its conditions on every Timing coroutine step and fires output 0
 * once all are marked OK. Conditions become OK either through their toggles in the editor window
 * or through events whose string equals a condition's value. The events only ever set a condition,
 * so a second run with everything already set fires on the first check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

namespace calnelio.FlowReactor
{
	[NodeData("Flow", "", true, 1)]
	public class WaitForConditions : Node
	{
		public List<Conditions> conditions = new List<Conditions>();

		public override void OnEvent(string _value)
		{
			for (int i = 0; i < conditions.Count; i++)
			{
				// Every condition with this value is marked OK, including duplicates. A condition
				// with an empty value matches an empty event.
				if (conditions[i].value == _value) conditions[i].conditionOK = true;
			}
		}

		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(200, 50);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Wait for conditions", _editorSkin.GetStyle("Node"));
		}

		void DoWindow(int _id)
		{
			if (GUILayout.Button("Add condition"))
			{
				// A new condition starts unmet, with an empty value.
				conditions.Add(new Conditions());
			}
			for (int i = 0; i < conditions.Count; i++)
			{
				GUILayout.BeginHorizontal();
				conditions[i].conditionOK = GUILayout.Toggle(conditions[i].conditionOK, string.Empty);
				conditions[i].value = GUILayout.TextField(conditions[i].value);
				if (GUILayout.Button("x"))
				{
					conditions.RemoveAt(i);
				}
				GUILayout.EndHorizontal();
			}
			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}

		public override void DoNode<T>(T param)
		{
			// Runs through the MovementEffects Timing scheduler rather than a Unity coroutine.
			Timing.RunCoroutine(WaitForConditionsIE());
		}

		IEnumerator<float> WaitForConditionsIE()
		{
			// `_isOk` starts true and any unmet condition clears it. It is set back to true before
			// the next pass. With no conditions at all, output 0 fires on the first pass.
			bool _isOk = true;
			bool _loop = true;
			while (_loop)
			{
				for (int i = 0; i < conditions.Count; i++)
				{
					if (!conditions[i].conditionOK) _isOk = false;
				}
				if (_isOk)
				{
					_loop = false;
					// The loop ends after firing, so output 0 fires only once per run.
					flowReactor.DoNextNode(0, 0, this);
				}
				else
				{
					_isOk = true;
				}
				yield return 0;
			}

		}

		/// <summary>
		/// Serializable so that Unity stores the condition list with the node.
		/// </summary>
		[System.Serializable]
		public class Conditions
		{
			public bool conditionOK;
			public string value = string.Empty;
		}
	}
}
