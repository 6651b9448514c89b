/*
 * Test harness. An OnGUI "start" button resets startObj to the origin and tweens this object along
 * a Catmull-Rom path: up, then a loop behind and to the side of the start, then on to target.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class JetpackTest2 : MonoBehaviour
{
    public Transform startObj;
    public Transform target;
    public float speed;

    void OnGUI()
    {

        if (GUILayout.Button("start"))
        {
            Fly();
        }
    }
    private void Fly()
    {
        startObj.transform.position = Vector3.zero;
        startObj.transform.rotation = Quaternion.identity;
        List<Vector3> path = new List<Vector3>();

        // The int Random.Range excludes its max, so the sideways offset x runs from -3 to 2.
        int x = Random.Range(-3, 3);
        // The first waypoint is the origin where startObj was just placed, not this object's
        // current position.
        path.Add(startObj.transform.position);
        path.Add(new Vector3(startObj.transform.position.x, startObj.transform.position.y + 4, startObj.transform.position.z));
        path.Add(new Vector3(startObj.transform.position.x + x, startObj.transform.position.y + 6, startObj.transform.position.z - 2));
        path.Add(new Vector3(startObj.transform.position.x + x, startObj.transform.position.y + 4, startObj.transform.position.z - 4));
        path.Add(new Vector3(startObj.transform.position.x + x, startObj.transform.position.y + 2, startObj.transform.position.z - 2));
        path.Add(new Vector3(startObj.transform.position.x + x, startObj.transform.position.y + 5, startObj.transform.position.z + 3));
        path.Add(target.position);

        // DOPath takes a duration here, so speed is seconds for the whole path. The path is left
        // open, and InSine starts slow and speeds up.
        transform.DOPath(path.ToArray(), speed, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.InSine).SetOptions(false).SetLookAt(0f);

    }
}
