/*
 * Logs a message on Execute to check that commands run; ExecuteImmediate performs no action.
 */
using Commands;
using UnityEngine;


public class CmdTest : Command
{
    public override void Execute(CommandParams _params)
    {
        Debug.Log("Execute TEST");
    }

    public override void ExecuteImmediate(CommandParams _params)
    {
    }
}
