/*
 * Applies incoming damage to one building, sending it first to an optional lander shield and then
 * to the hull, and drives the visual and audio reaction to attacks. Hits arrive through a HitEvent
 * listener or the direct Hit overload. Each accepted hit writes "_Health" or "_ShieldHealth" back
 * through the parent Building and refreshes several timestamps, and LateUpdate clears those
 * effects once the timestamps age out. Reaching zero health, or a DestroyManuallyEvent for this
 * building, runs a teardown that ends in CallDestroy. When the catapult perk value is not -1, crew
 * escape in a capsule tween chain that lands near the landing point and walks to the lander.
 */
using UnityEngine;
using System;
using PathologicalGames;
using DarkTonic.MasterAudio;
using calnelio.TurretSystem;
using DG.Tweening;

public class BuildingHit : MonoBehaviour
{
    /// <summary>
    /// Overwritten from the parent in Start, so any Inspector value is replaced. Hit returns early
    /// while it is null, which covers hits that arrive before Start.
    /// </summary>
    public Building building;
    public ExplosionSystem explosionSystem;
    public GameObject capsule;
    public Renderer rend;
    public TurretTargetChecker turretTargetChecker;
    /// <summary>
    /// When set, both Hit overloads return first, so no health, shield, effect or crew logic runs.
    /// </summary>
    public bool invulnerable;
    /// <summary>
    /// Holds "_Health" as read at the start of each accepted hit, before the damage is subtracted.
    /// It stays -1 until the first hit.
    /// </summary>
    public float health = -1;
    private GameObject shieldObject;
    private MeshRenderer shieldRenderer;
    public bool isShieldActive;
    /// <summary>
    /// True from ActivateShield until the rise tween completes. RepairShield also sets it, but only
    /// for the length of that call.
    /// </summary>
    public bool isShieldBusy;
    public bool shieldIsRepairing;
    public string shieldInstanceID;
    /// <summary>
    /// Holds the original, unmodified "_Health", copied on every accepted hit.
    /// </summary>
    public float maxHealth;
    public bool isDestroyed;
    private bool isLander;
    private bool damagedParticlesActive;
    public ParticleSystem damagedParticles;
    private bool isSelling;
    /// <summary>
    /// Set by ShieldActive and ShieldDeactive, and separate from isShieldActive. While it is true,
    /// Hit ignores every event for this building instead of routing damage into the shield.
    /// </summary>
    private bool shieldActive;
    public GameObject landerCapsule;
    private bool playLanderUnderAttackAudio;
    /// <summary>
    /// Together with playLanderUnderAttackAudio, this limits the lander alarm sounds to one play
    /// per 10-second window.
    /// </summary>
    private bool landerUnderAttackTimer;
    private float landerUnderAttackTime;
    private bool playBuildingAlarmAudio;
    private bool buildingAlarmTimer;
    private float buildingAlarmTime;
    /// <summary>
    /// True while the looping outline tween runs. Hit starts a new tween only while this is false,
    /// so repeated hits push back the expiry without stacking tweens.
    /// </summary>
    private bool redOutlineTimer;
    private float lastShownOutlineTime;
    private bool warningIndicatorTimer;
    private float lastWarningTime;
    private bool crewInActionTimer;
    /// <summary>
    /// Refreshed on every accepted hit, so released crew are sent back 3 seconds after the latest
    /// hit, not the first one.
    /// </summary>
    private float lastCrewInActionCheck;
    private Transform crewInAction;

    /// <summary>
    /// Each listener is removed in OnDisable with the same handler, so a disabled building gets no
    /// hit, upgrade, sell or destroy events.
    /// </summary>
    public void OnEnable()
    {
        EventManager.instance.AddListener<HitEvent>(Hit);
        EventManager.instance.AddListener<LanderLandedEvent>(LoadDataOnLanded);
        EventManager.instance.AddListener<UpgradeBuildingDoneEvent>(ReloadData);
        EventManager.instance.AddListener<SellBuildingEvent>(RemoveDamageParticles);
        EventManager.instance.AddListener<DestroyManuallyEvent>(DestroyManually);
    }

    public void OnDisable()
    {
        EventManager.instance.RemoveListener<HitEvent>(Hit);
        EventManager.instance.RemoveListener<LanderLandedEvent>(LoadDataOnLanded);
        EventManager.instance.RemoveListener<UpgradeBuildingDoneEvent>(ReloadData);
        EventManager.instance.RemoveListener<SellBuildingEvent>(RemoveDamageParticles);
        EventManager.instance.RemoveListener<DestroyManuallyEvent>(DestroyManually);
    }

    void Start()
    {
        // Requires a Building on the direct parent. CallDestroy can also destroy that parent
        // object, so this component lives on a child of the building root.
        building = transform.parent.GetComponent<Building>();
    }

    /// <summary>
    /// Each block ends a state set in Hit after a fixed delay from its last refresh: alarm 10 s,
    /// outline 1 s, warning indicator 2 s, crew return 3 s. For example, hits at t=5 and t=5.6 keep
    /// the outline until just after t=6.6.
    /// </summary>
    void LateUpdate()
    {
        if (landerUnderAttackTimer && Time.time > landerUnderAttackTime + 10f)
        {
            playLanderUnderAttackAudio = false;
            landerUnderAttackTimer = false;
        }

        if (redOutlineTimer && Time.time > lastShownOutlineTime + 1f)
        {
            // Kill with complete=false stops the yoyo tween mid-value, so the width is then forced
            // to 0. The shield branch targets the shield renderer because Hit started the tween
            // there while the shield was up.
            if (isShieldActive == false)
            {
                if (building.levels[building.currentLevel].meshRenderer != null)
                {
                    DOTween.Kill(building.instanceIDINT + "outlineAttackTween", false);
                    building.levels[building.currentLevel].meshRenderer.material.SetFloat("_ASEOutlineWidth", 0f);
                }
            }
            else
            {
                DOTween.Kill(building.instanceIDINT + "outlineAttackTween", false);
                shieldRenderer.material.SetFloat("_ASEOutlineWidth", 0f);
            }

            redOutlineTimer = false;
        }

        if (warningIndicatorTimer && Time.time > lastWarningTime + 2f)
        {
            building.warningIndicator.HideWarningIndicator();
            warningIndicatorTimer = false;
        }

        // If crewInAction is null, the flag stays set, and Hit does not release crew again while
        // it is set.
        if (crewInActionTimer && Time.time > lastCrewInActionCheck + 3f && crewInAction != null)
        {
            // Sends the released crew straight back to this building's center.
            CrewDistributionSystem.Selection selection = new CrewDistributionSystem.Selection(crewInAction, true, false, false, false, building);
            CrewDistributionSystem.Target target = new CrewDistributionSystem.Target(true, false, false, false, false, building, building.prop.centerObject.transform.position, building.gameObject);
            CrewDistributionSystem.Instance.SendCrewAutomatic(selection, target);
            crewInActionTimer = false;
        }
    }

    private void LoadDataOnLanded(LanderLandedEvent _event)
    {
        isLander = building.isLander;

        if (isLander == true)
        {

        }
    }

    private void ReloadData(UpgradeBuildingDoneEvent _event)
    {
        if (_event.instanceID == building.instanceIDINT && building.isUpgrading == false && building.isLander == false)
        {
        }
    }

    /// <summary>
    /// The shield spawns 2.5 units below this object and rises to its height over
    /// "_ShieldBuildTime" seconds. ActivatingShieldDone runs only when that tween completes, so
    /// hits during the rise still reach the hull because isShieldActive is still false.
    /// </summary>
    public void ActivateShield()
    {
        isShieldBusy = true;

        GameObject _tmpShield = DBSystemManager.Instance.ReturnGameObjectFromPool("DBGameObjects", "LANDERSHIELD");
        shieldObject = Instantiate(_tmpShield, new Vector3(building.prop.centerObject.transform.position.x, transform.position.y - 2.5f, building.prop.centerObject.transform.position.z), Quaternion.identity);
        shieldRenderer = shieldObject.GetComponent<MeshRenderer>();
        shieldInstanceID = shieldObject.GetInstanceID().ToString();

        float _buildTime = building.GetFloat("_ShieldBuildTime");
        float _shieldCosts = building.GetFloat("_ShieldCosts");

        // Shield health comes from the "LANDER" database entry. RepairDone reads the same source,
        // so a repair restores the same amount.
        float _health = DBSystemManager.Instance.ReturnFloatValue(building.dbSystemID, "LANDER", "_ShieldHealth");
        building.SetFloat("_ShieldHealth", _health);

        AudioManager.Instance.PlaySystemVoice("building");

        Collider col = shieldObject.GetComponent<Collider>();

        BuildManager.Instance.CreateConstructionSite(building.instanceIDINT, building.dataID[0], transform, col.bounds, building);

        UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.build, _buildTime);

        UIManager.Instance.CloseRingMenu();
        // Widened by 0.5 to cover the shield. DestroyShield subtracts the same amount, so the two
        // calls must pair or the radius drifts.
        GetComponent<CapsuleCollider>().radius += 0.5f;

        shieldObject.transform.DOMoveY(transform.position.y, _buildTime).OnComplete(() => ActivatingShieldDone());
        
        var _tmpPlaceParticles = PoolManager.Pools["Particles"].prefabs["psBuildingPlace"];
        PoolManager.Pools["Particles"].Spawn(_tmpPlaceParticles, new Vector3(building.prop.centerObject.transform.position.x, gameObject.transform.position.y, building.prop.centerObject.transform.position.z), _tmpPlaceParticles.rotation);

        // The cost is taken up front and truncated to int, so 149.9 charges 149.
        ResourcesManager.Instance.RemoveCredits((int)_shieldCosts);

        MasterAudio.PlaySound3DAtTransform("ShieldLocal", this.transform);

        // Once, at activation start, enemies on the "EnemyNoCollider" layer within 4 units of the
        // center are shifted +1 on z.
        Collider[] _cols = Physics.OverlapSphere(building.prop.centerObject.transform.position, 4f, 1 << LayerMask.NameToLayer("EnemyNoCollider"));
        for (int i = 0; i < _cols.Length; i++)
        {
            _cols[i].transform.position = new Vector3(_cols[i].transform.position.x, _cols[i].transform.position.y, _cols[i].transform.position.z + 1f);
        }

        EventManager.instance.Raise(new AchievementEvent("ACH_FIRSTTIMELANDERSHIELD"));
    }

    /// <summary>
    /// Uses the shieldObject created in ActivateShield. Clearing redOutlineTimer makes the next hit
    /// start a new outline tween, now on the shield renderer.
    /// </summary>
    private void ActivatingShieldDone()
    {
        isShieldActive = true;
        isShieldBusy = false;
        redOutlineTimer = false;

        Collider col = shieldObject.GetComponent<Collider>();

        BuildManager.Instance.HideConstructionSite(building.instanceIDINT, transform, col.bounds, building);
    }

    /// <summary>
    /// RepairDone is called immediately, so the shield is full and both busy flags are cleared
    /// before this method returns. The 1-second info icon is only a visual.
    /// </summary>
    public void RepairShield()
    {
        // Shield Repair Costs //
        shieldIsRepairing = true;
        isShieldBusy = true;

        ResourcesManager.Instance.RemoveCredits(building.GetShieldRepairCosts());
        AudioManager.Instance.PlaySystemVoice("repairing");
        UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.repair, 1f);
        UIManager.Instance.CloseRingMenu();
        RepairDone();
    }

    private void RepairDone()
    {
        isShieldBusy = false;
        isShieldActive = true;
        shieldIsRepairing = false;

        float _health = DBSystemManager.Instance.ReturnFloatValue(building.dbSystemID, "LANDER", "_ShieldHealth");
        building.SetFloat("_ShieldHealth", _health);
    }

    /// <summary>
    /// Called from Hit when shield health reaches 0. Because isShieldActive is cleared here first,
    /// the rest of that same Hit call treats the building as unshielded: it outlines the mesh and,
    /// for the lander, raises OnLanderSetHealth.
    /// </summary>
    public void DestroyShield()
    {
        isShieldActive = false;
        redOutlineTimer = false;

        GetComponent<CapsuleCollider>().radius -= 0.5f;

        Transform _fring = PoolManager.Pools["Particles"].prefabs["ExplosionFRing"];
        Transform _tmp = PoolManager.Pools["Particles"].Spawn(_fring, new Vector3(building.prop.centerObject.transform.position.x, gameObject.transform.position.y, building.prop.centerObject.transform.position.z), _fring.rotation);

        if (_tmp != null)
        {
            _tmp.transform.position = new Vector3(building.prop.centerObject.transform.position.x, gameObject.transform.position.y, building.prop.centerObject.transform.position.z);
        }

        Destroy(shieldObject);
        GameObject _tmpDamaged = DBSystemManager.Instance.ReturnDamagedGameObjectFromPool("DBGameObjects", "LANDERSHIELD");
        GameObject _tmp2 = Instantiate(_tmpDamaged, new Vector3(building.prop.centerObject.transform.position.x, transform.position.y, building.prop.centerObject.transform.position.z), Quaternion.identity);
        // The damaged shield copy waits 4 s, sinks to world y = -3 over 4 s, then destroys itself.
        // No field keeps a reference to it.
        _tmp2.transform.DOMoveY(-3f, 4f).SetDelay(4f).OnComplete(() => Destroy(_tmp2));

        EventManager.instance.Raise(new CameraShakeEvent(1f, 0.3f));
       
        MasterAudio.PlaySound3DAtTransformAndForget("ExplosionSmall01", building.prop.centerObject.transform);
    }

    /// <summary>
    /// Wraps a raw strength in a HitEvent addressed to this building's own instance ID, so the ID
    /// check in the other overload passes. The sender is tagged as an enemy.
    /// </summary>
    public void Hit(float _strength, Transform _sender, RankingSystem _rankingSystem = null)
    {
        if (invulnerable)
            return;

        Hit(new HitEvent(_strength, 0f, building.instanceIDINT, _sender, HitEvent.SenderID.enemy, _rankingSystem));
    }

    public void Hit(HitEvent _event)
    {
        if (invulnerable)
            return;

        if (building == null)
            return;

        // A hit counts only if it targets this building, the building is not being sold, and the
        // shieldActive flag is off.
        if (_event.colliderID == building.instanceIDINT && isSelling == false && shieldActive == false)
        {
            // Lets the turret aim at the enemy that just hit it.
            if (building.isDefence && turretTargetChecker != null)
            {
                turretTargetChecker.attackingEnemy = _event.sender;
            }

            if (building.isExtractor)
            {
                // For extractors, a BARRIER value above -1 cancels the whole hit before any health
                // is read or any effect shown.
                float _barrierValue = PerksManager.Instance.GetValue("BARRIER", string.Empty);

                if (_barrierValue > -1f)
                {
                    return;
                }
            }

            // Health is re-read from the Building on every hit, so changes other systems make to
            // "_Health" between hits are respected.
            float _currentHealth = building.GetFloat("_Health");
            float _originalHealth = building.GetOriginalFloat("_Health");
            health = _currentHealth;
            maxHealth = _originalHealth;

            if (isShieldActive == false)
            {
                _currentHealth -= _event.strength;
                building.SetFloat("_Health", _currentHealth);
            }
            else
            {
                float _shieldHealth = building.GetFloat("_ShieldHealth");
                float _originalShieldHealth = building.GetOriginalFloat("_ShieldHealth");

                // While shield health is positive, the shield absorbs the whole hit, even an
                // overflowing one. For example, shield 10 and strength 15 gives -5, which is
                // clamped to 0 below, and the hull loses nothing. The hull is damaged only when
                // shield health is already 0 or less.
                if (_shieldHealth > 0)
                {
                    _shieldHealth -= _event.strength;
                    building.SetFloat("_ShieldHealth", _shieldHealth);
                }
                else
                {
                    _currentHealth -= _event.strength;
                    building.SetFloat("_Health", _currentHealth);
                }

                // Runs after either branch, so a shield that lands exactly on 0 is destroyed on
                // the same hit.
                if (_shieldHealth <= 0)
                {
                    _shieldHealth = 0;
                    building.SetFloat("_ShieldHealth", _shieldHealth);
                    DestroyShield();
                }
            }

            // Only the first hit of a burst starts the infinite yoyo tween of width 0 to 0.1 every
            // 0.2 s. Later hits reapply the fixed color and push back the 1-second expiry in
            // LateUpdate.
            if (building.levels[building.currentLevel].meshRenderer != null && isShieldActive == false)
            {
                if (redOutlineTimer == false)
                {
                    building.levels[building.currentLevel].meshRenderer.material.DOFloat(0.1f, "_ASEOutlineWidth", 0.2f).SetLoops(-1, LoopType.Yoyo).SetId(building.instanceIDINT + "outlineAttackTween");
                }
                building.levels[building.currentLevel].meshRenderer.material.SetColor("_ASEOutlineColor", new Color(0.7843137f, 0.1764706f, 0.05882353f));
                lastShownOutlineTime = Time.time;
                redOutlineTimer = true;
            }
            else if (isShieldActive == true)
            {
                if (redOutlineTimer == false)
                {
                    shieldRenderer.material.DOFloat(0.1f, "_ASEOutlineWidth", 0.2f).SetLoops(-1, LoopType.Yoyo).SetId(building.instanceIDINT + "outlineAttackTween");
                }
                shieldRenderer.material.SetColor("_ASEOutlineColor", new Color(0.7843137f, 0.1764706f, 0.05882353f));
                lastShownOutlineTime = Time.time;
                redOutlineTimer = true;
            }

            // Walls never show the indicator. For other buildings, LateUpdate hides it 2 s after
            // the hit that showed it, because lastWarningTime is set only here.
            if (warningIndicatorTimer == false && building.isWall == false)
            {
                building.warningIndicator.ShowWarningIndicator(building);
                lastWarningTime = Time.time;
                warningIndicatorTimer = true;
            }

            // While the ring menu is open, the HUD is hidden completely.
            if (building.ringMenuOpen == false)
            {
                building.buildingHUD.SetHUD(true, building.buildingHUD.showCrewInfo, building.buildingHUD.showEnergyInfo, false);
            }
            else
            {
                building.buildingHUD.SetHUD(false, false, false, false);
            }

            if (rend)
            {
                // Maps health loss onto 0..0.5. Health 30 of 100 gives (1 - 0.3) * 0.5 = 0.35, and
                // health 0 gives 0.5. Health above the original would go negative and is clamped
                // to 0.
                float _damage = (1f - (_currentHealth / _originalHealth)) * 0.5f;
                if (_damage < 0f)
                {
                    _damage = 0f;
                }
                building.levels[building.currentLevel].meshRenderer.material.SetFloat("_DamageAmount", _damage);
            }

            // Smoke starts at or below half the original health: 50 of 100 qualifies, 51 does not.
            // It spawns once; a later hit that finds health above half stops emission and despawns
            // it after 5 s.
            if (_currentHealth <= _originalHealth / 2 && building.prop.damagedParticles != null)
            {
                if (damagedParticlesActive == false)
                {
                    Transform _tmp = PoolManager.Pools["Particles"].Spawn(building.prop.damagedParticles, building.prop.centerObject.transform.position, Quaternion.Euler(new Vector3(-90f, 0f, 0f)));
                    damagedParticles = _tmp.GetComponent<ParticleSystem>();
                    ParticleSystem.EmissionModule _emission = damagedParticles.emission;
                    _emission.enabled = true;
                    damagedParticlesActive = true;
                }
            }
            else if (building.prop.damagedParticles != null && damagedParticlesActive == true)
            {
                ParticleSystem.EmissionModule _emission = damagedParticles.emission;
                _emission.enabled = false;
                PoolManager.Pools["Particles"].Despawn(damagedParticles.gameObject.transform, 5f);
                damagedParticlesActive = false;
            }

            // Lander health updates and the alarm run only while unshielded, with values truncated
            // to int. The under-attack window is requested on every such hit, but the sounds play
            // at most once per 10 s.
            if (building.isLander == true && isShieldActive == false)
            {
                EventManager.instance.Raise(new OnLanderSetHealth((int)_currentHealth, (int)_originalHealth));
                if (playLanderUnderAttackAudio == false)
                {
                    playLanderUnderAttackAudio = true;
                    MasterAudio.PlaySoundAndForget("alarm2");
                    MasterAudio.PlaySoundAndForget("baseisunderattack");
                    landerUnderAttackTime = Time.time;
                    landerUnderAttackTimer = true;
                }
                UIManager.Instance.ShowUnderAttackWindow();
            }

            // Production buildings release crew on any hit when the first ranking entry's rank is
            // above 0. Other buildings release crew only at health 5 or less, with catapult value
            // -1 and rank above 0.
            if (building.currentCrewCount > 0 && crewInActionTimer == false && isLander == false)
            {
                if (building.isProduction == true)
                {
                    if (building.rankingSystem.rankingData[0].currentRank > 0)
                    {
                        // onUnitSphere scaled by "_Size" offsets x and z by at most _Size, while y
                        // stays at the center's height.
                        Vector3 _unitSphere = UnityEngine.Random.onUnitSphere * building.GetFloat("_Size");
                        Vector3 _pos = new Vector3(building.prop.centerObject.transform.position.x + _unitSphere.x, building.prop.centerObject.transform.position.y, building.prop.centerObject.transform.position.z + _unitSphere.z);
                        crewInAction = building.ReleaseCrewMembers(false, _pos);
                        crewInActionTimer = true;

                        EventManager.instance.Raise(new DisableBuildingEvent(building.instanceIDINT, false));
                    }
                }
                else
                {
                    if (_currentHealth <= 5)
                    {
                        float _catapultValue = PerksManager.Instance.GetValue("CATAPULT", string.Empty);
                        if (_catapultValue == -1 && building.rankingSystem.rankingData[0].currentRank > 0)
                        {
                            Vector3 _unitSphere = UnityEngine.Random.onUnitSphere * building.GetFloat("_Size");
                            Vector3 _pos = new Vector3(building.prop.centerObject.transform.position.x + _unitSphere.x, building.prop.centerObject.transform.position.y, building.prop.centerObject.transform.position.z + _unitSphere.z);
                            crewInAction = building.ReleaseCrewMembers(false, _pos);
                            crewInActionTimer = true;

                            EventManager.instance.Raise(new DisableBuildingEvent(building.instanceIDINT, false));
                        }
                    }
                }
            }
            // Refreshed even when no crew are released this hit, which keeps delaying the return
            // of crew released earlier.
            lastCrewInActionCheck = Time.time;

            // isDestroyed keeps the teardown from running twice if more hits arrive before the
            // object is gone.
            if (_currentHealth <= 0f && isDestroyed == false)
            {
                isDestroyed = true;

                building.warningIndicator.Despawn();

                if (UIManager.Instance.selectedScript == building)
                {
                    UIManager.Instance.CloseRingMenu();
                }
                
                MasterAudio.PlaySound3DAtTransformAndForget(building.prop.explosionSFX, building.prop.centerObject.transform);
                EventManager.instance.Raise(new StopResourcesEvent(building.instanceIDINT));

                if (building.isTechcenter == true)
                {
                    TechManager2.Instance.AbortResearch();
                }

                if (building.isArmory)
                {
                    EventManager.instance.Raise(new LockSpecialWeaponsEvent(string.Empty));
                }

                // Returns this building's "_EnergyConsumption", truncated to int, to its hub,
                // except for hubs and the lander.
                if (building.isHub == false && building.isLander == false && building.connectedHub != null)
                {
                    building.connectedHub.localEnergy += (int)building.GetFloat("_EnergyConsumption");
                }

                PoolManager.Pools["UI"].Despawn(building.buildingHUD.transform);

                // Carries the current level's data ID in lower case; DestroyManually sends an
                // empty string here instead.
                EventManager.instance.Raise(new BuildingDestroyedEvent(building.instanceIDINT, building.dataID[building.currentLevel].ToLower()));

                // Detached so that destroying the building's parent does not also destroy the
                // capsule.
                if (landerCapsule != null)
                {
                    landerCapsule.transform.parent = null;
                }

                float _catapult = PerksManager.Instance.GetValue("CATAPULT", string.Empty);

                // With catapult value -1, crew are reported lost and the building explodes and is
                // destroyed. Otherwise, if crew are inside, Catapult runs in place of CallDestroy;
                // without crew the building is destroyed as usual.
                if (_catapult == -1)
                {
                    if (building.currentCrewCount > 0)
                    {
                        EventManager.instance.Raise(new CrewDeadEvent(false));
                        EventManager.instance.Raise(new OnCrewNotOK());
                        MasterAudio.PlaySoundAndForget("unitlost");
                    }

                    if (building.isWall == false)
                    {
                        EventManager.instance.Raise(new OnBuildingsNotOK());
                    }

                    if (explosionSystem != null)
                    {
                        explosionSystem.Explode();
                        CallDestroy();
                    }
                    else
                    {
                        CallDestroy();
                    }
                }
                else
                {
                    if (building.currentCrewCount > 0)
                    {
                        Catapult();
                    }
                    else
                    {
                        if (building.isWall == false)
                        {
                            EventManager.instance.Raise(new OnBuildingsNotOK());
                        }

                        if (explosionSystem != null)
                        {
                            explosionSystem.Explode();
                        }
                        CallDestroy();
                    }
                }
            }
        }
    }

    #region Game Actions
    /// <summary>
    /// Runs the same teardown as a lethal hit with these differences: it also removes the cable,
    /// null-checks the warning indicator and HUD, always closes the ring menu, and always reaches
    /// CallDestroy, even after Catapult.
    /// </summary>
    private void DestroyManually(DestroyManuallyEvent _event)
    {
        if (building.instanceIDINT != _event.id)
            return;

        isDestroyed = true;

        if (building.warningIndicator != null)
        {
            building.warningIndicator.Despawn();
        }

        UIManager.Instance.CloseRingMenu();

        MasterAudio.PlaySound3DAtTransformAndForget(building.prop.explosionSFX, building.prop.centerObject.transform);
        EventManager.instance.Raise(new StopResourcesEvent(building.instanceIDINT));

        if (building.isTechcenter == true)
        {
            TechManager2.Instance.AbortResearch();
        }

        if (building.isArmory)
        {
            EventManager.instance.Raise(new LockSpecialWeaponsEvent(string.Empty));
        }

        if (building.isHub == false && building.isLander == false && building.connectedHub != null)
        {
            building.connectedHub.localEnergy += (int)building.GetFloat("_EnergyConsumption");
        }

        if (building.cableGeneratorInstance != null)
        {
            building.cableGeneratorInstance.GetComponent<SplineCableGenerator>().DestroyCableManually();
        }

        if (building.buildingHUD != null)
        {
            PoolManager.Pools["UI"].Despawn(building.buildingHUD.transform);
        }

        EventManager.instance.Raise(new BuildingDestroyedEvent(building.instanceIDINT, string.Empty));

        if (building.isWall == false)
        {
            EventManager.instance.Raise(new OnBuildingsNotOK());
        }

        float _catapult = PerksManager.Instance.GetValue("CATAPULT", string.Empty);

        if (_catapult == -1)
        {
            if (building.currentCrewCount > 0)
            {
                EventManager.instance.Raise(new CrewDeadEvent(false));
                EventManager.instance.Raise(new OnCrewNotOK());
                MasterAudio.PlaySoundAndForget("unitlost");
            }
        }
        else
        {
            if (building.currentCrewCount > 0)
            {
                Catapult();
            }
        }

        if (explosionSystem != null)
        {
            explosionSystem.Explode();
            CallDestroy();
        }
        else
        {
            CallDestroy();
        }
    }

    /// <summary>
    /// Final cleanup shared by both destruction paths. The parent object is destroyed here only
    /// when no ExplosionSystem is assigned. The lander check uses the isLander copy set in
    /// LoadDataOnLanded, not building.isLander. Walls are not counted in destroyedBuildings.
    /// </summary>
    public void CallDestroy() // call Destroy
    {
        Destroy(building.uiInfoIcons);
        DBSystemManager.Instance.RemoveFromDBSystem(building.dbTempSystemID, building.instanceIDSTRING, false);

        if (explosionSystem == null)
        {
            Destroy(transform.parent.gameObject);
        }

        if (damagedParticles != null)
        {
            ParticleSystem.EmissionModule _emission = damagedParticles.emission;
            _emission.enabled = false;
            PoolManager.Pools["Particles"].Despawn(damagedParticles.gameObject.transform, 1f);
        }

        if (isLander == true)
        {
            EventManager.instance.Raise(new GameOverEvent(true));
        }

        if (building.isWall == false)
        {
            BuildManager.Instance.destroyedBuildings += 1;
        }

        BuildManager.Instance.RefreshBuildedBuildingsList();
    }
    #endregion

    #region Helper
    /// <summary>
    /// isSelling is set only when smoke was active at sale time. From then on, Hit ignores this
    /// building.
    /// </summary>
    private void RemoveDamageParticles(SellBuildingEvent _event)
    {
        if (damagedParticlesActive == true && _event.id == building.instanceIDINT)
        {
            isSelling = true;
            ParticleSystem.EmissionModule _emission = damagedParticles.emission;
            _emission.enabled = false;
            PoolManager.Pools["Particles"].Despawn(damagedParticles.gameObject.transform, 1f);
            damagedParticlesActive = false;
        }
    }

    public void ShieldActive()
    {
        shieldActive = true;
    }

    public void ShieldDeactive()
    {
        shieldActive = false;
    }

    /// <summary>
    /// The capsule spawns at the building center. Each phase starts the next through OnComplete and
    /// passes the same capsule along.
    /// </summary>
    private void Catapult()
    {
        GameObject _tmp = Instantiate(capsule, building.prop.centerObject.transform.position, Quaternion.identity);
        CatapultPhase1(_tmp);
    }

    private void CatapultPhase1(GameObject _capsule)
    {
        // The building is sold through the perk at launch, before the capsule moves.
        building.SellBuildingCatapultPerk();
        // "Boost" //
        Vector3 start1 = building.prop.centerObject.transform.position;
        // The capsule rises 60 units straight up over 4 s with OutSine easing. The last DOPath
        // argument is the path resolution.
        Vector3 end1 = new Vector3(start1.x, start1.y + 60f, start1.z);

        Vector3[] path = new Vector3[] { start1, end1 };

        Sequence s = DOTween.Sequence();
        s.Append(_capsule.transform.DOPath(path, 4, PathType.Linear, PathMode.Full3D, 10));
        s.SetEase(Ease.OutSine);
        s.OnComplete(() => CatapultPhase2(_capsule));
        s.Play();
    }

    private void CatapultPhase2(GameObject _capsule)
    {
        // Scaling onUnitSphere by 8 gives an x/z offset of at most 8 from the landing point; its y
        // is discarded. Because the path starts at start2, the capsule jumps from above the
        // building to above the landing area.
        Vector3 endPositionRandom = UnityEngine.Random.onUnitSphere * 8 + LevelManager.Instance.landingPoint.position;
        Vector3 start2 = new Vector3(endPositionRandom.x, LevelManager.Instance.landingPoint.position.y + 60, endPositionRandom.z);

        // Get End Position via Raycast from High Position to Terrain //
        RaycastHit hit;
        // Used when the downward ray finds no terrain within 1000 units.
        float _endPositionY = LevelManager.Instance.landingPoint.position.y;
        if (Physics.Raycast(start2, -Vector3.up, out hit, 1000f, 1 << LayerMask.NameToLayer("Terrain")))
        {
            _endPositionY = hit.point.y;
        }
        Vector3 endPosition = new Vector3(endPositionRandom.x, _endPositionY, endPositionRandom.z);

        Vector3[] path = new Vector3[] { start2, endPosition };

        // Fly up and down //
        Sequence s = DOTween.Sequence();
        s.Append(_capsule.transform.DOPath(path, 3, PathType.Linear, PathMode.Full3D, 10));
        // The 2-second pause keeps the capsule on the ground before Phase3. The ease set on the
        // sequence spans its whole 5 s.
        s.AppendInterval(2f);
        s.SetEase(Ease.InSine);
        s.OnComplete(() => CatapultPhase3(_capsule, endPosition));
        s.Play();
    }

    /// <summary>
    /// Swaps the capsule for a debris effect and a pooled crew member at the landing point, sends
    /// the crew member to the lander, and reports one crew available.
    /// </summary>
    private void CatapultPhase3(GameObject _capsule, Vector3 _capsuleLandingPos)
    {
        Transform _explosionLanding = PoolManager.Pools["Particles"].prefabs["DebrisSmall"];
        Transform _tmp = PoolManager.Pools["Particles"].Spawn(_explosionLanding, new Vector3(_capsule.transform.position.x, _capsule.transform.position.y + 1, _capsule.transform.position.z), Quaternion.identity);
        Destroy(_capsule.gameObject);

        Transform _crewMember = PoolManager.Pools["CrewMembers"].prefabs["crewMember"];
        Transform _crewMemberTmp = PoolManager.Pools["CrewMembers"].Spawn(_crewMember);
        _crewMemberTmp.transform.position = _capsuleLandingPos;

        CrewDistributionSystem.Selection _selection = new CrewDistributionSystem.Selection(_crewMemberTmp, true, false, false, false, building);
        CrewDistributionSystem.Target _target = new CrewDistributionSystem.Target(false, false, true, false, false, BuildManager.Instance.landerBuildingInfo.building, BuildManager.Instance.landerBuildingInfo.building.prop.centerObject.transform.position, BuildManager.Instance.landerBuildingInfo.go);
        CrewDistributionSystem.Instance.SendCrewAutomatic(_selection, _target);

        EventManager.instance.Raise(new CrewAvailableEvent(1));
    }

    /// <summary>
    /// Returns with no changes if the level has no renderer. Otherwise every child renderer tagged
    /// "building", including inactive ones, gets that renderer's material, so later "_DamageAmount"
    /// and outline changes on it show on all of them.
    /// </summary>
    public void AssignMaterialInstance(int _level = 0)
    {
        MeshRenderer[] _meshRenderers = GetComponentsInChildren<MeshRenderer>(true);
        if (building.levels[_level].meshRenderer == null)
            return;

        for (int i = 0; i < _meshRenderers.Length; i++)
        {
            if (_meshRenderers[i].gameObject.tag == "building") // remove fit for sub/ variable Building equipment
            {
                _meshRenderers[i].material = building.levels[_level].meshRenderer.material; // only for equal materials !!!
            }
        }

        building.levels[_level].meshRenderer.material.SetFloat("_DamageAmount", 0);
    }

    public void ResetDamage(int _level) // Helper, damit die Damage anima von der Vorgängerstufe bei Upgrades entfernt wird.
    {
        // Stops the smoke and despawns it after 5 s, the same way Hit does when health rises back
        // above half.
        if (building.prop.damagedParticles != null && damagedParticlesActive == true)
        {
            ParticleSystem.EmissionModule _emission = damagedParticles.emission;
            _emission.enabled = false;
            PoolManager.Pools["Particles"].Despawn(damagedParticles.gameObject.transform, 5f);
            damagedParticlesActive = false;
        }

        building.levels[_level].meshRenderer.material.SetFloat("_DamageAmount", 0f);
    }
    #endregion
}
