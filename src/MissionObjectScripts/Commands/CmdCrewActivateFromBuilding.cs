/*
 * Command that starts crew distribution from the given building through CrewDistributionSystem,
 * the same way whether it runs directly or is queued.
 */
using UnityEngine;
using Commands;

/// <summary>
/// CMD: Start a send crew
/// </summary>
public class CmdCrewActivateFromBuilding : Command {
    Building building;
    
    public override void Execute(CommandParams _params) {
        building = _params.building;
        SendCrew();
    }

    public override void ExecuteImmediate (CommandParams _params) {
        building = _params.building;
        SendCrew();
    }

    void SendCrew() {
        CrewDistributionSystem.Instance.ActivateFromBuilding(building);
    }
}
