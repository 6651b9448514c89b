/*
 * Base component for flow-graph nodes. It keeps a node's wiring (nextNode, inputNode, slots), its
 * editor window geometry (windowRect, windowSize) and virtual hooks that subclasses override:
 * Init, DoGUI, DoNode and OnEvent, whose base bodies are empty. The editor helpers work on the
 * node list of flowReactor.sequences[flowReactor.currentSequenceIndex], so flowReactor must be
 * assigned before they run. NodeSetStart reorders that list and NodeDuplicate appends to it.
 * SnapToGrid and MoveChilds only change window positions, and MoveChilds recurses through nextNode
 * to drag a whole branch.
 */
using UnityEngine;
using System.Collections.Generic;

namespace calnelio.FlowReactor
{
    [System.Serializable]
    public class Node : MonoBehaviour
    {
        /// <summary>
        /// Owning graph runner; NodeSetStart, NodeDuplicate and MoveChilds all dereference it.
        /// </summary>
        [HideInInspector]
        public FlowReactor flowReactor;
        [HideInInspector]
        public bool listenToEvent;
        [HideInInspector]
        public int ID;
        [HideInInspector]
        public string type;
        [HideInInspector]
        public string category;
        [HideInInspector]
        public int sequenceIndex;
        [HideInInspector]
        public string description = string.Empty;
        [HideInInspector]
        public bool isGroup;
        [HideInInspector]
        public bool isPortal;


        [HideInInspector]
        public List<bool> slots;
        /// <summary>
        /// Downstream nodes walked by MoveChilds; null entries are allowed and skipped there.
        /// </summary>
        [HideInInspector]
        public List<Node> nextNode;
        [HideInInspector]
        public Node inputNode;
        [HideInInspector]
        public int inputNodeCount;
        [HideInInspector]
        public int inputEventNodeCount;

        [HideInInspector]
        public Node groupNode;
        public bool isHidden;

        [HideInInspector]
        public Color groupColor;
        [HideInInspector]
        public bool isWrapped;
        [HideInInspector]
        public Sequence nextSequence;

       

        private Color colGreen = new Color(0.43137255f, 0.74509805f, 0.5882353f);
        private Color colRed = new Color(0.6666667f, 0.23529412f, 0.23529412f);
        private Color colBlue = new Color(0.3529412f, 0.5882353f, 0.78431374f);

        /// <summary>
        /// Window rectangle in the graph editor; subclasses overwrite it every GUI pass with the
        /// result of GUILayout.Window, and SnapToGrid, NodeDuplicate and MoveChilds shift its
        /// position.
        /// </summary>
        [HideInInspector]
        public Rect windowRect;
        [HideInInspector]
        public Vector2 windowSize;

        [HideInInspector]
        public bool breakpoint;

        private Rect nodeContextWindow = new Rect(0f, 0f, 0f, 0f);
        private int contextMenuSelected = -1;
        private string[] contextMenuOptions = new string[] { "", "set start", "set breakpoint", "duplicate", "edit script", "delete" };
        private string[] contextEventMenuOptions = new string[] { "", "duplicate", "edit script", "delete" };
        private bool showNodeContextMenu = false;

        private string[] contextGroupMenuOptions = new string[] { "", "duplicate", "delete group", "delete group + content" };
        private double clickTime = 0;
        private double doubleClickTime = 0.2;
        private bool selectedOutput;

        [HideInInspector]
        public bool isMoving;
        private bool mouseIsUp;
        /// <summary>
        /// Marked NonSerialized, so it is null after the object is loaded until something assigns
        /// it again.
        /// </summary>
        [System.NonSerialized]
        [HideInInspector]
        public GUISkin editorSkin;
        private Vector2 lastZoomCoordsOrigin;



        /// <summary>
        /// Subclasses call this base and then set windowSize.
        /// </summary>
        public virtual void Init(FlowReactor _flowReactor, int _nodeIndex)
        {

        }

        /// <summary>
        /// Entry for event input; ShowTask overrides it to run its task when an event arrives.
        /// </summary>
        public virtual void OnEvent(string _value)
        {
           
        }

        /// <summary>
        /// Called when the flow reaches this node; the shown subclasses end by calling
        /// flowReactor.DoNextNode with an output slot index.
        /// </summary>
        public virtual void DoNode<T>(T param)
        {

        }

        public virtual void DoGUI(int _id, GUISkin _editorSkin)
        {

        }

        public virtual void DefaultGUI(int _id, Rect _windowRect, FlowReactor _fr)
        {

        }

        private void NodeMenu(int _id)
        {
            contextMenuSelected = -1;

            switch (contextMenuSelected)
            {
                case 0:
                    contextMenuSelected = -1;
                    break;
                case 1:
                    NodeSetStart(_id);
                    break;
                case 2:
                    breakpoint = !breakpoint;
                    break;
                case 3:
                    NodeDuplicate(_id);
                    break;
                case 4:
                    NodeEditScript(_id);
                    break;
                case 5:
                    NodeDelete(_id);
                    break;
            }
        }

        private void NodeMenuEvent(int _id)
        {
            contextMenuSelected = -1;

            switch (contextMenuSelected)
            {
                case 0:
                    contextMenuSelected = -1;
                    break;            
                case 1:
                    NodeDuplicate(_id);
                    break;
                case 2:
                    NodeEditScript(_id);
                    break;
                case 3:
                    NodeDelete(_id);
                    break;
            }
        }

        private void NodeMenuGroup(int _id)
        {
            contextMenuSelected = -1;

            switch (contextMenuSelected)
            {
                case 0:
                    contextMenuSelected = -1;
                    break;
                case 1:                    
                    NodeDuplicate(_id);
                    break;
                case 2:                    
                    NodeDelete(_id);
                    break;
                case 3:
                    NodeDeleteContent(_id);
                    break;
            }
        }


        /// <summary>
        /// Moves the node at _id to index 0 of the current sequence, unless its category is
        /// "Event". Example: nodes [A, B, C] with _id 2 become [C, A, B], so every node that was
        /// before it shifts up by one index.
        /// </summary>
        private void NodeSetStart(int _id)
        {
            if (flowReactor.sequences[flowReactor.currentSequenceIndex].nodes[_id].category != "Event")
            {
                Node trans = flowReactor.sequences[flowReactor.currentSequenceIndex].nodes[_id];
                flowReactor.sequences[flowReactor.currentSequenceIndex].nodes.RemoveAt(_id);
                flowReactor.sequences[flowReactor.currentSequenceIndex].nodes.Insert(0, trans);
            }

            contextMenuSelected = -1;
        }

        private void NodeDuplicate(int _id)
        {

            // Instantiate clones the node's whole GameObject; the clone is parented under the
            // current sequence and appended to the end of its node list.
            GameObject go = (GameObject)Instantiate(flowReactor.sequences[flowReactor.currentSequenceIndex].nodes[_id].gameObject);
            go.name = "Node";
            go.transform.parent = flowReactor.sequences[flowReactor.currentSequenceIndex].transform;
            Node node = go.GetComponent<Node>();
            flowReactor.sequences[flowReactor.currentSequenceIndex].nodes.Add(node);

            // Offsets the copy by 20 units on each axis so it is not drawn exactly on top of the
            // original.
            node.windowRect = new Rect(node.windowRect.x + 20, node.windowRect.y + 20, node.windowRect.width, node.windowRect.height);

            contextMenuSelected = -1;
        }

        private void NodeEditScript(int _id)
        {

        }

        private void NodeDelete(int _id)
        {

        }

        private void NodeDeleteContent(int _id)
        {

        }

        /// <summary>
        /// Rounds the window position to the nearest multiple of 30 and leaves the size alone.
        /// Example: x 44 gives 44/30 = 1.47, which rounds to 1, so x becomes 30; x 46 gives 1.53,
        /// which rounds to 2, so x becomes 60.
        /// </summary>
        public void SnapToGrid()
        {
            float _gap = 30;
            windowRect.position = new Vector2(Mathf.Round(windowRect.position.x / _gap) * _gap, Mathf.Round(windowRect.position.y / _gap) * _gap);
        }

        /// <summary>
        /// Recursively moves every node reachable through nextNode by half of _delta. Example: a
        /// delta of (10, 0) moves a child 5 units, and that child's own call moves the grandchild
        /// another 5. The walk stops at flowReactor.startMoveBranchNode.
        /// </summary>
        public void MoveChilds(Vector2 _delta, Node _lastNode, Node _startNode)
        {
            // Holds the previous non-null entry, so the same node listed twice in a row is moved
            // only once; repeats that are not adjacent are moved again.
            Node s = null; 

            for (int i = 0; i < nextNode.Count; i++)
            {
                if (nextNode[i] != null)
                {
                    if (nextNode[i] != s)
                    {
                        s = nextNode[i];
                        if (nextNode[i] != flowReactor.startMoveBranchNode)
                        {
                            // The flag is set on the node whose children are being moved, not on
                            // the child.
                            isMoving = true;
                            nextNode[i].windowRect.position += (_delta * 0.5f);
                            nextNode[i].MoveChilds(_delta, this, _startNode);
                        }
                    }       
                }
            }
        }
 

    }

   
    
}
