/*
 * Spawns parasite worms when the owning agent dies. Dead reads a count from the unit database and
 * pulls that many worms from the Enemies pool near the agent, each copying the first path of the
 * agent's spawner. Each worm starts at its nearest waypoint, or at a point beside the landing
 * point when that is closer. The worm takes over the spawner index and a health bar, and each one
 * is added to the wave manager's count.
 */
using UnityEngine;
using PathologicalGames;
using DarkTonic.MasterAudio;
using AgentBehaviour;

public class AgentSpawnParasite : MonoBehaviour {

    public Agent agent;

    public GameObject parasite;

    public void Dead() {

        float wormSpawnCount = DBSystemManager.Instance.ReturnFloatValue("DBUnits", "PARASITE", "_WormSpawnCount");

        // The count is a float, so a fraction rounds up: 2.5 runs i = 0, 1, 2.
        for(int i = 0; i < wormSpawnCount; i++) {
            // The offsets only go toward +x and +z, up to 2 units.
            Vector3 spawnLoc = new Vector3(transform.position.x + Random.Range(0f, 2f), transform.position.y+0.2f, transform.position.z + Random.Range(0f, 2f));
            Transform tmp = PoolManager.Pools["Enemies"].Spawn(parasite, spawnLoc, Quaternion.identity);

            var path = tmp.GetComponent<AgentPath>();
            path.waypoints = new System.Collections.Generic.List<Vector3>();
            float _tmpDist = 10000;
            int _cloWayPoint = 0;
            // The loop copies every waypoint while tracking the nearest one; if all lie farther
            // than 10000, the start stays at index 0.
            for (int j = 0; j < WaveManager.Instance.spawnerPool.spawners[agent.spawnerMember].paths[0].waypoints.Count; j++) {
                var distTmp = Vector3.Distance(tmp.transform.position, WaveManager.Instance.spawnerPool.spawners[agent.spawnerMember].paths[0].waypoints[j].transform.position);
                if (distTmp < _tmpDist) {
                    _tmpDist = distTmp;
                    _cloWayPoint = j;
                }
                path.waypoints.Add(WaveManager.Instance.spawnerPool.spawners[agent.spawnerMember].paths[0].waypoints[j].transform.position);
            }
            // The end point sits 2.5 units from the landing point toward the worm; a worm exactly
            // on the landing point gives a zero direction, so the end point is the landing point
            // itself.
            Vector3 posV = tmp.transform.position - LevelManager.Instance.landingPoint.position;
            Vector3 dirV = posV.normalized;
            Vector3 endPos = LevelManager.Instance.landingPoint.position + (2.5f * dirV);
            float endAdd = Vector3.Distance(tmp.transform.position, endPos);
            float waveEnd = Vector3.Distance(path.waypoints[path.waypoints.Count - 1], endPos);
            // The end point is appended only when the worm is nearer to it than the last waypoint
            // is.
            if (endAdd < waveEnd) {
                path.waypoints.Add(endPos);
                path.landerPointReached = true;
                _cloWayPoint = path.waypoints.Count - 1;
            }

            Agent _tmpAgent = tmp.GetComponent<Agent>();
            AgentCrowd _tmpAgentCrowd = _tmpAgent.agentCrowd;
            _tmpAgentCrowd.targetInfo = new AgentCrowd.TargetInformation(LevelManager.Instance.landingPoint.position);
            path.currentWaypoint = _cloWayPoint;
            _tmpAgent.spawnerMember = agent.spawnerMember;
            _tmpAgent.GetHealthbar(true, false, true);

            //add parasite to count
            WaveManager.Instance.AddWormToSecondCount();

        }

    }

}
