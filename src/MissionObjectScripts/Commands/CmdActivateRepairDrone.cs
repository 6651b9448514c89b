/*
 * Command that charges the repair drone's credit cost, marks the building's drone as active and
 * starts its RepairDrone, with an install icon and a sound.
 */
using UnityEngine;
using Commands;

/// <summary>
/// CMD: activates the repair drone of a building
/// </summary>
public class CmdActivateRepairDrone : Command {
    Building building;
    
    public override void Execute(CommandParams _params) {
        building = _params.building;
        ActivateRepairDrone();
    }

    /// <summary>
    /// Nothing happens while commands are queued; the cost and the activation wait until the queue
    /// is flushed.
    /// </summary>
    public override void ExecuteImmediate (CommandParams _params) {
        // do nothing
    }

    void ActivateRepairDrone() {
        UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.install, 1f);
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("BuildComplete", building.transform);

        // remove requested resources
        int credits = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "REPAIRDRONE", "_BuildCosts");
        ResourcesManager.Instance.RemoveCredits(credits);
        building.isRepairDoneActive = true;
        building.GetComponent<RepairDrone>().ActivateDrone();
    }
}
