/*
 * Tesla tower weapon that damages every current target at once on a fire-rate timer and draws
 * flickering lightning lines to them. On the first call, ShootMultipleTargets collects a
 * LineRenderer from each shoot position. Each call raises a HitEvent for every target when the
 * timer allows, and stores the target list for the drawing coroutine. The coroutine starts only
 * once and redraws each frame until StopShoot clears isActive and hides the lines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class TeslaWeapon : MonoBehaviour, IWeapon
{
    /// <summary>
    /// Time.time after which the next damage tick may be raised.
    /// </summary>
    private float nextFire = 0f;

    private bool isActive;
    private List<LineRenderer> lineRenderers = new List<LineRenderer>();

    private bool firstTimeSetup = true;

    /// <summary>
    /// The latest target list, which the coroutine reads every frame.
    /// </summary>
    private List<GameObject> targetsLocal = new List<GameObject>();

    public void ShootTarget(DataDefenceBuildings.DataRow _data, Transform _projectile, GameObject[] _shootPositions, GameObject _target, Transform _sender)
    {
        //NOT USED -> ONLY Shoot Multiple Targets
    }

    public void ShootMultipleTargets(DataDefenceBuildings.DataRow _data, Transform _projectile, GameObject[] _shootPositions, List<GameObject> _targets, Transform _sender)
    {
        //Set all lineRenderers up - front
        if (firstTimeSetup)
        {
            firstTimeSetup = false;

            for (int i = 0; i < _shootPositions.Length; i++)
            {
                LineRenderer lr = _shootPositions[i].gameObject.GetComponent<LineRenderer>();
                // Five vertices: the start, three jittered midpoints and the end point.
                lr.SetVertexCount(5);
                lineRenderers.Add(lr);
            }
        }

        if (Time.time > nextFire)
        {
            // With _FireRate 0.5 at Time.time 10, the next damage comes after 10.5, however often
            // this is called.
            nextFire = Time.time + _data._FireRate;

            for (int i = 0; i < _targets.Count; i++)
            {
                int instanceID = _targets[i].gameObject.GetInstanceID();
                EventManager.instance.Raise(new HitEvent(_data._FireStrength, 0f, instanceID, _sender, HitEvent.SenderID.tesla));
            }
        }

        // Replacing the list here lets the running coroutine switch to new targets without being
        // restarted.
        targetsLocal = _targets;

        // The isActive guard keeps a single coroutine running across repeated calls.
        if (!isActive)
        {
            isActive = true;
            StartCoroutine(FireTesla(_data, _shootPositions, _targets, _sender));
        }
    }

    private IEnumerator FireTesla(DataDefenceBuildings.DataRow _data, GameObject[] _shootPositions, List<GameObject> _targets, Transform _sender)
    {
        //Renderers angedigged machen
        for (int i = 0; i < lineRenderers.Count; i++)
        {
            lineRenderers[i].enabled = true;
        }

        while (isActive)
        {
            for (int i = 0; i < lineRenderers.Count; i++)
            {
                int randomIndex = Random.Range(0, targetsLocal.Count);

                // Every line starts at the first shoot position, whichever renderer it is.
                lineRenderers[i].SetPosition(0, _shootPositions[0].transform.position);
                for (int j = 1; j < 4; j++)
                {
                    // j/4 places the midpoints at 25%, 50% and 75% of the way to the target.
                    Vector3 randomPos = Vector3.Lerp(_shootPositions[0].transform.position, targetsLocal[randomIndex].transform.position, j / 4f);
                    // The offsets are at most 0.4 units in x and y; z is left on the straight
                    // line.
                    randomPos.x += Random.Range(-0.4f, 0.4f);
                    randomPos.y += Random.Range(-0.4f, 0.4f);
                    lineRenderers[i].SetPosition(j, randomPos);
                }
                lineRenderers[i].SetPosition(4, targetsLocal[randomIndex].transform.position);
            }

            yield return null;
        }
    }

    public void StopShoot()
    {
        for (int i = 0; i < lineRenderers.Count; i++)
        {
            lineRenderers[i].enabled = false;
        }

        // The coroutine exits the next time it checks the while condition.
        isActive = false;
    }

    public void ShootTargetUnit(DataUnits.DataRow _data, Transform _projectile, GameObject[] _shootPositions, GameObject _target, Transform _sender)
    {
        //NOT USED -> ONLY Shoot Multiple Targets
    }

    public void ShootRockets(DataDefenceBuildings.DataRow _data, Transform _projectile, GameObject[] _shootPositions, string _audio, GameObject _target, Transform _sender)
    {
        //NOT USED -> ONLY Shoot Multiple Targets
    }
}
