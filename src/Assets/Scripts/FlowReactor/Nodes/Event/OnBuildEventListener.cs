/*
 * Reacts to a per-building build event and advances a FlowReactor graph once a set number of
 * buildings with one id exist. CallEvent is subscribed to the EventManager singleton while the
 * node is enabled and removed when it is disabled. On an event whose idString equals the
 * configured id, it counts matching entries in BuildManager's built list. When that total equals
 * buildCount exactly, it either runs the next node now or stacks it for later. DoWindow edits the
 * id, the count text and the queue flag.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
    /// <summary>
    /// Raise event when a building has been built.
    /// </summary>
    [NodeDataAttribute("Event", "Listen to a game event", false)]
    public class OnBuildEventListener : Node
    {
        /// <summary>
        /// Target building total; DoWindow sets it from buildCountString on every GUI pass.
        /// </summary>
        public int buildCount = 1;
        public string id = string.Empty;
        public string buildCountString = string.Empty;
        /// <summary>
        /// Lets an event be queued on the flow's stack when the next node is not yet current,
        /// rather than dropped.
        /// </summary>
        public bool registerBeforeCurrent;

        public OnBuildEventListener()
        {
        }

        public void OnEnable()
        {
            EventManager.instance.AddListener<OnBuildEvent>(CallEvent);
        }

        public void OnDisable()
        {
            EventManager.instance.RemoveListener<OnBuildEvent>(CallEvent);
        }

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            windowSize = new Vector2(200, 70);
        }

        /// <summary>
        /// Listen to the event.
        /// </summary>
        /// <param name="_event">The Event.</param>
        public void CallEvent(OnBuildEvent _event)
        {
            if (_event.idString == id)
            {
                // Counts the total number of built entries with this id, not just the one that
                // raised the event. With buildCount 2 it fires as the second building appears,
                // while a third build gives 3 != 2 and triggers nothing.
                var count = 0;
                for (int i = 0; i < BuildManager.Instance.buildedBuildings.Count; i++)
                    if (BuildManager.Instance.buildedBuildings[i].id == id)
                        count++;

                if (count == buildCount)
                {
                    // Direct dispatch needs both the next node to be the flow's current node and
                    // the running serial sequence to be this node's own.
                    if (nextNode[0] == flowReactor.currentNode && flowReactor.runSerialSequenceIndex == sequenceIndex)
                    {
                        nextNode[0].OnEvent(id);
                    }
                    else if (registerBeforeCurrent)
                        flowReactor.AddEventToStack(nextNode[0], id);
                }
            }
        }

        /// <summary>
        /// Draw the node GUI.
        /// </summary>
        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "OnBuild", _editorSkin.GetStyle("Node"));
        }

        /// <summary>
        /// DoNode.
        /// </summary>
        /// <param name="param">Parameter.</param>
        public override void DoNode<T>(T param)
        {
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
            GUILayout.Label("number of buildings:");
            buildCountString = GUILayout.TextField(buildCountString);
            // A failed parse, including empty text, resets buildCount to 1, so the node never
            // keeps the 0 that TryParse writes on failure.
            if (!int.TryParse(buildCountString, out buildCount))
                buildCount = 1;
            registerBeforeCurrent = GUILayout.Toggle(registerBeforeCurrent, "Register before current");
            DefaultGUI(_id, windowRect, flowReactor);
            GUI.DragWindow();
        }
    }
}
