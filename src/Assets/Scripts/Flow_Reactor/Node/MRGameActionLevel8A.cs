/*
 * Sends one specialist crew member from the lander to target. This happens either when the node is
 * entered with waitForEvent false or when any event reaches OnEvent. The crew member is spawned
 * from the "CrewMembers" pool at the lander's position and handed to CrewDistributionSystem. The
 * flow then advances to output 0 right away, without waiting for the crew member to arrive.
 */
using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("Action", "in game action for level 8, send crew to bunker to place explosives", true, 1)]
    public class MRGameActionLevel8A : Node
    {
        public string eventID;
        public Transform target;
        public GameObject bomb;
        /// <summary>
        /// When true, entering the node does nothing and the crew member is sent only when an event
        /// arrives.
        /// </summary>
        public bool waitForEvent = true;

        public override void Init(FlowReactor _flowReactor, int _nodeIndex)
        {
            base.Init(_flowReactor, _nodeIndex);

            windowSize = new Vector2(200, 70);
        }

        public override void OnEvent(string _value)
        {

            // The event value is not checked; any event triggers the action.
            DoAction();
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Game Action Level 8 Send Crew", _editorSkin.GetStyle("Node"));
        }

        private void DoWindow(int _id)
        {
            GUILayout.FlexibleSpace();

            DefaultGUI(_id, windowRect, flowReactor);

            GUI.DragWindow();
        }

        public override void DoNode<T>(T param)
        {
            if (!waitForEvent)
                DoAction();
        }

        private void DoAction()
        {
            // Looks up the "crewMemberSpecialist" prefab in the pool and spawns an instance of it.
            var p = PathologicalGames.PoolManager.Pools["CrewMembers"].prefabs["crewMemberSpecialist"];
            var go = PathologicalGames.PoolManager.Pools["CrewMembers"].Spawn(p);

            Debug.Log("send crew to BUNKER " + flowReactor.gameObject.name);

            var pos = BuildManager.Instance.landerBuildingInfo.go.transform.position;

            go.transform.position = pos;


            CrewDistributionSystem.Selection selection =
                new CrewDistributionSystem.Selection(go, true, false, false, false, BuildManager.Instance.landerBuildingInfo.building);
            // The target's position and object both come from target.
            CrewDistributionSystem.Target _target = new CrewDistributionSystem.Target(true, target.position, target.gameObject);

            CrewDistributionSystem.Instance.SendCrewAutomatic(selection, _target);

            flowReactor.DoNextNode(0, 0, this);
        }
    }
}
