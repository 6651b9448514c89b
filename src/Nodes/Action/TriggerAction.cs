/*
 * When run, calls the named method on the receiver GameObject through Unity's SendMessage, then
 * continues to output 0 with 0 as the parameter. Because DontRequireReceiver is used, a method
 * name that nothing on the receiver implements is ignored instead of raising an error.
 */
using System;
using System.Linq;
using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("Action", "Triggers an action", false, 1)]
    public class TriggerAction : Node
    {
        public GameObject receiver;
        public string methodName;

        /// <summary>
        /// Custom data from Node
        /// </summary>
        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            windowSize = new Vector2(150, 70);
        }

        /// <summary>
        /// Draw node in editor
        /// </summary>
        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "TriggerAction", _editorSkin.GetStyle("Node"));
        }

        /// <summary>
        /// Create node window
        /// </summary>
        public void DoWindow(int _id)
        {
            // Only a label is drawn; receiver itself has no field in this window and keeps its
            // serialized value.
            GUILayout.Label("Receiver:");

            GUILayout.Label("Method name:");
            methodName = GUILayout.TextField(methodName);

            DefaultGUI(_id, this.windowRect, flowReactor);
            GUI.DragWindow();
        }

        /// <summary>
        /// Run node
        /// </summary>
        public override void DoNode<T>(T param)
        {
            // Unity's SendMessage reaches every MonoBehaviour on the receiver that has a method
            // with this name.
            receiver.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);

            // A fixed 0 is passed on, so the next node never receives the incoming param.
            flowReactor.DoNextNode(0, 0, this);
        }
    }
}
