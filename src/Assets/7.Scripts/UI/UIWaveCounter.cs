/*
 * Shows wave progress as a rich-text "current/max" label driven by EventManager events.
 * OnWaveReadyEvent sets a grey " 0/max" by counting the wave groups itself, and each
 * SetWaveCountEvent then replaces it with the counts that event carries, with the current wave
 * highlighted.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIWaveCounter : MonoBehaviour {
	public Text txtWave;

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable stops the handlers from running while the
	/// label is disabled.
	/// </summary>
	private void OnEnable() {
		EventManager.instance.AddListener<SetWaveCountEvent>(UpdateWaveTxt);
		EventManager.instance.AddListener<OnWaveReadyEvent>(SetFirstTime);
	}

	private void OnDisable() {
		EventManager.instance.RemoveListener<SetWaveCountEvent>(UpdateWaveTxt);
		EventManager.instance.RemoveListener<OnWaveReadyEvent>(SetFirstTime);
	}

	private void SetFirstTime(OnWaveReadyEvent _event) {
		// Only groups that are neither event points nor savepoints count; spawners with 3 and 2
		// groups, one of them a savepoint, give 4 and the text " 0/4".
		int maxWaves = 0;

		for( int i = 0; i < WaveManager.Instance.waves.spawners.Count; i++ ) {
			for( int j = 0; j < WaveManager.Instance.waves.spawners[ i ].groups.Count; j++ ) {
				if( !WaveManager.Instance.waves.spawners[ i ].groups[ j ].isEventPoint && !WaveManager.Instance.waves.spawners[ i ].groups[ j ].isSavepoint ) {
					maxWaves++;
				}
			}
		}

		txtWave.text = "<color=#3c4646>" + " 0" + "</color>" +
			"<color=#3c4646>" + "/" + maxWaves + "</color>";
	}

	private void UpdateWaveTxt(SetWaveCountEvent _event) {
		txtWave.text = "<color=#a0ffeb>" + _event.currentWave + "</color>" +
			"<color=#3c4646>" + "/" + _event.maxWaves + "</color>";
	}
}
