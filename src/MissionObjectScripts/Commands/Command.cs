/*
 * Defines the abstract base for command components and the parameter bag passed to them.
 * CommandManager calls Execute when commands run at once. When queueing, it calls ExecuteImmediate
 * right away and calls Execute later on an instantiated copy. CommandParams has one constructor
 * per use, and any field a constructor doesn't set keeps its default (null, 0, false,
 * Vector3.zero).
 */
using System.Collections.Generic;
using UnityEngine;

namespace Commands {

    /// <summary>
    /// base class for all commands executed via the command manager
    /// </summary>
    public abstract class Command : MonoBehaviour {

        public abstract void Execute(CommandParams _params);

        public abstract void ExecuteImmediate(CommandParams _params);

        public class CommandParams {
            /// <summary>
            /// When true, CommandManager.AddCommand stops any later command for the same building
            /// from being queued.
            /// </summary>
            public bool lastCommand;
            public Building building;
            public string stringID;
            public int intID;
            public CrewDistributionSystem.Target crewTarget;
            public List<CrewDistributionSystem.Selection> crewSelection;
            public Vector3 buildPosition;

            public CommandParams(Vector3 _buildPosition) {
                buildPosition = _buildPosition;
            }

            public CommandParams(int _indID, CrewDistributionSystem.Target _target, List<CrewDistributionSystem.Selection> _selection) {
                intID = _indID;
                crewTarget = _target;
                crewSelection = _selection;
            }

            public CommandParams(int _indID, CrewDistributionSystem.Target _target, List<CrewDistributionSystem.Selection> _selection, bool _isGroup) {
                intID = _indID;
                crewTarget = _target;
                crewSelection = _selection;
                // Marks the selection as a group by setting stringID to "GROUP".
                stringID = "GROUP";
            }

            /// <summary>
            /// lastCommand is false here, so this command doesn't block later ones for the same
            /// building.
            /// </summary>
            public CommandParams(Building _building) {
                lastCommand = false;
                building = _building;
            }

            public CommandParams(Building _building, bool _lastCommand) {
                building = _building;
                lastCommand = _lastCommand;
            }

            public CommandParams(Building _building, string _stringID, int _intID) {
                building = _building;
                stringID = _stringID;
                intID = _intID;
            }

            public CommandParams(Building _building, string _stringID, int _intID, bool _lastCommand) {
                building = _building;
                stringID = _stringID;
                intID = _intID;
                lastCommand = _lastCommand;
            }

            public CommandParams(CrewDistributionSystem.Target _target) {
                crewTarget = _target;
            }
        }
    }
}
