/*
 * Flow node that hides the current task. It runs on DoNode or, with waitForEvent set, only on
 * OnEvent. A Timing coroutine waits one second, then calls HideTask on the TaskManager, optionally
 * hides target indicators, raises UnlockRingMenuButtonsEvent and continues through output 0.
 */
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

namespace calnelio.FlowReactor {

    [NodeData("TaskManager", "", true, 1)]
    public class HideTask : Node {

        public bool waitForEvent;
        public bool hideTargetIndicators;

        public override void Init(FlowReactor _flowReactor, int _nodeIndex) {
            base.Init(_flowReactor, _nodeIndex);

            windowSize = new Vector2(200, 70);

        }

        public override void DoGUI(int _id, GUISkin _editorSkin) {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "HideTask", _editorSkin.GetStyle("Node"));
        }

        void DoWindow(int _id) {

            DefaultGUI(_id, windowRect, flowReactor);

            GUILayout.FlexibleSpace();

            GUI.DragWindow();

        }

        #region Action

        public override void OnEvent(string _value) {
            Task();
        }

        public override void DoNode<T>(T param) {
            if (!waitForEvent) Task();
        }

        void Task() {
            Timing.RunCoroutine(TaskIE());
        }

        IEnumerator<float> TaskIE() {

            yield return Timing.WaitForSeconds(1f);

            // Looked up by name on each run, so a GameObject named TaskManager carrying a
            // TaskManager component must exist when the one-second wait ends.
            TaskManager _t = GameObject.Find("TaskManager").GetComponent<TaskManager>();
            _t.HideTask();

            if (hideTargetIndicators)
                _t.HideTargetIndicators();

            // unlock buttons if they are locked
            EventManager.instance.Raise(new UnlockRingMenuButtonsEvent());

            flowReactor.DoNextNode(string.Empty, 0, this);

        }

        #endregion

    }
}
