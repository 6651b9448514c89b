/*
 * Flow node that, once it receives any event, polls a UISpawnIndicator every frame until its
 * enemyCount equals the configured enemyCount, then continues through output 0. The indicator is
 * found by spawnerIndex on the first wait and cached in the spawner field for later waits.
 */
using System.Collections;
using UnityEngine;
using calnelio.FlowReactor;
namespace calnelio.FlowReactor{
    [NodeData("Flow","Wait for spawner enemy count",true, 1)]
    public class WaitForEnemyCountOnSpawner : Node
    {
        public int spawnerIndex;
        public int enemyCount;
        private UISpawnIndicator spawner;
        public WaitForEnemyCountOnSpawner()
        {
        }

        public override void Init(FlowReactor _flowReactor, int _nodeIndex)
        {
            base.Init(_flowReactor, _nodeIndex);
            windowSize = new Vector2(200, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Wait For spawner enemy count", _editorSkin.GetStyle("Node"));
        }

        void DoWindow (int _id)
        {        
            DefaultGUI(_id,windowRect,flowReactor);
            GUILayout.FlexibleSpace();       
            GUI.DragWindow();
        }
        public override void OnEvent(string _value)
        {
            // Any event value starts a new wait coroutine; the string itself is not inspected.
            StartCoroutine(Wait());
        }

        IEnumerator Wait()
        {
            var _ok = true;
            if (spawner == null)
            {
                // Scans every UISpawnIndicator in the scene; if several share spawnerIndex, the
                // last one in the returned array is kept.
                var _spawners = FindObjectsOfType<UISpawnIndicator>();
                for (int i = 0; i < _spawners.Length; i++)
                {
                    if (_spawners[i].spawnerIndex == spawnerIndex)
                    {
                        spawner = _spawners[i];
                    }
                }
            }
            while (_ok)
            {
                // Only an exact match ends the wait. With enemyCount 3, a count that jumps from 4
                // to 2 never reads 3, so polling goes on.
                if (spawner.enemyCount == enemyCount)
                {
                    _ok = false;
                    flowReactor.DoNextNode<string>(string.Empty, 0, this);
                }
                yield return null;
            }
        }
    }
}
