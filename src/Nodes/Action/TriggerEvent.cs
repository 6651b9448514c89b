/*
 * When run, logs and broadcasts its eventID through FlowReactorEvents to every subscribed
 * listener, then continues to output 0 with eventID as the parameter. The broadcast happens before
 * DoNextNode, so listeners react while this node is still the reactor's current node.
 */
using System;
using UnityEngine;

namespace calnelio.FlowReactor
{
    /// <summary>
    /// TriggerEvent is node that triggers an event that goes to parallel sequence event nodes
    /// </summary>
    [NodeData("Action", "Trigger Event", false, 1)]
    public class TriggerEvent : Node
    {
        public string eventID = string.Empty;

        public override void Init(FlowReactor _flowReactor, int _nodeIndex)
        {
            base.Init(_flowReactor, _nodeIndex);
            windowSize = new Vector2(200, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Trigger Event", _editorSkin.GetStyle("Node"));
        }

        void DoWindow(int _id)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("eventID:", GUILayout.Width(40));
            eventID = GUILayout.TextField(eventID);
            GUILayout.EndHorizontal();

            DefaultGUI(_id, this.windowRect, flowReactor);
            GUI.DragWindow();
        }

        public override void DoNode<T>(T param)
        {
            base.DoNode(param);
            Debug.Log("Trigger Event " + eventID);
            // Delivery is synchronous: every subscriber's handler returns before the next line
            // runs.
            FlowReactorEvents.DoEvent(eventID);

            flowReactor.DoNextNode(eventID, 0, this);
        }


    }
}
