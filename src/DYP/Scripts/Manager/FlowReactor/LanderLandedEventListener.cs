/*
 * Flow-graph node that turns a LanderLandedEvent into a node event carrying the configured id for
 * the single connected next node. When the event arrives and that next node is the flow's current
 * node in the same serial sequence, it is delivered at once; otherwise, with registerBeforeCurrent
 * set, it is queued through AddEventToStack. When the flow reaches this node, it either queues the
 * id or delivers it directly.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("Event", "Listen to a game event", false, 1)]
    public class LanderLandedEventListener : Node
    {
        public string id = string.Empty;
        public bool registerBeforeCurrent = false;

        public void OnEnable()
        {
            EventManager.instance.AddListener<LanderLandedEvent>(CallEvent);
        }
        public void OnDisable()
        {
            EventManager.instance.RemoveListener<LanderLandedEvent>(CallEvent);
        }

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            windowSize = new Vector2(200, 70);
        }

        /// <summary>
        /// Events arriving while the next node is not active are dropped unless
        /// registerBeforeCurrent is set.
        /// </summary>
        public void CallEvent(LanderLandedEvent _event)
        {
            if(nextNode[0] == flowReactor.currentNode && flowReactor.runSerialSequenceIndex == sequenceIndex)
            {
                nextNode[0].OnEvent(id);
            }
            else if(registerBeforeCurrent)
            {
                flowReactor.AddEventToStack(nextNode[0], id);
            }
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "LanderLandedEvent", _editorSkin.GetStyle("Node"));
        }

        /// <summary>
        /// The param value is ignored; only the configured id is passed on.
        /// </summary>
        public override void DoNode<T>(T param)
        {
            if(registerBeforeCurrent)
            {
                flowReactor.AddEventToStack(nextNode[0], id);
            }
            else
            {
                nextNode[0].OnEvent(id);
            }
        }
        
        private void DoWindow(int _id)
        {
            GUILayout.Label("event ID:");
            id = GUILayout.TextField(id);
            registerBeforeCurrent = GUILayout.Toggle(registerBeforeCurrent, "Register before current");
            DefaultGUI(_id, windowRect, flowReactor);
            GUI.DragWindow();
        }
    }
}
