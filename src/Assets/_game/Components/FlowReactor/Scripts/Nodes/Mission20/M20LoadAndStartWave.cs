/*
 * Flow node that loads a wave file and starts it. It raises a global despawn event, hands the wave
 * settings to the WaveManager and runs its setup, and can replace the pooled spawners with those
 * under a given group. It then waits one second, raises the manual game start event and continues
 * through output 0 with the wave file name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace calnelio.FlowReactor
{
	[NodeData("Mission20", "LoadAndStartWave", false, 1)]
	public class M20LoadAndStartWave: Node {

		public string waveFileName = string.Empty;
		public bool lockGameOver;
		/// <summary>
		/// Optional. When set, the SpawnerComponents among its children replace the spawners the
		/// WaveManager set up.
		/// </summary>
		public GameObject spawnerGroup;

		public override void Init (FlowReactor _flowReactor, int _nodeIndex)
		{
			base.Init(_flowReactor, _nodeIndex);
			windowSize = new Vector2(200, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "LoadAndStartWave", _editorSkin.GetStyle("Node"), new GUILayoutOption[0]);
		}

		void DoWindow(int _id)
		{
			GUILayout.FlexibleSpace();
			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}

		public override void DoNode<T>(T param)
        {
			base.DoNode(param);
			StartCoroutine(StartNode());
		}

		IEnumerator StartNode () {
			EventManager.instance.Raise(new DespawnGlobalEvent());

			// load wave
			WaveManager.Instance.lockGameOver = lockGameOver;
			WaveManager.Instance.waveFileName = waveFileName;
			WaveManager.Instance.Setup(new OnGameInitSetupReady());

			if (spawnerGroup != null) {
				int i;
				for (i = 0; i < WaveManager.Instance.spawnerPool.spawners.Count; i++) {
					// Each existing spawner's indicator is destroyed at once, while the spawner
					// object itself is removed through Destroy at the end of the frame.
					Object.DestroyImmediate(WaveManager.Instance.spawnerPool.spawners[i].spawnIndicator.indicator);
					Object.Destroy(WaveManager.Instance.spawnerPool.spawners[i].spawner);
				}

				SpawnerComponent[] _spawnerComponents = spawnerGroup.GetComponentsInChildren<SpawnerComponent>();
				WaveManager.Instance.spawnerPool.SetupPathsManually(spawnerGroup, _spawnerComponents);
			}

			// Scaled-time wait of one second between setting up the wave and raising the start
			// event.
			yield return new WaitForSeconds(1f);
			EventManager.instance.Raise(new StartGameManuallyEvent());
			
			flowReactor.DoNextNode(waveFileName, 0, this);
		}
	}
}
