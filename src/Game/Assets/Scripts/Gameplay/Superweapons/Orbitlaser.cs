/*
 * Sweeps a beam along the points picked by the activator. ActivateWeapon moves the object to the
 * first point, and 0.1 seconds later the beam grows, the light and flare fade in and the particle
 * emitters turn on. While isActive is set, Update damages everything within maxRange of the
 * particle every fireRate seconds. A DOTween path then carries the object through all the points
 * over the active time. EndOrbitlaser fades the effects and sound, hides the activator's markers,
 * shrinks the beam and destroys the object about 11 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class Orbitlaser : MonoBehaviour, ISpecialWeapon {

    public ActivateSuperweaponOnClick activator;
    public LayerMask layerMask;
    public LayerMask hitLayerMask;
    public Building building;
	public GameObject explosion;
    public GameObject orbitlaserParticle;
    public ParticleSystem sparkles;
    public ParticleSystem hitParticles;
    public ParticleSystem groundParticles;
    public LensFlare lensFlare;
    public GameObject beamRay;
    public Light beamLight;
    public GameObject icon;
    public GameObject decal;

    float countdown;
    float maxRange;
    float strength;
    float shieldAttack;
    float fireRate;
    bool isActive;

    Vector3 startPos;
    float scanCheck;

    List<Vector3> waypoints = new List<Vector3>();

    void Start () {
        countdown = building.GetOriginalFloat("_ActiveTime");
        maxRange = building.GetOriginalFloat("_MaxRange");
        strength = building.GetOriginalFloat("_FireStrength");
        fireRate = building.GetOriginalFloat("_FireRate");
        shieldAttack = building.GetOriginalFloat("_ShieldAttack");

        decal.transform.localScale = new Vector3(maxRange * 2, decal.transform.localScale.y, maxRange * 2);
    }

    void Update()
    {
        if (!isActive)
            return;

        if (isActive)
        {
            if(Time.time > scanCheck)
            {
                // fireRate is the number of seconds between damage ticks, so a value of 0.5 gives
                // two ticks a second.
                scanCheck = Time.time + fireRate;

                // check damage
                Collider[] cols = Physics.OverlapSphere(orbitlaserParticle.transform.position, maxRange, hitLayerMask);
                for (int i = 0; i < cols.Length; i++)
                {
                    int sourceID = cols[i].gameObject.GetInstanceID();
                    float dmg = strength;

                    // Buildings and units take a fixed 0.2 per tick instead of strength.
                    if (cols[i].gameObject.layer == LayerMask.NameToLayer("Buildings") || cols[i].gameObject.layer == LayerMask.NameToLayer("Unit"))
                    {
                        dmg = 0.2f;
                    }

                    EventManager.instance.Raise(new HitEvent(dmg, shieldAttack, sourceID, null, building.senderID, null));
                }
            }
        }
    }

    public void ActivateWeapon(List<Vector3> _waypoints)
    {
        icon.SetActive(false);

        waypoints = _waypoints;

        // The laser starts at the first picked point.
        transform.position = waypoints[0];
        StartCoroutine(StartWeapon(transform.position));
    }

    IEnumerator StartWeapon(Vector3 _pos)
    {
        yield return new WaitForSeconds(0.1f);
        StartAnimation(_pos);
    }

    void StartAnimation(Vector3 _pos)
    {
        BuildManager.Instance.cursor = null;
        PlaySoundResult sound = MasterAudio.PlaySound3DFollowTransform("OrbitlaserStart", this.transform);
        if (sound != null && sound.SoundPlayed)
        {
            // The loop sound starts only when the start sound finishes; if the start sound did not
            // play, no loop is queued.
            sound.ActingVariation.SoundFinished += StartLoopSound;
        }

        beamRay.transform.DOScale(new Vector3(1, 80, 1), 0.5f);
        DOTween.To(() => { return lensFlare.brightness; }, x => lensFlare.brightness = x, 0.6f, 0.2f);
        beamLight.DOIntensity(1, 1);

        HitGround();
    }

    void StartLoopSound()
    {
        try
        {
            // Any exception from starting the loop is caught and dropped, so the finish callback
            // never throws.
            MasterAudio.PlaySound3DFollowTransformAndForget("OrbitlaserLoop", transform);
        }catch (System.Exception)
        {

        }
    }

    void HitGround()
    {
        isActive = true;
        var sparklesEm = sparkles.emission;
        var hitEm = hitParticles.emission;
        var groundEm = groundParticles.emission;
        var hitMain = hitParticles.main;

        sparklesEm.enabled = true;
        hitEm.enabled = true;
        groundEm.enabled = true;
        hitMain.loop = true;

        MoveAlongWaypoints();
    }

    void MoveAlongWaypoints()
    {
		System.Array.Reverse(waypoints.ToArray());
        // The path runs through all points over countdown seconds after a 1-second delay, and
        // damage ticks already run during that delay because HitGround set isActive first.
        transform.DOPath(waypoints.ToArray(), countdown, PathType.Linear, PathMode.Full3D, 10).SetDelay(1).OnComplete(() => EndOrbitlaser());
    }

    void EndOrbitlaser()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("OrbitlaserEnd", this.transform);
        MasterAudio.FadeSoundGroupToVolume("OrbitlaserLoop", 0, 2);
        isActive = false;

        var sparklesEm = sparkles.emission;
        var hitEm = hitParticles.emission;
        var groundEm = groundParticles.emission;

        sparklesEm.enabled = false;
        hitEm.enabled = false;
        groundEm.enabled = false;

        beamLight.DOIntensity(0, 1);
        DOTween.To(() => { return lensFlare.brightness; }, x => lensFlare.brightness = x, 0f, 0.2f);

        // Hides this weapon's own range decal; the decals placed by the activator are removed
        // through HideUI.
        decal.gameObject.SetActive(false);

        activator.HideUI();

        Sequence q = DOTween.Sequence();
        q.Append(beamRay.transform.DOScale(new Vector3(0, 80, 0), 1));
        // Keeps the object alive 10 seconds after the beam shrinks, and the 2-second loop fade
        // ends well inside this wait.
        q.AppendInterval(10);
        q.AppendCallback(() => DestroyLaser());

        q.Play();
    }

    void DestroyLaser()
    {
        Destroy(gameObject);
    }
}
