/*
 * Matches the id of each UnlockSpecialWeaponsEvent against an editable list and forwards every
 * match to the node at output 0. Init creates the list with one empty entry, and the editor window
 * draws one text field per entry. Running the node does nothing, so only the event drives it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace calnelio.FlowReactor
{
	[NodeData("Event","Listen to a game event", false, 1)]
	public class OnSuperweaponProducedEventListener : Node
	{
		public List<string> ids;
		public bool registerBeforeCurrent = false;
		public OnSuperweaponProducedEventListener()
		{
		
		}
		public void OnEnable()
		{
			EventManager.instance.AddListener<UnlockSpecialWeaponsEvent>(CallEvent);
		}
		public void OnDisable()
		{
			EventManager.instance.RemoveListener<UnlockSpecialWeaponsEvent>(CallEvent);
		}
		public override void Init (FlowReactor _fr, int _nodeIndex)
		{
			// Init replaces any existing list, leaving a single empty id.
			ids = new List<string>();
			ids.Add(string.Empty);
			windowSize = new Vector2(200,70);
		}
		public void CallEvent(UnlockSpecialWeaponsEvent _event)
		{
			// Each list entry equal to the event id triggers its own delivery, so an id listed
			// twice is forwarded twice.
			for(int i = 0; i < ids.Count; i++)
			{
				if(_event.id == ids[i])
				{
					// Delivered now if the target is current in this sequence, queued if
					// registerBeforeCurrent is on, dropped otherwise.
					if(nextNode[0] == flowReactor.currentNode && flowReactor.runSerialSequenceIndex == sequenceIndex)
						nextNode[0].OnEvent(ids[i]);
					else if(registerBeforeCurrent)
						flowReactor.AddEventToStack(nextNode[0],ids[i]);
				}
			}
			
		}
		public override void DoGUI (int _id,GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "OnSuperweaponProducedEvent",_editorSkin.GetStyle("Node"));
		}
		public override void DoNode<T> (T param)
		{
		}
		void DoWindow (int _id)
		{
			for(int i = 0; i < ids.Count;i++)
			{
				ids[i] = GUILayout.TextField(ids[i]);
			}
			registerBeforeCurrent = GUILayout.Toggle(registerBeforeCurrent,"Register before current");
			DefaultGUI(_id,windowRect,flowReactor);
			GUI.DragWindow();
		}
	}
}
