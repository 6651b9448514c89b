/*
 * Close hides this screen by deactivating its own GameObject.
 */
using UnityEngine;

public class UIAlphaScreen : MonoBehaviour {
	public void Close() {
		gameObject.SetActive( false );
	}
}
