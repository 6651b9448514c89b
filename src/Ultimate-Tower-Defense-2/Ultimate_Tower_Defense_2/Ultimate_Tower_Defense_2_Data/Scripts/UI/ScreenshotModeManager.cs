/*
 * Handlers that edit the main camera's post-processing profile and echo the new values in labels.
 * Each method looks up the profile on first use and caches it. Settings are copied, changed and
 * assigned back. Reset restores fixed bloom and depth-of-field values, turns the DOF toggle off
 * and resumes the game.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.PostProcessing;

public class ScreenshotModeManager : MonoBehaviour
{
    /// <summary>
    /// Cached after the first lookup through CameraNavigation's main camera.
    /// </summary>
    private PostProcessingProfile profile;

    public Text txtBloomIntensityValue;
    public Text txtBloomThresholdValue;

    public Text txtDOFFocusDistanceValue;
    public Text txtDOFFocalLengthValue;

    public Toggle toggleDOF;

    public void UpdateBloomIntensity(float _value)
    {
        if (profile == null)
        {
            profile = CameraNavigation.Instance.mainCam.GetComponent<PostProcessingBehaviour>().profile;
        }

        // Settings is a struct, so the copy must be assigned back to the profile, or the change is
        // lost.
        BloomModel.Settings bloomSettings = profile.bloom.settings;
        bloomSettings.bloom.intensity = _value;
        profile.bloom.settings = bloomSettings;

        txtBloomIntensityValue.text = _value.ToString();
    }

    public void UpdateBloomThreshold(float _value)
    {
        if (profile == null)
        {
            profile = CameraNavigation.Instance.mainCam.GetComponent<PostProcessingBehaviour>().profile;
        }

        BloomModel.Settings bloomSettings = profile.bloom.settings;
        bloomSettings.bloom.threshold = _value;
        profile.bloom.settings = bloomSettings;

        txtBloomThresholdValue.text = _value.ToString();
    }

    public void EnableDOF(bool _value)
    {
        if (profile == null)
        {
            profile = CameraNavigation.Instance.mainCam.GetComponent<PostProcessingBehaviour>().profile;
        }

        // Only enables or disables the effect; focus values stay as they are.
        profile.depthOfField.enabled = _value;
    }

    public void UpdateDOFFocusDistance(float _value)
    {
        if (profile == null)
        {
            profile = CameraNavigation.Instance.mainCam.GetComponent<PostProcessingBehaviour>().profile;
        }

        DepthOfFieldModel.Settings dofSettings = profile.depthOfField.settings;
        dofSettings.focusDistance = _value;
        profile.depthOfField.settings = dofSettings;

        txtDOFFocusDistanceValue.text = _value.ToString();
    }

    public void UpdateDOFFocalLength(float _value)
    {
        if (profile == null)
        {
            profile = CameraNavigation.Instance.mainCam.GetComponent<PostProcessingBehaviour>().profile;
        }

        DepthOfFieldModel.Settings dofSettings = profile.depthOfField.settings;
        dofSettings.focalLength = _value;
        profile.depthOfField.settings = dofSettings;

        txtDOFFocalLengthValue.text = _value.ToString();
    }

    /// <summary>
    /// Restores bloom to 0.8 intensity and threshold 1, focus distance to 60.3 and focal length to
    /// 80. The value labels are not updated here.
    /// </summary>
    public void Reset()
    {
        if (profile == null)
        {
            profile = CameraNavigation.Instance.mainCam.GetComponent<PostProcessingBehaviour>().profile;
        }

        BloomModel.Settings bloomSettings = profile.bloom.settings;
        DepthOfFieldModel.Settings dofSettings = profile.depthOfField.settings;

        bloomSettings.bloom.intensity = 0.8f;
        bloomSettings.bloom.threshold = 1f;

        dofSettings.focusDistance = 60.3f;
        dofSettings.focalLength = 80;

        profile.bloom.settings = bloomSettings;
        profile.depthOfField.settings = dofSettings;

        toggleDOF.isOn = false;

        // Leaving screenshot mode resumes the game through UIManager.
        UIManager.Instance.ResumeGame();
    }
}
