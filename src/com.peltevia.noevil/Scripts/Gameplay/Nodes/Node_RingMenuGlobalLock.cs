/*
 * Flow node that writes lockRingMenu into UIManager.Instance.ringMenuGlobalLock and continues on
 * output 0, so a single node type can both set and clear the lock.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("UI", "Ring Menu Global Lock", false, 1)]
    public class RingMenuGlobalLock : Node
    {
        /// <summary>
        /// Written as-is; the previous global value is not kept or restored.
        /// </summary>
        public bool lockRingMenu;

        public override void Init(FlowReactor _flowReactor, int _nodeIndex)
        {
            base.Init(_flowReactor, _nodeIndex);

            windowSize = new Vector2(200, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, (int id) => DoWindow(id), "Ring Menu Global Lock", _editorSkin.GetStyle("Node"));
        }

        private void DoWindow(int _id)
        {
            DefaultGUI(_id, windowRect, this.flowReactor);
           
            GUILayout.FlexibleSpace();

            GUI.DragWindow();
        }

        public override void DoNode<T>(T param)
        {
            base.DoNode(param);

            // Overwrites the global flag whatever its current value.
            UIManager.Instance.ringMenuGlobalLock = lockRingMenu;

            flowReactor.DoNextNode<string>("", 0, this);
        }        
    }
}
