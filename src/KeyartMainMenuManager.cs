/*
 * Each Space press cycles the key-art view helm → main base → lander → helm and activates only the
 * object for the new mode. Until the first press, the objects keep their scene state.
 */
using UnityEngine;

public class KeyartMainMenuManager : MonoBehaviour
{
	private void LateUpdate()
	{
		if (Input.GetKeyUp(KeyCode.Space))
		{
			switch (this.mode)
			{
			case KeyartMainMenuManager.Modes.helm:
				this.mainBase.SetActive(true);
				this.helm.SetActive(false);
				this.lander.SetActive(false);
				this.mode = KeyartMainMenuManager.Modes.mainbase;
				break;
			case KeyartMainMenuManager.Modes.mainbase:
				this.lander.SetActive(true);
				this.helm.SetActive(false);
				this.mainBase.SetActive(false);
				this.mode = KeyartMainMenuManager.Modes.lander;
				break;
			case KeyartMainMenuManager.Modes.lander:
				this.helm.SetActive(true);
				this.mainBase.SetActive(false);
				this.lander.SetActive(false);
				this.mode = KeyartMainMenuManager.Modes.helm;
				break;
			}
		}
	}

	public GameObject helm;

	public GameObject mainBase;

	public GameObject lander;

	/// <summary>
	/// This is the current view, and the next Space press advances from it. Its start value comes
	/// from the inspector.
	/// </summary>
	public KeyartMainMenuManager.Modes mode;

	public enum Modes
	{
		helm,
		mainbase,
		lander
	}
}
