/*
 * A node that, when run, waits `_delay` seconds and then fires output 0 with the parameter 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace calnelio.FlowReactor
{
	[NodeData("Flow", "", false, 1)]
	public class WaitForTime : Node
	{
		public float _delay = 0;

		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(100, 50);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Wait for time", _editorSkin.GetStyle("Node"));
			GUI.color = Color.white;
		}

		void DoWindow(int _id)
		{
			DefaultGUI(_id, windowRect, flowReactor);
			// Shows the configured delay, which is set elsewhere in the inspector.
			GUILayout.Label(_delay.ToString());
			GUI.DragWindow();
		}

		public override void DoNode<T>(T param)
		{
			StartCoroutine(DelayIE());
		}

		IEnumerator DelayIE()
		{
			// WaitForSeconds counts scaled game time, so a Time.timeScale of 0 holds the node
			// here.
			yield return new WaitForSeconds(_delay);
			flowReactor.DoNextNode(0, 0, this);
		}
	}
}
