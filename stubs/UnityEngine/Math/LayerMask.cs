// Stand-in for Unity's UnityEngine.LayerMask (engine not rebuilt): the layer table and bit masks.
// The project's own layer settings are not in the repository: the built-in layers keep Unity's
// numbers and the user layers the game names are given 8 upwards in this order.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		static readonly string[] names = MakeNames();
		static string[] MakeNames()
		{
			string[] n = new string[32];
			n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
			string[] user = { "Terrain", "Buildings", "Hub", "Enemy", "EnemyNoCollider", "EnemyBomber", "Lander", "Unit", "Monolith",
				"BuildingsInvisible", "BuildingsDeactive", "Building", "Obstacles", "GridObstacles", "GridHub", "GridOverride", "GridGlobal", "BarricadeStart" };
			for (int i = 0; i < user.Length; i++) n[8 + i] = user[i];
			return n;
		}

		int m_Mask;
		public int value { get => m_Mask; set => m_Mask = value; }

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
		public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
	}
}
