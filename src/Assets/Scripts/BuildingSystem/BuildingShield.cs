/*
 * Shows a particle shield on an extractor building and tells its BuildingHit when the shield goes
 * up or down. The BARRIER perk drives it: a perk value above -1 counts as owned, and it is checked
 * at Start and again on every perk update. ActivateShield starts a timer that calls
 * DeactivateShield, but DeactivateShield returns early while an extractor still owns the perk, so
 * the shield only really drops once the perk is gone.
 */
using PathologicalGames;
using System.Collections;
using UnityEngine;

public class BuildingShield : MonoBehaviour
{
    public BuildingHit buildingHit;
    public ParticleSystem psShield;

    public void OnEnable()
    {
        EventManager.instance.AddListener<OnPerkUpdate>(new EventManager.EventDelegate<OnPerkUpdate>(PerkUpdate));
    }

    public void OnDisable()
    {
        EventManager.instance.RemoveListener<OnPerkUpdate>(new EventManager.EventDelegate<OnPerkUpdate>(PerkUpdate));
    }

    private void PerkUpdate(OnPerkUpdate _event)
    {
        if (buildingHit.building.isExtractor)
        {
            float _countdown = PerksManager.Instance.GetValue("BARRIER", string.Empty);

            // The perk value serves only as a presence test; the shield timer is always given one
            // second.
            if (_countdown > -1)
            {
                ActivateShield(1);
            }
            else
            {
                DeactivateShield();
            }
        }
    }

    public void Start()
    {
        if (buildingHit.building.isExtractor)
        {
            float _countdown = PerksManager.Instance.GetValue("BARRIER", string.Empty);

            if (_countdown > -1)
            {
                ActivateShield(1);
            }
        }
    }

    public void ActivateShield(float _countdown)
    {
        buildingHit.ShieldActive();

        ParticleSystem.EmissionModule _emission = psShield.emission;
        _emission.enabled = true;
        psShield.Play();

        StartCoroutine(ShieldTimer(_countdown));
    }

    private IEnumerator ShieldTimer(float _countdown)
    {
        float _startTime = Time.time;
        while (Time.time < _startTime + _countdown)
        {
            yield return null;
        }

        DeactivateShield();
    }

    public void DeactivateShield()
    {
        // Keeps the shield on for an extractor whose perk is still present, so the one-second
        // timer from ActivateShield ends without effect.
        if (buildingHit.building.isExtractor)
        {
            float _countdown = PerksManager.Instance.GetValue("BARRIER", string.Empty);

            if (_countdown > -1)
            {
                return;
            }
        }

        buildingHit.ShieldDeactive();

        ParticleSystem.EmissionModule _emission = psShield.emission;
        _emission.enabled = false;
        psShield.Stop();
    }
}
