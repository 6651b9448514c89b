/*
 * Gives the wall a random turn about its vertical axis, between 0 and 360 degrees, when it starts.
 */
using UnityEngine;

public class WallRndRotation : MonoBehaviour
{
    private void Start()
    {
        transform.rotation = Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f);
    }
}
