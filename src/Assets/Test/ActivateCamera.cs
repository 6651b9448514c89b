/*
 * Debug button that raises OnGameIsReady through the shared EventManager.
 */
using UnityEngine;

public class ActivateCamera : MonoBehaviour {

	void OnGUI ()
    {
		if (GUILayout.Button("activate"))
        {
            EventManager.instance.Raise(new OnGameIsReady());
        }
	}
}
