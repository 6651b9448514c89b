/*
 * Opens and closes a panel by tweening its height to 320 or to 0 over 0.2 seconds, with the width
 * held at 400. isOpen records which way the next call will go.
 */
using UnityEngine;
using DG.Tweening;

public class UpdateWindow : MonoBehaviour {
    public RectTransform updateWindow;

    bool isOpen = false;

    // Use this for initialization
    void Start() {

    }

    public void OpenClose() {
        if (!isOpen) {
            updateWindow.DOSizeDelta(new Vector2(400, 320), 0.2f);
        } else {
            updateWindow.DOSizeDelta(new Vector2(400, 0), 0.2f);
        }

        isOpen = !isOpen;

    }
}
