/*
 * Hides the canvas group by setting its alpha to 0 when the game pauses and shows it at alpha 1 on
 * resume, but only while isActive is true.
 */
using UnityEngine;

public class CameraTutorialManager : MonoBehaviour {

    public CanvasGroup group;
    public bool isActive = true;

    void OnEnable () {
        EventManager.instance.AddListener<OnGamePause>(Pause);
        EventManager.instance.AddListener<OnGameResume>(Resume);
    }

    void OnDisable () {
        EventManager.instance.RemoveListener<OnGamePause>(Pause);
        EventManager.instance.RemoveListener<OnGameResume>(Resume);
    }

    void Pause(OnGamePause _event) {
        if (isActive) {
            group.alpha = 0f;
        }
    }

    void Resume(OnGameResume _event) {
        if (isActive) {
            group.alpha = 1;
        }
    }

}
