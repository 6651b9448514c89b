/*
 * Saves the current profile, then picks the skirmish main scene or the mission scene and starts
 * the generic loading scene. The loading coroutine runs on this component, so disabling this
 * object stops it.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class UIIngameOptions : MonoBehaviour {
    public AudioMixer masterMixer;
    public Text txtMusicValue;
    public Text txtMusicValueGlow;
    public Text txtSFXValue;
    public Text txtSFXValueGlow;
    
    public void BackToMissionScene() {
        ProfileManager.Instance.SaveCurrentProfile();
        LevelName.Instance.sceneToLoad = LevelName.Instance.skirmishMode ? "01_main" : "02_missionScene";
        StartCoroutine(LevelManager.Instance.LoadGenericLoadingScene());
    }
}
