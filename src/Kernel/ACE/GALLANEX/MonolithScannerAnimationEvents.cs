/*
 * Public callbacks for the scanner: SetVisibility flips the scan effect and cable on or off and
 * turns on the monolith's scanline switch, and HideScanner deactivates the scanner.
 */
using UnityEngine;

public class MonolithScannerAnimationEvents : MonoBehaviour {

	public GameObject scanFX;
	public GameObject cable;
	public MeshRenderer monolithRenderer;
	
	public void SetVisibility(){

		scanFX.SetActive(!scanFX.activeSelf);
		cable.SetActive(!cable.activeSelf);
		monolithRenderer.material.SetFloat("_ScanlineSwitch",1f);

	}

	public void HideScanner(){
		this.gameObject.SetActive(false);
	}

}
