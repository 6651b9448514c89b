/*
 * Listens for OnWaveEventPoint and forwards the configured id to the node at output 0 when the
 * event's eventID equals it. The branches deliver directly when the target is the current node of
 * this sequence, and queue the event otherwise only if registerBeforeCurrent is set. Running the
 * node itself skips the event and delivers at once.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("Event", "Listen to a game event", false, 1)]
    public class WaveEventListener : Node
    {
        public string id = string.Empty;
        public bool registerBeforeCurrent = false;
        public WaveEventListener()
        {

        }
        public void OnEnable()
        {
            EventManager.instance.AddListener<OnWaveEventPoint>(CallEvent);
        }
        public void OnDisable()
        {
            EventManager.instance.RemoveListener<OnWaveEventPoint>(CallEvent);
        }
        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            windowSize = new Vector2(200, 70);
        }
        public void CallEvent(OnWaveEventPoint _event)
        {
            // The comparison is exact string equality, so any difference in case or whitespace
            // prevents a match.
            if (_event.eventID == id)
            {
                // With registerBeforeCurrent, an event that arrives before the target node is
                // current is kept on the stack instead of being lost.
                if (registerBeforeCurrent)
                {
                    if (nextNode[0] == flowReactor.currentNode && flowReactor.runSerialSequenceIndex == sequenceIndex)
                    {
                        Debug.Log("call event " + _event.eventID);
                        nextNode[0].OnEvent(id);
                    }
                    else
                        flowReactor.AddEventToStack(nextNode[0], id);
                }
                else if (nextNode[0] == flowReactor.currentNode && flowReactor.runSerialSequenceIndex == sequenceIndex)
                {
                    Debug.Log("call event " + _event.eventID);
                    nextNode[0].OnEvent(id);
                }
            }

        }
        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Wave Event Listener", _editorSkin.GetStyle("Node"));
        }
        /// <summary>
        /// Delivers the id immediately, queued or direct according to registerBeforeCurrent,
        /// without waiting for a wave event.
        /// </summary>
        public override void DoNode<T>(T param)
        {
            if (registerBeforeCurrent)
                flowReactor.AddEventToStack(nextNode[0], id);
            else
                nextNode[0].OnEvent(id);
        }
        void DoWindow(int _id)
        {
            GUILayout.Label("event ID:");
            id = GUILayout.TextField(id);
            registerBeforeCurrent = GUILayout.Toggle(registerBeforeCurrent, "Register before current");
            DefaultGUI(_id, windowRect, flowReactor);
            GUI.DragWindow();
        }
    }
}
