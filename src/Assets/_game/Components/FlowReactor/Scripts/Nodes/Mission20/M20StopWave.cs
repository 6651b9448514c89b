/*
 * Flow node that stops the WaveManager's wave spawner and continues through output 0 in the same
 * call, passing the incoming parameter on unchanged.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
	[NodeData("Mission20", "StopWave", false, 1)]
	public class M20StopWave: Node {

		public override void Init (FlowReactor _flowReactor, int _nodeIndex)
		{
			base.Init(_flowReactor, _nodeIndex);
			windowSize = new Vector2(200, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "StopWave", _editorSkin.GetStyle("Node"), new GUILayoutOption[0]);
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
            WaveManager.Instance.StopWaveSpawner();
            flowReactor.DoNextNode(param, 0, this);
		}
    }
}
