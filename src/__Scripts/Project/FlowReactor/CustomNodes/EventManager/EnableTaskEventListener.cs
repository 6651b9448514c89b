/*
 * Flow node that forwards EnableTaskEvent, which the EnableTask node raises, to the node on its
 * first output, and subscribes only while enabled. When the event arrives and that next node is
 * the flow's current node in the same serial sequence, its OnEvent runs at once. Otherwise, with
 * registerBeforeCurrent set, the event is stacked for that node through AddEventToStack; without
 * it, the event is dropped.
 */
using UnityEngine; 
using TypeReferences;

namespace calnelio.FlowReactor
{
    [NodeData("Event", "Listen to a game event", false, 1)]
    public class EnableTaskEventListener : Node {

        public bool registerBeforeCurrent;

        public void OnEnable() {

            EventManager.instance.AddListener<EnableTaskEvent>(CallEvent);

        }

        public void OnDisable() {

            EventManager.instance.RemoveListener<EnableTaskEvent>(CallEvent);

        }

        public override void Init(FlowReactor _fr, int _nodeIndex) {
            windowSize = new Vector2(200, 70);
        }
        
        public void CallEvent(EnableTaskEvent _event) {

            if (nextNode[0] == flowReactor.currentNode && flowReactor.runSerialSequenceIndex == sequenceIndex) {

                nextNode[0].OnEvent(string.Empty);

            }  else if (registerBeforeCurrent) {

                flowReactor.AddEventToStack(nextNode[0], string.Empty);

            }

        }

        public override void DoGUI(int _id, GUISkin _editorSkin) {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Enable Task Event Listener", _editorSkin.GetStyle("Node"));
        }
        
        /// <summary>
        /// Forwards in the same way as CallEvent, but without the current-node check.
        /// </summary>
        public override void DoNode<T>(T param) {

            if (registerBeforeCurrent) {

                flowReactor.AddEventToStack(nextNode[0], string.Empty);

            } else {

                nextNode[0].OnEvent(string.Empty);

            }

        }
        
        void DoWindow(int _id) {

            registerBeforeCurrent = GUILayout.Toggle(registerBeforeCurrent, "Register before current");

            DefaultGUI(_id, windowRect, flowReactor);
            GUI.DragWindow();

        }
        
    }
}
