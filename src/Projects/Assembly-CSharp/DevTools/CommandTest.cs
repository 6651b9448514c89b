/*
 * Shows two IMGUI buttons for testing commands. Add runs cmdTest through the CommandManager
 * singleton, and Execute All runs every queued command on the assigned manager.
 */
using Commands;
using UnityEngine;



public class CommandTest : MonoBehaviour
{
    public CommandManager cmdManager;


    public void OnGUI()
    {
        if (GUILayout.Button("Add"))
        {
            // The test parameters pass a null building, "0" as the string ID, 0 as the int ID and
            // false; CmdTest ignores all of them.
            Command.CommandParams parameter = new Command.CommandParams(null, "0", 0, false);
            CommandManager.Instance.Execute(CommandManager.Instance.cmdTest, parameter);
        }

        if (GUILayout.Button("Execute All"))
        {
            cmdManager.ExecuteAllCommands();
        }
    }
}
