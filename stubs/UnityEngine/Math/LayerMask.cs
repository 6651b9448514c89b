// Stand-in for Unity's UnityEngine.LayerMask (engine not rebuilt): the layer table and bit masks.
// The project's own layer settings are not in the repository: the built-in layers keep Unity's
// numbers and the user layers the game names are given 8 upwards in this order (three placed where the game's numbers put them).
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
			// the game itself numbers three: 1 << 11 (the hubs' build grids), 1 << 18 (the global grid) and 1 << 24 (an override grid)
			string[] user = { "Terrain", "Buildings", "Hub", "GridHub", "EnemyNoCollider", "EnemyBomber", "Lander", "Unit", "Monolith",
				"BuildingsInvisible", "GridGlobal", "Building", "Obstacles", "GridObstacles", "Enemy", "BuildingsDeactive", "GridOverride", "BarricadeStart", "MonolithSlot" };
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
