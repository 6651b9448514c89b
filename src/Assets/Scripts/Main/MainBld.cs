/*
 * Runs the main building's reinforcement cycle. A caller starts CallForReinforcementIE as a
 * coroutine with the building level. It reads that level's crew income and countdown, raises the
 * ship, holds it in the air, lowers it again and then credits the crew. ParticleFX runs alongside
 * it on the Timing scheduler for the launch effects, while the descent phase triggers the dust,
 * thruster shutdown and completion steps. Listeners registered in OnEnable fetch the crew pool
 * after landing, stop thrusters on defeat and let a speed-up event shorten the wait, with
 * UIManager's reinforcementActive flag bracketing the cycle and gating that speed-up.
 */
using DarkTonic.MasterAudio;
using MovementEffects;
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MainBld : MonoBehaviour
{
    public Building building;
    public BuildingHit buildingHit;

    public SpawnPool crewMembersPool;
    public GameObject reinforcementShip;
    /// <summary>
    /// False from launch until ReinforcementComplete runs.
    /// </summary>
    public bool reinforcementReady = true;
    /// <summary>
    /// Seconds left in the whole cycle: decremented every frame in all three phases, reduced by
    /// speed-ups and set to zero at the end.
    /// </summary>
    public float incomingTime;
    /// <summary>
    /// Total cycle length for the current call; speed-ups lower it, which shortens only the stay
    /// phase.
    /// </summary>
    public float reinforcementCountdown;
    /// <summary>
    /// Speed-ups leave this unchanged, so it alone picks the 15 s or 30 s flight phases.
    /// </summary>
    public float reinforcementOriginalCountdown;
    public int reinforcementIncome;

    public Vector3 origin = new Vector3();
    public Vector3 target = new Vector3();

    public float speed = 0.5f;

    public GameObject crewMemberSpawnPoint;

    public Animation clampsAnimation;
    public AnimationClip clampsOpen;
    public AnimationClip clampsClose;

    public ParticleSystem psIgnition;
    public ParticleSystem psStartDust;
    public ParticleSystem[] psCapsuleThrusters;

    /// <summary>
    /// Ship height captured at launch so the descent returns to it.
    /// </summary>
    private float startPositionY;

    /// <summary>
    /// Maps normalized phase time to the lerp fraction; LerpUnclamped lets the ship overshoot if
    /// the curve leaves the 0–1 range.
    /// </summary>
    public AnimationCurve animationCurve;

    public void OnEnable()
    {
        // Each listener added here is removed in OnDisable with the same handler, so a disabled
        // building stops reacting.
        EventManager.instance.AddListener<LanderLandedEvent>(LoadDBValues);
        EventManager.instance.AddListener<GameOverEvent>(GameOver);
        EventManager.instance.AddListener<SpeedUpReinforcementEvent>(SpeedUpEvent);
    }

    public void OnDisable()
    {
        EventManager.instance.RemoveListener<LanderLandedEvent>(LoadDBValues);
        EventManager.instance.RemoveListener<GameOverEvent>(GameOver);
        EventManager.instance.RemoveListener<SpeedUpReinforcementEvent>(SpeedUpEvent);
    }

    private void LoadDBValues(LanderLandedEvent _event)
    {
        // Looked up only once a lander has landed, so crewMembersPool stays unset before that
        // event.
        crewMembersPool = PoolManager.Pools["CrewMembers"];
    }

    void Start()
    {
        buildingHit.AssignMaterialInstance();
    }

    // ********
    // Reinforcement
    // ********

    public IEnumerator CallForReinforcementIE(int _lvl)
    {
        UIManager.Instance.reinforcementActive = true;

        EventManager.instance.Raise(new ReinforcementRequestEvent());

        // Database keys are one-based: level 0 reads "_ReinforcementIncome_1" and
        // "_ReinforcementCountdown_1".
        int _income = (int)building.GetOriginalFloat("_ReinforcementIncome_" + (_lvl + 1));
        reinforcementCountdown = building.GetOriginalFloat("_ReinforcementCountdown_" + (_lvl + 1));
        reinforcementOriginalCountdown = building.GetOriginalFloat("_ReinforcementCountdown_" + (_lvl + 1));
        incomingTime = reinforcementCountdown;
        reinforcementIncome = _income;

        int _additionalIncome = 0;
        // A perk value above -1 counts as active. The bonus goes only into the local _income, so
        // reinforcementIncome keeps the base figure while the credited amount includes it. For
        // example, a base of 3 with a perk value of 2 credits 5.
        float _startCrew = PerksManager.Instance.GetValue("REINFORCEMENT", "_StartCrew");
        if (_startCrew > -1)
        {
            _additionalIncome = (int)_startCrew;
            _income += _additionalIncome;
        }

        // Fetched from the current level's first object on first use and cached, so later calls
        // reuse this ship.
        if (reinforcementShip == null)
            reinforcementShip = building.levels[building.currentLevel].go[0].GetComponent<LanderReinforcementShip>().reinforcementShip;
        
        MasterAudio.PlaySound3DFollowTransformAndForget("LanderStart", transform);

        MasterAudio.PlaySound3DFollowTransformAndForget("LanderLoop", reinforcementShip.transform);

        clampsAnimation.clip = clampsOpen;
        clampsAnimation.Play();

        bool _fast = false;

        // A countdown of 45 s or less halves every particle phase in ParticleFX.
        if (reinforcementCountdown <= 45)
            _fast = true;


        Timing.RunCoroutine(ParticleFX(_fast));

        // SET POSITIONS
        startPositionY = reinforcementShip.transform.position.y;
        reinforcementReady = false;

        // INCOMING ANIMATION
        float _delta = 0;
        Vector3 _target = new Vector3(reinforcementShip.transform.position.x, 150, reinforcementShip.transform.position.z);
        Vector3 _origin = reinforcementShip.transform.position;

        // Example: a countdown of 90 gives 30 s up, 30 s stay and 30 s down. A countdown of 40
        // gives 15 s up, 10 s stay and 15 s down.
        float _incomingTime = 30;
        if (reinforcementOriginalCountdown <= 45)
            _incomingTime = 15;

        // The ship climbs to y = 150 and keeps its x and z.
        while (_delta <= _incomingTime)
        {
            _delta += Time.deltaTime;
            float _t = Mathf.Clamp01(_delta / _incomingTime);

            float _percent = animationCurve.Evaluate(_t);

            reinforcementShip.transform.position = Vector3.LerpUnclamped(_origin, _target, _percent);

            incomingTime -= Time.deltaTime;

            yield return null;
        }

        // STAY
        float _timeCounter = 0;
        // If the countdown is shorter than both flight phases together, this is negative and the
        // stay is skipped.
        float _stayTime = reinforcementCountdown - (_incomingTime * 2);
        while (_timeCounter <= _stayTime)
        {
            _timeCounter += Time.deltaTime;
            incomingTime -= Time.deltaTime;
            // Recomputed each frame so a speed-up that cuts reinforcementCountdown ends the hold
            // early.
            _stayTime = reinforcementCountdown - (_incomingTime * 2);
            yield return null;
        }

        // OUTGOING ANIMATION
        float _delta2 = 0;
        // The descent goes back to the launch height at the ship's current x and z.
        _target = new Vector3(reinforcementShip.transform.position.x, startPositionY, reinforcementShip.transform.position.z);
        _origin = reinforcementShip.transform.position;

        float _outgoingTime = 30;
        if (reinforcementOriginalCountdown <= 45)
            _outgoingTime = 15;

        bool _startDustEnabled = false;
        while (_delta2 < _outgoingTime)
        {
            _delta2 += Time.deltaTime;
            float _t = Mathf.Clamp01(_delta2 / _outgoingTime);

            float _percent = animationCurve.Evaluate(_t);

            reinforcementShip.transform.position = Vector3.LerpUnclamped(_origin, _target, _percent);

            // With 30 s phases, the dust and landing sound start after 25.5 s, and the thrusters
            // are switched off on every frame after 28.5 s.
            if (!_startDustEnabled && _delta2 > (_outgoingTime - (_outgoingTime * 0.15f)))
            {
                _startDustEnabled = true;
                EnableStartDust();
            }
            if (_delta2 > (_outgoingTime - (_outgoingTime * 0.05f)))
            {
                ShutDownThrusters();
            }

            incomingTime -= Time.deltaTime;

            yield return null;
        }

        // _income here already includes the perk bonus.
        ReinforcementComplete(_income);

        // Cleared so no remainder from frame timing is left over for the next call.
        incomingTime = 0;
    }

    /// <summary>
    /// The normal sequence is 2 s of ignition, 1 s of dust and 2 s of thrust, 5 s in total. Fast
    /// mode halves each step to 2.5 s. The thrusters are left emitting until ShutDownThrusters runs
    /// during the descent.
    /// </summary>
    IEnumerator<float> ParticleFX(bool _fast)
    {
        // IGNITION
        var _em1 = psIgnition.emission;
        // Setting enabled on the emission module copy writes through to its particle system.
        _em1.enabled = true;

        float _m = 1;
        if (_fast)
            _m = 0.5f;

        float _startTime = Time.time;

        while (Time.time < _startTime + (2.0f * _m))
        {
            yield return 0;
        }

        // START DUST
        var _em2 = psStartDust.emission;
        // Ignition stops at the moment the dust starts.
        _em1.enabled = false;
        _em2.enabled = true;

        _startTime = Time.time;

        while (Time.time < _startTime + (1.0f * _m))
        {
            yield return 0;
        }

        // THRUST UP
        for (int _i = 0; _i < psCapsuleThrusters.Length; _i++)
        {
            var _em3 = psCapsuleThrusters[_i].emission;
            _em3.enabled = true;
        }

        _startTime = Time.time;

        while (Time.time < _startTime + (2.0f * _m))
        {
            yield return 0;
        }

        // DUST OFF
        _em2.enabled = false;
    }

    private void EnableStartDust()
    {
        var _em2 = psStartDust.emission;
        _em2.enabled = true;

        // The ship's loop fades over 0.2 s while the landing sound plays at the building.
        MasterAudio.FadeOutSoundGroupOfTransform(reinforcementShip.transform, "LanderLoop", 0.2f);
        MasterAudio.PlaySound3DAtTransformAndForget("LanderLanding", transform);
    }

    private void ReinforcementComplete(int _income)
    {
        // ---- *** RAMBO *** ---- //
        float _rambo = PerksManager.Instance.GetValue("RAMBO", string.Empty);
        // With the perk, each arriving crew member adds one copy of the same ranking entry. Its
        // health is the base crew health times the special multiplier, and its shield matches that
        // health. For example, a base of 100 with a multiplier of 1.5 gives 150 health and 150
        // shield each.
        if (_rambo > - 1)
        {
            // SPAWN BONUS SOLDIER
            int _specialCrewPoints = (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", "CREW", "_SpecialCrewPoints");
            float _m = DBSystemManager.Instance.ReturnFloatValue("DBUnits", "CREW", "_SpecialCrewMultiplier");
            float _hp = DBSystemManager.Instance.ReturnFloatValue("DBUnits", "CREW", "_Health") * _m;
            float _shield = _hp;

            RankingData _ranking = new RankingData(1, _specialCrewPoints, _hp, _shield);

            // ---- ADD SOLDIERS ---- //
            for (int _i = 0; _i < _income; _i++)
            {
                building.rankingSystem.AddRankingDataToBuilding(_ranking, _hp, _shield);
            }
        }
        // ---- *** RAMBO *** ---- //

        var _em = psStartDust.emission;
        _em.enabled = false;

        building.currentCrewCount += _income;
        reinforcementReady = true;
        // The status icon returns to none once the crew has landed.
        UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.none, 0);

        EventManager.instance.Raise(new ReinforcementArrivedEvent(_income));

        UIManager.Instance.reinforcementActive = false;

        MasterAudio.PlaySoundAndForget("reinforcementsarrived");

        // Closes the clamps that were opened at launch.
        clampsAnimation.clip = clampsClose;
        clampsAnimation.Play();
    }

    private void ShutDownThrusters()
    {
        for (int _i = 0; _i < psCapsuleThrusters.Length; _i++)
        {
            var _em = psCapsuleThrusters[_i].emission;
            _em.enabled = false;
        }
    }

    private void GameOver(GameOverEvent _event)
    {

        // Only a defeat stops the thrusters. Stop halts the systems, while the other methods only
        // toggle their emission.
        if(_event.defeat)
        {
            // Dronekeeper destroyed
            for (int _i = 0; _i < psCapsuleThrusters.Length; _i++)
            {
                psCapsuleThrusters[_i].Stop();
            }
        }
    }

    private void SpeedUpEvent(SpeedUpReinforcementEvent _event)
    {
        // Applies only while a reinforcement is active. Example: with a countdown of 90 and a
        // speed-up of 20, the stay target drops to 70 − 60 = 10 s. A speed-up after the stay phase
        // still lowers incomingTime but no longer changes the flight phases.
        if (UIManager.Instance.reinforcementActive)
        {
            reinforcementCountdown -= _event.speedUpValue;
            incomingTime -= _event.speedUpValue;

            UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.reinforcement, reinforcementCountdown);
        }
    }

}
