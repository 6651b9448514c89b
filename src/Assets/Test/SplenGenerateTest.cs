/*
 * A Create button puts five random points, each within -4 to 4 on every axis and sized 0.2, into a
 * Hermite spline on the SplineComputer in world space and resets the tube's clip to 0. Update then
 * grows the tube by 0.01 per frame, so it is fully drawn after about 100 frames.
 */
using UnityEngine;
using System.Collections.Generic;
using Dreamteck.Splines;

public class SplenGenerateTest : MonoBehaviour {

    public SplineComputer sc;
    public TubeGenerator tg;

    public List<Vector3> points = new List<Vector3>();

    void OnGUI()
    {
        if (GUILayout.Button("Create"))
        {
            Spline sp = new Spline(Spline.Type.Hermite, 0.5);
            sp.points = new SplinePoint[5];
            for(int i = 0; i < 5; i++)
            {
                sp.points[i] = new SplinePoint(new Vector3(Random.Range(-4f, 4f), Random.Range(-4f, 4f), Random.Range(-4f, 4f)));
                sp.points[i].size = 0.2f;
            }
            sc.SetPoints(sp.points, SplineComputer.Space.World);
            tg.clipTo = 0;
        }
    }

    // Update is called once per frame
    void Update () {
        if (tg.clipTo < 1)
            tg.clipTo += 0.01f;
    }
}
