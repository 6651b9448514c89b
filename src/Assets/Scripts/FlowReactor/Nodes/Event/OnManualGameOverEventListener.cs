/*
 * Advances a FlowReactor graph on a manual game-over event. While the node is enabled, CallEvent
 * is registered with the EventManager singleton and ignores the event's contents, so every
 * ManualGameOverEvent counts. It runs the next node directly when that node is current in this
 * node's sequence, or queues it when registerBeforeCurrent is set. eventID is the string forwarded
 * to the next node.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
    /// <summary>
    /// Raise event when GameOver.
    /// </summary>
    [NodeDataAttribute("Event", "Listen to a game event", false)]
    public class OnManualGameOverEventListener : Node
    {
        /// <summary>
        /// Passed as the id to the next node's OnEvent or to the event stack; it plays no part in
        /// matching.
        /// </summary>
        public string eventID = string.Empty;
        public bool registerBeforeCurrent;

        public OnManualGameOverEventListener()
        {
        }

        public void OnEnable()
        {
            EventManager.instance.AddListener<ManualGameOverEvent>(CallEvent);
        }

        public void OnDisable()
        {
            EventManager.instance.RemoveListener<ManualGameOverEvent>(CallEvent);
        }

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            windowSize = new Vector2(200, 70);
        }

        /// <summary>
        /// Listen to the event.
        /// </summary>
        /// <param name="_event">The Event.</param>
        public void CallEvent(ManualGameOverEvent _event)
        {
            // No filter on the event: the decision rests only on whether the next node is current
            // in this sequence, falling back to the stack when the flag is set.
            if (nextNode[0] == flowReactor.currentNode && flowReactor.runSerialSequenceIndex == sequenceIndex)
                nextNode[0].OnEvent(eventID);
            else if (registerBeforeCurrent)
                flowReactor.AddEventToStack(nextNode[0], eventID);
        }

        /// <summary>
        /// Draw the node GUI.
        /// </summary>
        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "ManualGameOverEventListener", _editorSkin.GetStyle("Node"));
        }

        /// <summary>
        /// DoNode.
        /// </summary>
        /// <param name="param">Parameter.</param>
        public override void DoNode<T>(T param)
        {
            // Reached through the flow, this forwards at once with eventID.
            if (registerBeforeCurrent)
                flowReactor.AddEventToStack(nextNode[0], eventID);
            else
                nextNode[0].OnEvent(eventID);
        }

        /// <summary>
        /// DoWindow.
        /// </summary>
        private void DoWindow(int _id)
        {
            // Only the queue flag is editable here, alongside the shared controls drawn by
            // DefaultGUI.
            registerBeforeCurrent = GUILayout.Toggle(registerBeforeCurrent, "Register before current");
            DefaultGUI(_id, windowRect, flowReactor);
            GUI.DragWindow();
        }
    }
}
