/*
 * Draws a resizable group box as an editor window over a sequence's nodes, and moves the nodes
 * whose top-left corner lies inside it along with it. Init sets the sequence before DoGUI runs on
 * each GUI pass. Pressing the corner box records every node's offset from the group.
 */
using System.Collections.Generic;
using UnityEngine;

namespace calnelio.FlowReactor
{
	public class GroupOLD : MonoBehaviour
	{
		public Sequence sequence;
		public Rect windowRect;
		bool sizeBtnSelected;
		GUISkin editorSkin;

		/// <summary>
		/// Offsets are indexed like sequence.nodes, e.g. a node at (150,80) with the group at
		/// (100,50) stores (50,30).
		/// </summary>
		public List<Vector2> diffPos = new List<Vector2>();

		public void Init(Sequence _sq)
		{
			sequence = _sq;
		}

		public void DoGUI(GUISkin _editorSkin)
		{
			editorSkin = _editorSkin;
			windowRect = GUILayout.Window(-1, windowRect, DoWindow, "Group", editorSkin.GetStyle("Group"));
		}

		void DoWindow(int _id)
		{
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();

			// Pushes the 20-pixel box to the right edge of the window.
			GUILayout.Space(windowRect.width - 25);
			GUILayout.Box(">", GUILayout.Width(20));

			if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition))
			{
				if (Event.current.type == EventType.MouseDown)
				{
					sizeBtnSelected = true;
					diffPos = new List<Vector2>();
					for (int i = 0; i < sequence.nodes.Count; i++)
					{
						diffPos.Add(new Vector2(sequence.nodes[i].windowRect.x - windowRect.x, sequence.nodes[i].windowRect.y - windowRect.y));
					}
				}
				if (Event.current.type == EventType.MouseUp)
				{
					sizeBtnSelected = false;
				}
			}

			if (sizeBtnSelected)
			{
				if (Event.current.type == EventType.MouseDrag)
				{
					windowRect.width += Event.current.delta.x;
					windowRect.height += Event.current.delta.y;
				}
			}

			if (Event.current.type == EventType.MouseDrag)
			{
				if (diffPos.Count > 0)
				{
					for (int i = 0; i < sequence.nodes.Count; i++)
					{
						// Only nodes whose top-left corner is inside the group follow it.
						if (windowRect.Contains(new Vector2(sequence.nodes[i].windowRect.x, sequence.nodes[i].windowRect.y)))
						{
							sequence.nodes[i].windowRect = new Rect(windowRect.x + diffPos[i].x, windowRect.y + diffPos[i].y, sequence.nodes[i].windowRect.width, sequence.nodes[i].windowRect.height);
						}
					}
				}
			}
			if (Event.current.type == EventType.MouseUp)
			{
				sizeBtnSelected = false;
			}

			GUILayout.EndHorizontal();

			// Window dragging is off while resizing, so the drag grows the rect instead of moving
			// it.
			if (!sizeBtnSelected)
			{
				GUI.DragWindow();
			}
		}
	}
}
