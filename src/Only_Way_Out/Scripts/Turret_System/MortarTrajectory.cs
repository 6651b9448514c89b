/*
 * Flies a pooled mortar shell along a faked arc. AssignTarget refreshes the stats from the
 * database, saves the target position and launch point, and calls FlyUp, which tweens the shell to
 * the world height trajectoryHeight over 1 second. FlyDown then teleports it above the target,
 * hides it for 1 second and drops it over 0.5 seconds. RangeDamage then damages enemies in a
 * sphere and starts a 3-second countdown that LateUpdate uses to return the shell to the
 * Projectiles pool.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

public class MortarTrajectory : MonoBehaviour
{
    public LayerMask enemyLayer;

    public float trajectoryHeight = 30f;
    public float speed = 0.2f;
    public float fireStrength = 20f;
    public float damageRadius = 10f;
    public Renderer mortarRenderer;
    public ParticleSystem mortarSmoke;
    /// <summary>
    /// A snapshot of the target's position at assignment, so the shell lands where the target was,
    /// not where it moves to.
    /// </summary>
    private Vector3 target;
    private Vector3 startPos;
    private bool despawnCountdown;
    private float despawnCountdownTime;

    public void Start()
    {
        speed = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MORTAR", "_Speed");
        fireStrength = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MORTAR", "_FireStrength");
        trajectoryHeight = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MORTAR",
            "_TrajectoryHeight");
        damageRadius = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MORTAR", "_DamageRadius");
    }

    public void AssignTarget(Collider _target, Vector3 _startPosition)
    {
        speed = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MORTAR", "_Speed");
        fireStrength = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MORTAR", "_FireStrength");
        trajectoryHeight = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MORTAR",
            "_TrajectoryHeight");
        damageRadius = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MORTAR", "_DamageRadius");
        target = _target.transform.position;
        startPos = _startPosition;
        transform.position = _startPosition;
        FlyUp();
    }

    private void FlyUp()
    {
        mortarRenderer.enabled = true;
        var _smokeEmission = mortarSmoke.emission;
        _smokeEmission.enabled = false;

        var _seq = DOTween.Sequence();
        // DOMoveY moves to an absolute world Y, so the climb ends at trajectoryHeight whatever the
        // launch height.
        _seq.Append(transform.DOMoveY(trajectoryHeight, 1));
        _seq.SetEase(Ease.Linear);
        _seq.OnComplete(() =>
        {
            FlyDown();
        });
        _seq.Play();
    }

    private void FlyDown()
    {
        MasterAudio.PlaySound3DFollowTransformAndForget("MortarIncoming", transform);

        // Placed trajectoryHeight above the saved target, so the fall covers that height in 0.5
        // seconds.
        transform.position = new Vector3(target.x, target.y + trajectoryHeight, target.z);

        DisableMortar();

        var _seq = DOTween.Sequence();
        _seq.AppendInterval(1);
        _seq.AppendCallback(() => {
            EnableMortar();
        });
        // The fall starts after the 1-second hidden pause, and only then is the shell made visible
        // again.
        _seq.Append(transform.DOMoveY(target.y, 0.5f));
        _seq.SetEase(Ease.Linear);
        _seq.OnComplete(() =>
        {
            RangeDamage();
        });
    }

    private void DisableMortar()
    {
        mortarRenderer.enabled = false;
        var _smokeEmission = mortarSmoke.emission;
        _smokeEmission.enabled = false;
    }

    private void EnableMortar()
    {
        mortarRenderer.enabled = true;
        var _smokeEmission = mortarSmoke.emission;
        _smokeEmission.enabled = true;
        mortarSmoke.Play();
    }

    private void LateUpdate()
    {
        if (!despawnCountdown)
            return;
        // Despawn happens just over 3 seconds after impact, which leaves time for the smoke and
        // explosion to play out.
        if (Time.time > despawnCountdownTime + 3)
        {
            despawnCountdown = false;
            PoolManager.Pools["Projectiles"].Despawn(transform);
        }
    }

    private void RangeDamage()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("ExplosionSmall01", transform);

        var _mortarHit = PoolManager.Pools["Particles"].prefabs["MortarExplosion"];
        PoolManager.Pools["Particles"].Spawn(_mortarHit, target, _mortarHit.transform.rotation);

        // Only colliders on enemyLayer within damageRadius of the saved target point are hit.
        var _targets = Physics.OverlapSphere(target, damageRadius, enemyLayer);
        for (var i = 0; i < _targets.Length; i++)
        {
            // Each collider in range takes half of fireStrength; with fireStrength 20 that is 10
            // per target, and a target with several colliders in range is hit once per collider.
            _targets[i].gameObject.GetComponent<AgentBehaviour.AgentHit>()
                .Hit(fireStrength / 2f, 0, null, HitEvent.SenderID.rocket, null);
        }

        despawnCountdownTime = Time.time;
        despawnCountdown = true;
        mortarRenderer.enabled = false;
    }
}
