/*
 * Drives the Animator's head look-at IK toward lookObj each IK pass, raised by yOffset, and fades
 * the look weight to zero when IK is off.
 */
using UnityEngine;

public class CrewIKHandling : MonoBehaviour
{
    protected Animator animator;

    public bool ikActive = false;
    public Transform lookObj = null;

    public float weight;
    public float yOffset;

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    void OnAnimatorIK()
    {
        if (animator)
        {
            if (ikActive)
            {
                if(lookObj != null)
                {
                    animator.SetLookAtWeight(1f);
                    // Sets overall weight plus body, head, eyes and clamp weights, replacing the
                    // 1f set just above.
                    animator.SetLookAtWeight(weight, 0.7f, 0.9f, 1f, 1f);
                    Vector3 look = new Vector3(lookObj.position.x, lookObj.position.y + yOffset, lookObj.position.z);
                    animator.SetLookAtPosition(look);
                }
                else
                {
                    // A lost look target turns IK off, so the next IK pass zeroes the look weight.
                    ikActive = false;
                }
            }
            else
            {
                animator.SetLookAtWeight(0f);
            }
        }
    }
}
