/*
 * Tears down a hub when a DestroyManuallyEvent names its level-0 model. It spawns an explosion,
 * removes the hub's UI, raises the disable and destroyed events, lowers the built hub count and
 * destroys this object.
 */
using UnityEngine;
using PathologicalGames;

public class HubHit : MonoBehaviour 
{
	public Building building;
	public GameObject explosion;

    void OnEnable()
    {
        EventManager.instance.AddListener<DestroyManuallyEvent>(DestroyHub);
    }
    void OnDisable()
    {
        EventManager.instance.RemoveListener<DestroyManuallyEvent>(DestroyHub);
    }

    void DestroyHub(DestroyManuallyEvent _event)
    {
        // Matches on the Unity instance id of the level-0 model object, not on instanceIDINT.
        if(building.levels[0].go[0].GetInstanceID() != _event.id)
        {
            return;
        }

        GameObject fxGo = Instantiate(explosion, building.prop.centerObject.transform.position, explosion.transform.rotation);
        Destroy(building.uiInfoIcons);
        building.buildingHUD.SetHUD(false, false, false, false);

        EventManager.instance.Raise(new DisableBuildingEvent(building.instanceIDINT, false));

        BuildManager.Instance.buildedHubCount--;

        PoolManager.Pools["UI"].Despawn(building.buildingHUD.transform);
        Debug.LogWarning("db issue");
        // Hub.HubDestroyed listens for this event and disables every building the hub powered.
        EventManager.instance.Raise(new BuildingDestroyedEvent(building.instanceIDINT, string.Empty));

        Destroy(transform.gameObject);
        BuildManager.Instance.RefreshBuildedBuildingsList();
    }

}
