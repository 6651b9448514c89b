/*
 * Flow node that, when run, hands control straight on through output 0 with the value 0. Its
 * editor window shows only the default node controls.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("Flow","MarZRising Node wait for specific wave and procceed",false, 1)]
    public class MRWaitForWave : Node
    {
        public MRWaitForWave()
        {
        }

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            windowSize = new Vector2(100,70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "MRWaitForWave", _editorSkin.GetStyle("Node"));
        }

        public void DoWindow(int _id)
        {
            GUILayout.FlexibleSpace();
            DefaultGUI(_id,windowRect,flowReactor);
            GUI.DragWindow();
        }
        /// <summary>
        /// Continues to output 0 immediately; the int 0 is a constant, not data gathered by this
        /// node.
        /// </summary>
        public override void DoNode<T>(T param)
        {
            flowReactor.DoNextNode<int>(0, 0, this);
        }
        System.Collections.Generic.IEnumerator<float> WaitForWave()
        {
            yield return 0f;
        }
        /// <summary>
        /// Events sent to this node are ignored, so only DoNode moves the flow on.
        /// </summary>
        public override void OnEvent(string _value)
        {
        }
    }
}
