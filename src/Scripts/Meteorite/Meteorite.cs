/*
 * Flies a meteorite along its local forward axis. On contact it plays a pooled explosion and a
 * sound, and damages every collider on the Enemy, Buildings, Unit and Lander layers within
 * attackRange. It also leaves a decal when it hits terrain and raises a camera shake. Range and
 * damage come from the DUCKANDCOVER perk entries in the database at start.
 */
using PathologicalGames;
using UnityEngine;
using DarkTonic.MasterAudio;
using CodeControl;

public class Meteorite : MonoBehaviour {

    public LayerMask layerMask;

    public GameObject destructionDecal;
	public float speed;
	public Rigidbody rigid;
	public float attackRange = 5f;
    public float strength = 20f;


    void Start () 
	{
		// The fixed 35° pitch and 180° yaw match the rotation PerkMeteorite spawns with, and a
		// random roll varies the look.
		transform.localRotation = Quaternion.Euler(35f, -180f, Random.Range(0f, 360f));
        float _scale = Random.Range(0.2f, 0.6f);
        transform.localScale = new Vector3(_scale, _scale, _scale);
        // These database values replace the inspector defaults of 5 and 20.
        attackRange = DBSystemManager.Instance.ReturnFloatValue("DBPerks", "DUCKANDCOVER", "_AttackRange");
        strength = DBSystemManager.Instance.ReturnFloatValue("DBPerks", "DUCKANDCOVER", "_Strength");
        MasterAudio.PlaySound3DFollowTransformAndForget("Rumble", this.transform);
    }

    void Update()
    {
        transform.Translate(Vector3.forward * Time.deltaTime * speed);
        // Spinning about the local z axis leaves that axis unchanged, so the roll does not bend
        // the path set by Translate.
        transform.Rotate(Vector3.forward * Time.deltaTime*speed*2); 
    }

	void OnCollisionEnter(Collision _collision)
	{
        Transform prefab = PoolManager.Pools["Particles"].prefabs["ExplosionF4"];
        PoolManager.Pools["Particles"].Spawn(prefab, transform.position, prefab.transform.rotation);
        MasterAudio.PlaySound3DAtTransformAndForget("ExplosionLarge02", this.transform);

        // Kinematic stops the rigidbody from reacting to further physics, and the object is
        // removed 15 s later.
        rigid.isKinematic = true;
		Destroy(gameObject,15f);

        // 1 << layer builds a single-layer mask, so each sweep finds only one category; every
        // collider hit is expected to carry the matching hit component.
        foreach (Collider _hit in Physics.OverlapSphere(transform.position, attackRange, 1 << LayerMask.NameToLayer("Enemy")))
        {
            _hit.gameObject.GetComponent<AgentBehaviour.AgentHit>().Hit(strength, 0, transform, HitEvent.SenderID.none);
        }

        foreach (Collider _hit in Physics.OverlapSphere(transform.position, attackRange, 1 << LayerMask.NameToLayer("Buildings")))
        {
            _hit.GetComponent<BuildingHit>().Hit(strength, transform);
        }

        foreach (Collider _hit in Physics.OverlapSphere(transform.position, attackRange, 1 << LayerMask.NameToLayer("Unit")))
        {
            _hit.gameObject.GetComponent<CrewHit>().Hit(strength, 0, transform, HitEvent.SenderID.enemy);
        }

        foreach (Collider _hit in Physics.OverlapSphere(transform.position, attackRange, 1 << LayerMask.NameToLayer("Lander")))
        {
            _hit.GetComponent<BuildingHit>().Hit(strength, transform);
        }

        if (_collision.transform.tag == "terrain")
        {
            // The decal sits 0.2 units above the first contact point, turned 90° about x and given
            // a random yaw.
            GameObject tempCollider = (GameObject)Instantiate(destructionDecal, new Vector3(_collision.contacts[0].point.x, _collision.contacts[0].point.y + 0.2f, _collision.contacts[0].point.z), Quaternion.Euler(new Vector3(90, Random.Range(0f, 360f), 0)));
        }

        EventManager.instance.Raise(new CameraShakeEvent(1f, 0.4f, null, CameraShakeEvent.EaseShake.OutEase));
    }
}
