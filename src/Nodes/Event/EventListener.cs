/*
 * Subscribes to the global event broadcast while enabled and maps each output slot i to the event
 * name in events[i]. For a matching event it either stacks the event on the reactor, to be
 * delivered when the target node next runs, or calls OnEvent on the target at once. The immediate
 * call happens only when the target is the reactor's current node and the reactor is running this
 * node's sequence. The window keeps events and outputs the same length as rows are added or
 * removed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("Event", "Listens to events", false, 1)]
    public class EventListener : Node
    {
        public bool registerBeforeCurrent = false;
        public string eventID = string.Empty;        
        public List<string> events = new List<string>();
        
        /// <summary>
        /// Paired with OnDisable, so the static event holds this handler only while the node is
        /// enabled.
        /// </summary>
        public void OnEnable()
        {
            FlowReactorEvents.NewEvent += CallEvent;
        }

        public void OnDisable()
        {
            FlowReactorEvents.NewEvent -= CallEvent;
        }

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            windowSize = new Vector2(200, 70);
            // Resets to a single empty name. events.Count must stay at least nextNode.Count, or
            // CallEvent throws when it indexes events.
            events = new List<string>();
            events.Add(string.Empty);
        }

        public void CallEvent(string _eventID)
        {
            // launch node if event id is registered to this event listener            
            for(int i=0; i < nextNode.Count; i++)
            {
                // Unconnected outputs are skipped even when their event name matches.
                if(_eventID == events[i] && nextNode[i] != null)
                {
                    // register before current node
                    if (registerBeforeCurrent)
                    {
                        // There is no break on this path, so every connected output whose name
                        // matches gets its own stack entry.
                        flowReactor.AddEventToStack(nextNode[i], _eventID);
                    }                
                    // launch event to currentNode
                    else
                    {
                        // If the target is not running right now, the event is dropped on this
                        // path.
                        if (nextNode[i] == flowReactor.currentNode && flowReactor.runSerialSequenceIndex == sequenceIndex)
                        {
                            nextNode[i].OnEvent(_eventID);
                            // Only the first matching output that is the current node receives the
                            // event.
                            break;
                        }
                        
                    }
                }
            }
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Event Listener", _editorSkin.GetStyle("NodeEvent"));
        }

        void DoWindow(int _id)
        {          
            // event ids
            for (int i = 0; i < nextNode.Count; i++)
            {
                GUILayout.BeginHorizontal();
                // The first row's remove button is greyed out, so the node always keeps at least
                // one output.
                if (i == 0)
                {
                    GUI.enabled = false;
                } else
                {
                    GUI.enabled = true;
                }

                if(GUILayout.Button("x", GUILayout.Width(20)))
                {
                    // The output and its event name are removed together so the two lists stay
                    // aligned. The loop then closes the open row and stops, because the list
                    // changed while it was being iterated.
                    flowReactor.RemoveOutput(_id, i);
                    events.RemoveAt(i);
                    GUILayout.EndHorizontal();
                    break;
                }
                GUI.enabled = true;

                GUILayout.Label("event:");
                events[i] = GUILayout.TextField(events[i]);
                GUILayout.EndHorizontal();
            }

            // new output button
            if (GUILayout.Button("Add Event output"))
            {
                // Adds an unconnected output and an empty event name together, keeping index i the
                // same in both lists.
                flowReactor.AddNewOutput(_id);
                events.Add(string.Empty);
            }

            registerBeforeCurrent = GUILayout.Toggle(registerBeforeCurrent, "Register before current");

            DefaultGUI(_id, this.windowRect, flowReactor);
            GUI.DragWindow();
        }
    }
}
