/*
 * Adds a building's mass production to the shared creditsProduction while the building is enabled
 * and powered, and removes it when the building is disabled, sold, stopped, left without energy or
 * hit by a shockwave. producedMass remembers the amount added so removal takes back the same
 * figure. Two flags work together: resourceHandlerActive marks that production is wanted and
 * isProducingMass that the amount is currently counted, which keeps production from being added
 * twice.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourceHandler : MonoBehaviour
{
    public Building building;
    public bool isProducingMass = false;
    public bool isConsumingMass = false;
    public bool resourceHandlerActive = false;
    private int producedMass = 0;

    private void OnEnable()
    {
        EventManager.instance.AddListener<EnableBuildingEvent>(new EventManager.EventDelegate<EnableBuildingEvent>(Enable));
        EventManager.instance.AddListener<EnergyCheckEvent>(new EventManager.EventDelegate<EnergyCheckEvent>(Check));
        EventManager.instance.AddListener<SellBuildingEvent>(new EventManager.EventDelegate<SellBuildingEvent>(Sell));
        EventManager.instance.AddListener<StopResourcesEvent>(new EventManager.EventDelegate<StopResourcesEvent>(Stop));
        EventManager.instance.AddListener<DisableBuildingEvent>(new EventManager.EventDelegate<DisableBuildingEvent>(Disable));
        EventManager.instance.AddListener<ShockwaveHitEvent>(new EventManager.EventDelegate<ShockwaveHitEvent>(ShockwaveHit));
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<EnableBuildingEvent>(new EventManager.EventDelegate<EnableBuildingEvent>(Enable));
        EventManager.instance.RemoveListener<EnergyCheckEvent>(new EventManager.EventDelegate<EnergyCheckEvent>(Check));
        EventManager.instance.RemoveListener<SellBuildingEvent>(new EventManager.EventDelegate<SellBuildingEvent>(Sell));
        EventManager.instance.RemoveListener<StopResourcesEvent>(new EventManager.EventDelegate<StopResourcesEvent>(Stop));
        EventManager.instance.RemoveListener<DisableBuildingEvent>(new EventManager.EventDelegate<DisableBuildingEvent>(Disable));
        EventManager.instance.RemoveListener<ShockwaveHitEvent>(new EventManager.EventDelegate<ShockwaveHitEvent>(ShockwaveHit));
    }

    private void Enable(EnableBuildingEvent _event)
    {
        StartCoroutine(EnableIE(_event));
    }

    private IEnumerator EnableIE(EnableBuildingEvent _event)
    {
        // Starting is delayed half a second, and the flag is checked again after the wait, so a
        // Disable or failed energy check within that time cancels the start. The building must
        // already be enabled.
        if (building.isEnabled && !resourceHandlerActive)
        {
            if (_event.id == building.instanceIDINT)
            {
                resourceHandlerActive = true;
                yield return new WaitForSeconds(0.5f);
                if (resourceHandlerActive && !isProducingMass)
                {
                    isProducingMass = true;
                    ProduceMass();
                }
            }
        }
    }

    private void Disable(DisableBuildingEvent _event)
    {
        if (_event.id == building.instanceIDINT)
        {
            resourceHandlerActive = false;
            if (isProducingMass)
            {
                StopProducingMass(building.currentLevel);
            }
        }
    }

    private void Check(EnergyCheckEvent _event)
    {
        // A failed energy check stops every enabled building except the one named by exceptId. Any
        // other check, including one with energy, re-enables this building with an event built
        // from its own id and current level data.
        if (_event.hasEnergy == false && building.isEnabled && _event.exceptId != building.instanceIDINT)
        {
            if (isProducingMass)
            {
                StopProducingMass(building.currentLevel);
            }
            resourceHandlerActive = false;
        }
        else
        {
            Enable(new EnableBuildingEvent(building.instanceIDINT, building.dataID[building.currentLevel]));
        }
    }

    private void Sell(SellBuildingEvent _event)
    {
        if (_event.id == building.instanceIDINT)
        {
            if (building.isEnabled)
            {
                if (isProducingMass)
                {
                    StopProducingMass(building.currentLevel);
                }
            }
        }
    }

    private void Stop(StopResourcesEvent _event)
    {
        // Stop removes the production but leaves resourceHandlerActive set, so EnableIE will not
        // start it again until a Disable or a failed energy check clears that flag.
        if (_event.id == building.instanceIDINT && isProducingMass)
        {
            StopProducingMass(building.currentLevel);
        }
    }

    private void ProduceMass()
    {
        // Reads the building's current mass production, which RankingSystem may have scaled, and
        // truncates it to an integer.
        producedMass = (int)building.GetFloat("_MassProduction");
        ResourcesManager.Instance.prop.creditsProduction += producedMass;
    }

    private void StopProducingMass(int _level)
    {
        isProducingMass = false;
        int _massProduction = producedMass;
        // Subtracts the remembered amount but never lets the total drop below zero.
        if ((ResourcesManager.Instance.prop.creditsProduction - _massProduction) >= 0)
        {
            ResourcesManager.Instance.prop.creditsProduction -= _massProduction;
        }
        else
        {
            ResourcesManager.Instance.prop.creditsProduction = 0;
        }
    }

    private void ShockwaveHit(ShockwaveHitEvent _event)
    {
        StartCoroutine(ShockwaveTimer(_event));
    }

    private IEnumerator ShockwaveTimer(ShockwaveHitEvent _event)
    {
        if (building != null)
        {
            if (_event.colliderID == building.instanceIDINT)
            {
                // Unlike MassResourceHandler, production is re-enabled after the shockwave
                // whatever the earlier state, though EnableIE still requires the building to be
                // enabled.
                Disable(new DisableBuildingEvent(_event.colliderID, false));
                yield return new WaitForSeconds(_event.duration);
                Enable(new EnableBuildingEvent(_event.colliderID, building.dataID[building.currentLevel]));
            }
        }
    }
}
