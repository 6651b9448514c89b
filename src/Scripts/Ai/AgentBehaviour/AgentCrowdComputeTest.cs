/*
 * Debug buttons spawn copies of the agent prefab near the origin, keep them in a list, and
 * register each with the crowd manager toward the target.
 */
using System.Collections.Generic;
using UnityEngine;

    public class AgentCrowdComputeTest : MonoBehaviour {

    public AgentCrowdManager manager;
    public GameObject agent;
    public Transform target;
    public List<GameObject> spawnedAgents = new List<GameObject>();
    
    public void OnGUI() {

      if (GUILayout.Button("Spawn")) {
         Spawn();
      }

      if (GUILayout.Button("Update target")) {

          for(int i = 0; i < spawnedAgents.Count; i++){
          }
      }
   }

    private void Spawn(){

    // The unit sphere scaled by 10 puts each copy anywhere within 10 units of the origin, height
    // included.
    GameObject agnt = GameObject.Instantiate(agent,  Vector3.zero + Random.insideUnitSphere * 10f, Quaternion.identity) as GameObject ;
    spawnedAgents.Add(agnt);
    // The target's position is read once here, so later target moves do not reach this agent.
    manager.RegisterAgent(1, agnt.transform, 5f, target.position);
    }
}
