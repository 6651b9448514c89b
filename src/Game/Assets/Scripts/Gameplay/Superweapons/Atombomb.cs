/*
 * Drops a bomb model onto this object's ground position after the building's build time, then
 * deals area damage. It raises a HitEvent for each collider within maxRange on layerMask. Start
 * reads the stats from the building's original values and scales the range decal to the blast
 * diameter. After the explosion the object is destroyed half a second later, and OnDestroy clears
 * the BuildManager flag for an active superweapon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class Atombomb : MonoBehaviour, ISpecialWeapon {

    public Building building;
	public GameObject explosion;
    public GameObject bomb;
    public GameObject destructionDecal;
    public GameObject indicator;
    public LayerMask layerMask;
    public GameObject decal;

    int bldTime;
    float maxRange;
    float strength;
    float strengthSecondary;
    float shieldAttack;

    void Start () {
        // Build time is cut to whole seconds, so 4.7 becomes a 4-second wait before the drop.
        bldTime = (int)building.GetOriginalFloat("_BuildTime");
        maxRange = building.GetOriginalFloat("_MaxRange");
        strength = building.GetOriginalFloat("_FireStrength");
        shieldAttack = building.GetOriginalFloat("_ShieldAttack");
        strengthSecondary = building.GetOriginalFloat("_FireStrengthBuildings");

        decal.transform.localScale = new Vector3(maxRange * 2, decal.transform.localScale.y, maxRange * 2);
    }

    public void ActivateWeapon(List<Vector3> _waypoints)
    {
		StartCoroutine(StartWeapon());
    }

    IEnumerator StartWeapon()
    {
        yield return new WaitForSeconds(bldTime);
        StartAnimation();
    }

	void StartAnimation()
	{
        bomb.SetActive(true);
		// The bomb falls to y = 0 under this object in 0.7 seconds at constant speed, and Explode
		// runs when the tween completes.
		bomb.transform.DOMove(new Vector3(transform.position.x, 0, transform.position.z), 0.7f).SetEase(Ease.Linear).OnComplete(Explode);
	}

    void Explode()
    {
		Vector3 spawnPos = new Vector3(transform.position.x, transform.position.y + 0.2f, transform.position.z);
        Instantiate(explosion, spawnPos, explosion.transform.rotation);
		MasterAudio.PlaySound3DAtVector3AndForget("AtombombExplosion", spawnPos);

        GameObject destr = Instantiate(destructionDecal, new Vector3(transform.position.x, transform.position.y + 0.2f, transform.position.z), Quaternion.Euler(new Vector3(90, UnityEngine.Random.Range(0f, 360f), 0))) as GameObject;

        Collider[] cols = Physics.OverlapSphere(transform.position, maxRange, layerMask);
        for (int i = 0; i < cols.Length; i++)
        {
            int sourceID = cols[i].gameObject.GetInstanceID();
            float dmg = strength;

            // Colliders on these four layers take the buildings value instead of the base
            // strength.
            if (cols[i].gameObject.layer == LayerMask.NameToLayer("Buildings") || cols[i].gameObject.layer == LayerMask.NameToLayer("Unit") || cols[i].gameObject.layer == LayerMask.NameToLayer("Lander") || cols[i].gameObject.layer == LayerMask.NameToLayer("Monolith"))
                dmg = strengthSecondary;

            // No sender transform is passed, so the damage is credited through building.senderID.
            EventManager.instance.Raise(new HitEvent(dmg, shieldAttack, sourceID, null, building.senderID, null));
        }

        EventManager.instance.Raise(new CameraShakeEvent(2f, 0.3f, null, CameraShakeEvent.EaseShake.OutEase));

		Destroy(gameObject, 0.5f);
    }

    void OnDestroy()
    {
        BuildManager.Instance.superweaponActive = false;
    }
}
