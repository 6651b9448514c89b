/*
 * A background node that gathers the nodes whose top-left corners lie inside its window, moves
 * them with it and can fold them away. On each mouse down while unwrapped it rebuilds its child
 * list and stores each child's offset from the group's corner. Wrapping saves the current size,
 * hides the children and shrinks the window to 200x100. Unwrapping puts each child back at the
 * group's position plus its offset and restores the saved size. The `ok` flag decides whether a
 * left-button drag resizes the group or moves it together with its children.
 */
using System.Collections.Generic;
using UnityEngine;

namespace calnelio.FlowReactor
{
	[NodeData("Group", "Group Node", true, false)]
	public class Group : Node
	{
		/// <summary>
		/// True while the resize corner is armed. While it is true, a left drag resizes the group
		/// instead of moving it.
		/// </summary>
		public bool ok;
		public int guiID;
		public bool hideNodes;
		public string groupTitle = "GROUP";

		public List<ChildNodes> nodeChilds = new List<ChildNodes>();
		/// <summary>
		/// The expanded size, saved at the moment of wrapping and restored by UnhideNodes.
		/// </summary>
		Rect originalSize = new Rect(0, 0, 0, 0);
		Rect wrapedRectSize = new Rect(0, 0, 200, 100);

		public override void Init(FlowReactor _flowReactor, int _nodeIndex)
		{
			groupNode = this;
			// Each channel is drawn from 70 to 200 out of 255, which is about 0.27 to 0.78. This
			// avoids near-black and near-white tints.
			groupColor = new Color(Random.Range(70f, 200f) / 255f, Random.Range(70f, 200f) / 255f, Random.Range(70f, 200f) / 255f, 1f);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			editorSkin = _editorSkin;
			GUI.color = groupColor;
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Group", _editorSkin.GetStyle("Group"));
			GUI.color = Color.white;
		}

		public void DoWindow(int _id)
		{
			// Bring the group node to back
			GUI.BringWindowToBack(_id);

			DefaultGUI(_id, windowRect, flowReactor);

			GUI.color = groupColor;
			var title = new Rect(10, 30, this.windowRect.width - 20, 20);

			if (hideNodes)
			{
				// When wrapped, the toggle fills the body under the title. For the 200x100 wrapped
				// window this gives a 180x50 button at (10,30).
				title = new Rect(10, 30, this.windowRect.width - 20, this.windowRect.height - 50);
			}
			else
			{
				title = new Rect(windowRect.width - 85, 7, 60, 15);
			}

			GUI.color = Color.white;
			if (GUI.Button(title, hideNodes ? "Unwrap" : "Wrap", hideNodes ? "Button" : "miniButton"))
			{
				hideNodes = !hideNodes;
				isWrapped = hideNodes;
				if (!hideNodes)
				{
					UnhideNodes();
				}
				else
				{
					// The size is saved before AddNodesToGroup shrinks the window, so unwrapping
					// can restore it.
					originalSize = new Rect(windowRect.x, windowRect.y, windowRect.width, windowRect.height);
					AddNodesToGroup(true);
				}
			}

			GUI.color = groupColor;
			if (GUI.RepeatButton(new Rect(windowRect.width - 22, windowRect.height - 20, 20, 20), string.Empty, editorSkin.GetStyle("Resize")))
			{
			}

			GUI.color = Color.white;
			GUILayout.FlexibleSpace();

			var resizeRect = new Rect(windowRect.width - 20, windowRect.height - 20, 20, 20);
			// Hovering the bottom-right 20x20 corner arms resizing, but only when no node is being
			// dragged.
			if (resizeRect.Contains(Event.current.mousePosition) && !flowReactor.isDragging)
			{
				ok = true;
			}

			if (Event.current.type == EventType.MouseDown)
			{
				// Membership is refreshed without hiding anything, so the drag that follows moves
				// the nodes that are inside right now.
				if(!hideNodes)AddNodesToGroup(false);
			}

			if (ok && flowReactor.globalMouseEvents == FlowReactor.GlobalMouseEvents.mouseDrag && Event.current.button == 0)
			{
				// Each drag event grows the window by half the mouse delta. For example, moving
				// the mouse 10 px right widens it by 5.
				windowRect.width += Event.current.delta.x * 0.5f;
				windowRect.height += Event.current.delta.y * 0.5f;
			}
			else if (flowReactor.globalMouseEvents != FlowReactor.GlobalMouseEvents.mouseDrag && !resizeRect.Contains(Event.current.mousePosition))
			{
				// Resizing is disarmed only when no drag is in progress and the pointer has left
				// the corner. A fast drag that outruns the handle keeps resizing.
				ok = false;
			}

			if (flowReactor.globalMouseEvents == FlowReactor.GlobalMouseEvents.mouseUp)
			{
				ok = false;
			}

			if (ok == false)
			{
				if (flowReactor.dragNodeFromNodeMenu == false)
				{
					if (Event.current.type == EventType.MouseDrag && Event.current.button == 0)
					{
						for (int i = 0; i < nodeChilds.Count; i++)
						{
							// Children are shifted by the same delta that DragWindow applies to
							// the group, so their offsets stay the same.
							nodeChilds[i].node.windowRect.position += new Vector2(Event.current.delta.x, Event.current.delta.y);
						}
					}
					if(Event.current.button == 0)
					{
						GUI.DragWindow();
					}
				}
			}
		}



		/// <summary>
		/// Rebuilds the child list from scratch. A node joins if its top-left corner is inside the
		/// group, it is not the group itself and it is not already hidden. For example, a group at
		/// (100,100) and a node at (150,180) give an offset of (50,80).
		/// </summary>
		void AddNodesToGroup(bool _hide)
		{
			nodeChilds = new List<ChildNodes>();
			var nodes = flowReactor.sequences[flowReactor.currentSequenceIndex].nodes;
			for (int i = 0; i < nodes.Count; i++)
			{
				if (windowRect.Contains(new Vector2(nodes[i].windowRect.x, nodes[i].windowRect.y)) && nodes[i] != this && !nodes[i].isHidden)
				{
					var rect = nodes[i].windowRect;
					nodeChilds.Add(new ChildNodes(nodes[i], new Vector2(rect.x - windowRect.x, rect.y - windowRect.y)));
					nodes[i].isHidden = _hide;
					nodes[i].groupNode = this;
				}
			}

			if (_hide)
			{
				windowRect = new Rect(windowRect.x, windowRect.y, wrapedRectSize.width, wrapedRectSize.height);
			}
		}

		public void UnhideNodes()
		{
			for (int i = 0; i < nodeChilds.Count; i++)
			{
				nodeChilds[i].node.isHidden = false;
				// Using the group's current position means that moving the wrapped group also
				// moves where its children reappear.
				nodeChilds[i].node.windowRect = new Rect(windowRect.x + nodeChilds[i].relativePos.x, windowRect.y + nodeChilds[i].relativePos.y, nodeChilds[i].node.windowRect.width, nodeChilds[i].node.windowRect.height);
			}
			windowRect = new Rect(windowRect.x, windowRect.y, originalSize.width, originalSize.height);
		}

		/// <summary>
		/// The group takes no part in flow execution.
		/// </summary>
		public override void DoNode<T>(T _param)
		{

		}

		public class ChildNodes
		{
			public Node node;
			public Vector2 relativePos;

			public ChildNodes(Node _node, Vector2 _pos)
			{
				node = _node;
				relativePos = _pos;
			}
		}
	}
}
