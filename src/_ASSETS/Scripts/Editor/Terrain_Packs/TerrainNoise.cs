/*
 * Base heightmap source: returns a zero-filled array sized to the terrain's heightmap. Subclasses
 * override Generate to fill it.
 */
using UnityEngine;

public class TerrainNoise : MonoBehaviour {

    public virtual float[,] Generate (Terrain _terrain)
    {
        return new float[
                _terrain.terrainData.heightmapWidth,
                _terrain.terrainData.heightmapHeight
            ];
    }
}
