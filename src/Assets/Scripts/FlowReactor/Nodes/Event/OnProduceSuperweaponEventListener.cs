/*
 * Advances a FlowReactor graph when a superweapon whose id is in a configured list is produced.
 * While the node is enabled, CallEvent is registered with the EventManager singleton. Init resets
 * the list to one empty entry, and DoWindow draws one text field per existing entry. For each
 * entry equal to the event's id, CallEvent runs or stacks the first connected node, forwarding the
 * matched entry as the event id.
 */
using UnityEngine;
using System.Collections.Generic;

namespace calnelio.FlowReactor
{
    /// <summary>
    /// Raise event when a superweapon is produced.
    /// </summary>
    [NodeDataAttribute("Event", "Listen to a game event", false)]
    public class OnProduceSuperweaponEventListener : Node
    {
        /// <summary>
        /// Match set; Init replaces it with a single empty string, so no other entries exist until
        /// something adds them.
        /// </summary>
        public List<string> ids;
        public bool registerBeforeCurrent;

        public OnProduceSuperweaponEventListener()
        {
        }

        public void OnEnable()
        {
            EventManager.instance.AddListener<OnSuperweaponProduceEvent>(CallEvent);
        }

        public void OnDisable()
        {
            EventManager.instance.RemoveListener<OnSuperweaponProduceEvent>(CallEvent);
        }

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            // Overwrites any list already held, so each Init starts from [""].
            ids = new List<string>();
            ids.Add(string.Empty);
            windowSize = new Vector2(200, 70);
        }

        /// <summary>
        /// Listen to the event.
        /// </summary>
        /// <param name="_event">The Event.</param>
        public void CallEvent(OnSuperweaponProduceEvent _event)
        {
            // Checks every entry, so duplicate entries trigger once each. With ids ["a","a"], one
            // event with id "a" fires or stacks the next node twice.
            for (int i = 0; i < ids.Count; i++)
            {
                if (_event.id == ids[i])
                {
                    // Direct dispatch requires the next node to be current in this node's
                    // sequence; otherwise the flag decides whether to queue.
                    if (nextNode[0] == flowReactor.currentNode && flowReactor.runSerialSequenceIndex == sequenceIndex)
                    {
                        nextNode[0].OnEvent(ids[i]);
                    }
                    else if (registerBeforeCurrent)
                        flowReactor.AddEventToStack(nextNode[0], ids[i]);
                }
            }
        }

        /// <summary>
        /// Draw the node GUI.
        /// </summary>
        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "OnSuperweaponProduceEvent", _editorSkin.GetStyle("Node"));
        }

        /// <summary>
        /// DoNode.
        /// </summary>
        /// <param name="param">Parameter.</param>
        public override void DoNode<T>(T param)
        {
        }

        /// <summary>
        /// DoWindow.
        /// </summary>
        private void DoWindow(int _id)
        {
            // Edits entries in place; the number of fields equals the current list length.
            for (int i = 0; i < ids.Count; i++)
            {
                ids[i] = GUILayout.TextField(ids[i]);
            }
            registerBeforeCurrent = GUILayout.Toggle(registerBeforeCurrent, "Register before current");
            DefaultGUI(_id, windowRect, flowReactor);
            GUI.DragWindow();
        }
    }
}
