/*
 * Drops one reused supply crate at a time while enabled. A loop waits dropCountdown seconds after
 * the last drop, places the crate at a random spot whose ground is not a building, plays its
 * animation and starts a countdown of supplyWaitTime. If no unit opens the crate first, it is
 * marked open and sinks out of sight, and Restart hides it and restarts the timer; an opened crate
 * calls Restart itself when its sequence ends. Game over turns the loop off.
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

public class SupplycratesManager : MonoBehaviour
{
	/// <summary>
	/// Prefab instantiated on the first drop and reused for every later one.
	/// </summary>
	public GameObject supplyCrate;
	public float dropCountdown;
	public float supplyWaitTime;
	public LayerMask gridLayerMask;

	private GameObject instSupplyCrate;
	private Animation supplyAnim;

	private float lastDrop;
	private bool isEnabled;
	private bool isDropped;
	private bool abortCountdown;


	public void OnEnable()
	{
		EventManager.instance.AddListener<GameOverEvent>(DisableSupplycratesPerkEvent);
	}
	public void OnDisable()
	{
		EventManager.instance.RemoveListener<GameOverEvent>(DisableSupplycratesPerkEvent);
	}

	/// <summary>
	/// Resets the drop timer and starts the drop loop; the first crate appears once _dropCountdown
	/// has passed from now.
	/// </summary>
	public void EnableSupplycratesPerk(float _dropCountdown, float _supplyWaittime)
	{
		lastDrop = Time.time;
		isDropped = false;

		isEnabled = true;

		dropCountdown = _dropCountdown;
		supplyWaitTime = _supplyWaittime;


	Debug.Log("enable supply crates");

		StartCoroutine(SupplyCratesLoop());

	}

	private void DisableSupplycratesPerkEvent(GameOverEvent _event)
	{
		DisableSupplycratesPerk();
	}
	/// <summary>
	/// Only clears the flag: the loop ends at its next check, and a crate already placed stays
	/// until it is opened or sinks.
	/// </summary>
	public void DisableSupplycratesPerk()
	{
		isEnabled = false;
	}

	IEnumerator SupplyCratesLoop()
	{
		while(isEnabled)
		{
			// A new drop needs the countdown passed since lastDrop and no crate out; isDropped is
			// cleared only by Restart.
			if(Time.time > lastDrop + dropCountdown && isDropped == false)
			{

				lastDrop = Time.time;

				if(instSupplyCrate == null)
					instSupplyCrate = Instantiate(supplyCrate, Vector3.zero, Quaternion.Euler(new Vector3(0, Random.Range(0f, 360), 0))) as GameObject;


				// Waits for GetYPosition, which can take several frames, before showing the crate
				// at its placed spot.
				yield return GetYPosition();

				instSupplyCrate.gameObject.SetActive(true);
				if(supplyAnim == null)
					supplyAnim = instSupplyCrate.GetComponent<Animation>();
				supplyAnim.Play();

				isDropped = true;

				StartCoroutine(DestroyCountdown());

			}
			// One check per frame.
			yield return null;
		}
	}


	/// <summary>
	/// Waits supplyWaitTime seconds unless a crate opening aborts it; when time runs out the crate
	/// is marked open, so it can no longer be opened, and sinks 2 units over 2 seconds before
	/// Restart hides it.
	/// </summary>
	IEnumerator DestroyCountdown()
	{
		float _startTime = Time.time;

		while(Time.time < _startTime + supplyWaitTime && !abortCountdown)
		{
			yield return null;
		}

		// An aborted countdown does nothing here, and the flag stays set until Restart, which the
		// opened crate calls at the end of its sequence.
		if(!abortCountdown && instSupplyCrate != null)
		{
			instSupplyCrate.GetComponentInChildren<Supplycrate> ().alreadyOpen = true;
			instSupplyCrate.transform.DOMoveY(instSupplyCrate.transform.position.y-2,2f).OnComplete(delegate {
				Restart ();
				
			});

		}
	}

	/// <summary>
	/// Restarts the drop timer from now, clears both flags, hides the crate and moves it to the
	/// origin; a crate must already have been instantiated.
	/// </summary>
	public void Restart()
	{
		
		lastDrop = Time.time;

		isDropped = false;
		abortCountdown = false;
		instSupplyCrate.gameObject.SetActive(false);
		instSupplyCrate.transform.position = Vector3.zero;
	}

	public void StopDestroyCountdown()
	{
		abortCountdown = true;
	}

	/// <summary>
	/// Retries once per frame until a downward ray hits gridLayerMask on something not tagged
	/// building, then sets the crate's height to the hit point.
	/// </summary>
	IEnumerator GetYPosition()
	{

		bool _yOK = false;
		while(!_yOK)
		{

			float _minDist = 6;
			// Distance range from 6 to half the level width minus 2: a level 100 wide gives 6 to
			// 48.
			float _maxDist = LevelManager.Instance.levelProperties.levelSize.x /2 - 2;
			float _rndDist = Random.Range(_minDist, _maxDist);
			float _angle = Random.Range(0f, 360f);

			instSupplyCrate.transform.position = Vector3.zero;
			// Rotate adds to the current rotation, and Translate moves along the crate's rotated
			// local axes by the same amount on x and z, so the distance from the origin is about
			// 1.41 times _rndDist, e.g. 10 gives about 14.1.
			instSupplyCrate.transform.Rotate(new Vector3(0,_angle,0));
			instSupplyCrate.transform.Translate(new Vector3(_rndDist, 0, _rndDist));

			Debug.DrawLine(instSupplyCrate.transform.position, new Vector3(instSupplyCrate.transform.position.x, instSupplyCrate.transform.position.y - 100, instSupplyCrate.transform.position.z), Color.red);

			Vector3 _pos = instSupplyCrate.transform.position;

			RaycastHit _raycastHit;

			// The ray starts at height 100 above the candidate x and z and reaches 1000 units
			// down.
			if (Physics.Raycast(new Vector3(_pos.x, 100, instSupplyCrate.transform.position.z), -Vector3.up, out _raycastHit, 1000,  gridLayerMask))
			{
				if(_raycastHit.collider.gameObject.tag != "building")
				{
					instSupplyCrate.transform.position = new Vector3(instSupplyCrate.transform.position.x, _raycastHit.point.y, instSupplyCrate.transform.position.z);
					_yOK = true;
				}
			}
			yield return null;
		}
	}


	
}
