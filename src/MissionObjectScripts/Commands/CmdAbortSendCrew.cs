/*
 * Command that switches the crew distribution system off. Both execution paths do the same and
 * ignore their parameters.
 */
using UnityEngine;
using Commands;

/// <summary>
/// CMD: Abort Send Crew
/// </summary>
public class CmdAbortSendCrew : Command {
    
    public override void Execute(CommandParams _params) {
        Deactivate();
    }

    public override void ExecuteImmediate (CommandParams _params) {
        Deactivate();
    }

    void Deactivate() {
        CrewDistributionSystem.Instance.Deactivate();
    }
}
