/*
 * Unless the button is frozen, a press shows the mass text, calls WaveManager.SpawnEarly with
 * spInformation's spawner index, and hides the button.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UISpawnIndicatorButton : MonoBehaviour, IPointerDownHandler {

	public UIButton button;
	public UISpawnerInformation spInformation;
	public UIIndicator indicator;

	public void OnPointerDown(PointerEventData eventData) {
		if (button.buttonState == UIButton.ButtonStates.Freezed) {
			return;
		}
		ShowMassTxt();
		WaveManager.Instance.SpawnEarly(spInformation.spawnerIndex);
		indicator.HideIndicatorButton();
	}

	private void ShowMassTxt() {
		indicator.ShowMassText();
	}

}
