/*
 * Lets Escape open the options menu only between the lander landing and game over, and not while
 * the helpbook is open.
 */
using UnityEngine;

public class UIIngameButtonOptions : MonoBehaviour {
    private bool isReady;

    private void OnEnable() {
        EventManager.instance.AddListener<LanderLandedEvent>(EnableOptionsCheck);
        EventManager.instance.AddListener<GameOverEvent>(Disable);
    }

    private void OnDisable() {
        EventManager.instance.RemoveListener<LanderLandedEvent>(EnableOptionsCheck);
        EventManager.instance.RemoveListener<GameOverEvent>(Disable);
    }

    private void EnableOptionsCheck(LanderLandedEvent _event) {
        isReady = true;
    }

    private void Disable(GameOverEvent _event) {
        isReady = false;
    }

    private void Update() {
        // GetKeyUp is true only on the frame the key is released, so holding Escape opens the menu
        // once.
        if (isReady && Input.GetKeyUp(KeyCode.Escape) && !UIManager.Instance.isHelpbookOpen) {
            UIManager.Instance.OptionsMenu();
        }
    }
}
