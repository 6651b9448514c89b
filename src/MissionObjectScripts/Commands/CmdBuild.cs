/*
 * Command that builds at the given position. When queued, ExecuteImmediate only places a ghost;
 * the building count rises and the real build happens when the queue is flushed.
 */
using UnityEngine;
using Commands;

/// <summary>
/// CMD: builds building
/// </summary>
public class CmdBuild : Command {
    Vector3 buildPosition;
    
    public override void Execute(CommandParams _params) {
        buildPosition = _params.buildPosition;
        Build();
    }

    public override void ExecuteImmediate (CommandParams _params) {
        buildPosition = _params.buildPosition;
        BuildManager.Instance.BuildGhost(buildPosition);
    }

    void Build() {
        BuildManager.Instance.totalBuildings++;
        BuildManager.Instance.Build(buildPosition);
    }
}
