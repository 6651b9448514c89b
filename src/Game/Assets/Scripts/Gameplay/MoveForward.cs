/*
 * Translates the object forward at speed each frame, drives its animator at animationSpeed and
 * destroys the object once countdown seconds have passed since Start.
 */
using UnityEngine;

public class MoveForward : MonoBehaviour {
    public float speed;
    public float animationSpeed;
    public float countdown;
    float endTime;

    public Animator animator;

    void Start () {
        endTime = Time.time + countdown;
        animator.speed = speed;
    }
	
	void LateUpdate () {
        transform.Translate(Vector3.forward * Time.deltaTime * speed);
        animator.speed = animationSpeed;

        if (Time.time > endTime)
            Destroy(gameObject);
    }
}
