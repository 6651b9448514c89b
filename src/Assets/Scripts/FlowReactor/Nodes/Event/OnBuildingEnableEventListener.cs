/*
 * Advances a FlowReactor graph when an EnableBuildingEvent names a watched building. While the
 * node is enabled, CallEvent is registered with the EventManager singleton. CallEvent matches the
 * event's dataID against the ids list, or against the single id when that list is null or empty. A
 * match either triggers the first connected node or pushes it onto the flow's event stack.
 * DoWindow edits only the single id and the queue flag.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
    /// <summary>
    /// Register call back when the building is enabled.
    /// </summary>
    [NodeDataAttribute("Event", "Listen to a game event", false)]
    public class OnBuildingEnableEventListener : Node
    {
        public string id = string.Empty;

        /// <summary>
        /// When it holds entries, it replaces the single id as the match set; any one entry
        /// matching is enough.
        /// </summary>
        public System.Collections.Generic.List<string> ids = new System.Collections.Generic.List<string>();
        public bool registerBeforeCurrent;

        public OnBuildingEnableEventListener()
        {
        }

        public void OnEnable()
        {
            EventManager.instance.AddListener<EnableBuildingEvent>(CallEvent);
        }

        public void OnDisable()
        {
            EventManager.instance.RemoveListener<EnableBuildingEvent>(CallEvent);
        }

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            windowSize = new Vector2(200, 70);
        }

        /// <summary>
        /// Listen to the event.
        /// </summary>
        /// <param name="_event">The Event.</param>
        public void CallEvent(EnableBuildingEvent _event)
        {
            var check = false;
            // With ids = ["a","b"], an event with dataID "b" sets check. If the list is empty,
            // only an exact match with id counts.
            if (ids != null && ids.Count > 0)
            {
                for (var i = 0; i < ids.Count; i++)
                {
                    if (_event.dataID == ids[i])
                        check = true;
                }
            }
            else if (_event.dataID == id)
                check = true;

            if (check)
            {
                // Whichever entry matched, the id field, not the list entry, is what gets passed
                // on to the next node.
                if (nextNode[0] == flowReactor.currentNode && flowReactor.runSerialSequenceIndex == sequenceIndex)
                {
                    // Runs the next node right away because it is the flow's current node in this
                    // node's serial sequence.
                    nextNode[0].OnEvent(id);
                }
                else if (registerBeforeCurrent)
                    flowReactor.AddEventToStack(nextNode[0], id);
            }
        }

        /// <summary>
        /// Draw the node GUI.
        /// </summary>
        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "On Building Enabled", _editorSkin.GetStyle("Node"));
        }

        /// <summary>
        /// DoNode.
        /// </summary>
        /// <param name="param">Parameter.</param>
        public override void DoNode<T>(T param)
        {
            // When reached by the flow itself, this passes control onward without waiting for an
            // event, either queued or immediate as the flag selects.
            if (registerBeforeCurrent)
                flowReactor.AddEventToStack(nextNode[0], id);
            else
                nextNode[0].OnEvent(id);
        }

        /// <summary>
        /// DoWindow.
        /// </summary>
        private void DoWindow(int _id)
        {
            GUILayout.Label("building id:");
            id = GUILayout.TextField(id);
            registerBeforeCurrent = GUILayout.Toggle(registerBeforeCurrent, "Register before current");
            DefaultGUI(_id, windowRect, flowReactor);
            GUI.DragWindow();
        }
    }
}
