/*
 * Runs a graph of nodes grouped into sequences, with one queue of pending node actions per
 * sequence and a coroutine that runs at most one action per frame. StartFlowReactor builds the
 * queues and seeds the start node. In parallel mode it also clones this GameObject once for every
 * sequence after the first, and each clone runs its own sequence in serial mode. A node that
 * finishes calls DoNextNode, which queues the node on the chosen output, jumps to the first node
 * of the sender's nextSequence, or stops the loop. Events aimed at a node wait in eventStack and
 * are delivered just before that node's action runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace calnelio.FlowReactor
{
    [AddComponentMenu("FlowReactor/Create new")]
    public class FlowReactor : MonoBehaviour
    {
        /// <summary>Current runing sequence index</summary>
        public int currentSequenceIndex = 0;
        /// <summary>Id of the current node in run</summary>
        public int currentNodeID = 0;
        /// <summary>Sequences in this FlowReactor</summary>
        public List<Sequence> sequences = new List<Sequence>();
        /// <summary>point position in window of the node we drag to when adding a new node</summary>
        public Vector2 nodeConnectPoint;
        public Blackboard blackboard;

        public GameObject selectedNodeGO;
        public GameObject lastSelectedNodeGO;
        public Node selectedNode;
        public int selectedNodeIndex = -1;
        public int lastSelectedNodeIndex = -1;
        public int lastSelectedOutput = -1;
        /// <summary>
        /// editorTime holds the Time.time of the last tick, and editorTimeUpdate is the minimum gap
        /// in seconds between ticks.
        /// </summary>
        float editorTime = 0;
        float editorTimeUpdate = 0.01f;
        /// <summary>
        /// Update sets this true for at most one frame per editorTimeUpdate interval and false on
        /// every other frame.
        /// </summary>
        public bool editorUpdate;
        public Vector2 zoomCoordsOrigin = Vector2.zero;

        public bool isDragging;
        public bool dragNodeFromNodeMenu;
        public bool drawModeOn = false;
        public int highlightHandleIndex;
        public Node highlightHandleNode = null;

        #region RUN SETUP

        public RunMode runMode;
        /// <summary>
        /// MainLoop keeps running only while this is true; DoNextNode clears it when the flow has
        /// nowhere left to go.
        /// </summary>
        bool isRunning;

        public enum RunMode
        {
            serial,
            parallel
        }

        // used during serial mode
        public Node currentNode;
        public Node lastNode;

        // used during parallel mode
        int nextSlot;

        object nodeParameters;
        int nextNodeOutput;

        public Node startMoveBranchNode;

        List<Node> currentNodeParallel;

        public enum GlobalMouseEvents
        {
            mouseDown,
            mouseUp,
            mouseDrag,
            scrollWheel,
        }

        /// <summary>MouseXD events that are could be handled directly by the nodes</summary>
        public GlobalMouseEvents globalMouseEvents;

        /// <summary>Keep track of the current node on the queues. list index represent sequence index</summary>
        List<bool> nextNode = new List<bool>();
        /// <summary>Unity can't keep sequence index when using selection grid, this used to keep track of it</summary>
        public int runSerialSequenceIndex = 0;
        /// <summary> Action queue. Every sequence has row. List index represent sequence index </summary>
        List<Queue<NodeAction>> queues = new List<Queue<NodeAction>>();
        /// <summary>Used as stack to store events that target the current node</summary>
        List<EventStack> eventStack = new List<EventStack>();

        #endregion


        /// <summary>
        /// Pairs a closure with the node it runs. MainLoop uses node to match stacked events and to
        /// set currentNode before it invokes action.
        /// </summary>
        public class NodeAction
        {
            public int nodeID;
            public Node node;
            public Action action;
            public List<string> events = new List<string>();

            public NodeAction(Action _action, Node _node)
            {
                node = _node;
                nodeID = _node.ID;
                action = _action;
            }

            public NodeAction(string _event)
            {
                events.Add(_event);
            }
        }

        /// <summary>
        /// Searches the current serial sequence for the node whose GameObject instance ID equals
        /// _startNodeID. If several match, the last match wins; if none match, the flow restarts at
        /// index 0. StartFlowReactor then replaces every queue, which drops any pending actions,
        /// but eventStack is left as it is.
        /// </summary>
        public void Reset(int _startNodeID)
        {
            isRunning = false;
            int id = 0;

            for (int i = 0; i < sequences[runSerialSequenceIndex].nodes.Count; i++)
            {
                if (_startNodeID == sequences[runSerialSequenceIndex].nodes[i].gameObject.GetInstanceID())
                {
                    id = i;
                }
            }

            StartFlowReactor(id);
        }

        void Start()
        {
            StartFlowReactor(0);
        }

        void StartFlowReactor(int _startNodeIndex)
        {
            // When this flag is set the method returns before isRunning is set, so no queue is
            // built and no loop starts.
            if (LevelName.Instance.skirmishMode)
            {
                return;
            }

            isRunning = true;

            // initiate queues. one queue per sequence
            queues = new List<Queue<NodeAction>>();

            for (int i = 0; i < sequences.Count; i++)
            {
                queues.Add(new Queue<NodeAction>());
            }

            switch (runMode)
            {
                case RunMode.serial:
                    // add first node to queue
                    queues[runSerialSequenceIndex].Enqueue(new NodeAction(() => { sequences[runSerialSequenceIndex].nodes[_startNodeIndex].DoNode(0); },
                        sequences[runSerialSequenceIndex].nodes[_startNodeIndex]));
                    StartCoroutine(MainLoop());
                    break;
                case RunMode.parallel:
                    // create serial instance for each additional sequence
                    for (int i = 1; i < sequences.Count; i++)
                    {
                        // The clone copies this component, including parallel mode. Setting it to
                        // serial before its Start runs stops it from cloning again and makes it
                        // run sequence i from the start index 0.
                        var pr = Instantiate(gameObject, gameObject.transform.position, Quaternion.identity);
                        pr.name = sequences[i].sqname + " [INSTANCE]";
                        var serial = pr.GetComponent<FlowReactor>();
                        serial.runMode = RunMode.serial;
                        serial.runSerialSequenceIndex = i;
                    }

                    // add first node to queue. current sequence
                    queues[0].Enqueue(new NodeAction(() => { sequences[0].nodes[_startNodeIndex].DoNode(0); },
                        sequences[0].nodes[_startNodeIndex]));
                    StartCoroutine(MainLoop());
                    break;
            }
        }

        /// <summary>
        /// outputSlot indexes sender.nextNode. For example, with nextNode [A, null], slot 0 queues
        /// A, while slot 1 finds null and moves on to nextSequence or stops the flow. A sender with
        /// no outputs is handled like a null target. The queued closure reads the currentNode
        /// field, not a local, and it gets the right node because MainLoop assigns currentNode =
        /// na.node right before invoking it.
        /// </summary>
        public void DoNextNode<T>(T parameters, int outputSlot, Node sender)
        {
            Sequence currentSequence = sequences[sender.sequenceIndex];
            lastNode = sender;

            if (sender.nextNode.Count > 0)
            {
                currentNode = sender.nextNode[outputSlot];
            }
            else
            {
                currentNode = null;
            }

            if (currentNode != null)
            {
                currentNodeID = currentNode.ID;
                queues[sender.sequenceIndex].Enqueue(new NodeAction(() => { currentNode.DoNode(parameters); }, currentNode));
            }
            else
            {
                // if no next node is found check if there is next sequence
                if (lastNode.nextSequence != null)
                {
                    // we can refresh current sequence index because it not used in serial mode?
                    currentSequence = lastNode.nextSequence;
                    // The jump always enters the target sequence at its first node (index 0).
                    currentNode = currentSequence.nodes[0];
                    currentNodeID = currentNode.ID;
                    // From here on MainLoop dequeues from the new sequence's queue, and the old
                    // queue stays unread.
                    runSerialSequenceIndex = currentNode.sequenceIndex;
                    queues[runSerialSequenceIndex].Enqueue(new NodeAction(() => { currentNode.DoNode(parameters); }, currentNode));
                }
                else
                {
                    // MainLoop sees this on its next check and exits after logging.
                    isRunning = false;
                }
            }
        }

        /// <summary>
        /// Yields one frame per pass even when the queue is empty. This lets the loop wait for
        /// nodes that call DoNextNode later, for example from their own timers or events.
        /// </summary>
        IEnumerator MainLoop()
        {
            while (isRunning)
            {
                if (queues[runSerialSequenceIndex].Count > 0)
                {
                    NodeAction na = queues[runSerialSequenceIndex].Dequeue();

                    // check if there is any event on stack that targets the node
                    for (int i = 0; i < eventStack.Count; i++)
                    {
                        if (eventStack[i].node == na.node)
                        {
                            na.node.OnEvent(eventStack[i].eventValue);
                        }
                    }

                    // remove all events with this node
                    for (int i = eventStack.Count - 1; i >= 0; i--)
                    {
                        if (eventStack[i].node == na.node)
                        {
                            eventStack.RemoveAt(i);
                        }
                    }

                    // Set before the action runs, so closures that read currentNode and any code
                    // that checks it during the call see this node.
                    currentNode = na.node;
                    currentNodeID = currentNode.ID;
                    na.action();
                }

                yield return null;
            }

            Debug.Log("[FlowReactor] Exit main loop");
        }

        public class EventStack
        {
            public int nodeID;
            public Node node;
            public string eventValue;

            public EventStack(Node _node, string _eventValue)
            {
                node = _node;
                nodeID = _node.ID;
                eventValue = _eventValue;
            }
        }

        /// <summary>
        /// An entry matches on both node ID and value. A repeated pair is not added again, so each
        /// pair appears at most once on the stack.
        /// </summary>
        public void AddEventToStack(Node _node, string _value)
        {
            bool isNew = true;
            int index = 0;

            for (int i = 0; i < eventStack.Count; i++)
            {
                if (eventStack[i].nodeID == _node.ID && eventStack[i].eventValue == _value)
                {
                    isNew = false;
                    index = i;
                }
            }

            if (isNew)
            {
                eventStack.Add(new EventStack(_node, _value));
            }
            else
            {
                // update event value
                eventStack[index].eventValue = _value;
            }
        }

        /// <summary>
        /// Example with editorTime = 1.00: at Time.time 1.005 the flag stays false, and at 1.02 it
        /// turns true and editorTime becomes 1.02.
        /// </summary>
        private void Update()
        {
            if (Time.time > editorTimeUpdate + editorTime)
            {
                editorTime = Time.time;
                editorUpdate = true;
            }
            else
            {
                editorUpdate = false;
            }
        }

        /// <summary>
        /// slots and nextNode are kept the same length, and an output index refers to the same
        /// position in both. A new output starts unfired and unconnected.
        /// </summary>
        public void AddNewOutput(int _nodeIndex)
        {
            sequences[currentSequenceIndex].nodes[_nodeIndex].slots.Add(false);
            sequences[currentSequenceIndex].nodes[_nodeIndex].nextNode.Add(null);
        }

        /// <summary>
        /// The check passes whenever nextNode has at least one entry. _outputIndex must be a valid
        /// index in both slots and nextNode.
        /// </summary>
        public void RemoveOutput(int _nodeIndex, int _outputIndex)
        {
            if (sequences[currentSequenceIndex].nodes[_nodeIndex].nextNode.Count - 1 > -1)
            {
                sequences[currentSequenceIndex].nodes[_nodeIndex].slots.RemoveAt(_outputIndex);
                sequences[currentSequenceIndex].nodes[_nodeIndex].nextNode.RemoveAt(_outputIndex);
            }
        }
    }
}
