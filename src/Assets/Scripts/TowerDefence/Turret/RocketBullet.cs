/*
 * A pooled homing rocket: once spawned it takes the first AssignTargetToBulletEvent it hears,
 * steers toward its target with a turn rate that keeps rising, and on hitting an enemy or terrain
 * deals direct and splash damage and starts a despawn. Update runs in two phases that share the
 * doDespawn flag: flight, then a four-second wait with the rocket hidden before it goes back to
 * the Projectiles pool. OnSpawned must reset state each time the pool reuses the object, because
 * isActive, doDespawn and the timers carry over from the last flight.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

namespace calnelio.TurretSystem
{
    public class RocketBullet : MonoBehaviour
    {
        #region Variables
        public TowerSoundTestManager audioTestManager;
        public LayerMask enemyLayer;
        public Renderer rendererRocket;
        public GameObject flare;
        public GameObject explosion;
        float speed;
        float turn = 2.5f;

        bool doDamage;
        float strength;
        Building buildingSender;
        Transform target;
        Transform sender;
        Vector3 lastKnownTargetPosition;
        /// <summary>
        /// Amount added to turn each frame; it grows itself every frame, so turn rises faster the
        /// longer the rocket flies.
        /// </summary>
        float lastTurn;
        float spawnTime;
        /// <summary>
        /// Set once a target event has been accepted, and it blocks later events from retargeting
        /// this rocket until the next OnSpawned.
        /// </summary>
        bool isActive;
        float despawnTime;
        bool doDespawn = true;
        /// <summary>
        /// Gates Update entirely; it is cleared after the pool despawn so a parked rocket does
        /// nothing.
        /// </summary>
        bool isEnabled;
        bool audioFXPlayed;
        #endregion
        #region General Methods
        private void OnEnable()
        {
            EventManager.instance.AddListener<AssignTargetToBulletEvent>(AssignData);
        }

        private void OnDisable()
        {
            EventManager.instance.RemoveListener<AssignTargetToBulletEvent>(AssignData);
        }

        /// <summary>
        /// Every enabled rocket that is listening receives the event, so a rocket with no target
        /// yet takes the first one raised after its spawn. Speed is read from the sending
        /// building's stats at that moment.
        /// </summary>
        private void AssignData(AssignTargetToBulletEvent _event)
        {

            if (!isActive)
            {

                isActive = true;
                target = _event.target;
                sender = _event.sender;
                buildingSender = _event.senderBuilding;
                strength = _event.strength;
                doDamage = _event.doDamage;
                speed = buildingSender.GetFloat("_RocketProjectileSpeed");
                lastKnownTargetPosition = target.transform.position;
            }
        }

        /// <summary>
        /// Resets flight state for reuse from the pool; turn goes back to 2.5, and spawnTime starts
        /// the one-second limit on flying without a target.
        /// </summary>
        private void OnSpawned()
        {

            isEnabled = true;
            isActive = false;
            target = null;
            audioFXPlayed = false;
            turn = 2.5f;
            lastTurn = 0;
            spawnTime = Time.time;
            doDespawn = false;
            despawnTime = 0;
            rendererRocket.enabled = true;
            flare.gameObject.SetActive(true);
        }

        private void Update()
        {
            if (!isEnabled)
                return;

            if (!doDespawn)
            {
                if (target && target.transform.tag != "deactive" && target.transform.tag != "bomberFlying")
                {
                    Quaternion targetRot = Quaternion.LookRotation(target.transform.position - transform.position);
                    // Slerp by deltaTime*turn rotates toward the target, and the move that follows
                    // is along local forward, so the rocket follows its nose rather than heading
                    // straight at the target.
                    transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, Time.deltaTime * turn);
                    transform.Translate(Vector3.forward * Time.deltaTime * speed);
                    if (turn < 40)
                    {
                        // Example at 60 fps: a deltaTime of about 0.0167 adds about 0.0139 to
                        // lastTurn each frame, so after 60 frames lastTurn is about 0.83 and turn
                        // has grown by about 25, to near 28; it stops growing once it reaches 40.
                        lastTurn += (Time.deltaTime * Time.deltaTime * 50);
                        turn += lastTurn;
                    }
                    lastKnownTargetPosition = target.transform.position;
                }
                else
                {
                    // The target is gone or tagged deactive or bomberFlying, so the rocket keeps
                    // homing on the last position it saw.
                    Quaternion targetRot = Quaternion.LookRotation(lastKnownTargetPosition - transform.position);
                    transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, Time.deltaTime * turn);
                    transform.Translate(Vector3.forward * Time.deltaTime * speed);
                    if (turn < 40)
                    {
                        lastTurn += (Time.deltaTime * Time.deltaTime * 50);
                        turn += lastTurn;
                    }
                    // Measured from spawn, not from losing the target, so a rocket that loses its
                    // target after its first second starts despawning on the next frame.
                    if (Time.time > spawnTime + 1.0f)
                    {
                        SetDespawn();
                    }
                }
            }
            else
            {
                // Waits four seconds after SetDespawn, with the rocket hidden, before returning it
                // to the pool.
                if (Time.time > despawnTime + 4.0f)
                {
                    PoolManager.Pools["Projectiles"].Despawn(transform);
                    isEnabled = false;
                }
            }
        }

        private void OnTriggerEnter(Collider _collider)
        {
            if (doDespawn)
                return;

            // Enemy contact counts only while the assigned target still exists and isn't tagged
            // deactive; otherwise only the terrain check below can end the flight.
            if (target && target.transform.tag != "deactive")
            {
                if (_collider.gameObject.layer == LayerMask.NameToLayer("Enemy") || _collider.gameObject.layer == LayerMask.NameToLayer("EnemyNoCollider"))
                {

                    if (doDamage)
                    {
                        // Any enemy collider on these layers sets off the rocket, but full
                        // strength goes only to the assigned target, and splash covers the rest.
                        if (_collider.transform == target)
                        {
                            target.gameObject.GetComponent<AgentBehaviour.AgentHit>().Hit(strength, 0, sender, HitEvent.SenderID.rocket, buildingSender.rankingSystem);
                        }
                        RangeDamage();
                    }
                    SetDespawn();

                    Transform explosiveFX2 = PoolManager.Pools["Particles"].prefabs["ExplosionG"];
                    Transform explFX2 = PoolManager.Pools["Particles"].Spawn(explosiveFX2, transform.position, Quaternion.identity);

                    MasterAudio.PlaySound3DAtTransformAndForget("RocketExplosion", transform);
                    return;
                }
            }
            // A terrain impact deals splash damage whatever doDamage is.
            if (_collider.gameObject.layer == LayerMask.NameToLayer("Terrain"))
            {
                SetDespawn();

                Transform explosiveFX2 = PoolManager.Pools["Particles"].prefabs["ExplosionG"];
                Transform explFX2 = PoolManager.Pools["Particles"].Spawn(explosiveFX2, transform.position, Quaternion.identity);

                RangeDamage();
            }
        }

        /// <summary>
        /// Hits enemies within the building's rocket range for half strength, skipping the assigned
        /// target. The counter advances for every collider found, including the skipped target, so
        /// maxStrength caps how many of the first colliders are considered: with maxStrength 3 and
        /// results A, target, B, C, only A and B are hit.
        /// </summary>
        private void RangeDamage()
        {
            float range = buildingSender.GetFloat("_RocketProjectileRange");
            float maxStrength = buildingSender.GetFloat("_RocketProjectileFireStrength");
            Collider[] _allobjects = Physics.OverlapSphere(transform.position, range, enemyLayer);
            int iterate = 0;
            for (int i = 0; i < _allobjects.Length; i++)
            {
                if (iterate < maxStrength)
                {
                    int objInstanceID = _allobjects[i].gameObject.GetInstanceID();
                    int targetID = target ? target.gameObject.GetInstanceID() : 0;
                    if (objInstanceID != targetID)
                    {
                        _allobjects[i].gameObject.GetComponent<AgentBehaviour.AgentHit>().Hit(strength / 2, 0, sender, HitEvent.SenderID.rocket, buildingSender.rankingSystem);
                    }
                }
                iterate++;
            }
        }

        /// <summary>
        /// Hides the rocket and flare, spawns an explosion effect and starts the despawn timer;
        /// doDespawn then blocks further triggers and flight.
        /// </summary>
        private void SetDespawn()
        {
            Transform explosiveFX2 = PoolManager.Pools["Particles"].prefabs["ExplosionG"];
            Transform explFX2 = PoolManager.Pools["Particles"].Spawn(explosiveFX2, transform.position, Quaternion.identity);

            rendererRocket.enabled = false;
            flare.gameObject.SetActive(false);
            despawnTime = Time.time;
            doDespawn = true;
        }
        #endregion
    }
}
