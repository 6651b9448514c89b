/*
 * Logs its text field to the console when run and passes that text as the parameter to the node on
 * output 0.
 */
using System;
using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("Action","Debug.Log",false,1)]
    public class DebugLog : Node
    {
        GUISkin skin;
        public string value = string.Empty;

        public override void Init(FlowReactor _flowReactor, int _nodeIndex)
        {
            base.Init(_flowReactor, _nodeIndex);
            windowSize = new Vector2(200, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            base.DoGUI(_id, _editorSkin);
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Debug log", _editorSkin.GetStyle("Node"));
        }

        void DoWindow(int _id)
        {
            DefaultGUI(_id, this.windowRect, flowReactor);

            GUILayout.BeginHorizontal();
            GUILayout.Label("In");
            GUILayout.FlexibleSpace();
            GUILayout.Label("Out");
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("log:", GUILayout.Width(40));
            // The text is edited in the node window and kept in the serialized field that DoNode
            // logs.
            value = GUILayout.TextField(value);
            GUILayout.EndHorizontal();

            GUI.DragWindow();
        }

        public override void DoNode<T>(T param)
        {
            base.DoNode(param);
            // The text is logged after base.DoNode has run.
            Debug.Log(value);

            // The next node receives this string as its parameter, not the parameter this node was
            // given.
            flowReactor.DoNextNode(value, 0, this);
        }

    
    }
}
