// The barricade wall's prefabs: the drag-to-build tool the lander's barricade button makes (database id BARRICADE) with its start
// mark and in-between ghosts, and the wall piece it builds (BARRICADEINBETWEEN, a wall building costed as BARRICADE).
using UnityEngine;

public static partial class Scenes
{
	static void BarricadePrefabs(Builder s)
	{
		Building wall = BuildingPrefab(s, "BARRICADE", "DBGlobal", 1, null);
		wall.isWall = true;
		(wall.levels[0].go[0].name, wall.levels[0].go[0].tag) = ("mesh", "barricade"); // a click on it sells it while barricades are sold
		wall.GetComponentsInChildren<GridProjectionEventHandler>(true)[0].isBarricadeInbetween = true;
		prefabs["BARRICADEINBETWEEN"] = wall.gameObject;
		const string T = P + "BarricadeBuildSystem";
		var tool = (BarricadeBuildSystem)s.Add(T, "BarricadeBuildSystem");
		(tool.gridLayerName, tool.gridLayerMask, tool.barricadeStartLayerMask) = ("GridGlobal", Mask("GridGlobal"), Mask("BarricadeStart"));
		tool.meshRend = (MeshRenderer)s.Add(T, "MeshRenderer");
		(tool.matOK, tool.matNotOK) = (new Material((Shader)null), new Material((Shader)null));
		(tool.inbetweenGhostOK, tool.inbetweenGhostNotOK) = (s.Object(P + "BarricadeGhostOK"), s.Object(P + "BarricadeGhostNotOK"));
		var start = (BoxCollider)s.Add(P + "BarricadeStart", "BoxCollider");
		(start.gameObject.layer, start.gameObject.tag) = (Layer("BarricadeStart"), "barricadeStart");
		tool.startGhost = start.gameObject;
		prefabs["BARRICADE"] = tool.gameObject;
	}
}
