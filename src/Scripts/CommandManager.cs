/*
 * Sends each command either straight to Execute or, with queueCommands on, to ExecuteImmediate
 * plus a queue. ExecuteAllCommands replays that queue in order and then empties it. Each queued
 * entry runs on its own instantiated copy of the command's GameObject, together with the
 * parameters it was given.
 */
using System.Collections.Generic;
using UnityEngine;
using Commands;

/// <summary>
/// execute commands with parameters via commandTool
/// </summary>
public class CommandManager : MonoBehaviour {

    private static CommandManager        instance;
    /// <summary>
    /// Finds the manager in the scene on first use and caches it; if there is none, it logs a
    /// warning and returns null.
    /// </summary>
    public static CommandManager Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<CommandManager>();
                if (instance == null) {
                    Debug.LogWarning("NO COMMAND MANAGER");
                }
            }

            return instance; 
        }
    }

    public bool queueCommands;
    public Command cmdSelectBuilding;
    public Command cmdBuild;
    public Command cmdAbortSelectBuilding;

    public Command cmdSell;
    public Command cmdUpgrade;
    public Command cmdRepair;

    public Command cmdCrewActivateFromBuilding;
    public Command cmdCrewActivateGlobal;
    public Command cmdCrewActivateFromCrew;
    public Command cmdSendCrew;
    public Command cmdAbortSendCrew;

    public Command cmdInstallSpecialUpgrades;

    public Command cmdActivateRepairDrone;
    
    public Command cmdTest;

    /// <summary>
    /// Queued commands in the order they were added; ExecuteAllCommands resets it to a new list.
    /// </summary>
    public List<CommandInformation> commands = new List<CommandInformation>();

    [System.Serializable]
    public class CommandInformation {
        public Command cmd;
        public Command.CommandParams parameters;

        public GameObject cmdObject;

        public CommandInformation(Command _cmd, Command.CommandParams _params) {
            cmd = _cmd;
            parameters = _params;
        }

        public CommandInformation(Command _cmd, Command.CommandParams _params, GameObject _cmdObject) {
            cmd = _cmd;
            parameters = _params;
            cmdObject = _cmdObject;
        }
    }

    /// <summary>
    /// Execute the command instantly, or execute it immediately and queue it when commands are queued
    /// </summary>
    /// <param name="_command">The command script</param>
    /// <param name="_params">The command parameters</param>
    public void Execute(Command _command, Command.CommandParams _params = null) {
        if (!queueCommands) {
            _command.Execute(_params);
        }
        else {
            _command.ExecuteImmediate(_params);
            AddCommand(_command, _params);
        }
    }

    private void AddCommand(Command _command, Command.CommandParams _params) {
        bool isGood = false;
        // The scan drops null entries and looks for a queued entry on the same building, matched
        // by instanceIDINT, that was flagged lastCommand. If one exists, the new command is not
        // queued, although its ExecuteImmediate has already run. Example: a queued entry for
        // building 7 with lastCommand true blocks every later command for building 7.
        for (int cmdIndex = 0; cmdIndex < commands.Count; cmdIndex++) {
            if (commands[cmdIndex] == null) {
                commands.RemoveAt(cmdIndex);
            }
            else if (commands[cmdIndex].parameters != null 
                && _params != null
                && commands[cmdIndex].parameters.building != null 
                && _params.building != null 
                && commands[cmdIndex].parameters.building.instanceIDINT == _params.building.instanceIDINT 
                && commands[cmdIndex].parameters.lastCommand) {
                    isGood = true;
            }
        }

        if (!isGood) {
            // A copy of the command's GameObject is queued, so each entry keeps its own component
            // instance.
            GameObject prefab = Instantiate(_command.gameObject);
            Command cmdToAdd = prefab.GetComponent<Command>();
            commands.Add(new CommandInformation(cmdToAdd, _params, prefab));
        }
    }
    
    /// <summary>
    /// execute all added commands and clear the queue
    /// </summary>
    public void ExecuteAllCommands() {
        for (int cmdIndex = 0; cmdIndex < commands.Count; cmdIndex++) {
            // Each entry runs Execute with the parameters stored when it was queued.
            commands[cmdIndex].cmd.Execute(commands[cmdIndex].parameters);
        }
        commands = new List<CommandInformation>();
    }
}
