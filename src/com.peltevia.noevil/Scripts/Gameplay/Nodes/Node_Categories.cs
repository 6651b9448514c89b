/*
 * Attribute placed on node classes to declare their category, description, event listening, output
 * slot count and group or portal flags. Every constructor assigns all six fields. The defaults are
 * "uncategorized", an empty description, false, one slot, false and false.
 */
using System;

namespace calnelio.FlowReactor
{
    [AttributeUsage(AttributeTargets.Class)]
    public class NodeDataAttribute : Attribute
    {
        public string category;
        public string description;
        public bool listenToEvent;
        public int outputSlotCount;
        public bool isGroup;
        public bool isPortal;

        public NodeDataAttribute()
        {
            category = "uncategorized";
            description = string.Empty;
            listenToEvent = false;
            outputSlotCount = 1;
            isGroup = false;
            isPortal = false;
        }

        public NodeDataAttribute(string _category)
        {
            category = _category;
            description = string.Empty;
            listenToEvent = false;
            outputSlotCount = 1;
            isGroup = false;
            isPortal = false;
        }

        /// <summary>
        /// An int fourth argument picks this overload, so NodeData("Tutorial", "CameraNavigation",
        /// false, 2) declares two output slots.
        /// </summary>
        public NodeDataAttribute(string _category, string _description, bool _listenToEvent, int _outputSlotCount)
        {
            category = _category;
            description = _description;
            listenToEvent = _listenToEvent;
            outputSlotCount = _outputSlotCount;
            isGroup = false;
            isPortal = false;
        }

        /// <summary>
        /// Chains to the four-argument constructor with a single output slot.
        /// </summary>
        public NodeDataAttribute(string _category, string _description, bool _listenToEvent) : this(_category, _description, _listenToEvent, 1)
        {
        }

        /// <summary>
        /// A bool fourth argument picks this overload instead; it always leaves listenToEvent false
        /// and the slot count at 1.
        /// </summary>
        public NodeDataAttribute(string _category, string _description, bool _isGroup, bool _isPortal)
        {
            category = _category;
            description = _description;
            listenToEvent = false;
            outputSlotCount = 1;
            isGroup = _isGroup;
            isPortal = _isPortal;
        }
    }
}
