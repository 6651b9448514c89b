/*
 * Repairs the building passed in the command parameters. Only Execute acts; ExecuteImmediate
 * performs no action.
 */
using Commands;



public class CmdRepair : Command {

    private Building building;

    #region PUBLIC METHODS

    public override void Execute(CommandParams _params)
    {
        building = _params.building;
        this.Repair();
    }

    public override void ExecuteImmediate(CommandParams _params)
    {

    }

    #endregion


    #region PRIVATE METHODS

    private void Repair()
    {
        building.Repair();
    }

    #endregion

}
