/*
 * Starts the game on entry by raising StartGameManuallyEvent through the EventManager, then
 * advances the flow to output 0 at once; the node has no settings of its own.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("Action", "Do Start Game Event", false, 1)]
    public class StartGameEvent : Node
    {
        public override void Init(FlowReactor _flowReactor, int _nodeIndex)
        {
            base.Init(_flowReactor, _nodeIndex);

            windowSize = new Vector2(200, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "DoStartGameEvent", _editorSkin.GetStyle("Node"));
        }

        private void DoWindow(int _id)
        {
            // The flexible space pushes the default node controls to the bottom of the window.
            GUILayout.FlexibleSpace();

            DefaultGUI(_id, windowRect, flowReactor);

            GUI.DragWindow();
        }

        public override void DoNode<T>(T param)
        {
            base.DoNode(param);

            EventManager.instance.Raise(new StartGameManuallyEvent());
            flowReactor.DoNextNode(string.Empty, 0, this);
        }
    }
}
