/*
 * Advances a FlowReactor graph when an enemy with a configured id is killed. While the node is
 * enabled, CallEvent is registered with the EventManager singleton for KilledEvent. Any kill whose
 * id equals enemyID either triggers the first connected node immediately or queues it on the
 * flow's event stack. The enemy id is also the string handed to the next node. DoWindow edits that
 * id and the queue flag.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
    /// <summary>
    /// Raise event when enemy dead.
    /// </summary>
    [NodeDataAttribute("Event", "Listen to a game event", false)]
    public class OnEnemyDeadEventListener : Node
    {
        /// <summary>
        /// Matched exactly against KilledEvent.id. With an empty value, only kills whose id is
        /// empty match.
        /// </summary>
        public string enemyID = string.Empty;
        /// <summary>
        /// When set, a kill that happens while the next node is not yet current is stacked instead
        /// of ignored.
        /// </summary>
        public bool registerBeforeCurrent;

        public OnEnemyDeadEventListener()
        {
        }

        public void OnEnable()
        {
            EventManager.instance.AddListener<KilledEvent>(CallEvent);
        }

        public void OnDisable()
        {
            EventManager.instance.RemoveListener<KilledEvent>(CallEvent);
        }

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            windowSize = new Vector2(200, 70);
        }

        /// <summary>
        /// Listen to the event.
        /// </summary>
        /// <param name="_event">The Event.</param>
        public void CallEvent(KilledEvent _event)
        {
            if (_event.id == enemyID)
            {
                // Each matching kill is handled independently, so two kills of the same id either
                // trigger twice or stack twice.
                if (nextNode[0] == flowReactor.currentNode && flowReactor.runSerialSequenceIndex == sequenceIndex)
                {
                    // Direct call because the next node is current and the flow is running this
                    // node's sequence.
                    nextNode[0].OnEvent(enemyID);
                }
                else if (registerBeforeCurrent)
                    flowReactor.AddEventToStack(nextNode[0], enemyID);
            }
        }

        /// <summary>
        /// Draw the node GUI.
        /// </summary>
        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "OnEnemyDead Event Listener", _editorSkin.GetStyle("Node"));
        }

        /// <summary>
        /// DoNode.
        /// </summary>
        /// <param name="param">Parameter.</param>
        public override void DoNode<T>(T param)
        {
            // Reached through the flow, this forwards without waiting for a kill.
            if (registerBeforeCurrent)
                flowReactor.AddEventToStack(nextNode[0], enemyID);
            else
                nextNode[0].OnEvent(enemyID);
        }

        /// <summary>
        /// DoWindow.
        /// </summary>
        private void DoWindow(int _id)
        {
            GUILayout.Label("enemy id:");
            enemyID = GUILayout.TextField(enemyID);
            registerBeforeCurrent = GUILayout.Toggle(registerBeforeCurrent, "Register before current");
            DefaultGUI(_id, windowRect, flowReactor);
            GUI.DragWindow();
        }
    }
}
