/*
 * Shows an editor window labelled as an empty node; when run, it marks output slot 0 as fired and
 * does not call DoNextNode, so the reactor queues nothing after it. Unlike several other nodes,
 * its Init does not call base.Init.
 */
using UnityEngine;

/// <summary>
/// This is an example node
/// </summary>
namespace calnelio.FlowReactor
{
    [NodeData("Flow", "This is only an example node", false, 1)]
    public class EmptyNode : Node
    {
        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            windowSize = new Vector2(100, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "empty node", _editorSkin.GetStyle("Node"));
        }

        public void DoWindow(int _id)
        {
            GUILayout.FlexibleSpace(); // used to push window size to minimum
            DefaultGUI(_id, this.windowRect, flowReactor);
            GUI.DragWindow();
        }

        public override void DoNode<T>(T param)
        {
            // Slot 0 must already exist in slots, or this assignment throws.
            slots[0] = true;
        }
    }
}
