/*
 * Steers a pooled projectile toward a target handed to it by an AssignTargetToBulletEvent. When it
 * touches an enemy, terrain or building collider, it raises a HitEvent and spawns an explosion. It
 * then returns itself to the "Projectiles" pool after a delay. OnSpawned clears the target and
 * starts a despawn countdown, and the first event received after that fills target, sender,
 * targetID and strength. FixedUpdate homes in with a turn rate that grows each step, while a hit
 * sets stop, hides the renderer and swaps the countdown for the particle wait.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using PathologicalGames;
using UnityEngine;

public class RocketProjectile_old : MonoBehaviour {

    public LayerMask layerMaskEnemies;
    public GameObject explosion;
    public GameObject hitSparks;
    public string dataID;

    public float speed = 100;
    public float waitForParticles = 2;
    /// <summary>
    /// Turn rate for the Slerp; it is reset to 2.5 on each spawn and raised in FixedUpdate until it
    /// passes 40.
    /// </summary>
    float turn = 2.5f;
    public float deathTime;

    GameObject target;
    int targetID;
    float strength;

    Transform sender;
    float lastTurn;
    bool stop;
    Renderer rocketRenderer;

    /// <summary>
    /// Handle kept so a hit can cancel the pending despawn started in OnSpawned.
    /// </summary>
    Coroutine deathCountodwn;

    void Awake()
    {
        rocketRenderer = GetComponent<Renderer>();
    }

    void OnEnable()
    {
        // Every enabled rocket receives every assignment event, and NewTarget ignores the event
        // once a target is held.
        EventManager.instance.AddListener<AssignTargetToBulletEvent>(NewTarget);
       
    }

    void OnDisable()
    {
        EventManager.instance.RemoveListener<AssignTargetToBulletEvent>(NewTarget);
    }

    void OnSpawned(SpawnPool pool)
    {
        Reset();

        deathCountodwn = StartCoroutine(Countdown());
        turn = 2.5f;
        lastTurn = 0;
        rocketRenderer.enabled = true;
        stop = false;
    }

    /// <summary>
    /// Only the first event after a spawn or hit is taken; later events leave the current target,
    /// sender and strength unchanged.
    /// </summary>
    void NewTarget(AssignTargetToBulletEvent _event)
    {
        if (target == null)
        {
            target = _event.target.gameObject;
            sender = _event.sender;
            targetID = target.gameObject.GetInstanceID();
            strength = _event.strength;
        }
    }

    void OnTriggerEnter(Collider _col)
    {
        if (target == null)
            return;

        // Contact with any collider on these three layers counts as an impact, not only contact
        // with the assigned target.
        if( _col.gameObject.layer == LayerMask.NameToLayer("Enemy") || _col.gameObject.layer == LayerMask.NameToLayer("Terrain") || _col.gameObject.layer == LayerMask.NameToLayer("Building"))
        {
           

            stop = true;
            rocketRenderer.enabled = false;
            StopCoroutine(deathCountodwn);
            StartCoroutine(WaitForParticles());

            // A strength of -1 skips the damage event, but the explosion is still spawned.
            if(strength != -1)
                EventManager.instance.Raise(new HitEvent(strength, 0, targetID, sender, HitEvent.SenderID.enemy, null));

            Instantiate(explosion, transform.position, Quaternion.identity);
            Reset();
        }
    }

    void FixedUpdate()
    {
        if (stop)
            return;

        if (target != null)
        {
            Quaternion targetRotation = Quaternion.LookRotation(target.transform.position - transform.position, Vector3.up);
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * turn);

            transform.Translate(Vector3.forward * Time.deltaTime * speed);

            // The increment grows with deltaTime squared: at a 0.02 step it adds 0.02 to lastTurn
            // each step, so turn goes 2.52, 2.56, 2.62 and keeps accelerating until it passes 40.
            if(turn < 40)
            {
                lastTurn += Time.deltaTime * Time.deltaTime * 50;
                turn += lastTurn;
            }
        }
        else
        {
            // Without a target, the rocket flies straight along its forward axis.
            transform.Translate(Vector3.forward * Time.deltaTime * speed);
        }
    }

    void Reset()
    {
        target = null;
    }

    IEnumerator Countdown()
    {
        rocketRenderer.enabled = false;
        yield return new WaitForSeconds(waitForParticles);
        PoolManager.Pools["Projectiles"].Despawn(transform);
    }

    IEnumerator WaitForParticles()
    {
        yield return new WaitForSeconds(waitForParticles);
        PoolManager.Pools["Projectiles"].Despawn(transform);
    }
}
