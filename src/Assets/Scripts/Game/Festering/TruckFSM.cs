/*
 * Drives a truck that shuttles between its own building, the extractor, and the lander. It hides a
 * barrel on reaching the lander, turns its claws on reaching the extractor, then shows the barrel
 * again. A coroutine loop starts the state coroutine whose name matches currentState, while
 * arrival comes separately through the Apex message bus in Handle, which switches the state back
 * to Wait. fsmActive keeps that loop running, and the enable and energy handlers check it so a
 * second loop is not started. Building enable, disable, energy and destruction events turn the
 * truck on and off. Once the extractor is gone, the truck drives to the lander and destroys itself
 * on arrival.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;
using Apex;
using Apex.Services;
using Apex.Messages;

public class TruckFSM : MonoBehaviour, IHandleMessage <UnitNavigationEventMessage>
{
    public Building building;
    public GameObject light1;
    public GameObject light2;
    public Transform extractor; 
    public Transform lander;
    public Transform target;
    /// <summary>
    /// The point the truck last left, set by Move; Handle and Wait read it to choose the unload or
    /// load animation.
    /// </summary>
    private Transform lastTarget;
    public Transform clawL;
    public Transform clawR;
    public Transform barrel;

    public ParticleSystem psDust;

    public bool isMoving;
    public enum TruckStates { Move, Wait }
    /// <summary>
    /// Maps each TruckStates value to its enum name, which FSM passes to StartCoroutine as a method
    /// name.
    /// </summary>
    private Dictionary<int, string> states = new Dictionary<int, string>();
    public TruckStates currentState;
    public bool fsmActive;
    /// <summary>
    /// Once set, the next arrival destroys the truck instead of switching back to Wait.
    /// </summary>
    private bool selfdestruct;

    private Vector3 lastPosition;
    private Quaternion lastRotation;

    // Subscribe to events
    public void OnEnable()
    {
        GameServices.messageBus.Subscribe<UnitNavigationEventMessage>(this);
        EventManager.instance.AddListener<EnableBuildingEvent>(EnableTruck);
        EventManager.instance.AddListener<DisableBuildingEvent>(DisableTruck);
        EventManager.instance.AddListener<EnergyCheckEvent>(EnergyCheckEvent);
        EventManager.instance.AddListener<BuildingDestroyedEvent>(DestroyTruck);

    }

    // Unsubscribe from events
    public void OnDisable()
    {
        GameServices.messageBus.Unsubscribe<UnitNavigationEventMessage>(this);
        EventManager.instance.RemoveListener<EnableBuildingEvent>(EnableTruck);
        EventManager.instance.RemoveListener<DisableBuildingEvent>(DisableTruck);
        EventManager.instance.RemoveListener<EnergyCheckEvent>(EnergyCheckEvent);
        EventManager.instance.RemoveListener<BuildingDestroyedEvent>(DestroyTruck);
    }

    public void LightSetup()
    {
        if (LevelManager.Instance.levelProperties.enableLights)
        {
            light1.GetComponent<Light>().color = UIManager.Instance.nightLightColor;
            light2.GetComponent<Light>().color = UIManager.Instance.nightLightColor;

            light1.SetActive(true);
            light2.SetActive(true);
        }
    }

    // Enable/disable truck
    private void EnableTruck(EnableBuildingEvent _event)
    {
        // The fsmActive check keeps a second FSM loop from running alongside one that is still
        // active.
        if (_event.id == building.instanceIDINT && fsmActive == false)
        {
            if (LevelManager.Instance.levelProperties.enableLights)
            {
                light1.GetComponent<Light>().color = UIManager.Instance.nightLightColor;
                light2.GetComponent<Light>().color = UIManager.Instance.nightLightColor;

                light1.SetActive(true);
                light2.SetActive(true);
            }

            fsmActive = true;
            isMoving = false;
            StartCoroutine(FSM());
        }
    }

    private void DisableTruck(DisableBuildingEvent _event)
    {
        if (_event.id == building.instanceIDINT)
        {
            if (LevelManager.Instance.levelProperties.enableLights)
            {
                light1.SetActive(false);
                light2.SetActive(false);
            }

            // StopFSM only clears the flag and the dust, so the move order already issued is
            // halted here.
            var unit = this.GetUnitFacade(true);
            unit.Stop();

            StopFSM();
            // After five seconds, sends the truck off to self-destruct if its extractor no longer
            // exists.
            StartCoroutine(CheckForTarget());
        }
    }

    private void EnergyCheckEvent(EnergyCheckEvent _event)
    {
        // Energy events carry no building ID, so every truck reacts to each one.
        if (_event.hasEnergy && fsmActive == false)
        {
            if (LevelManager.Instance.levelProperties.enableLights)
            {               
                light1.GetComponent<Light>().color = UIManager.Instance.nightLightColor;
                light2.GetComponent<Light>().color = UIManager.Instance.nightLightColor;
                light1.SetActive(true);
                light2.SetActive(true);
            }

            fsmActive = true;
            isMoving = false;
            StartCoroutine(FSM());
        }
        else if (!_event.hasEnergy)
        {
            if (LevelManager.Instance.levelProperties.enableLights)
            {
                light1.SetActive(false);
                light2.SetActive(false);
            }

            var unit = this.GetUnitFacade(true);
            unit.Stop();

            StopFSM();
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Filled once: with the enum as declared, 0 maps to "Move" and 1 to "Wait", so these names
        // must match the coroutine methods below.
        if (states.Count <= 0)
        {
            string[] name = System.Enum.GetNames(typeof(TruckStates));
            for (int i = 0; i < name.Length; i++)
            {
                states.Add(i, name[i]);
            }
        }

        // Starting in Wait makes the truck idle three seconds before its first trip.
        fsmActive = true;
        currentState = TruckStates.Wait;

        extractor = building.transform;
        lander = BuildManager.Instance.landerBuildingInfo.building.gameObject.transform;
        target = null;

        StartCoroutine(FSM());
    }

    public void StopFSM()
    {
        var _em1 = psDust.emission;
        _em1.enabled = false;
        // The FSM loop exits only after the state coroutine it is waiting on has finished.
        fsmActive = false;
    }

    // Change state
    public void ChangeState(TruckStates _state)
    {
        currentState = _state;
    }

    // State machine
    IEnumerator FSM()
    {
        while (fsmActive)
        {
            // StartCoroutine with a string finds the method of that name on this component;
            // yielding on it runs one state to completion before fsmActive and currentState are
            // checked again.
            yield return StartCoroutine(states[(int)currentState]);
        }
    }

    // Idle
    IEnumerator Wait()
    {     
        isMoving = false;

        float startTime = Time.time;
        while (Time.time < startTime + 3f)
        {
            yield return null;
        }

        // lastTarget equal to lander means the truck has just driven from the lander to the
        // extractor, so it loads: the barrel reappears if the extractor still exists and the claws
        // turn back to zero, with 1.5 seconds covering the 1-second tween.
        if (lastTarget != null && lastTarget == lander)
        {
            if (extractor != null)
            {
                barrel.gameObject.SetActive(true);
            }

            clawL.DOLocalRotate(new Vector3 (0, 0, 0), 1f);
            clawR.DOLocalRotate(new Vector3(0, 0, 0), 1f);
            yield return new WaitForSeconds(1.5f);
        }

        ChangeState(TruckStates.Move);
    }

    // Move
    IEnumerator Move()
    {
        // While a trip is under way Move only yields, so FSM calls it again each frame until
        // Handle switches to Wait, whose first step clears isMoving.
        if (!isMoving)
        {
            // Alternates destinations: from null or the extractor it heads to the lander,
            // otherwise back to the extractor, and lastTarget records the point being left.
            if(target == extractor || target == null)
            {
                target = lander;
                lastTarget = extractor;
            }
            else
            {
                target = extractor;
                lastTarget = lander;
            }

            // Reached when the extractor has been destroyed, since Unity then compares its
            // transform equal to null; the truck heads to the lander and removes itself there.
            if (target == null)
            {
                target = lander;
                selfdestruct = true;
            }

            var _unit = this.GetUnitFacade(true);
            _unit.MoveTo(target.transform.position, false);

            isMoving = true;

            var _em1 = psDust.emission;
            _em1.enabled = true;
            psDust.Play();
            yield return null;
        }
        yield return null;
    }

    IEnumerator CheckForTarget()
    {
        float startTime = Time.time;
        while (Time.time < startTime + 5f)
        {
            yield return null;
        }
        
        // Acts only if the extractor was destroyed during the wait; otherwise the truck stays
        // stopped until an enable or energy event restarts it.
        if (extractor == null)
        {
            target = lander;
            selfdestruct = true;
            var _unit = this.GetUnitFacade(true);
            _unit.MoveTo(target.transform.position, false);         
        }
    }

    // Destroy truck
    private void DestroyTruck(BuildingDestroyedEvent _event)
    {
        if (_event.id == building.instanceIDINT)
        {
            Destroy(gameObject);
        }
    }

    public void Handle(UnitNavigationEventMessage message)
    {
        // The bus delivers every unit's navigation messages, so only this truck's own are handled.
        if (message.entity == gameObject)
        {
            switch (message.eventCode)
            {
                case UnitNavigationEventMessage.Event.DestinationReached:
                    var _em1 = psDust.emission;
                    _em1.enabled = false;
                    if (selfdestruct)
                    {
                        Destroy(gameObject);
                    }
                    else
                    {

                        if (lastTarget != null)
                        {
                            // Arriving at the lander after leaving the extractor hides the barrel;
                            // arriving at the extractor turns the claws to 25 and -25 degrees on
                            // Y, and Wait later turns them back.
                            if (lastTarget == extractor)
                            {
                                barrel.gameObject.SetActive(false);
                            }
                            else if (lastTarget == lander)
                            {
                                clawL.DOLocalRotate(new Vector3(0, 25f, 0), 1f);
                                clawR.DOLocalRotate(new Vector3(0, -25f, 0), 1f);
                            }
                        }                       

                        ChangeState(TruckStates.Wait);
                    }

                    break;

                case UnitNavigationEventMessage.Event.StoppedDestinationBlocked:
                    Debug.Log("Truck stopped, destination is blocked");
                    break;

                case UnitNavigationEventMessage.Event.Stuck:
                    Debug.Log("Truck is stucked");
                    break;

                case UnitNavigationEventMessage.Event.StoppedNoRouteExists:
                    Debug.LogError("Theres no route");
                    // With no route, the truck is removed rather than given another order.
                    Destroy(gameObject);
                    break;

                default:
                    break;
            }
        }
    }
}
