/*
 * Trigger probe that tells a ZombieJetPackAttack when this object first touches a building or
 * lander. Activate must run first: it adds the trigger sphere and a kinematic, gravity-free
 * rigidbody once, and on later activations only re-enables the collider.
 */
using UnityEngine;

public class ZombieBomberCollisionCheck : MonoBehaviour
{
    private SphereCollider collider;
    private ZombieJetPackAttack weapon;
    private Rigidbody rigid;
    private bool isActive;

    public void Activate(ZombieJetPackAttack _script)
    {
        weapon = _script;
        isActive = false;
        if (!collider)
        {
            collider = gameObject.AddComponent<SphereCollider>();
            collider.isTrigger = true;
            // Unity needs a rigidbody on one side of a contact for trigger events; kinematic with
            // no gravity keeps it from moving the object.
            rigid = gameObject.AddComponent<Rigidbody>();
            rigid.isKinematic = true;
            rigid.useGravity = false;
        }
        else
        {
            collider.enabled = true;
        }
    }

    public void OnTriggerEnter(Collider _col)
    {
        // isActive latches on the first qualifying contact, so Arrived fires once per activation.
        // Disabling the collider stops further triggers.
        if (!isActive)
        {
            if (_col.gameObject.layer == LayerMask.NameToLayer("Lander") || _col.gameObject.layer == LayerMask.NameToLayer("Buildings"))
            {
                isActive = true;
                collider.enabled = false;
                weapon.Arrived();
            }
        }
    }
}
