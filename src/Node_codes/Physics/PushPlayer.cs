using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("Example")]
    public class PushPlayer : Node
    {
        public Rigidbody player;
        public float strength;

        [HideInInspector]
        public Rect winSize = new Rect(100, 100, 200, 70);

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            if (windowRect.size.x == 0f) { windowRect = winSize; }

            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Push player", _editorSkin.GetStyle("Node"));
        }

        public void DoWindow(int _id)
        {
            DefaultGUI(_id, this.windowRect, flowReactor);
            GUI.DragWindow();
        }
        
        public override void DoNode<T>(T param)
        {
            // this is simple node. We just de force to rigidbody without delay. we set slot to true here and call it done
            player.AddForce(transform.up * strength);
            slots[0] = true;
        }
    }
}
