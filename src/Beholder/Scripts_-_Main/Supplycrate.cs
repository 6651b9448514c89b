/*
 * A dropped supply crate that checks every 0.2 seconds for a unit on unitLayerMask within 2 units
 * and opens for the first one found. Opening stops SupplycratesManager's destroy countdown, adds
 * the mass to the player's credits, swaps to the open mesh and plays animation and sound. The Anim
 * coroutine then shows the mass as floating text, spawns debris and, about six seconds later,
 * restores the crate and calls the manager's Restart so the next drop can be scheduled. Hovering
 * sets an outline on the crate's shared material.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using PathologicalGames;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.EventSystems;

public class Supplycrate : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	private SupplycratesManager manager;
	public MeshRenderer supplycrateMesh;
	public Collider supplycrateCollider;

	 public GameObject supplycrateOpenMesh;
	public Animation supplycrateOpenAnim;
	public LayerMask unitLayerMask;
	public ParticleSystem psFX;
	public ParticleSystem psLocation;

	/// <summary>
	/// Blocks opening while true; set here on opening and by SupplycratesManager when an unopened
	/// crate starts sinking, cleared in OnEnable and at the end of Anim.
	/// </summary>
	public bool alreadyOpen = false;
	GameObject crew;
	private float lastCheck;
	private float checkTick = 0.2f;
	private int mass;

	/// <summary>
	/// Restores the closed look each time the crate is activated; Play, Rewind, Sample and Stop
	/// pose the opening animation at its first frame without leaving it running.
	/// </summary>
	public void OnEnable()
	{
		supplycrateMesh.enabled = true;
		supplycrateOpenMesh.SetActive(false);
		supplycrateCollider.enabled = true;
		alreadyOpen = false;
		supplycrateOpenAnim.Play ();
		supplycrateOpenAnim.Rewind();
		supplycrateOpenAnim.Sample();
		supplycrateOpenAnim.Stop();




	}
	public void LateUpdate () {
		// Proximity checks run at most once per checkTick and never while the crate is open.
		if(!alreadyOpen & Time.time > lastCheck + checkTick)
		{
			lastCheck = Time.time;
			// The 4-unit sphere gathers candidates; only an object whose position is under 2 units
			// from the crate opens it, and break stops at the first one.
			foreach(Collider _c in Physics.OverlapSphere(transform.position, 4f, unitLayerMask))
			{
				float _dist = Vector3.Distance(_c.gameObject.transform.position, transform.position);
				if(_dist < 2f)
				{
					if(manager == null)
						manager = GameObject.Find("_PerksManager").GetComponent<SupplycratesManager>();

					// Stopping the countdown first keeps the manager from sinking the crate while
					// it opens.
					manager.StopDestroyCountdown();

					alreadyOpen = true;

				





					if(LevelName.Instance.skirmishMode && LevelName.Instance.skirmishGameMode == SkirmishSettings.GameMode.outbreak)
						mass = (int)DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "SKIRMISH", "_OutbreakPerkMass");
				
					else 
						mass = (int)PerksManager.Instance.GetValueNoRestriction("NOWORRIES", "_Mass");

					// mass is an int, so 0 and above pass; a negative mass adds nothing.
					if(mass > -1f)
					{
						// When credits reach or pass the cap, the cap rises to the new total:
						// credits 900, mass 200, cap 1000 give credits and cap 1100; credits 700
						// give 900 with the cap still 1000.
						if(ResourcesManager.Instance.prop.credits + mass >= ResourcesManager.Instance.maxCreditLevel)
						{
						ResourcesManager.Instance.prop.credits += mass;
						ResourcesManager.Instance.maxCreditLevel = ResourcesManager.Instance.prop.credits;
						}
						else
							ResourcesManager.Instance.prop.credits += mass;
					}



					supplycrateCollider.enabled = false;
					supplycrateOpenMesh.SetActive(true);
					supplycrateMesh.enabled = false;
					supplycrateOpenAnim.Play ();
					StartCoroutine (Anim ());
	

					MasterAudio.PlaySound3DAtTransformAndForget ("SupplycrateOpen", transform);
					break;

				}
			}
		}
	}



	/// <summary>
	/// Timed sequence after opening: after 1 s, effects and floating mass text; after 2 s more, the
	/// open mesh hides and debris spawns; after 3 s more, the closed crate returns.
	/// </summary>
	IEnumerator Anim(){


		yield return new WaitForSeconds (1f);

		psFX.Play ();
		psLocation.enableEmission = false;
	
		// The text spawns 10 units above the crate and is parented to UICanvas with
		// worldPositionStays false, so it keeps its local values under the canvas.
		Transform _txt = PoolManager.Pools["UI"].Spawn (PoolManager.Pools ["UI"].prefabs ["UIMassText"], new Vector3(transform.position.x, transform.position.y + 10, transform.position.z), Quaternion.identity);
		_txt.SetParent(GameObject.Find("UICanvas").transform, false);
		_txt.GetComponent<UIFloatTextAnimation>().Animate(mass.ToString(), this.gameObject);
		yield return new WaitForSeconds (2f);

		supplycrateOpenMesh.SetActive(false);

		Transform part;

		part = PoolManager.Pools ["Particles"].prefabs ["DebrisSmall"];
		PoolManager.Pools ["Particles"].Spawn (part, this.transform.position, part.rotation);

		yield return new WaitForSeconds (3f);

		supplycrateMesh.enabled = true;


		this.transform.position = new Vector3(transform.position.x, transform.position.y - 2,transform.position.z);
		supplycrateCollider.enabled = true;
		alreadyOpen = false;
		// Restart hides the crate and restarts the drop timer; manager was found when the crate
		// opened.
		manager.Restart ();

	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// sharedMaterial changes the material used by every renderer sharing it, not only this
		// crate.
		supplycrateMesh.sharedMaterial.SetFloat ("_ASEOutlineWidth", 0.1f);
		supplycrateMesh.sharedMaterial.SetColor ("_ASEOutlineColor", new Color (160 / 255f, 1f, 235 / 255f));

	}
	public void OnPointerExit(PointerEventData eventData)
	{
		supplycrateMesh.sharedMaterial.SetFloat ("_ASEOutlineWidth", 0);


	}



}
