/*
 * Runs a recurring tornado: it waits a random delay, plays two particle systems for a random
 * lifetime while ps01 wanders between random points, then stops and schedules the next round.
 * LateUpdate switches phases by time, ActivateTornado starts the wander tween chain and a
 * terrain-snapping coroutine, and End kills the tween by its per-instance id and draws new random
 * times.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class TornadoWandering : MonoBehaviour {

	public LayerMask terrainLayer;
	public int radius;
	public float moveSpeed;
	public ParticleSystem ps01;
	public ParticleSystem ps02;

	public float minStartTime = 5;
	public float maxStartTime = 30;
	public float minLifeTime = 5;
	public float maxLifeTime = 15;
	
	private Vector3 wanderPosition;
	private bool isEnabled;
	private float scanInterval = 0.5f;
	private float nextScan;
	private float lifetime;
	private float startTime;

	/// <summary>
	/// With the default ranges, the first appearance comes after 5 to 30 s and lasts 5 to 15 s.
	/// </summary>
	public void Start() {
		startTime = Time.time + Random.Range(minStartTime, maxStartTime);
		lifetime = Random.Range(minLifeTime, maxLifeTime);
	}


    void LateUpdate() {
       
        if(Time.time > startTime && !isEnabled) {
			ActivateTornado();
        }

        if(Time.time > startTime + lifetime && isEnabled) {
			End();
        }
    }

	private void ActivateTornado() {
		isEnabled = true;
		ps01.Play();
		ps02.Play();
		MoveToWanderPos();

		StartCoroutine(CheckDistToGround());
	}

	/// <summary>
	/// Every 0.5 s casts down up to 1000 units on the terrain layer and drops the object onto the
	/// hit point; the loop exits once End clears isEnabled.
	/// </summary>
	private IEnumerator CheckDistToGround() {
		while(isEnabled) {
			if(Time.time > nextScan) {
				nextScan = Time.time + scanInterval;
				Ray ray = new Ray(transform.position, -Vector3.up);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit, 1000f, terrainLayer)) {
					transform.position = hit.point;
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Moves ps01, not this object, at moveSpeed units per second to a point around this object's
	/// position; each completion picks the next point, so the chain runs until End kills it by id.
	/// </summary>
	private void MoveToWanderPos() {
		wanderPosition = GetWanderPosition();
		ps01.transform.DOMove(wanderPosition, moveSpeed).SetSpeedBased().OnComplete(() => { MoveComplete(); }).SetEase(Ease.Linear).SetId("TornadoWandering" + GetInstanceID());
	}

	private void MoveComplete() {
		MoveToWanderPos();
	}

	private void End() {
		DOTween.Kill("TornadoWandering" + GetInstanceID());
		isEnabled = false;
		ps01.Stop();
		ps02.Stop();
		startTime = Time.time + Random.Range(minStartTime, maxStartTime);
		lifetime = Random.Range(minLifeTime, maxLifeTime);
	}

	/// <summary>
	/// Scaling a unit-sphere point by radius and dropping its y keeps the offset within radius on
	/// the ground plane; radius 10 and the point (0.6, 0.8, 0) give an offset of (6, 0, 0).
	/// </summary>
	private Vector3 GetWanderPosition() {
		Vector3 randomPos = Random.onUnitSphere * radius;
		return transform.position + new Vector3(randomPos.x, 0, randomPos.z);
	}

    void OnDrawGizmos() {
        Gizmos.DrawWireSphere(transform.position, radius);        
    }
}
