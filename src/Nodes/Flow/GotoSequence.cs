/*
 * Lets the user pick a sequence by name in the node window. When run, the node stores that
 * sequence as its nextSequence, records the index on the reactor and calls DoNextNode on slot 0.
 * If slot 0 has a connected node, the flow goes there. If the node has no outputs or slot 0 is
 * empty, DoNextNode jumps to the first node of the chosen sequence.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("Flow", "", false, 0)]
    public class GotoSequence : Node
    {
        /// <summary>
        /// Assigned only in Init. DoNode reads sequences through it but continues the flow through
        /// flowReactor.
        /// </summary>
        public FlowReactor fr;
        public string[] sequenceNames;
        public int selectedSequence;

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            fr = _fr;
            sequenceNames = new string[_fr.sequences.Count];

            for (int i = 0; i < _fr.sequences.Count; i++)
            {
                sequenceNames[i] = _fr.sequences[i].sqname;
            }

            windowSize = new Vector2(200, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {   
            // name refresh
            sequenceNames = new string[flowReactor.sequences.Count];

            for (int i = 0; i < flowReactor.sequences.Count; i++)
            {
                sequenceNames[i] = flowReactor.sequences[i].sqname;
            }

            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Goto sequence", _editorSkin.GetStyle("Node"));
        }

        void DoWindow(int _id)
        {
            GUILayout.BeginHorizontal();
            // One column, so the grid draws one button per sequence, stacked vertically.
            selectedSequence = GUILayout.SelectionGrid(selectedSequence, sequenceNames, 1);
            GUILayout.EndHorizontal();

            DefaultGUI(_id, this.windowRect, flowReactor);
            GUI.DragWindow();
        }

        public override void DoNode<T>(T param)
        {
            // selectedSequence must still be a valid index into fr.sequences when the node runs.
            nextSequence = fr.sequences[selectedSequence];
            fr.currentSequenceIndex = selectedSequence;

            flowReactor.DoNextNode(0, 0, this);
        }
    }
}
