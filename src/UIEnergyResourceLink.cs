/*
 * Once the lander has landed, rewrites a text with remaining energy over start energy, at most
 * every 0.2 seconds. The remaining energy is start energy minus built hubs.
 */
using UnityEngine;
using PathologicalGames;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class UIEnergyResourceLink : MonoBehaviour {
    public Text txtTotal;
    public bool gameStarted;

    private float nextUpdate = 0;
    private float updateInterval = 0.2f;

    private void OnEnable() {
        EventManager.instance.AddListener<LanderLandedEvent>(GameStart);
    }

    private void OnDisable() {
        EventManager.instance.RemoveListener<LanderLandedEvent>(GameStart);
    }

    private void GameStart(LanderLandedEvent _event) {
        gameStarted = true;
    }

    private void LateUpdate() {
        if (!gameStarted) return;

        // Throttle: nextUpdate moves 0.2 s past the current time, so the level and build managers
        // are read about five times a second.
        if (Time.time > nextUpdate) {
            nextUpdate = Time.time + updateInterval;
            int customReminder = LevelManager.Instance.levelProperties.startEnergy - BuildManager.Instance.buildedHubCount;

            // Zero or a negative remainder is drawn all grey; start 4 with 5 hubs shows "-1/4".
            if(customReminder > 0) {
                txtTotal.text = "<color=#a0ffeb>" + customReminder + "</color><color=#3c4646>/" + LevelManager.Instance.levelProperties.startEnergy + "</color>";
            } else {
                txtTotal.text = "<color=#3c4646>" + customReminder + "</color><color=#3c4646>/" + LevelManager.Instance.levelProperties.startEnergy + "</color>";
            }
        }
    }
}
