/*
 * Keeps a repair drone around a building. ActivateDrone spawns it as a child, reads its settings
 * and starts FlyBehaviour, a coroutine that runs once per frame while isActive holds. On each
 * repair interval the loop spends credits to raise the building's health by repairHealthSteps.
 * While repairs are being paid the drone flies to random points around the centre; when health is
 * full, credits are short or the building is disabled, it loops a tween between corner idle
 * positions. Sell and destroy events for this building end the loop and destroy the drone, while
 * disable and enable events only toggle whether repairs may be paid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class RepairDrone : MonoBehaviour
{
    /// <summary>
    /// Event ids are matched against its instanceIDINT; it also supplies the centre object, size,
    /// health and repair costs.
    /// </summary>
    public Building building;
    public GameObject dronePrefab;
    private float directionChangeInterval;                 // interval after which the drone takes a new position
    private float speed;                                // speed of drone
    private float radius;                               // radius from drone to tower
    private int repairHealthSteps;                      // each repairInterval the drone repair's the tower xpoints
    private GameObject drone;

    /// <summary>
    /// Four corners of a square of side _Size at random heights from 2.5 to 3.5, stored in order
    /// around the square so neighbouring indices are adjacent corners.
    /// </summary>
    List<Vector3> idlePositions = new List<Vector3>();
    Vector3 newPosition;
    float lastInterval;

    bool isActive;
    /// <summary>
    /// Set after each paid repair tick; only then does the drone pick random positions.
    /// </summary>
    bool isRepairing;
    /// <summary>
    /// Chooses between lerping to newPosition and following the idle tween with a small vertical
    /// drift; it also keeps IdleAnim from being started twice.
    /// </summary>
    bool isIdling;
    /// <summary>
    /// Set by DisableBuildingEvent; it blocks paying for repairs but not flying.
    /// </summary>
    bool isDisabled;

    int currentIdlePosition;

    float repairInterval;
    float lastRepairInterval;

    float lastFlickerTime;

    ParticleSystem sparks;
    Light flicker;

    public void OnEnable()
    {
        EventManager.instance.AddListener<BuildingDestroyedEvent>(OnBuildingDestroyed);
        EventManager.instance.AddListener<SellBuildingEvent>(OnBuildingSell);
        EventManager.instance.AddListener<DisableBuildingEvent>(DisableDrone);
        EventManager.instance.AddListener<EnableBuildingEvent>(EnableDrone);
    }

    public void OnDisable()
    {
        EventManager.instance.RemoveListener<BuildingDestroyedEvent>(OnBuildingDestroyed);
        EventManager.instance.RemoveListener<SellBuildingEvent>(OnBuildingSell);
        EventManager.instance.RemoveListener<DisableBuildingEvent>(DisableDrone);
        EventManager.instance.RemoveListener<EnableBuildingEvent>(EnableDrone);
    }

    void OnBuildingSell(SellBuildingEvent _event)
    {
        if (_event.id == building.instanceIDINT)
        {
            // Clearing isActive ends the coroutine at its next loop check, before it touches the
            // destroyed drone.
            isActive = false;
            Destroy(drone);
        }
    }

    void OnBuildingDestroyed(BuildingDestroyedEvent _event)
    {
        if (_event.id == building.instanceIDINT)
        {
            isActive = false;
            Destroy(drone);
        }
    }

    public void ActivateDrone()                     //Spawns a new drone
    {
        drone = Instantiate(dronePrefab, building.prop.centerObject.transform.position, Quaternion.identity);
        // Parenting first puts the localPosition set next, and all later positions, in this
        // object's space.
        drone.transform.parent = this.transform;
        drone.transform.localPosition = building.prop.centerObject.transform.localPosition;

        flicker = drone.transform.GetComponentInChildren<Light>();
        sparks = drone.transform.GetComponentInChildren<ParticleSystem>();

        radius =  building.GetFloat("_Size");
        repairHealthSteps = (int)DBSystemManager.Instance.ReturnFloatValue(nameof(DBDefence), "REPAIRDRONE", "_RepairHealthSteps");
        directionChangeInterval = DBSystemManager.Instance.ReturnFloatValue(nameof(DBDefence), "REPAIRDRONE", "_DirectionInterval");
        speed = DBSystemManager.Instance.ReturnFloatValue(nameof(DBDefence), "REPAIRDRONE", "_Speed");
        repairInterval = DBSystemManager.Instance.ReturnFloatValue(nameof(DBDefence), "REPAIRDRONE", "_RepairInterval");

        float size =  building.GetFloat("_Size");

        idlePositions.Add(new Vector3(0, UnityEngine.Random.Range(2.5f, 3.5f), 0));
        idlePositions.Add(new Vector3(size, UnityEngine.Random.Range(2.5f, 3.5f), 0));
        idlePositions.Add(new Vector3(size, UnityEngine.Random.Range(2.5f, 3.5f), size));
        idlePositions.Add(new Vector3(0, UnityEngine.Random.Range(2.5f, 3.5f), size));

        // Random starting corner; with isIdling false, the loop lerps the drone there first.
        currentIdlePosition = UnityEngine.Random.Range(0, idlePositions.Count);
        newPosition = idlePositions[currentIdlePosition];

        isActive = true;
        isIdling = false;

        StartCoroutine(FlyBehaviour());
    }

    IEnumerator FlyBehaviour()
    {
        while (isActive == true)                        //check if drone should be used
        {
            // Runs only while repairs are being paid. It picks a random point on a sphere of
            // radius _Size around the centre, with y made positive so the point stays in the upper
            // half, and kills the idle tween by its id so the tween cannot fight the lerp.
            if (Time.time > lastInterval + directionChangeInterval && isRepairing)             //every interval take new position
            {
                lastInterval = Time.time;
                newPosition = UnityEngine.Random.onUnitSphere * radius;
                newPosition = new Vector3(newPosition.x, Mathf.Abs(newPosition.y), newPosition.z) + building.prop.centerObject.transform.localPosition;
                isIdling = false;
                DOTween.Kill(drone.GetInstanceID() + "droneIdleTween");
            }

            // Turns the drone's nose toward the centre; RotateTowards caps each frame's turn at
            // _step radians, so the turn rate is speed radians per second.
            Vector3 _targetDir = building.prop.centerObject.transform.localPosition - drone.transform.localPosition;         // The step size is equal to speed times frame time.
            float _step = speed * Time.deltaTime;
            Vector3 newDir = Vector3.RotateTowards(drone.transform.forward, _targetDir, _step, 0.0F);                          // Rotate the forward vector towards the target direction by one step
            drone.transform.rotation = Quaternion.LookRotation(newDir);                                                         // Rotate drone in flying direction

            if (isIdling == false)
            {
                // Lerp with t = speed * deltaTime closes a fixed share of the remaining gap each
                // frame: at speed 2 and 60 fps it moves about 3% of the way, so the drone slows as
                // it arrives. Lerp clamps t at 1.
                drone.transform.localPosition = Vector3.Lerp(drone.transform.localPosition, newPosition, Time.deltaTime * speed);          // Move our position a step closer to the target.
            }
            else
            {
                // While idling, the tween moves the drone and this adds a tiny vertical drift on
                // top, at most 0.02 units per frame.
                float offset = Mathf.Sin(Time.time * 0.01f) * 0.02f;                                                                 // idle position move
                drone.transform.localPosition = new Vector3(drone.transform.localPosition.x, drone.transform.localPosition.y + offset, drone.transform.localPosition.z);
            }


            if (Time.time > (lastRepairInterval + repairInterval))                             // if the repairInterval is over, repair the tower xhealth
            {
                lastRepairInterval = Time.time;
                int repairCosts = building.GetRepairCosts();
                float health = building.GetFloat("_Health");
                float originalHealth = building.GetOriginalFloat("_Health");

                if (health < originalHealth)                                    // check if repairProcess is active
                {
                    // Splits the full repair price over the ticks still needed: repairCosts 100,
                    // missing health 50 and repairHealthSteps 10 give 5 ticks, so 20 credits each;
                    // the result is truncated to an int.
                    int costsPerInterval = (int)(repairCosts / ((originalHealth - health) / repairHealthSteps));        // how much each repairInterval should cost

                    if (ResourcesManager.Instance.prop.credits >= costsPerInterval && isDisabled == false)              // if we can afford the repairInterval costs
                    {
                        ResourcesManager.Instance.RemoveCredits(costsPerInterval);                                      //subtract the costs
                        // Clamps so health never exceeds the original: at 95 of 100 with steps of
                        // 10, it is set to 100.
                        if (health + repairHealthSteps <= originalHealth)                                               // set the new healthvalue
                        {
                            building.SetFloat("_Health", health + repairHealthSteps);
                        }
                        else
                        {
                            building.SetFloat("_Health", originalHealth);
                        }

                        sparks.Play();                                                                                  // play the sparks effect
                        // The light turns blue on a repair and goes back to black 0.5 seconds
                        // later, in the non-tick branch below.
                        flicker.color = new Color(0, 160 / 255f, 1f);                                                   // change the color of the flicker light
                        lastFlickerTime = Time.time;
                        isRepairing = true;
                    }
                    else
                    {
                        // When the repair is unaffordable or the building is disabled, the drone
                        // stops repositioning and starts the idle loop only once.
                        isRepairing = false;
                        if (isIdling == false)
                        {
                            IdleAnim();
                            isIdling = true;
                        }
                    }
                }
                else
                {
                    isRepairing = false;
                    if (isIdling == false)
                    {
                        IdleAnim();                                                                                              // Starts the Idle animation. Repeats itself until called otherwise
                        isIdling = true;
                    }
                }
            }
            else
            {
                if (flicker.color != Color.black && Time.time > lastFlickerTime + 0.5f)                                     //Turn off flickering light
                {
                    flicker.color = Color.black;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Tweens to a neighbouring corner in 2 seconds after a 1 second delay and calls itself on
    /// completion, so it loops until it is killed by its id. The id joins the drone's instance id
    /// with a fixed suffix, matching the kill in FlyBehaviour.
    /// </summary>
    void IdleAnim()
    {
        drone.transform.DOLocalMove(GetIdlePosition(), 2).OnComplete(delegate { IdleAnim(); }).SetId(drone.GetInstanceID() + "droneIdleTween").SetDelay(1);
    }

    void DisableDrone(DisableBuildingEvent _event)
    {
        if (_event.id == building.instanceIDINT)
        {
            isDisabled = true;
        }
    }

    void EnableDrone(EnableBuildingEvent _event)
    {
        if (_event.id == building.instanceIDINT)
        {
            isDisabled = false;
        }
    }

    /// <summary>
    /// Moves one corner clockwise or counter clockwise, never staying put or jumping to the
    /// opposite corner: from corner 2 the next is 3 or 1. It also updates currentIdlePosition.
    /// </summary>
    Vector3 GetIdlePosition()
    {
        int[] possibleIdlePose = new int[2];                                       // neighbouring corners: either clockwise or counter clockwise walk

        switch (currentIdlePosition)
        {
            case 0:
                possibleIdlePose[0] = 1;
                possibleIdlePose[1] = 3;
                break;
            case 1:
                possibleIdlePose[0] = 2;
                possibleIdlePose[1] = 0;
                break;
            case 2:
                possibleIdlePose[0] = 3;
                possibleIdlePose[1] = 1;
                break;
            case 3:
                possibleIdlePose[0] = 0;
                possibleIdlePose[1] = 2;
                break;
        }

        // Integer Random.Range excludes its maximum, so the index is 0 or 1.
        currentIdlePosition = possibleIdlePose[UnityEngine.Random.Range(0, possibleIdlePose.Length)];
        return idlePositions[currentIdlePosition];
    }
}
