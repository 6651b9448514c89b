/*
 * When run, looks up the GameObject stored under KEY on the reactor's blackboard, logs its name,
 * writes value under a fixed key, and forwards the incoming parameter unchanged to output 0.
 */
using System;
using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("Action")]
    public class LogBlackboardVariable : Node
    {
        public string KEY = string.Empty;
        /// <summary>
        /// Has no field in the node window, so it keeps its serialized or initial value.
        /// </summary>
        public string value = string.Empty;

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            windowSize = new Vector2(200, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Blackboard", _editorSkin.GetStyle("Node"));
        }

        void DoWindow(int _id)
        {
            GUILayout.Label("var name:");
            KEY = GUILayout.TextField(KEY);

            DefaultGUI(_id, this.windowRect, flowReactor);
            GUI.DragWindow();
        }

        public override void DoNode<T>(T param)
        {
            if (flowReactor != null)
            {
                // GetData must find a GameObject under KEY, because .name is read from the result.
                Debug.Log(flowReactor.blackboard.GetData<GameObject>(KEY).name);
                flowReactor.blackboard.SetData<string>("my string", value);
            }            

            // Forwards param as received, so the next node gets the same value this node was
            // given.
            flowReactor.DoNextNode(param, 0, this);            
        }
    }
}
