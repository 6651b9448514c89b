/*
 * Keeps agent flock records grouped by package ID, each package mapping a transform's instance ID
 * to its transform, speed and target. Register, retarget and unregister all work inside a package
 * that must already exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class AgentCrowdManager : MonoBehaviour
{
    public Dictionary<int, Dictionary<int, AgentFlockData>> agentPackages = new Dictionary<int, Dictionary<int, AgentFlockData>>();

    public void RegisterAgent(int _packageID, Transform _agent, float _speed, Vector3 _currentTarget)
    {
        AgentFlockData _agentData = new AgentFlockData(_agent, _speed, _currentTarget);

        // The indexer throws if the package has not been created first. Registering the same
        // transform twice in one package makes Add throw.
        agentPackages[_packageID].Add(_agent.GetInstanceID(), _agentData);

    }

    public void UpdateTarget(int _packageID, int _agentID, Vector3 _newTarget)
    {

        agentPackages[_packageID][_agentID].target = _newTarget;

    }

    public void UnregisterAgent(int _packageID, int _agentID)
    {
        agentPackages[_packageID].Remove(_agentID);

    }

    public class AgentFlockData
    {
        public Transform agent;
        public float speed;
        public Vector3 target;

        public AgentFlockData(Transform _agent, float _speed, Vector3 _currentTarget)
        {
            agent = _agent;
            speed = _speed;
            target = _currentTarget;
        }
    }
}
