/*
 * Flow node that raises a LockRingMenuButtonsEvent with lockRingMenuException and true, then
 * continues at once on output 0.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("TaskManager", "", false, 1)]
    public class LockRingMenuButtons : Node
    {
        /// <summary>
        /// Passed unchanged as the event's first argument.
        /// </summary>
        public string lockRingMenuException = string.Empty;

        public override void Init(FlowReactor _flowReactor, int _nodeIndex)
        {
            base.Init(_flowReactor, _nodeIndex);

            windowSize = new Vector2(200, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, (int id) => DoWindow(id), "LockRingMenuButtons", _editorSkin.GetStyle("Node"));
        }

        private void DoWindow(int _id)
        {

            DefaultGUI(_id, windowRect, this.flowReactor);
           
            GUILayout.FlexibleSpace();

            GUI.DragWindow();
        }


        /// <summary>
        /// Base DoNode is not called; its body is empty, so nothing is lost.
        /// </summary>
        public override void DoNode<T>(T param)
        {
            EventManager.instance.Raise(new LockRingMenuButtonsEvent(lockRingMenuException, true));
            flowReactor.DoNextNode<string>("", 0, this);
        }

      
    }
}
