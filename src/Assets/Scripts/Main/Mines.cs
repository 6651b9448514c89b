/*
 * A single mine reads its damage and respawn delay from the database on Start. When an object on
 * targetLayer enters its trigger, it raises a HitEvent for that object's instance ID, spawns a
 * pooled explosion and plays a sound. It then moves far below the map and, after respawnTime,
 * plays its spawn effect and returns to its starting position.
 */
using DarkTonic.MasterAudio;
using PathologicalGames;
using System.Collections;
using UnityEngine;

public class Mines : MonoBehaviour {
    public MinesSpawning mineController;
    public ParticleSystem spawnMineFX;

    public string dbSystem;
    public string key;
    public LayerMask targetLayer;

    private Vector3 originalPosition;
    private float strength = 2.0f;
    private float shieldAttack = 2.0f;

    private float respawnTime = 3.0f;

    private void Start()
    {
        strength = DBSystemManager.Instance.ReturnFloatValue(dbSystem, key, "_FireStrength");
        respawnTime = DBSystemManager.Instance.ReturnFloatValue(dbSystem, key, "_RespawnTime");

        // Shield damage always equals hull damage.
        shieldAttack = strength;

        originalPosition = gameObject.transform.position;
    }

    public void OnTriggerEnter(Collider _col)
    {
        // True when the layer's bit is already in the mask. For example, layer 9 gives 1 << 9 =
        // 512.
        if (targetLayer == (targetLayer | (1 << _col.gameObject.layer)))
        {
            int _id = _col.gameObject.GetInstanceID();

            // HIT ENEMY
            EventManager.instance.Raise(new HitEvent(strength, shieldAttack, _id, null, HitEvent.SenderID.mines));

            // SPAWN HIT EFFECT
            Transform _explosionFx = PoolManager.Pools["Particles"].prefabs["ExplosionMine"];
            PoolManager.Pools["Particles"].Spawn(_explosionFx, transform.position, _explosionFx.transform.rotation);

            // PLAY HIT AUDIO CLIP
            MasterAudio.PlaySound3DAtTransformAndForget("ExplosionMines", transform);

            // The mine is moved away rather than deactivated, because Unity stops coroutines on
            // inactive objects and WaitForRespawn must keep running.
            gameObject.transform.position = new Vector3(gameObject.transform.position.x, -1000 , gameObject.transform.position.z);
            StartCoroutine(WaitForRespawn());
        }
    }

    IEnumerator WaitForRespawn()
    {
        float _startTime = Time.time;

        // Time.time follows the time scale, so the respawn delay pauses with the game.
        while (Time.time < _startTime + respawnTime)
        {
            yield return null;
        }

        spawnMineFX.Play();

        gameObject.transform.position = originalPosition;
    }
}
