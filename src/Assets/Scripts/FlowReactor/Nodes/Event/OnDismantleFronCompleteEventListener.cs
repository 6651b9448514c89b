/*
 * Waits until every building attached to a given hub is gone after a sell event, then advances a
 * FlowReactor graph. A SellBuildingEvent with the watched dataID, whose hub lies within one unit
 * of hubPosition, starts a coroutine. Each frame that coroutine removes null entries from the
 * hub's building list and checks whether the list is empty. The checkActive flag keeps a second
 * event from starting a parallel check and is cleared only once the node is fired or queued.
 */
using UnityEngine;
using System.Collections;

namespace calnelio.FlowReactor {
    /// <summary>
    /// Raise event when dismantle front complete.
    /// </summary>
    [NodeDataAttribute ("Event", "Listen to a game event", false)]
    public class OnDismantleFronCompleteEventListener : Node {
        public string id = string.Empty;
        public string listenToID = string.Empty;
        public bool registerBeforeCurrent;
        /// <summary>
        /// Expected local position of the hub; an event's hub counts only within distance 1 of it.
        /// </summary>
        public Vector3 hubPosition;

        /// <summary>
        /// True while a Check coroutine is polling; guards against starting duplicates and ends the
        /// loop when cleared.
        /// </summary>
        private bool checkActive = false;

        public OnDismantleFronCompleteEventListener () {
        }

        public void OnEnable () {
            EventManager.instance.AddListener<SellBuildingEvent> (CallEvent);
        }

        public void OnDisable () {
            EventManager.instance.RemoveListener<SellBuildingEvent> (CallEvent);
        }

        public override void Init (FlowReactor _fr, int _nodeIndex) {
            windowSize = new Vector2 (200, 70);
        }

        /// <summary>
        /// Listen to the event.
        /// </summary>
        /// <param name="_event">The Event.</param>
        public void CallEvent (SellBuildingEvent _event) {
            if (_event.dataID == listenToID) {
                // Uses localPosition, so the test compares positions relative to the hub's parent.
                // For example, (0.6, 0.8, 0) against (0, 0, 0) gives exactly 1 and passes.
                float dis = Vector3.Distance (_event.connectedHub.transform.localPosition, hubPosition);
                if (dis <= 1 && !checkActive) {
                    checkActive = true;
                    StartCoroutine (Check (_event.connectedHub));
                }
            }
        }

        /// <summary>
        /// Polls once per frame through yield return null until it either fires the next node or
        /// queues it.
        /// </summary>
        IEnumerator Check (Hub _hub) {
            while (checkActive) {
                // Destroyed buildings compare equal to null under Unity's object equality, so they
                // are pruned here to let the count reach zero.
                for (int i = 0; i < _hub.buildingList.Count; i++) {
                    if (_hub.buildingList[i] == null) {
                        _hub.buildingList.RemoveAt (i);
                    }
                }
                if (_hub.buildingList.Count == 0) {
                    // Once the hub is empty, it fires now if the next node is current in this
                    // sequence. If registerBeforeCurrent is off and the node is not current,
                    // checkActive stays true and the check repeats next frame until it is.
                    if (nextNode[0] == flowReactor.currentNode && flowReactor.runSerialSequenceIndex == sequenceIndex) {
                        checkActive = false;
                        nextNode[0].OnEvent (id);
                    } else if (registerBeforeCurrent) {
                        checkActive = false;
                        flowReactor.AddEventToStack (nextNode[0], id);
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Draw the node GUI.
        /// </summary>
        public override void DoGUI (int _id, GUISkin _editorSkin) {
            windowRect = GUILayout.Window (_id, windowRect, DoWindow, "OnDismantleFrontEvent(level 1)", _editorSkin.GetStyle ("Node"));
        }

        /// <summary>
        /// DoNode.
        /// </summary>
        /// <param name="param">Parameter.</param>
        public override void DoNode<T> (T param) {
            // Reached through the flow, this forwards at once without waiting for the hub to
            // empty.
            if (registerBeforeCurrent)
                flowReactor.AddEventToStack (nextNode[0], id);
            else
                nextNode[0].OnEvent (id);
        }

        /// <summary>
        /// DoWindow.
        /// </summary>
        private void DoWindow (int _id) {
            GUILayout.Label ("event id:");
            id = GUILayout.TextField (id);
            registerBeforeCurrent = GUILayout.Toggle (registerBeforeCurrent, "Register before current");
            DefaultGUI (_id, windowRect, flowReactor);
            GUI.DragWindow ();
        }
    }
}
