/*
 * Leaves build-selection mode: it clears the BuildManager flags, destroys the placement cursor,
 * and restores the UI, HUD and setcards. Execute and ExecuteImmediate both run the full abort, so
 * when commands are queued it happens at once and again when the queue is flushed.
 */
using UnityEngine;

/// <summary>
/// CMD: aborts selectbuild mode
/// </summary>
public class CmdAbortSelectBuilding : Commands.Command {
    Building building;
    
    public override void Execute(Commands.Command.CommandParams _params) {
        building = _params.building;
        Abort();
    }

    public override void ExecuteImmediate (Commands.Command.CommandParams _params) {
        building = _params.building;
        Abort();
    }
    
    void Abort() {
        BuildManager.Instance.isDragging        = false;
        BuildManager.Instance.isSpecialWeapon   = false; 

        // unselect building
        BuildManager.Instance.buildMode = false;
        // The building's current level gets its first material back only when a building was
        // passed and a dismantle ID is set.
        if (building != null && BuildManager.Instance.dismantleID != -1) {
            if (building.levels[building.currentLevel].meshRenderer != null) {
                building.levels[building.currentLevel].meshRenderer.sharedMaterial = building.levels[building.currentLevel].matGo[0];
            }
        }

        Destroy(BuildManager.Instance.cursor);

        UIManager.Instance.mainCameraRaycaster.enabled = true;
        UIManager.Instance.uiFollowProjector.Deactivate();
        UIManager.Instance.HideHubRadius();

        BuildManager.Instance.landerBuildingInfo.building.buildingHUD.SetHUD(false, false, false, false);
        // Raised with all four amounts at zero.
        EventManager.instance.Raise(new SubtractResourcesEvent(0, 0, 0, 0));
        EventManager.instance.Raise(new BuildModeDeactiveEvent());
        DataSetcardsManager.Instance.HideSetcardEnemy();
        DataSetcardsManager.Instance.HideSetcardCrew();
    }
}
