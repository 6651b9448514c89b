/*
 * Test target that takes damage from HitEvents aimed at its own instance id. At zero health it is
 * tagged deactive for two seconds, then tagged enemy again with health restored to 5.
 */
using System.Collections;
using UnityEngine;

public class HitTest : MonoBehaviour {

    float health = 5;

    void OnEnable()
    {
        EventManager.instance.AddListener<HitEvent>(Hit);
    }

    void OnDisable()
    {
        EventManager.instance.RemoveListener<HitEvent>(Hit);
    }

    void Hit(HitEvent _event)
    {
        // Hits landing while health is at or below zero each start another countdown, because
        // health isn't reset until a timer ends.
        if (_event.colliderID == gameObject.GetInstanceID())
        {
            health -= _event.strength;

            if (health <= 0)
            {
                StartCoroutine(Countdown());
            }
        }
    }

    IEnumerator Countdown()
    {
        transform.tag = "deactive";

        yield return new WaitForSeconds(2);

        transform.tag = "enemy";
        health = 5;
    }
}
