/*
 * Applies the player's graphics options to this camera: the volumetric light renderer, hard or no
 * shadows on one main light, and ambient occlusion, antialiasing, bloom and exposure on the
 * post-processing profile. Start caches the profile and applies the options once if an
 * OptionsManager exists, and three events apply them again later. Exposure is always -2 + 0.04 ×
 * brightness, so brightness 0 gives -2, 50 gives 0 and 100 gives +2.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class SetCameraOptions : MonoBehaviour {

    /// <summary>
    /// Cached by SetupProfile; while it is null, every post-processing step is skipped.
    /// </summary>
    PostProcessingProfile profile;
    public Light mainLight;
    public VolumetricLightRenderer volumetricLight;
    
    public void OnEnable() {
        EventManager.instance.AddListener<OnSetCameraOptions>(SetEffects);
        EventManager.instance.AddListener<OnSetCameraBrightness>(SetBrightness);
        EventManager.instance.AddListener<OnGameInitSetupReady>(SetEffectsAfterLoading);
    }

    public void OnDisable() {
        EventManager.instance.RemoveListener<OnSetCameraOptions>(SetEffects);
        EventManager.instance.RemoveListener<OnSetCameraBrightness>(SetBrightness);
        EventManager.instance.RemoveListener<OnGameInitSetupReady>(SetEffectsAfterLoading);
    }

    public void Start() {
        OptionsManager options = OptionsManager.instance;
        if (options != null) {
            SetupProfile();
            SetEffects(new OnSetCameraOptions(options.options.antialiasing, options.options.ambientocclusion, options.options.bloom, options.options.shadows, options.options.volumetricLights));
        }
    }

    private void SetupProfile() {
        profile = GetComponent<PostProcessingBehaviour>().profile;
        if (profile == null) return;

        OptionsManager options = OptionsManager.instance;

        // The colour grading settings are read out, changed and assigned back as a whole.
        ColorGradingModel.Settings customColorGradingSettings = profile.colorGrading.settings;
        customColorGradingSettings.basic.postExposure = -2f + (0.04f * options.options.brightness);
        profile.colorGrading.settings = customColorGradingSettings;
    }

    void SetEffectsAfterLoading (OnGameInitSetupReady _event) {
        OptionsManager options = OptionsManager.instance;
        SetEffects(new OnSetCameraOptions(options.options.antialiasing, options.options.ambientocclusion, options.options.bloom, options.options.shadows, options.options.volumetricLights));
        // Exposure is applied again after loading only when Start found a profile.
        if (profile != null) {
            ColorGradingModel.Settings customColorGradingSettings = profile.colorGrading.settings;
            customColorGradingSettings.basic.postExposure = -2f + (0.04f * options.options.brightness);
            profile.colorGrading.settings = customColorGradingSettings;
        }
    }

    void SetEffects(OnSetCameraOptions _event) {
        // volumetric
        if (volumetricLight) {
            volumetricLight.enabled = _event.volumetricLight;
        }

        // shadows
        if (mainLight == null) {
            // When no main light is assigned, every light in the scene is scanned, and the last
            // one found with shadows on becomes the main light. The result is cached, so this
            // search runs only while the field is null.
            Light[] lightList = FindObjectsOfType<Light>();
            for (int lightIndex = 0; lightIndex < lightList.Length; lightIndex++) {
                if (lightList[lightIndex].shadows != LightShadows.None) {
                    mainLight = lightList[lightIndex];
                }
            }
        }

        switch (_event.shadows) {
            // true gives hard shadows and false turns them off; if no light was found, nothing
            // changes.
            case true:
                if (mainLight) {
                    mainLight.shadows = LightShadows.Hard;
                }
                break;
            case false:
                if (mainLight) {
                    mainLight.shadows = LightShadows.None;
                }
                break;
        }

        // PP
        if (profile != null) {
            profile.ambientOcclusion.enabled = _event.ambientocclusion;
            profile.antialiasing.enabled = _event.antialiasing;
            profile.bloom.enabled = _event.bloom;
        }
    }

    void SetBrightness(OnSetCameraBrightness _event) {
        if (profile != null) {
            // exposure
            ColorGradingModel.Settings customColorGradingSettings = profile.colorGrading.settings;
            customColorGradingSettings.basic.postExposure = -2f + (0.04f * _event.brightness);
            profile.colorGrading.settings = customColorGradingSettings;
        }
    }
}
