/*
 * Runs a per-building state loop as a coroutine that repeatedly starts the coroutine whose method
 * name matches the current enum state. The loop starts when an EnableBuildingEvent carries this
 * building's instance id. It restarts in Idle when any EnergyCheckEvent reports energy, with no id
 * check. A no-energy event clears fsmActive, so the loop ends after the running state coroutine
 * finishes. Listeners are added in OnEnable and removed in OnDisable, so only enabled components
 * receive events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StateMachine : MonoBehaviour {

    public Building building;
    public enum machineStates { Idle, Attack, NoEnergy };
    public machineStates currentState;

    public bool fsmActive = true;

    /// <summary>
    /// Maps each enum value's integer to its name and is filled on first enable. FSM starts the
    /// state coroutine by that name, so enum names and coroutine method names must stay identical.
    /// </summary>
    private Dictionary<int, string> states = new Dictionary<int, string>();

    private Coroutine fsmRoutine;

    /// <summary>
    /// Stops any previous loop before starting a new one, so two FSM loops never run on the same
    /// component.
    /// </summary>
    private void StartFSM()
    {
        if (fsmRoutine != null)
            StopCoroutine(fsmRoutine);
        fsmRoutine = StartCoroutine(FSM());
    }

    void OnEnable()
    {
        EventManager.instance.AddListener<EnableBuildingEvent>(Enable);
        EventManager.instance.AddListener<EnergyCheckEvent>(EnergyCheckEvent);
    }

    void OnDisable()
    {
        EventManager.instance.RemoveListener<EnableBuildingEvent>(Enable);
        EventManager.instance.RemoveListener<EnergyCheckEvent>(EnergyCheckEvent);
    }


    public void Enable(EnableBuildingEvent _event)
    {
        int _id = _event.id;
        if (building.instanceIDINT == _id)
        {
            // Filled only while empty, so repeated enable events don't hit Dictionary.Add with
            // duplicate keys.
            if (states.Count <= 0)
            {
                string[] _states =  System.Enum.GetNames(typeof(machineStates));
                for (int i = 0; i < _states.Length; i++)
                {
                    states.Add(i,_states[i]);
                }
            }
            
            StartFSM();
        }
	}

    public void EnergyCheckEvent(EnergyCheckEvent _event)
    {
        if (_event.hasEnergy)
        {
            Debug.Log("building " + gameObject.name + " online");
            fsmActive = true;

            //RESET
            currentState = machineStates.Idle;
            // StartFSM also recreates the loop, which matters if an earlier stop let the previous
            // loop exit.
            StartFSM();

        }
        else
        {
            Debug.Log("building " + gameObject.name + " offline");
            // Only clears the flag: the loop exits at its next while check, after the current
            // state coroutine yields back.
            StopFSM();
        }
    }

    public void ChangeState(machineStates _newState)
    {
        currentState = _newState;
        Debug.Log("change state: " + currentState);
    }

    public void StopFSM()
    {
        fsmActive = false;
    }

    /// <summary>
    /// Each pass waits for the whole state coroutine, then reads currentState again, so ChangeState
    /// takes effect on the next pass. Each state here yields one frame, so the loop advances about
    /// once per frame.
    /// </summary>
    IEnumerator FSM()
    {
        while (fsmActive)
        {
            yield return StartCoroutine(states[(int)currentState]);
        }
    }

    IEnumerator Idle()
    {
        yield return null;
    }

    IEnumerator Attack()
    {
        yield return null;
    }

    IEnumerator NoEnergy()
    {
        yield return null;
    }
}
