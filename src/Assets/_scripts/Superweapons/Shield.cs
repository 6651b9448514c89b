/*
 * Area shield superweapon. Start sizes the range decal from _MaxRange. ActivateWeapon hides the
 * icon, spawns a child particle system that grows to the range over 2 s and then stops emitting,
 * and starts ActivateShield. After 0.5 s, ActivateShield turns on BuildingShield on each collider
 * in range for _ActiveTime seconds, hides the decal, waits out that time and destroys the object.
 */
using Gameplay;
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using DG.Tweening;

public class Shield : MonoBehaviour, ISpecialWeapon
{
	public Building building;

	public LayerMask layerMask;
	public GameObject decal;
	public GameObject icon;
	public ParticleSystem ps;

	private float countdown;
	private float maxRange;
	private ParticleSystem psInstantiated;
	public Collider[] cols;

	void Start ()
	{
		countdown = building.GetOriginalFloat("_ActiveTime");
		maxRange = building.GetOriginalFloat("_MaxRange");
		// Scaled to the diameter: range 5 gives 10 on x and z, and y is kept.
		decal.transform.localScale = new Vector3(maxRange * 2, decal.transform.localScale.y, maxRange * 2);
	}

	//Activate Shield
	public void ActivateWeapon (List<Vector3> _waypoints)
	{
		icon.SetActive(false);
		psInstantiated = Instantiate(ps, transform.position, ps.transform.rotation);
		psInstantiated.transform.parent = transform;
		MasterAudio.PlaySound3DAtTransformAndForget("Shield", transform);
		
		AnimatePSRadius();
		StartCoroutine(ActivateShield());
	}
	
	public void AnimatePSRadius()
	{
		psInstantiated.transform.DOScale(maxRange, 2).OnComplete(() =>
		{
			StopEmit();
		});
	}

	void StopEmit()
	{
		var em = psInstantiated.emission;
		em.enabled = false;
	}

	IEnumerator ActivateShield ()
	{
		yield return new WaitForSeconds(0.5f);
        cols = Physics.OverlapSphere(transform.position, maxRange, layerMask);
		for (int i = 0; i < cols.Length; i++)
        {
            // Only the collider's own GameObject is checked for BuildingShield.
            BuildingShield shield = cols[i].transform.GetComponent<BuildingShield>();
            if (shield != null)
            {
                shield.ActivateShield(countdown);
            }
        }
        decal.gameObject.SetActive(false);
		float _startTime = Time.time; // need to remember this to know how long to wait
		while (Time.time < _startTime + countdown)
		{
			yield return null;
		}

        // Destroying this object also removes the particle system parented to it.
        Destroy(gameObject);
    }
}
