/*
 * Every scanInterval seconds copies rotX's world rotation onto this transform, so it follows rotX
 * in steps rather than every frame.
 */
using UnityEngine;
using PathologicalGames;

public class TurretGunRotations : MonoBehaviour 
{
	public GameObject rotX;

	float nextScan;
	public float scanInterval = 0.2f;

	void Update ()
	{
		if (Time.time > nextScan)
		{
			nextScan = Time.time + scanInterval;
			transform.rotation = rotX.transform.rotation;
		}
	}
}
