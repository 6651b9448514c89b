/*
 * Sends crew to a target through the CrewDistributionSystem singleton. It sends a single crew
 * selection, or a whole group when the string ID is exactly "GROUP". When the target building is
 * building, upgrading or repairing, sending waits in a coroutine until the building is idle.
 */
using Commands;
using System.Collections;
using System.Collections.Generic;



public class CmdSendCrew : Command {

    private CrewDistributionSystem.Target crewTarget;
    private List<CrewDistributionSystem.Selection> crewSelection;

    /// <summary>
    /// Passed to SendCrew as the selection to send; ignored when isGroup is set.
    /// </summary>
    private int selection = -1;

    private bool isGroup;


    public CmdSendCrew()
    { }


    #region PUBLIC METHODS

    public override void Execute(CommandParams _params)
    {
        selection = _params.intID;
        crewTarget = _params.crewTarget;
        crewSelection = _params.crewSelection;

        if (_params.stringID == "GROUP") {
            isGroup = true;
        }
        else {
            isGroup = false;
        }

        Send();
    }

    public override void ExecuteImmediate(CommandParams _params) {

    }

    #endregion


    #region PRIVATE METHODS

    private void Send()
    {
        // A target with no building is sent at once.
        if (crewTarget.targetBuilding != null) {
            if (crewTarget.targetBuilding.isBuilding || crewTarget.targetBuilding.isUpgrading || crewTarget.targetBuilding.isRepairing) {
                StartCoroutine(WaitTillReady());
            }
            else {
                // The singleton's selection and target are shared state, so they are set just
                // before SendCrew or SendGroup, which read them.
                CrewDistributionSystem.Instance.selection = crewSelection;
                CrewDistributionSystem.Instance.target = crewTarget;

                if (!isGroup) {
                    CrewDistributionSystem.Instance.SendCrew(selection, false);
                }
                else {
                    CrewDistributionSystem.Instance.SendGroup();
                }
            }
        }
        else {
            CrewDistributionSystem.Instance.selection = crewSelection;
            CrewDistributionSystem.Instance.target = crewTarget;

            if (!isGroup) { 
                CrewDistributionSystem.Instance.SendCrew(selection, false);
            }
            else {
                CrewDistributionSystem.Instance.SendGroup();
            }
        }
    }

    /// <summary>
    /// Polls once per frame. After the building turns idle it still yields one more frame, then
    /// calls Send again, which checks again and may start a new wait if the building turned busy.
    /// </summary>
    private IEnumerator WaitTillReady()
    {
        bool _isReady = false;

        while (!_isReady) {

            if (!crewTarget.targetBuilding.isBuilding && !crewTarget.targetBuilding.isUpgrading && !crewTarget.targetBuilding.isRepairing) {
                _isReady = true;
            }

            yield return null;
        }

        this.Send();
    }

    #endregion

}
