/*
 * Adds an extractor's mass production, plus any TURBO perk bonus, to the shared creditsProduction
 * while the building is active, and takes it back when the building is disabled, sold, destroyed
 * or hit by a shockwave. isActive guards against adding or removing twice. The amounts actually
 * added are kept in appliedMassProduction and appliedMassBonus, so removal subtracts the same
 * figures even if the building's values change meanwhile, and perk updates adjust only the
 * difference in bonus.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MassResourceHandler : MonoBehaviour
{
    public Building building;
    public bool isActive = false;
    /// <summary>
    /// Integer TURBO bonus last added to creditsProduction; ProduceMass sets it, and perk updates
    /// keep it current only while the building is active.
    /// </summary>
    private int appliedMassBonus = 0;
    private float appliedMassProduction = 0f;

    private void OnEnable()
    {
        EventManager.instance.AddListener<EnableBuildingEvent>(new EventManager.EventDelegate<EnableBuildingEvent>(Enable));
        EventManager.instance.AddListener<SellBuildingEvent>(new EventManager.EventDelegate<SellBuildingEvent>(Sell));
        EventManager.instance.AddListener<DisableBuildingEvent>(new EventManager.EventDelegate<DisableBuildingEvent>(Disable));
        EventManager.instance.AddListener<ShockwaveHitEvent>(new EventManager.EventDelegate<ShockwaveHitEvent>(ShockwaveHit));
        EventManager.instance.AddListener<BuildingDestroyedEvent>(new EventManager.EventDelegate<BuildingDestroyedEvent>(BuildingDestroyed));
        EventManager.instance.AddListener<OnPerkUpdate>(new EventManager.EventDelegate<OnPerkUpdate>(UpdateMassProduction));
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<EnableBuildingEvent>(new EventManager.EventDelegate<EnableBuildingEvent>(Enable));
        EventManager.instance.RemoveListener<SellBuildingEvent>(new EventManager.EventDelegate<SellBuildingEvent>(Sell));
        EventManager.instance.RemoveListener<DisableBuildingEvent>(new EventManager.EventDelegate<DisableBuildingEvent>(Disable));
        EventManager.instance.RemoveListener<ShockwaveHitEvent>(new EventManager.EventDelegate<ShockwaveHitEvent>(ShockwaveHit));
        EventManager.instance.RemoveListener<BuildingDestroyedEvent>(new EventManager.EventDelegate<BuildingDestroyedEvent>(BuildingDestroyed));
        EventManager.instance.RemoveListener<OnPerkUpdate>(new EventManager.EventDelegate<OnPerkUpdate>(UpdateMassProduction));
    }

    private void UpdateMassProduction(OnPerkUpdate _event)
    {
        float _newMassProduction = PerksManager.Instance.GetValue("TURBO", "_Mass");

        float _addMass = 0;
        if (_newMassProduction > -1)
        {
            _addMass = _newMassProduction;
        }
        if (isActive)
        {
            // Adds only the change in bonus. Example: bonus 3 already applied and TURBO now 5, so
            // 5 - 3 = 2 is added and 5 is stored; if the perk disappears the value reads -1, the
            // bonus becomes 0 and 5 is subtracted.
            ResourcesManager.Instance.prop.creditsProduction += (int)_addMass - appliedMassBonus;
            appliedMassBonus = (int)_addMass;
        }
    }

    private void Enable(EnableBuildingEvent _event)
    {
        if (!isActive)
        {
            if (_event.id == building.instanceIDINT)
            {
                isActive = true;
                ProduceMass();
            }
        }
    }

    private void Disable(DisableBuildingEvent _event)
    {
        if (isActive)
        {
            if (_event.id == building.instanceIDINT)
            {
                isActive = false;
                StopProducingMass(building.currentLevel);
            }
        }
    }

    private void Sell(SellBuildingEvent _event)
    {
        if (isActive)
        {
            if (_event.id == building.instanceIDINT)
            {
                isActive = false;
                StopProducingMass(building.currentLevel);
            }
        }
    }

    private void BuildingDestroyed(BuildingDestroyedEvent _event)
    {
        if (isActive)
        {
            if (_event.id == building.instanceIDINT)
            {
                isActive = false;
                StopProducingMass(building.currentLevel);
            }
        }
    }

    private void ProduceMass()
    {
        float _newMassProduction = PerksManager.Instance.GetValue("TURBO", "_Mass");

        float _addMass = 0;
        if (_newMassProduction > -1)
        {
            _addMass = _newMassProduction;
        }

        float _massProduction = building.GetFloat("_MassProduction");
        // The bonus is truncated before adding, matching the stored appliedMassBonus; production
        // 10.5 and TURBO 3.7 give 10.5 + 3 = 13.5, added as 13.
        float _totalMass = _massProduction + (int)_addMass;
        appliedMassBonus = (int)_addMass;
        appliedMassProduction = _massProduction;
        if(TwitchManager.twitchMode)
        {
            _totalMass += building.GetFloat("_MassTwitchBoost");
        }
        ResourcesManager.Instance.prop.creditsProduction += (int)_totalMass;
    }

    private void StopProducingMass(int _level)
    {
        // Rebuilds the amount from the stored figures rather than current building values; the
        // Twitch boost is not stored and is read again here. With 10.5 and 3 stored, 13 is
        // removed, and the total never goes below zero.
        float _totalMass = appliedMassProduction + appliedMassBonus;
        if(TwitchManager.twitchMode)
        {
            _totalMass += building.GetFloat("_MassTwitchBoost");
        }

        if (ResourcesManager.Instance.prop.creditsProduction - (int)_totalMass >= 0)
        {
            ResourcesManager.Instance.prop.creditsProduction -= (int)_totalMass;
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
                // Remembers whether production was on, so a building that was already disabled is
                // not switched on when the shockwave wears off. Disable and Enable are called
                // directly with built events, and every handler starts this coroutine, leaving the
                // id check to decide which building reacts.
                bool _wasActive = isActive;
                Disable(new DisableBuildingEvent(_event.colliderID, false));
                yield return new WaitForSeconds(_event.duration);
                if (_wasActive)
                {
                    Enable(new EnableBuildingEvent(_event.colliderID, building.dataID[building.currentLevel]));
                }
            }
        }
    }
}
