/*
 * Forwards a crew-arrived-at-building event into a FlowReactor graph when the event's id equals
 * the configured one. CallEvent is registered with the EventManager singleton only while the node
 * is enabled. A matching event runs the next node directly if that node is current in this node's
 * sequence. With registerBeforeCurrent set, it is queued instead, but only while this node's
 * sequence is running. DoWindow edits the id and the flag.
 */
using UnityEngine;

namespace calnelio.FlowReactor {
    /// <summary>
    /// Register call back when crew arrived at a building.
    /// </summary>
    [NodeDataAttribute ("Event", "Listen to a game event", false)]
    public class OnCrewArrivedEventListener : Node {
        public bool registerBeforeCurrent;
        /// <summary>
        /// Compared with the event's id; the same string is passed to the next node's OnEvent.
        /// </summary>
        public string id = string.Empty;

        public OnCrewArrivedEventListener () {
        }

        public void OnEnable () {
            EventManager.instance.AddListener<CrewArrivedAtBuildingEvent> (CallEvent);
        }

        public void OnDisable () {
            EventManager.instance.RemoveListener<CrewArrivedAtBuildingEvent> (CallEvent);
        }

        public override void Init (FlowReactor _fr, int _nodeIndex) {
            windowSize = new Vector2 (200, 70);
        }

        /// <summary>
        /// Listen to the event.
        /// </summary>
        /// <param name="_event">The Event.</param>
        public void CallEvent (CrewArrivedAtBuildingEvent _event) {
            if (_event.id == id) {
                // Immediate dispatch requires the next node to be current and the running serial
                // sequence to be this node's.
                if (nextNode[0] == flowReactor.currentNode && flowReactor.runSerialSequenceIndex == sequenceIndex) {
                    nextNode[0].OnEvent (id);
                } else if (registerBeforeCurrent && flowReactor.runSerialSequenceIndex == sequenceIndex)
                    flowReactor.AddEventToStack (nextNode[0], id);
            }
        }

        /// <summary>
        /// Draw the node GUI.
        /// </summary>
        public override void DoGUI (int _id, GUISkin _editorSkin) {
            windowRect = GUILayout.Window (_id, windowRect, DoWindow, "Crew Arrived At Building Listener", _editorSkin.GetStyle ("Node"));
        }

        /// <summary>
        /// DoNode.
        /// </summary>
        /// <param name="param">Parameter.</param>
        public override void DoNode<T> (T param) {
            // Reached through the flow, this forwards without waiting for an arrival: onto the
            // stack if the flag is set, otherwise straight to OnEvent.
            if (registerBeforeCurrent)
                flowReactor.AddEventToStack (nextNode[0], id);
            else
                nextNode[0].OnEvent (id);
        }

        /// <summary>
        /// DoWindow.
        /// </summary>
        private void DoWindow (int _id) {
            GUILayout.Label ("id:");
            id = GUILayout.TextField (id);
            registerBeforeCurrent = GUILayout.Toggle (registerBeforeCurrent, "Register before current");
            DefaultGUI (_id, windowRect, flowReactor);
            GUI.DragWindow ();
        }
    }
}
