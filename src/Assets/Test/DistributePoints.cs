/*
 * Places copies of go along the polyline through objs. Each segment's length is rounded up and
 * split into 2-unit steps, and lerped points are added from the segment's start. The last object's
 * position closes the list, and one copy is then instantiated per point.
 */
using System.Collections.Generic;
using UnityEngine;

public class DistributePoints : MonoBehaviour {

    public GameObject go;
    public List<GameObject> objs = new List<GameObject>();

	void OnGUI () {
        if (GUILayout.Button("dist"))
        {
            Distribute();
        }
	}

    private void Distribute()
    {
        int ammount = 2;

        List<Vector3> positions = new List<Vector3>();

        for (int i = 0; i < objs.Count; i++)
        {
            if (i + 1 < objs.Count)
            {
                float dist = Mathf.CeilToInt(Vector3.Distance(objs[i].transform.position, objs[i + 1].transform.position));
                // Example: a segment 7.3 long rounds to 8, giving jump 0.25 and 4 points at t = 0,
                // 0.25, 0.5, 0.75. The segment's end is covered as the next segment's start or by
                // the final add.
                float jump = 1 / (dist / ammount);
                float positionCount = (int)(dist / ammount);
                for (int j = 0; j < (int)positionCount; j++)
                {
                    Vector3 newPos = Vector3.Lerp(objs[i].transform.position, objs[i + 1].transform.position, jump * j);
                    positions.Add(newPos);
                }
            }
            
        }

        // Adds the last object's position, which no segment emits because each segment stops
        // before t = 1. This throws on an empty objs list.
        positions.Add(objs[objs.Count - 1].transform.position);

        for (int i = 0; i < positions.Count; i++)
        {
            Instantiate(go, positions[i], Quaternion.identity);
            
        }
    }
}
