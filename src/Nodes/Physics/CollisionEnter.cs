/*
 * Broadcasts eventID through FlowReactorEvents each time this object's collider starts a
 * collision.
 */
using UnityEngine;

public class CollisionEnter : MonoBehaviour
{
    public string eventID;

    private void OnCollisionEnter()
    {
        FlowReactorEvents.DoEvent(eventID);
    }
}
