/*
 * Breaks a building apart when Explode is called. Each listed mesh is detached from its parent,
 * given a trigger box collider and a non-kinematic rigidbody, and pushed outward from a randomly
 * shifted point near the explosion center. A pooled explosion effect is spawned, and optional
 * coroutines add a delayed second blast and slow the flying pieces down. A DOTween sequence sinks
 * and shakes this transform and can animate a dissolve value on the building's current-level
 * material. When the sequence completes, the pieces and the parent object are destroyed if
 * destroyAfterExplosion is set. Start must run first so that explosionCenter and mainTransform are
 * set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using MovementEffects;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class ExplosionSystem : MonoBehaviour {
	
	public List<GameObject> explosions = new List<GameObject>();
	public float force;
	public float explosionRadius;
	public bool destroyAfterExplosion;
	public bool secondaryExplosion;
	public Collider buildingCollider;
	public Transform explosionCenter;
	public GameObject smoke;
	private List<Rigidbody> rigidbodys = new List<Rigidbody>();
	private List<Collider> colliders = new List<Collider>();
	private List<ParticleSystem> particles = new List<ParticleSystem>();
	private Transform mainTransform;
	private bool explosionActive;
	public float damageAmount;
	public Material matBuilding;
	public MeshRenderer[] renderer;
	public bool doCameraShake = true;
	public bool doShakeRotation = true;
	public bool addTrailSmoke;
	public bool dissolveMaterial;
	public float dissolveTime;
	
	/// <summary>
	/// Falls back to a child named "center" under the parent when no center is assigned, so this
	/// object needs a parent.
	/// </summary>
	void Start(){
		if(explosionCenter == null){
			Transform parent = transform.parent;
			explosionCenter = parent.Find("center").transform;
		}
		mainTransform = transform.parent;
	}
	public void Explode(){
		// The intact building's height is read before its collider is disabled, and it sets how
		// far the sequence below sinks this transform.
		float itemSpawnRange = buildingCollider.bounds.size.y;
		buildingCollider.enabled = false;
		for(int r = 0;r<renderer.Length;r++){
			BoxCollider _boxColl = renderer[r].gameObject.AddComponent<BoxCollider>();
			_boxColl.isTrigger = true;
			Rigidbody _rigidbody = renderer[r].gameObject.GetComponent<Rigidbody>();
			if(_rigidbody==null) 
				_rigidbody = renderer[r].gameObject.AddComponent<Rigidbody>();
			_boxColl.gameObject.layer =  LayerMask.NameToLayer("Obstacles");
			_rigidbody.useGravity = true;
			_rigidbody.isKinematic = false;
			// Mass is the world bounds volume divided by 10, so a 2x3x5 box gets a mass of 3.
			_rigidbody.mass = _boxColl.bounds.size.x*_boxColl.bounds.size.y*_boxColl.bounds.size.z/10f;
			renderer[r].transform.parent = null;
			// Shrinks the local collider size by 1 on each axis, with a floor of 1, so 4x2x0.5
			// becomes 3x1x1. These shrunk sizes also set the push strength below.
			float x = _boxColl.size.x - 1f;
			float y = _boxColl.size.y - 1f;
			float z = _boxColl.size.z - 1f;
			if(x<1) x = 1;
			if(y<1) y = 1;
			if(z<1) z = 1;
			_boxColl.size = new Vector3(x,y,z);
			rigidbodys.Add(_rigidbody);
			colliders.Add(_boxColl);
			if(addTrailSmoke){
				GameObject smokeInst = GameObject.Instantiate(smoke,Vector3.zero,Quaternion.identity);
				smokeInst.gameObject.transform.parent = renderer[r].transform;
				smokeInst.gameObject.transform.position = _boxColl.bounds.center;
				particles.Add(smokeInst.GetComponent<ParticleSystem>());
			}
			// Each piece gets its own blast origin within 2 units of the center and 1 unit lower,
			// so the pieces scatter unevenly and are pushed upward.
			Vector3 _explosionPos  = Random.insideUnitSphere * 2f;
			Vector3 _newExplosionCenter = explosionCenter.position + _explosionPos;
			_newExplosionCenter = new Vector3(_newExplosionCenter.x,_newExplosionCenter.y-1f,_newExplosionCenter.z);
			float massFactor = x*y*z*10;
			// Force is the shrunk volume times 10, divided by timeScale. A 3x1x1 piece gives 30,
			// or 60 at timeScale 0.5.
			_rigidbody.AddExplosionForce(massFactor * (1/Time.timeScale),_newExplosionCenter,explosionRadius);
		}
		int _rndExplosion = Random.Range(0,explosions.Count);
		PoolManager.Pools["Particles"].Spawn(explosions[_rndExplosion],explosionCenter.position,explosions[_rndExplosion].transform.rotation);
		if(secondaryExplosion){
			Timing.RunCoroutine(SecondaryExplosion());
		}
		if(addTrailSmoke){
			Timing.RunCoroutine(SlowDown());
		}
		// With destroyAfterExplosion set, the new trigger colliders are switched off at once;
		// DestroyObject deletes their objects later.
		if(destroyAfterExplosion){
			for(int c = 0;c<colliders.Count;c++){
				colliders[c].enabled = false;
			}
		}
		// The sequence sinks this transform by the building height over dissolveTime. The optional
		// shake and a one-second linear ramp of _Amount toward damageAmount are inserted at time
		// zero, and completion calls DestroyObject.
		Sequence seq = DOTween.Sequence();
		seq.Append(transform.DOMoveY(transform.localPosition.y-itemSpawnRange,dissolveTime));
		if(doShakeRotation)
			seq.Insert(0f,transform.DOShakeRotation(dissolveTime,2,10,90f));
		if(dissolveMaterial){
			Building _building = transform.parent.GetComponent<Building>();
			seq.Insert(0f,_building.levels[_building.currentLevel].meshRenderer.material.DOFloat(damageAmount,"_Amount",1f).SetEase(Ease.Linear));
		}

		seq.OnComplete(() => DestroyObject());
		seq.Play();
		if(doCameraShake)
			EventManager.instance.Raise(new CameraShakeEvent(1f,0.3f,null,CameraShakeEvent.EaseShake.OutEase));
	}
	/// <summary>
	/// After half a second, plays a large explosion sound, spawns another random pooled effect at
	/// the center and raises a camera shake whatever doCameraShake is set to.
	/// </summary>
	IEnumerator<float> SecondaryExplosion(){
		yield return Timing.WaitForSeconds(0.5f);
		MasterAudio.PlaySound3DAtTransformAndForget("ExplosionLarge02",explosionCenter);
		int _rndExplosion = Random.Range(0,explosions.Count);
		PoolManager.Pools["Particles"].Spawn(explosions[_rndExplosion],explosionCenter.position,explosions[_rndExplosion].transform.rotation);
		EventManager.instance.Raise(new CameraShakeEvent(1f,0.3f,null,CameraShakeEvent.EaseShake.OutEase));


	}
	/// <summary>
	/// Every 0.1 s for ten seconds, scales each remaining piece's velocity by 0.999 and multiplies
	/// its drag and angular drag by 1.1. The damping compounds about ten times a second, and pieces
	/// already destroyed are skipped.
	/// </summary>
	IEnumerator<float> SlowDown(){
		float _startTime = Time.time;
		while(Time.time < _startTime + 10f){
			for(int i = 0;i < rigidbodys.Count;i++){
				if(rigidbodys[i] != null){
					rigidbodys[i].velocity = rigidbodys[i].velocity * 0.999f;
					rigidbodys[i].angularDrag = rigidbodys[i].angularDrag * 1.1f;
					rigidbodys[i].drag = rigidbodys[i].drag * 1.1f;
				}
			}
			yield return Timing.WaitForSeconds(0.1f);
		}
	}
	/// <summary>
	/// Deletes every detached piece and the parent object only when destroyAfterExplosion is set;
	/// otherwise the pieces stay in the scene.
	/// </summary>
	void DestroyObject(){
		if(destroyAfterExplosion){
			for(int c = 0;c<colliders.Count;c++){
				Destroy(colliders[c].gameObject);
			}
			Destroy(mainTransform.gameObject);
		}
	}
}
