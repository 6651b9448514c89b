/*
 * Flow node that raises an EnableTaskEvent through the global EventManager and then continues
 * straight on through output 0. It does not wait for any listener to react. In the editor it shows
 * only the default node GUI in a 200 by 70 window.
 */
using UnityEngine;

namespace calnelio.FlowReactor {
    [NodeData("TaskManager", "", false, 1)]
    public class EnableTask : Node {

        public override void Init(FlowReactor _flowReactor, int _nodeIndex) {
            base.Init(_flowReactor, _nodeIndex);

            windowSize = new Vector2(200, 70);

        }

        public override void DoGUI(int _id, GUISkin _editorSkin) {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "EnableTask", _editorSkin.GetStyle("Node"));
        }

        void DoWindow(int _id) {

            DefaultGUI(_id, windowRect, flowReactor);

            GUILayout.FlexibleSpace();

            GUI.DragWindow();

        }

        #region Action

        public override void DoNode<T>(T param) {

            EventManager.instance.Raise(new EnableTaskEvent());

            flowReactor.DoNextNode(string.Empty, 0, this);

        }

        #endregion

    }
}
