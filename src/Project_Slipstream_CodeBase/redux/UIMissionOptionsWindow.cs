/*
 * Holds references for an options panel, but only Back and ShowExit act here. Both save the
 * current profile through ProfileManager, and ShowExit then activates exitWindow, so the profile
 * is already written before the exit prompt appears.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Audio;
using Gamekit3D;
using UnityEngine.Rendering.PostProcessing;
using calnelio.FlowReactor;

public class UIMissionOptionsWindow : MonoBehaviour {

	public AudioMixer masterMixer;
	public MissionSceneManager manager;
	public Slider musicSlider;
	public Slider sfxSlider;
	public Text txtMusicValue;
	public Text txtMusicValueGlow;
	public Text txtSFXValue;
	public Text txtSFXValueGlow;

	public GameObject exitWindow;

	public void OnEnable(){

	}
	public void SetMusic(float _lvl){

	}

	public void SetSFX(float _lvl){
	}

	public void SetUI(float _lvl){
	
	}

	public void Back(){

		ProfileManager.Instance.SaveCurrentProfile();

	}

	public void BackToMain(){

	}

	public void ShowExit(){
		ProfileManager.Instance.SaveCurrentProfile();
		exitWindow.SetActive(true);
	}


}
