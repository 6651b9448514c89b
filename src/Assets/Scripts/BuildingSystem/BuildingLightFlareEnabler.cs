/*
 * Swaps a lens flare between an active and an inactive flare asset as the owning building is
 * switched on and off. Building enable and disable events are subscribed while the component is
 * enabled, and each handler acts only when the event's id matches the parent building's id.
 */
using UnityEngine;

public class BuildingLightFlareEnabler : MonoBehaviour
{
    public LensFlare flare;
    public Flare activeFlare;
    public Flare deactiveFlare;
    private Building building;

    private void OnEnable()
    {
        EventManager.instance.AddListener<EnableBuildingEvent>(new EventManager.EventDelegate<EnableBuildingEvent>(EnableLight));
        EventManager.instance.AddListener<DisableBuildingEvent>(new EventManager.EventDelegate<DisableBuildingEvent>(DisableLight));
    }

    private void Start()
    {
        // The parent building is looked up here, so any event arriving before Start finds building
        // null and is ignored; the inactive flare is applied only when this lookup runs.
        if (building == null)
        {
            building = GetComponentInParent<Building>();
            flare.flare = deactiveFlare;
        }
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<EnableBuildingEvent>(new EventManager.EventDelegate<EnableBuildingEvent>(EnableLight));
        EventManager.instance.RemoveListener<DisableBuildingEvent>(new EventManager.EventDelegate<DisableBuildingEvent>(DisableLight));
    }

    private void EnableLight(EnableBuildingEvent _event)
    {
        if (building == null)
        {
            return;
        }

        if (_event.id == building.instanceIDINT)
        {
            flare.flare = activeFlare;
        }
    }

    private void DisableLight(DisableBuildingEvent _event)
    {
        if (building == null)
        {
            return;
        }

        if (_event.id == building.instanceIDINT)
        {
            flare.flare = deactiveFlare;
        }
    }
}
