using Apex.WorldGeometry;
using UnityEngine;
using Apex.DataStructures;

public class DynamicGrid : MonoBehaviour {

	void OnGUI() {

        if (GUILayout.Button("a"))
        {
            Do();
        }
    }
        //GRID SETUP
        //host is the GameObject
        //use x and z as the size in meters along the x and the z axis
        private void Do()
        {
        
        // A new GameObject starts at the world origin, so the grid origin is there too.
        GameObject host = new GameObject("GridHost");

            var config = new GridConfig()
            {
                generateHeightmap = true,
                heightLookupType = HeightLookupType.QuadTree,
                sizeX = 5,
                sizeZ = 5,
                lowerBoundary = 1f,
                upperBoundary = 4f,
                origin = host.gameObject.transform.position
            };

            var grid = GridComponent.Create(host.gameObject, config);
            // Each press creates another host and grid. The log fires only when initialization
            // reports back.
            grid.Initialize(20, (g) =>
            {
                Debug.Log("grid initialized");
            });
    }
}
