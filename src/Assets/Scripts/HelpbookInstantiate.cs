/*
 * Opens the help panel on demand. On the first call it builds the panel from a prefab, then shows
 * it at the requested id and sets UIManager's helpbook flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class HelpbookInstantiate : MonoBehaviour {

	[Header ("Scene prefab")]
	public GameObject helpBookPrefab;

	[Header ("Canvas")]
	public Canvas canvas;
	public Helpbook helpbookScript;

	public GameObject helpbook;
	public bool parentToCanvas;

	private bool isCreated = false;
	private bool isOpen = false;

	public void Open(string _id) {
		if(!isCreated) {
			// A coroutine runs its code up to the first yield inside StartCoroutine, so helpbook
			// and helpbookScript are already assigned when the lines below use them.
			StartCoroutine(BuildIE());
		}

		helpbook.SetActive(true);
		helpbookScript.Goto(_id);

		UIManager.Instance.isHelpbookOpen = true;
	}

	private IEnumerator BuildIE() {
		helpbook = Instantiate(helpBookPrefab) as GameObject;
		if (parentToCanvas) {
			helpbook.transform.SetParent (canvas.transform, false);
			helpbook.transform.SetAsLastSibling ();
		}
		helpbookScript = helpbook.GetComponent<Helpbook>();
		// Sorting order 2 draws the panel above canvases with a lower order.
		helpbook.GetComponent<Canvas>().sortingOrder = 2;
		isCreated = true;
		yield return null;
	}
}
