/*
 * Marks a barricade cell that waits on another building: when that building reports completion, it
 * builds a barricade here if credits cover one price, then removes itself. While it is listening,
 * build-mode deactivation also removes it unless waitForBuild is set.
 */
using UnityEngine;

public class BarricadeGhostBuild : MonoBehaviour
{
    public Building building;

    public bool waitForBuild;
    bool isBuilded;

    private void OnEnable()
    {
        EventManager.instance.AddListener<OnBuildComplete>(BuildComplete);
        EventManager.instance.AddListener<BuildModeDeactiveEvent>(BuildModeDeactive);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<OnBuildComplete>(BuildComplete);
        EventManager.instance.RemoveListener<BuildModeDeactiveEvent>(BuildModeDeactive);
    }

    void BuildComplete(OnBuildComplete _event)
    {
        if (building != null && building.instanceIDINT == _event.instanceID)
        {
            float price = DBSystemManager.Instance.ReturnFloatValue(nameof(DBGlobal), "BARRICADE", "_BuildCosts");

            if (ResourcesManager.Instance.prop.credits >= price)
            {
                // Shifted back half a unit on x and z before building.
                Vector3 newPos = new Vector3(transform.position.x - 0.5f, transform.position.y, transform.position.z - 0.5f);
                BuildManager.Instance.BuildInstant("BARRICADEINBETWEEN", newPos);
            }
            Destroy(this.gameObject);
        }
    }

    void BuildModeDeactive(BuildModeDeactiveEvent _event)
    {
        if (waitForBuild == true)
        {
            return;
        }

        Destroy(this.gameObject);
    }
}
