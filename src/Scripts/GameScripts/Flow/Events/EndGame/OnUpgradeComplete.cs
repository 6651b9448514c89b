/*
 * Waits for an UpgradeBuildingDoneEvent from one building reaching one level and forwards the
 * building id to the node at output 0. The building id comes from the node window, and the event
 * must match both it and upgradeLevel.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
	[NodeData("Event","Listen to a game event", false, 1)]
	public class OnUpgradeCompleteEventListener : Node
	{
		public int upgradeLevel;
		public bool registerBeforeCurrent = false;
		public string id = string.Empty;
		public OnUpgradeCompleteEventListener()
		{

		}
		public void OnEnable()
		{
			EventManager.instance.AddListener<UpgradeBuildingDoneEvent>(CallEvent);
		}
		public void OnDisable()
		{
			EventManager.instance.RemoveListener<UpgradeBuildingDoneEvent>(CallEvent);
		}
		public override void Init (FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(200,70);
		}
		public void CallEvent(UpgradeBuildingDoneEvent _event)
		{
			// Both filters must match. With upgradeLevel 2, the events for the same building
			// reaching level 1 or 3 are ignored.
			if(_event.dataID == id && _event.currentLevel == upgradeLevel)
			{
				// Sent on at once if the target is current in this sequence, queued if
				// registerBeforeCurrent is on, otherwise lost.
				if(nextNode[0] == flowReactor.currentNode && flowReactor.runSerialSequenceIndex == sequenceIndex)
					nextNode[0].OnEvent(id);
				else if(registerBeforeCurrent)
					flowReactor.AddEventToStack(nextNode[0],id);
			}
		}
		public override void DoGUI (int _id,GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "OnUpgradeComplete",_editorSkin.GetStyle("NodeEvent"));
		}
		/// <summary>
		/// Running the node does nothing; only the event moves the flow on.
		/// </summary>
		public override void DoNode<T> (T param)
		{
		}
		void DoWindow (int _id)
		{
			GUILayout.Label("building id:");
			id = GUILayout.TextField(id);
			registerBeforeCurrent = GUILayout.Toggle(registerBeforeCurrent,"Register before current");
			DefaultGUI(_id,windowRect,flowReactor);
			GUI.DragWindow();
		}
	}
}
