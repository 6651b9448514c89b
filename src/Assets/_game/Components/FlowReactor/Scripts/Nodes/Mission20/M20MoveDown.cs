/*
 * Flow node that tells the Mission 20 manager to load the given platform with this node's
 * lockGameOver setting. It then waits nextNodeDelay seconds before continuing through output 0
 * with an empty string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace calnelio.FlowReactor
{
	[NodeData("Mission20", "MoveDown", false, 1)]
	public class M20MoveDown: Node {
		public int platform;
		public float nextNodeDelay;
		public bool lockGameOver;

		public Mission20Debug mission20;

		public override void Init (FlowReactor _flowReactor, int _nodeIndex)
		{
			base.Init(_flowReactor, _nodeIndex);
			windowSize = new Vector2(200, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "MoveDown", _editorSkin.GetStyle("Node"), new GUILayoutOption[0]);
		}

		void DoWindow(int _id)
		{
			GUILayout.FlexibleSpace();
			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}
	
		public override void DoNode<T>(T param)
        {
			base.DoNode(param);
			StartCoroutine(MoveDown());
		}

		IEnumerator MoveDown ()
        {
			mission20.Load(platform, lockGameOver);
			// The delay uses scaled time, so it stretches or stalls with Time.timeScale.
			yield return new WaitForSeconds(nextNodeDelay);
			flowReactor.DoNextNode(string.Empty, 0, this);
		}
	}
}
