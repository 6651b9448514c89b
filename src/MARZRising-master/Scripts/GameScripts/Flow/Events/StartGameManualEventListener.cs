/*
 * Subscribes to StartGameManuallyEvent while enabled and passes each occurrence on to the node
 * connected at output 0, tagged with the eventID typed into the node window. OnEnable and
 * OnDisable pair AddListener with RemoveListener on the same CallEvent method, so the subscription
 * lasts exactly as long as the node is enabled.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
	[NodeData("Event","Listen to a game event", false, 1)]
	public class StartGameManualEventListener : Node
	{
		public string eventID;
		public bool registerBeforeCurrent = false;

        public StartGameManualEventListener()
		{

		}
		public void OnEnable()
		{
			EventManager.instance.AddListener<StartGameManuallyEvent>(CallEvent);
		}
		public void OnDisable()
		{
			EventManager.instance.RemoveListener<StartGameManuallyEvent>(CallEvent);
		}
		public override void Init (FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(200,70);
		}

        public void CallEvent(StartGameManuallyEvent _event)
		{
			// The event is delivered at once only if the target is already the running node of
			// this node's sequence. An early event is queued when registerBeforeCurrent is on and
			// lost otherwise.
			if(nextNode[0] == flowReactor.currentNode && flowReactor.runSerialSequenceIndex == sequenceIndex)
                    nextNode[0].OnEvent(eventID);
			else if(registerBeforeCurrent)
                flowReactor.AddEventToStack(nextNode[0],eventID);

		}
		public override void DoGUI (int _id,GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "StartGameManualEventListener",_editorSkin.GetStyle("Node"));
		}
		void DoWindow (int _id)
		{
			GUILayout.Label("event ID:");
			eventID = GUILayout.TextField(eventID);
			registerBeforeCurrent = GUILayout.Toggle(registerBeforeCurrent,"Register before current");
			DefaultGUI(_id,windowRect,flowReactor);
			GUI.DragWindow();
		}
	}
}
