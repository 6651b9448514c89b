/*
 * On pointer release it saves options, clears the slider script's isOpen flag, and hides both the
 * slider and its raycast blocker.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class UIBtnMainMenuOptionsCloseSlider : MonoBehaviour,IPointerUpHandler{

	public UIBtnMainMenuOptionsSlider sliderScript;
	public GameObject raycastBlocker;
	public GameObject slider;

	public void OnPointerUp(PointerEventData eventData)
	{
		OptionsManager.Instance.SaveOptions ();
		sliderScript.isOpen = false;
		raycastBlocker.SetActive(false);
		slider.SetActive (false);
	}
}
