/*
 * Sets isReady when a LanderLandedEvent arrives while the component is enabled; it subscribes in
 * OnEnable and unsubscribes in OnDisable. It implements the click, enter and exit pointer
 * interfaces.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIStartWaveImmediately : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {

	public Image ring;
	/// <summary>
	/// Nothing here resets it, so it stays true after the first landing.
	/// </summary>
	bool isReady;

	private void OnEnable() {
		EventManager.instance.AddListener<LanderLandedEvent>(Ready);
	}


	private void OnDisable() {
		EventManager.instance.RemoveListener<LanderLandedEvent>(Ready);
	}

	private void Ready(LanderLandedEvent _event) {
		isReady = true;
	}

	public  void OnPointerClick(PointerEventData eventData) {
		
	}

	public void OnPointerEnter(PointerEventData eventData) {
		
	}

	public void OnPointerExit(PointerEventData eventData) {
		
	}
}
