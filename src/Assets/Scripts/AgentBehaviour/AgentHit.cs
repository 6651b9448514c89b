/*
 * Applies incoming hits to one pooled enemy agent. Hit events addressed to its instance ID first
 * wear down the shield and then health. When health reaches zero it hands out credits and rank
 * points, raises kill and achievement events, and switches to ragdoll, a death animation or gore
 * before returning the object to the "Enemies" pool. Health and shield live in the agent's float
 * store and are mirrored in the public fields after each change. OnSpawned and OnDespawned keep
 * WaveManager's active-enemy count in step with the pool. A separate slowdown path tints the
 * material and scales move speed for about a second, then writes the saved shield value back.
 */
using ch.sycoforge.Decal;
using DarkTonic.MasterAudio;
using DG.Tweening;
using MovementEffects;
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;

namespace AgentBehaviour
{
    public class AgentHit : MonoBehaviour
    {
        public Agent agent;
        public AgentAnimations agentAnimations;
        public AgentFSM agentFSM;
        public AgentTriggerNextWave agentTriggerNextWave;

        public GameObject unitHealthbar;

        public Renderer agentRenderer;
        public List<Renderer> additionalRenderers;
        public bool isMutated;
        public bool isBoss;
        public bool isParasite;
        public bool isElectro;
        public bool isFire;
        public bool isMutatedCrew;
        public bool spawnExplosion;

        public ParticleSystem psMutatedSpikes;
        public EasyDecal bloodDecal;

        /// <summary>
        /// True while a HealthbarUpdate coroutine is running, so later hits only push healthbarTime
        /// forward instead of starting another coroutine.
        /// </summary>
        private bool healthbarUpdate;
        public GameObject rig;
        /// <summary>
        /// Name of the death clip chosen at kill time; WaitForDespawn replays it to reset the pose
        /// before the object goes back to the pool.
        /// </summary>
        private string deadAnimation;

        public bool healthbarEnabled;

        /// <summary>
        /// Seconds the healthbar stays visible after the latest hit; each hit sets healthbarTime to
        /// the current time plus this value.
        /// </summary>
        private float healthbarTimeout = 3f;
        private float healthbarTime;
        private Transform bloodTraceParticles;
        private float hitParticleTime;
        private Coroutine hitParticleCoroutine;
        /// <summary>
        /// Set once health reaches zero, after which Hit returns at the top. The healthbar
        /// coroutine and the end of the slowdown also check it. OnSpawned clears it for the next
        /// life.
        /// </summary>
        public bool isKilled;
        // Per agent info
        private bool slowdownActive;
        /// <summary>
        /// Remaining slowdown seconds. SlowdownIE counts it down, and a repeated SlowdownEvent
        /// refills it to 1 instead of starting a second coroutine.
        /// </summary>
        private float slowdownTime;

        /// <summary>
        /// True when the body was replaced by a flesh explosion. It suppresses the death animation
        /// both at kill time and when WaitForDespawn resets the pose.
        /// </summary>
        private bool exploded;

        public float health;
        public float maxHealth;
        public float shield;
        public float maxShield;
        /// <summary>
        /// Shield value captured at the first shield-specific hit since the last restore;
        /// SlowdownIE writes it back when the slowdown ends.
        /// </summary>
        private float oldShield;
        private bool shieldDeactivated;

        /// <summary>
        /// Sender type whose hits damage the shield by the event's shieldAttack amount rather than
        /// its strength. Atom bombs take the same path but use their full strength. The path is
        /// skipped entirely when this is set to fire.
        /// </summary>
        public HitEvent.SenderID shieldAttackListenID;
        /// <summary>
        /// These two guards allow only one scream and one hit sound at a time; the SoundFinished
        /// callbacks clear them.
        /// </summary>
        private bool screamSoundPlaying;
        private bool hitSoundPlaying;

        private PlaySoundResult hitSound;
        private PlaySoundResult deadSound;
        private PlaySoundResult screamSound;
        
        /// <summary>
        /// Hit and slowdown listeners are added once here and stay across pool cycles, while the
        /// despawn listener follows OnEnable and OnDisable.
        /// </summary>
        private void Start()
        {   
            EventManager.instance.AddListener<HitEvent>(Hit);			
            EventManager.instance.AddListener<SlowdownEvent>(Slowdown);
        }

        void OnEnable()
        {
            EventManager.instance.AddListener<DespawnGlobalEvent>(Despawn);
        }

        void OnDisable()
        {
            EventManager.instance.RemoveListener<DespawnGlobalEvent>(Despawn);
        }

        /// <summary>
        /// Runs when the pool hands out this instance and resets the per-life flags, so a reused
        /// agent starts visible, unslowed and alive. Shadows are turned off once more than 100
        /// enemies are active, counting this one; for example, the 101st spawn casts no shadow.
        /// </summary>
        private void OnSpawned()
        {
            WaveManager.Instance.totalActiveEnemies++;
            if(WaveManager.Instance.totalActiveEnemies > 100)
            {
                agentRenderer.castShadows = false;
            }
            else
            {
                agentRenderer.castShadows = true;
            }
            agentRenderer.material.SetFloat("_FresnelSwitch", 0);
            shieldDeactivated = false;
            slowdownActive = false;
            healthbarUpdate = false;
            isKilled = false;
            agentRenderer.enabled = true;
            exploded = false;
            screamSoundPlaying = false;
                        
            for(int i = 0; i < additionalRenderers.Count; i++)
            {
                additionalRenderers[i].enabled = true;
            }
        }
 
        private void OnDespawned()
        {
            // Mirrors the increment in OnSpawned so the active count tracks pooled instances.
            WaveManager.Instance.totalActiveEnemies--;
            WaveManager.Instance.RemoveEnemyFromSecondList();
        }
  
        /// <summary>
        /// Polls every frame until healthbarTime passes or the agent dies, then hides the
        /// healthbar. Because each hit pushes healthbarTime forward, steady hits keep the bar
        /// visible; for example, hits at 10 s and 12 s hide it at 15 s.
        /// </summary>
        IEnumerator<float> HealthbarUpdate()
        {
            while (Time.time < healthbarTime && !isKilled)
            {
                yield return 0f;
            }
            agent.GetHealthbar(false, false, false);
            healthbarUpdate = false;
        }

        /// <summary>
        /// Overload for direct calls. It wraps the arguments in a HitEvent addressed to this
        /// agent's own instance ID, so the event passes the ID check in the handler below.
        /// </summary>
        public void Hit(float strength, float _shieldAttack, Transform _sender, HitEvent.SenderID _senderID, RankingSystem _rankingSystem = null)
        {
            Hit(new HitEvent(strength, _shieldAttack, agent.instanceIDINT, _sender, _senderID, _rankingSystem));
        }

        /// <summary>
        /// Every agent receives every HitEvent, so the collider ID check keeps only hits meant for
        /// this one. While shield is above zero, damage goes to the shield first, and any amount
        /// beyond maxShield spills into health.
        /// </summary>
        void Hit(HitEvent _event)
        {
            if (_event.colliderID == agent.instanceIDINT)
            {
                if (isKilled)
                {
                    return;
                }

                // Each hit refreshes the healthbar deadline, but the coroutine is started only if
                // none is running.
                healthbarTime = Time.time + healthbarTimeout;
                
                if (!healthbarUpdate)
                {                  
                    Timing.RunCoroutine(HealthbarUpdate().CancelWith(gameObject));
                    healthbarUpdate = true;
                }
                agent.GetHealthbar(true, false, true);
                
                // Working health value from the agent's float store. Every branch below updates
                // this local and writes it back, so the kill check after them sees the result.
                float _hp = agent.GetFloat("_Health");
                if(shield > 0f)
                {
                    // Shield-specific path for hits from the listened sender type or from an atom
                    // bomb, unless the listened type is fire. Atom bombs subtract their full
                    // strength; other senders subtract the separate shieldAttack amount.
                    if((_event.senderID == shieldAttackListenID || _event.senderID == HitEvent.SenderID.atombomb) && shieldAttackListenID != HitEvent.SenderID.fire)
                    {
                        float _shield = agent.GetFloat("_Shield");
                        // Only the first such hit records the pre-damage shield, so SlowdownIE
                        // restores the full value rather than a partly damaged one.
                        if(!shieldDeactivated)
                        {
                            oldShield = _shield;
                            shieldDeactivated = true;
                        }
                        float _strength = 0f;
                        if (_event.senderID == HitEvent.SenderID.atombomb)
                        {
                            _strength = _event.strength;
                        }
                        else
                        {
                            _strength = _event.shieldAttack;
                        }

                        _shield -= _strength;
                        agent.SetFloat("_Shield", _shield);
                        shield = _shield;
                      
                        // disable tesla when targeted host gets hit
                        EventManager.instance.Raise(new HitShieldEvent(agent.instanceIDINT, _shield));
                        // Shield broken. Parasites die outright and electro or fire agents take no
                        // spill-over. Other agents lose whatever the hit exceeded maxShield by,
                        // regardless of how much shield was left. For example, with maxShield 50,
                        // a shieldAttack of 80 costs 30 health and a shieldAttack of 40 costs
                        // none.
                        if (_shield <= 0f)
                        {
                            EventManager.instance.Raise(new ShieldDestroyedEvent(agent.instanceIDINT));
                            if (isParasite)
                            {
                                _hp = 0f;
                                agent.SetFloat("_Health", 0f);
                                health = _hp;
                            }
                            else if(isElectro || isFire)
                            {
                                _strength = 0f;
                            }
                            else
                            {
                                _strength -= maxShield;
                                if (_strength > 0f)
                                {
                                    _hp -= _strength;
                                    agent.SetFloat("_Health", _hp);
                                    health = _hp;
                                }
                            }
                            // The mirrored field is clamped to zero, while the stored _Shield
                            // float keeps its negative value.
                            shield = 0f;

                            if(_event.senderID == HitEvent.SenderID.tesla && tag == "electro")
                            {
                                EventManager.instance.Raise(new AchievementEvent("ACH_10ELECTROSHIELDSBYTESLA"));
                            }

                            if(_event.senderID == HitEvent.SenderID.freezeray && tag == "fire")
                            {
                                EventManager.instance.Raise(new AchievementEvent("ACH_20FIREEXTINGUISHBYFREEZE", true));
                            }
                        }
                    }
                    else
                    {
                        // Ordinary hits on a shielded agent subtract their full strength from the
                        // shield and do not record oldShield.
                        float _shield = agent.GetFloat("_Shield");
                        float _strength = _event.strength;

                        _shield -= _strength;
                        agent.SetFloat("_Shield", _shield);
                        shield = _shield;

                        // disable tesla when targeted host gets hit
                        EventManager.instance.Raise(new HitShieldEvent(agent.instanceIDINT, _shield));
                        // Same spill rule as the shield-specific path, except that electro and
                        // fire agents are not exempt here.
                        if (_shield <= 0f)
                        {
                            EventManager.instance.Raise(new ShieldDestroyedEvent(agent.instanceIDINT));

                            if (isParasite)
                            {
                                _hp = 0f;
                                agent.SetFloat("_Health", 0f);
                                health = _hp;
                            }
                            else
                            {
                                _strength -= maxShield;
                                if (_strength > 0f)
                                {
                                    _hp -= _strength;
                                    agent.SetFloat("_Health", _hp);
                                    health = _hp;
                                }
                            }
                            shield = 0f;
                        }
                    }
                }
                else
                {
                    // No shield left, so the full strength goes straight to health.
                    _hp -= _event.strength;
                    agent.SetFloat("_Health", _hp);
                    health = _hp;
                }

                // Kill path. Setting isKilled below makes every later hit in this life return at
                // the top of the handler.
                if (_hp <= 0f && !isKilled)
                {
                    EventManager.instance.Raise(new AchievementEvent("ACH_FIRSTKILL"));
                    EventManager.instance.Raise(new AchievementEvent("ACH_2500KILLS"));
                    EventManager.instance.Raise(new AchievementEvent("ACH_10000KILLS"));
                    if (isMutatedCrew)
                    {
                        EventManager.instance.Raise(new AchievementEvent("ACH_FIRSTKILLMUTATEDCREW"));
                    }
                    if(_event.senderID == HitEvent.SenderID.fps)
                    {
                        EventManager.instance.Raise(new AchievementEvent("ACH_20KILLSFPSMODE"));
                    }
                    if(_event.senderID == HitEvent.SenderID.atombomb)
                    {
                        EventManager.instance.Raise(new AchievementEvent("ACH_50KILLSBYNUKE", true));
                    }
                    if(_event.senderID == HitEvent.SenderID.laser && tag == "bomber")
                    {
                        EventManager.instance.Raise(new AchievementEvent("ACH_1000BOMBERKILLSBYLASER"));
                    }

                    agent.GetHealthbar(false, false, false);
                    // Closes the enemy info card if it is showing this agent.
                    if (agent == DataSetcardsManager.Instance.currentSelectedAgent)
                    {
                    	DataSetcardsManager.Instance.HideSetcardEnemyForced();
                    }
                    isKilled = true;

                    // reward credits

                    int _massGift = (int)agent.GetFloat("_MassGift");
                    // A bounty perk value adds to the agent's reward; values of -1 or less are
                    // skipped.
                    float _gift = PerksManager.Instance.GetValue("BOUNTY", "_MassGift");
                    if (_gift > -1f)
                    {
                        _massGift += (int)_gift;
                    }                    

                    // Rank points equal the credit reward and go only to a ranking system carried
                    // by the hit.
                    if (_event.rankingSystem != null)
                    {
                        _event.rankingSystem.AddRankPoint(_massGift);
                    }
                    // stop animation
                    if (rig != null)
                    {

                        // With a rig, the animation stops and every child rigidbody becomes
                        // non-kinematic so physics takes over the body.
                        agentAnimations.animator.Stop();

                        // set RB kinematic false
                        Rigidbody[] _rbs = rig.GetComponentsInChildren<Rigidbody>();
                        foreach (Rigidbody _rb in _rbs)
                        {
                            _rb.isKinematic = false;
                        }
                    }
                    

                    agentFSM.Dead();
                    // increase credits

                    if (ResourcesManager.Instance.prop.credits + _massGift <= ResourcesManager.Instance.maxCreditLevel)
                    {
                        // Credits are granted only if the whole reward fits under maxCreditLevel.
                        // A reward that would overshoot is dropped entirely rather than capped;
                        // for example, credits 995, cap 1000 and reward 10 grant nothing.
                        ResourcesManager.Instance.prop.credits += _massGift;
                        ResourcesManager.Instance.prop.creditsGatheredTotal += _massGift;
                    }
                    // show UI   
                    Transform _uiText = PoolManager.Pools["UI"].Spawn(PoolManager.Pools["UI"].prefabs["UIMassText"],
                            transform.position, Quaternion.identity);

                    // The text is parented to the main canvas with worldPositionStays false. It is
                    // then made the first sibling so it draws beneath the other canvas elements.
                    _uiText.SetParent(UIManager.Instance.mainCanvasGo.transform, false);
                    _uiText.GetComponent<UIFloatTextAnimation>().Animate(_massGift.ToString(), gameObject);

                    _uiText.SetAsFirstSibling();

                    // Lets components on this object and its children react to the death through a
                    // method named Dead.
                    BroadcastMessage("Dead", SendMessageOptions.DontRequireReceiver);
                    exploded = false;

                    // spawn blood if hit hit is high
                    if (_event.strength > 5f && !isBoss && !isParasite || _event.senderID == HitEvent.SenderID.mines || _event.senderID == HitEvent.SenderID.rocket)
                    {                        
                        // Gore applies to hits above strength 5 on agents that are neither bosses
                        // nor parasites, and to any mine or rocket hit. Because && binds before
                        // ||, mines and rockets qualify even for bosses and parasites. Agents
                        // marked spawnExplosion skip it. Otherwise the model is hidden and one of
                        // three flesh explosions is spawned, since Random.Range(1, 4) yields 1 to
                        // 3.
                        if (!spawnExplosion)
                        {
                            agentRenderer.enabled = false;
                            for (int i = 0; i < additionalRenderers.Count; i++)
                            {
                                additionalRenderers[i].enabled = false;
                            }

                            int _Rnd = Random.Range(1, 4);

                            Transform _explosion = PoolManager.Pools["Particles"].prefabs["FleshExplosion" + _Rnd.ToString()];

                            PoolManager.Pools["Particles"].Spawn(_explosion, agent.collider.bounds.center, _explosion.transform.rotation);
                            MasterAudio.PlaySound3DAtTransformAndForget("Blood1", transform);
                            exploded = true;
                        }
                    }                    

                    // With an animator, the selected death clip plays unless the body exploded,
                    // and spawnExplosion agents add a crash explosion. Without death clips,
                    // non-mutated agents vanish in gore or, for bombers, a blast. Mutated agents
                    // just stop.
                    if (agentAnimations.animator != null)
                    {
                        if (agentAnimations.deadAnimations.Count > 0 && !exploded)
                        {

                            agentAnimations.animator.Stop();

                            agentAnimations.animator.wrapMode = WrapMode.Once;
                            deadAnimation = agentAnimations.deadAnimations[agentAnimations.selectedDeadAnimation].animation.ToString();
                            agentAnimations.animator.Play(deadAnimation);

                            if(spawnExplosion)
                            {
                                Transform _explosion = PoolManager.Pools["Particles"].prefabs["ExplosionFSmallCrasher"];                    
                                PoolManager.Pools["Particles"].Spawn(_explosion, agent.collider.bounds.center, _explosion.transform.rotation);                    
                                MasterAudio.PlaySound3DAtTransformAndForget("ExplosionLarge02", transform);             
                            }
                        }
                        else if(!isMutated)
                        {
                            agentRenderer.enabled = false;
                            for (int i = 0; i < additionalRenderers.Count; i++)
                            {
                                additionalRenderers[i].enabled = false;
                            }

                            if (!spawnExplosion)
                            {
                                int _Rnd = Random.Range(1, 4);

                                Transform _explosion = PoolManager.Pools["Particles"].prefabs["FleshExplosion" + _Rnd.ToString()];

                                PoolManager.Pools["Particles"].Spawn(_explosion, agent.collider.bounds.center, _explosion.transform.rotation);
                                MasterAudio.PlaySound3DAtTransformAndForget("Blood1", transform);
                            }
                            else if(tag == "bomber")
                            {
                                Transform _explosion = PoolManager.Pools["Particles"].prefabs["ExplosionFSmall"];
                                PoolManager.Pools["Particles"].Spawn(_explosion, transform.position, _explosion.transform.rotation);
                                MasterAudio.PlaySound3DAtTransformAndForget("ExplosionSmall01", transform);

                                float _range = agent.GetFloat("_AttackRange");
                                float _stunDuration = agent.GetFloat("_FireStrength");

                                // The bomber blast stuns crew on the Unit layer within half the
                                // attack range for a third of _FireStrength. For example, range 8
                                // and strength 3 stun crew within radius 4 for about 1 s.
                                var colliders = Physics.OverlapSphere(transform.position, _range / 2f, 1 << LayerMask.NameToLayer("Unit"));
                                foreach (var collider in colliders)
                                {
                                    collider.GetComponent<CrewMemberFSM>().Stun(_stunDuration * 0.33f);
                                }
                            }
                        }
                        else
                        {
                            agentAnimations.animator.Stop();
                        }

                        // The collider is turned off for the rest of the corpse phase.
                        agent.collider.enabled = false;

                        WaveManager.Instance.RemoveFromEnemyList(this.gameObject);

                        EventManager.instance.Raise(new KilledEvent(agent.spawnerMember, agent.dataID));                   

                        // Mutated agents burst after a short spike effect; others stay until the
                        // WaitForDespawn timer runs out.
                        if (!isMutated)
                        {
                            Timing.RunCoroutine(WaitForDespawn().CancelWith(gameObject));
                        }
                        else
                        {
                            Timing.RunCoroutine(WaitForDespawnMutated().CancelWith(gameObject));
                        }
                    }
                    else
                    {
                        // Without an animator there is no corpse phase: the agent is unregistered,
                        // reported, removed from the DB system and despawned at once.
                        WaveManager.Instance.RemoveFromEnemyList(this.gameObject);
                        EventManager.instance.Raise(new KilledEvent(agent.spawnerMember, agent.dataID));
                        DBSystemManager.Instance.RemoveFromDBSystem(agent.dbTempSystemID, agent.instanceIDSTRING, false);
                        PoolManager.Pools["Enemies"].Despawn(transform);
                    }                 

                    // Retagged after the kill, so the tag checks in this class (bomber, crasher,
                    // electro, fire) no longer match it.
                    tag = "deactive";
                }
                else
                {
                    // play agent hit sound
                    if(_event.senderID != HitEvent.SenderID.laser && _event.senderID != HitEvent.SenderID.tesla && !agentFSM.isFreezed)
                    {
                        // Non-lethal hit sound. Laser and tesla hits and frozen agents make none.
                        // Otherwise a 50% roll plays a metal hit for crashers and a blood hit for
                        // others, one at a time.
                        float _rnd1 = Random.Range(0f, 1f);
                        if (_rnd1 < 0.5f && !hitSoundPlaying)
                        {
                            if(tag != "crasher")
                            {
                                hitSound = MasterAudio.PlaySound3DAtTransform("BloodHit1", transform);
                            }
                            else
                            {
                                hitSound = MasterAudio.PlaySound3DAtTransform("MetalHit1", transform);
                            }
                            hitSoundPlaying = true;

                            // The finish callback that clears the flag is registered only for a
                            // sound that actually played.
                            if (hitSound != null && hitSound.SoundPlayed)
                            {
                                hitSound.ActingVariation.SoundFinished += HitSoundFinished;
                            }
                        }
                    }

                    // play agent scream
                    if (tag != "crasher" && _event.senderID != HitEvent.SenderID.tesla && !agentFSM.isFreezed)
                    {
                        // Scream uses the same 50% roll and is skipped for crashers, tesla hits
                        // and frozen agents.
                        float _rnd1 = Random.Range(0f, 1f);
                        if (_rnd1 < 0.5f && !screamSoundPlaying)
                        {
                            screamSound = MasterAudio.PlaySound3DAtTransform("ZombieHit", transform);
                            screamSoundPlaying = true;

                            if (screamSound != null && screamSound.SoundPlayed)
                            {
                                screamSound.ActingVariation.SoundFinished += ScreamSoundFinished;
                            }
                        }
                    }
                }
            }
        }

        void ScreamSoundFinished()
        {
            screamSoundPlaying = false;
        }

        void HitSoundFinished()
        {
            hitSoundPlaying = false;
        }

        /// <summary>
        /// Corpse phase. A randomly rotated blood decal is projected, and after a 5 s delay the
        /// body sinks 0.3 units over 8 s. After 15 s the death clip is rewound to its first frame,
        /// so the pooled object restarts from a neutral pose. The agent is then removed from the DB
        /// system and despawned.
        /// </summary>
        IEnumerator<float> WaitForDespawn()
        {                    
            if (bloodDecal != null)
            {
                EasyDecal.Project(bloodDecal.gameObject, transform.position,
                       Quaternion.Euler(0f, Random.Range(0f, 360f), 0f));           
            }
            transform.DOMoveY(transform.position.y - 0.3f, 8f).SetDelay(5f);
            
            yield return Timing.WaitForSeconds(15.0f);

            if (agentAnimations.deadAnimations.Count > 0 && !exploded)
            {
                agentAnimations.animator.Play(deadAnimation);
                agentAnimations.animator.Rewind();
                agentAnimations.animator.Sample();
                agentAnimations.animator.Stop();
            }

            DBSystemManager.Instance.RemoveFromDBSystem(agent.dbTempSystemID, agent.instanceIDSTRING, false);            
            PoolManager.Pools["Enemies"].Despawn(transform);
        }

        /// <summary>
        /// Plays the spike particles, then after 0.8 s hides every renderer, spawns the mutated
        /// explosion and despawns.
        /// </summary>
        IEnumerator<float> WaitForDespawnMutated()
        {
            psMutatedSpikes.Play();

            yield return Timing.WaitForSeconds(0.8f);

            agentRenderer.enabled = false;
            for (int i = 0; i < additionalRenderers.Count; i++)
            {
                additionalRenderers[i].enabled = false;
            }

            Transform _mutatedExp = PoolManager.Pools["Particles"].prefabs["MutatedExplosion"];
            PoolManager.Pools["Particles"].Spawn(_mutatedExp, agent.collider.bounds.center, _mutatedExp.transform.rotation);
            MasterAudio.PlaySound3DAtTransformAndForget("CrystalGrow", transform);

            PoolManager.Pools["Enemies"].Despawn(transform);
        }

        /// <summary>
        /// A repeated slowdown while one is active only refills the timer, so the first event's
        /// speed multiplier stays in effect.
        /// </summary>
        void Slowdown(SlowdownEvent _event)
        {
            if (_event.id == agent.instanceIDINT)
            {
                if (!slowdownActive)
                {                    
                    Timing.RunCoroutine(SlowdownIE(_event.speed).CancelWith(gameObject));
                    slowdownActive = true;
                }
                else
                {
                    slowdownTime = 1f;
                }
            }
        }

        /// <summary>
        /// Reapplies the multiplied speed every frame until the timer runs out; for example,
        /// multiplier 0.5 with _MoveSpeed 4 gives 2. It then resets speed and the fresnel flag,
        /// writes oldShield back to the shield, and raises EnableShieldEvent if the agent is still
        /// alive.
        /// </summary>
        IEnumerator<float> SlowdownIE(float _slowdownMultiplier)
        {            
            slowdownTime = 1f;
            agentRenderer.material.SetFloat("_FresnelSwitch", 1);

            while (slowdownTime > 0f)
            {
                slowdownTime -= Time.deltaTime;

                agent.agentCrowd.SetSpeed(agent.GetFloat("_MoveSpeed") * _slowdownMultiplier);

                yield return 0f;
            }      
            agentRenderer.material.SetFloat("_FresnelSwitch", 0);
            slowdownActive = false;

            // reset to old move speed
            agent.agentCrowd.SetSpeed(agent.GetFloat("_MoveSpeed"));

            agent.SetFloat("_Shield", oldShield);
                                
            shield = oldShield; 

            if(!isKilled)
            {
                EventManager.instance.Raise(new EnableShieldEvent(agent.instanceIDINT));
            }
            shieldDeactivated = false;
        }

        /// <summary>
        /// Casts a ray from a random point on a sphere of radius 100 around the agent back through
        /// its center. It returns where the ray meets the collider, giving a random surface point.
        /// A miss leaves the RaycastHit at its default value.
        /// </summary>
        RaycastHit GetPointOnMesh()
        {
            float _radius = 100.0f;
            Vector3 _randomPoint = Random.onUnitSphere;

            Ray _ray = new Ray(transform.position + (_randomPoint * _radius), -_randomPoint);
            RaycastHit _hit;

            agent.collider.Raycast(_ray, out _hit, _radius * 2.0f);

            return _hit;
        }

        /// <summary>
        /// A global despawn returns this agent to the pool whatever its state.
        /// </summary>
        private void Despawn(DespawnGlobalEvent _event)
        {
            PoolManager.Pools["Enemies"].Despawn(transform);
        }
    }

}
