/*
 * Scatters every object in particles to random points on a sphere around this object once every
 * scanRate seconds, so they jump between spots instead of moving smoothly.
 */
using System;
using UnityEngine;


public class FXBuildParticle :MonoBehaviour
{
    public GameObject[] particles = new GameObject[0];

    public float radius = 1f;

    public float scanRate = 0.2f;

    private float nextRate;

    private void Update()
    {
        if (Time.time > nextRate)
        {
            this.nextRate = Time.time + this.scanRate;
            for (int i = 0; i < this.particles.Length; i++)
            {
                // onUnitSphere returns a point at distance 1, so scaling it puts each particle
                // exactly radius units from this object's position.
                Vector3 vector = UnityEngine.Random.onUnitSphere * this.radius;
                this.particles[i].transform.position = new Vector3(base.transform.position.x + vector.x, base.transform.position.y + vector.y, base.transform.position.z + vector.z);
            }
        }
    }

}
