/*
 * Moves a pooled projectile forward at maxSpeed every frame and despawns it to the "Projectiles"
 * pool once deathTime seconds have passed since its spawn.
 */
using UnityEngine;
using PathologicalGames;

public class Bullet : MonoBehaviour {
    public float maxSpeed = 100;

    public float deathTime;
    float nextTime;

    void OnSpawned(SpawnPool pool)
    {
        nextTime = Time.time + deathTime;
    }

    void LateUpdate () {
        transform.Translate(Vector3.forward * Time.deltaTime * maxSpeed);

        if(Time.time > nextTime)
        {
            PoolManager.Pools["Projectiles"].Despawn(transform);
        }
	}
}
