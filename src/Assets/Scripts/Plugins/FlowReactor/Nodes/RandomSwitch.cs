/*
 * A node that draws a random value on each run and opens exactly one of its two output slots. Slot
 * 0 opens when the value is below `weight`; otherwise slot 1 opens.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
	[NodeData("Flow", "", false, 2)]
	public class RandomSwitch : Node
	{
		private float currentRandomValue;
		private bool isActive;
		
		// inspector properties
		public float weight = 0.5f;

		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(200, 100);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			if (isActive)
			{
				// The window is tinted green while isActive is true and drawn in white otherwise.
				GUI.color = Color.green;
			}
			else
			{
				GUI.color = Color.white;
			}

			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Random switch", _editorSkin.GetStyle("Node"));
		}

		void DoWindow(int _id)
		{
			GUILayout.Label("Weight: " + weight);
			// The slider keeps `weight` between 0 and 1.
			weight = GUILayout.HorizontalSlider(weight, 0, 1);

			GUILayout.Label("Current value: " + currentRandomValue);

			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();

		}

		public override void DoNode<T>(T param)
		{
			currentRandomValue = Random.Range(0f, 1f);

			// For example, with weight 0.3 a draw of 0.25 picks slot 0, while a draw of exactly
			// 0.3 picks slot 1. A weight of 0 always picks slot 1.
			if (currentRandomValue < weight)
			{
				// The other slot is cleared first, so only one slot is ever left open.
				slots[1] = false;
				slots[0] = true;
			}
			else
			{
				slots[0] = false;
				slots[1] = true;
			}
		}
	}
}
