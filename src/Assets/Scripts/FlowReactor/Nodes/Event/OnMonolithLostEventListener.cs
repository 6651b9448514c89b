/*
 * Advances a FlowReactor graph whenever a monolith-lost event is raised. While the node is
 * enabled, CallEvent is registered with the EventManager singleton. It runs the first connected
 * node when that node is current in this node's sequence. Otherwise it pushes the node onto the
 * flow's event stack if registerBeforeCurrent is set. The event carries no filter, and an empty id
 * is forwarded.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
    /// <summary>
    /// Raise event when monolith has lost.
    /// </summary>
    [NodeDataAttribute("Event", "Listen to a game event", false)]
    public class OnMonolithLostEventListener : Node
    {
        /// <summary>
        /// When set, a loss that happens before the next node is current is queued rather than
        /// ignored.
        /// </summary>
        public bool registerBeforeCurrent;

        public OnMonolithLostEventListener()
        {
        }

        public void OnEnable()
        {
            EventManager.instance.AddListener<MonolithLostEvent>(CallEvent);
        }

        public void OnDisable()
        {
            EventManager.instance.RemoveListener<MonolithLostEvent>(CallEvent);
        }

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            windowSize = new Vector2(200, 70);
        }

        /// <summary>
        /// Listen to the event.
        /// </summary>
        /// <param name="_event">The Event.</param>
        public void CallEvent(MonolithLostEvent _event)
        {
            // Every loss event counts. Direct dispatch needs the next node to be current in the
            // running sequence, and the stack is the fallback.
            if (nextNode[0] == flowReactor.currentNode && flowReactor.runSerialSequenceIndex == sequenceIndex)
            {
                nextNode[0].OnEvent(string.Empty);
            }
            else if (registerBeforeCurrent)
                flowReactor.AddEventToStack(nextNode[0], string.Empty);
        }

        /// <summary>
        /// Draw the node GUI.
        /// </summary>
        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "MonolithLostEvent", _editorSkin.GetStyle("Node"));
        }

        /// <summary>
        /// DoNode.
        /// </summary>
        /// <param name="param">Parameter.</param>
        public override void DoNode<T>(T param)
        {
            // Reached through the flow, this forwards at once with an empty id.
            if (registerBeforeCurrent)
                flowReactor.AddEventToStack(nextNode[0], string.Empty);
            else
                nextNode[0].OnEvent(string.Empty);
        }

        /// <summary>
        /// DoWindow.
        /// </summary>
        private void DoWindow(int _id)
        {
            registerBeforeCurrent = GUILayout.Toggle(registerBeforeCurrent, "Register before current");
            DefaultGUI(_id, windowRect, flowReactor);
            GUI.DragWindow();
        }
    }
}
