/*
 * Flow node that listens for the Mission 20 monolith-installed event while enabled. The first time
 * the reported count reaches monolithsCountListener, it sends its id to the node on output 0.
 * DoNode is empty, so reaching the node does nothing. Delivery happens at once if the next node is
 * the current node in the same run sequence; otherwise it is queued on the flow reactor's event
 * stack when registerBeforeCurrent is set.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
	[NodeData("Event", "MonolithInstalledEventListener", false, 1)]
	public class M20MonolithInstalledEventListener : Node {

		public string id = string.Empty;
		public bool registerBeforeCurrent;
		public int monolithsCountListener = 19;
		/// <summary>
		/// Latches on the first qualifying event, so later counts never trigger again, even if that
		/// event was neither delivered nor queued.
		/// </summary>
		bool activated;

		void OnEnable () {
			EventManager.instance.AddListener<Mission20MonolithInstalledEvent>(CallEvent);
		}

		void OnDisable()
		{
			EventManager.instance.RemoveListener<Mission20MonolithInstalledEvent>(CallEvent);
		}

		public override void Init (FlowReactor _flowReactor, int _nodeIndex)
        {
			base.Init(_flowReactor, _nodeIndex);
			windowSize = new Vector2(200, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
        {
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "MonolithInstalledEventListener", _editorSkin.GetStyle("Node"), new GUILayoutOption[0]);
		}

		void DoWindow(int _id)
		{
            if (GUILayout.Button("Call Event"))
            {
                nextNode[0].OnEvent(id);
            }
			GUILayout.FlexibleSpace();
			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}

        public void CallEvent(Mission20MonolithInstalledEvent _event)
        {
			// With the default of 19, a count of 18 is ignored and 19 or more triggers.
			if (_event.monolithCount >= monolithsCountListener && !activated)
			{
				activated = true;
				// call from here
				if (nextNode[0] == flowReactor.currentNode && flowReactor.runSerialSequenceIndex == sequenceIndex)
				{
					nextNode[0].OnEvent(id);
				}
				else if (registerBeforeCurrent)
				{
					flowReactor.AddEventToStack(nextNode[0], id);
				}
			}
        }
    
		public override void DoNode<T>(T param)
		{
		}
	}
}
