/*
 * An example node that finds colliders near the player. It logs a message for each one that is
 * within `range` and on a layer in `enemyLayer`, then opens output slot 0 whatever it found.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
	[NodeData("Example", "", false, 1)]
	public class SearchForTarget : Node
	{
		public float range;
		public LayerMask enemyLayer;

		public GameObject player;

		FlowReactor fr;

		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			fr = _fr;
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Search for target", _editorSkin.GetStyle("Node"));
		}

		void DoWindow(int _id)
		{
			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}

		public override void DoNode<T>(T param)
		{
			// OverlapSphere tests collider volumes against the sphere.
			Collider[] cols = Physics.OverlapSphere(player.transform.position, range);
			for (int i = 0; i < cols.Length; i++)
			{
				var d = Vector3.Distance(cols[i].gameObject.transform.position, player.transform.position);
				// Distance is measured to the object's transform position, not its collider. A
				// collider that reaches into the sphere while its pivot lies outside fails this
				// check.
				if (d <= range)
				{
					// Layer bit test. For example, layer 8 gives 1<<8 = 256, which is ANDed with
					// the mask.
					if ((enemyLayer.value & (1 << cols[i].gameObject.layer)) != 0)
					{
						Debug.Log("in range");
					}
				}
			}

			slots[0] = true;
		}

		public void OnDrawGizmo()
		{
			// Draws the search sphere around the player for the editor view.
			Gizmos.DrawSphere(player.transform.position, range);
		}
	}
}
