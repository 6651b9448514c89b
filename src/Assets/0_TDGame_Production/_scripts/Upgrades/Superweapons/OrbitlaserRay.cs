/*
 * Plays the orbital laser strike. A DOTween sequence shrinks the outer rays, widens the centre
 * beam, drops the ray to ground level and brightens the flare and light. When it completes,
 * Explode spawns a pooled explosion, damages everything in range through hit events and removes
 * the object 1.5 s later.
 */
using UnityEngine;
using DG.Tweening;
using PathologicalGames;
using DarkTonic.MasterAudio;

public class OrbitlaserRay : MonoBehaviour
{
    public GameObject ray;
    public GameObject rays;
    public GameObject rayCenter;
    public GameObject decal;
    public LensFlare lensFlare;
    public Light beamLight;

    public LayerMask layerMask;

    void Start()
    {
        decal.gameObject.SetActive(true);

        rays.SetActive(true);
        rayCenter.SetActive(true);

        rays.transform.localScale = new Vector3(1f, 1f, 1f);
        rayCenter.transform.localScale = new Vector3(0f, 0f, 0f);
        Sequence mySequence = DOTween.Sequence();
        // Append starts at 0 and every Insert is also at 0, so all tweens run in parallel. The
        // sequence lasts as long as the longest one, the 0.5 s ray drop, and OnComplete fires
        // then.
        mySequence.Append(rays.transform.DOScale(new Vector3(0.01f, 1f, 0.01f), .3f));
        mySequence.Insert(0.0f, rayCenter.transform.DOScale(new Vector3(2f, 1f, 2f), .3f));
        mySequence.Insert(0.0f, ray.transform.DOMoveY(0f, 0.5f)).SetUpdate(true);
        mySequence.Insert(0.0f, DOTween.To(() => lensFlare.brightness, x => lensFlare.brightness = x, 0.4f, 0.2f));
        mySequence.Insert(0.0f, beamLight.DOIntensity(1f, .3f));
        mySequence.OnComplete(Explode);

        // Unscaled update lets the strike play even while Time.timeScale is 0.
        mySequence.SetUpdate(true);

        MasterAudio.PlaySound3DAtTransformAndForget("OrbitlaserCharging", transform);

        DOTween.Play(mySequence);
    }

    private void Explode()
    {
        //Explo VFX
        Transform prefabEffect = PoolManager.Pools["Particles"].prefabs["ExplosionMine"];
        Transform squadEffect = PoolManager.Pools["Particles"].Spawn(prefabEffect, this.transform.position, prefabEffect.transform.rotation);

        MasterAudio.PlaySound3DAtTransformAndForget("OrbitlaserShoot", transform);

        //Get Orbitlaser Data
        float maxRange = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "ORBITLASER", "_MaxRange");
        float strengthEnemy = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "ORBITLASER", "_FireStrength");
        float strengthBuilding = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "ORBITLASER", "_FireStrengthBuildings");
        float shieldAttack = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "ORBITLASER", "_ShieldAttack");

        //Hit all colliders in range
        Collider[] cols = Physics.OverlapSphere(transform.position, maxRange, layerMask);
        for (int i = 0; i < cols.Length; i++)
        {
            int instanceID = cols[i].gameObject.GetInstanceID();
            float st = strengthEnemy;

            // Colliders on the Buildings, Unit, Lander or Monolith layers take the building
            // strength; everything else the mask admits takes the enemy strength. Every event
            // carries the shield attack value and no sender transform.
            if (cols[i].gameObject.layer == LayerMask.NameToLayer("Buildings") || cols[i].gameObject.layer == LayerMask.NameToLayer("Unit") || cols[i].gameObject.layer == LayerMask.NameToLayer("Lander") || cols[i].gameObject.layer == LayerMask.NameToLayer("Monolith"))
            {
                st = strengthBuilding;
            }

            HitEvent evt = new HitEvent(st, shieldAttack, instanceID, null, HitEvent.SenderID.orbitlaser);
            EventManager.instance.Raise(evt);
        }
        Destroy(gameObject, 1.5f);
    }
}
