/*
 * Test flight for a three-object rig (parent, rotateObj, model) driven by a DOTween sequence.
 * SuperFly runs on start, and again one second after each fly press resets the rig to the origin.
 * A random draw against changeToHitTarget picks between a roll motion and a curved path ending at
 * target. ClampAngle limits each Euler axis of the random rotation used by the roll.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class FlyRandom : MonoBehaviour
{
    public Ease easeType;
    public GameObject parent;
    public GameObject rotateObj;
    public GameObject model;
    public GameObject target;

    public float speed;
    public float maxHeight;
    public float minHeight;
    public float dist;

    /// <summary>
    /// Threshold in SuperFly: a draw below it picks the roll branch, and any other draw picks the
    /// path toward target.
    /// </summary>
    public float changeToHitTarget = 0.5f;

    void Start()
    {
        SuperFly();
    }

    void OnGUI()
    {
        if (GUILayout.Button("fly"))
        {
            // Reset runs first so the new flight starts from the origin with no leftover rotation;
            // the flight itself starts after a one-second wait.
            Reset();
            StartCoroutine(Countdown());
        }
    }

    private void Reset()
    {
        rotateObj.transform.position = new Vector3(0, 0, 0);
        parent.transform.position = new Vector3(0, 0, 0);
        model.transform.position = new Vector3(0, 0, 0);

        parent.transform.rotation = Quaternion.identity;
        rotateObj.transform.rotation = Quaternion.identity;
        model.transform.rotation = Quaternion.identity;
    }

    IEnumerator Countdown()
    {
        yield return new WaitForSeconds(1);
        SuperFly();
    }

    private void SuperFly()
    {
        Quaternion randomQuat = Random.rotation;

        Vector3 randomEuler = randomQuat.eulerAngles;

        // Example: a random x of 300 lies in the wrap region, becomes -60 and clamps to 0 against
        // 0..180. A y of 200 lies outside that region and stays 200.
        randomQuat.eulerAngles = new Vector3(
            ClampAngle(randomEuler.x, 0, 180),
            ClampAngle(randomEuler.y, 0, 360),
            ClampAngle(randomEuler.z, 0, 90)
        );

        Vector3[] waypoints = new Vector3[3];
        // The first path point sits 5 units up and 2 units along z from the rig's current
        // position.
        waypoints[0] = new Vector3(rotateObj.transform.position.x, rotateObj.transform.position.y + 5, rotateObj.transform.position.z + 2);

        // The middle point lies 30–70% of the way to target, jittered up to 5 units in x and
        // raised by a random height between minHeight and maxHeight.
        Vector3 randomPoint = Vector3.Lerp(rotateObj.transform.position, target.transform.position, Random.Range(0.3f, 0.7f));
        randomPoint = new Vector3(Random.Range(randomPoint.x - 5, randomPoint.x + 5), randomPoint.y, randomPoint.z);

        float height = Random.Range(minHeight, maxHeight);
        waypoints[1] = new Vector3(randomPoint.x, randomPoint.y + height, randomPoint.z);
        waypoints[2] = target.transform.position;

        //RANDOM DECISSION
        float rand = Random.Range(0f, 1f);

        //FLY TO TARGET
        Sequence rollSequence = DOTween.Sequence();
        // Tweens inserted at time 0 run together; the spin inserted at 0.5 starts half a second
        // into the sequence.
        if (rand < changeToHitTarget)
        {
            rollSequence.Insert(0, parent.transform.DORotate(randomQuat.eulerAngles, speed * 0.75f, RotateMode.WorldAxisAdd));
            rollSequence.Insert(0.5f, rotateObj.transform.DOLocalRotate(new Vector3(0, 340, 0), speed, RotateMode.WorldAxisAdd));
            // DOMoveY takes an absolute world y, so rotateObj rises to height rather than by it.
            rollSequence.Insert(0f, rotateObj.transform.DOMoveY(height, speed));

            rollSequence.Insert(0f, model.transform.DOLocalMoveX(dist, speed));
        }
        else
        {
            // A Catmull-Rom curve through the three points at resolution 10. SetLookAt with 0.01
            // orients rotateObj toward a point 1% further along the path.
            rollSequence.Insert(0, rotateObj.transform.DOPath(waypoints, speed, PathType.CatmullRom, PathMode.Full3D, 10)
                .SetEase(easeType)
                .SetLookAt(0.01f, -Vector3.up));

            rollSequence.Insert(0.5f, model.transform.DOLocalRotate(new Vector3(0, 340, 0), speed, RotateMode.WorldAxisAdd));
        }

        // The ease applies to the whole sequence, on top of the path tween's own ease in the path
        // branch.
        rollSequence.SetEase(easeType);
        rollSequence.Play();

    }

    /// <summary>
    /// Angles below 90 or above 270 are shifted into -180..180, along with the limits, so a clamp
    /// across zero works; other angles are clamped as given. A negative result is wrapped back into
    /// 0..360.
    /// </summary>
    private float ClampAngle(float _angle, float _min, float _max)
    {
        if (_angle < 90 || _angle > 270)
        {       // if angle in the critic region...
            if (_angle > 180) _angle -= 360;  // convert all angles to -180..+180
            if (_max > 180) _max -= 360;
            if (_min > 180) _min -= 360;
        }
        _angle = Mathf.Clamp(_angle, _min, _max);
        if (_angle < 0) _angle += 360;  // if angle negative, convert to 0..360
        return _angle;
    }

}
