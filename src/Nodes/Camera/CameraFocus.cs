/*
 * When run, asks the camera navigation singleton to focus on the position of objectToFocus, unless
 * the incoming parameter is the string "SKIP". In both cases the parameter is forwarded unchanged
 * to output 0.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("Camera", "Camera focus", false, 1)]
    public class CameraFocus : Node
    {
        GUISkin skin;
        public GameObject objectToFocus;

        public override void Init(FlowReactor _flowReactor, int _nodeIndex)
        {
            base.Init(_flowReactor, _nodeIndex);
            windowSize = new Vector2(200, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            base.DoGUI(_id, _editorSkin);
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Camera Focus", _editorSkin.GetStyle("Node"));
        }

        void DoWindow(int _id)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("In");
            GUILayout.FlexibleSpace();
            GUILayout.Label("Out");
            GUILayout.EndHorizontal();

            DefaultGUI(_id, this.windowRect, flowReactor);
            GUI.DragWindow();
        }

        public override void DoNode<T>(T param)
        {
            base.DoNode(param);
            // A non-string parameter becomes null here and so does not equal "SKIP". For example,
            // the 0 passed by TriggerAction still triggers the focus.
            if ((param as string) != "SKIP")
            {
                CameraNavigation.Instance.FocusObject(objectToFocus.transform.position);
            }

            // Forwarding param lets a "SKIP" value carry on to later nodes in the chain.
            flowReactor.DoNextNode(param, 0, this);
        }
    }
}
