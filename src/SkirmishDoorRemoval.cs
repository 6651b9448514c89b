/*
 * In skirmish mode, swaps the closed door for the destroyed one at start; otherwise leaves both as
 * set in the scene.
 */
using UnityEngine;

public class SkirmishDoorRemoval : MonoBehaviour {

    public GameObject doorClosed;
    public GameObject doorDestroyed;

    void Start()
    {
        if(LevelName.Instance.skirmishMode) {
            doorClosed.SetActive(false);
            doorDestroyed.SetActive(true);
        }
    }
}
