/*
 * Plays a scripted cinematic sequence. StartTimeline shows letterbox bars, hides the main and
 * overlay UI and starts a coroutine that walks the Timeline steps in list order. Each step
 * switches the active camera and applies its optional lighting, fog, reflection-probe, audio,
 * event and reinforcement-availability changes. It then toggles its object lists one object per
 * frame, clears every EasyDecal in the scene, and updates CameraNavigation's lock, focus and
 * bounds. The coroutine waits the step's startDelay plus endDelay before the next step, and after
 * the last step it retracts the bars and re-enables both canvases.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ch.sycoforge.Decal;

public class CameraDirector : MonoBehaviour
{
    #region Actual CameraDirector Class

    public RectTransform topBar;
    public RectTransform bottomBar;

    /// <summary>
    /// One step of the sequence, whose flags are applied in the order the coroutine checks them.
    /// The three object lists must be assigned, not null, because their Count is read on every
    /// step.
    /// </summary>
    [System.Serializable]
    public class Timeline
    {
        /// <summary>
        /// Camera turned on for this step. It is turned off when the next step starts, so the last
        /// step's camera stays active.
        /// </summary>
        public GameObject cameraObject;

        public bool resetMainCamera;
        /// <summary>
        /// Target yaw for CameraNavigation focus. It is used when switching away from a previous
        /// camera and when resetMainCamera is set.
        /// </summary>
        public float yRotation;
        public bool lockCameraNavigation;
        public bool enableFog;
        /// <summary>
        /// Final density the fog tweens to over 2 seconds, starting from a fixed 0.001. It is
        /// ignored unless enableFog is set.
        /// </summary>
        public float fogDensity;
        public Color fogColor;

        public ParticleSystem sandDustParticles;
        public bool playSandDustParticles;

        public bool dimLights;
        [Header("point center light")]
        public Light pointCenterLight;
        /// <summary>
        /// Defaults to roughly (1, 0.75, 0.42) in 0–1 channels. It is tweened onto pointCenterLight
        /// over 2 seconds whenever that light is assigned.
        /// </summary>
        public Color pointCenterLightColor = new Color(255f/255f, 190f/255f, 107f/255f);

        public bool refreshReflectionProbe;
        public UnityEngine.Rendering.ReflectionProbeRefreshMode refreshMode;

        [Header ("Camera")]
        public bool useDifferentCameraSetting;
        /// <summary>
        /// These bounds are copied to CameraNavigation.cameraSettings only when
        /// useDifferentCameraSetting is set; otherwise the earlier values stay in effect.
        /// </summary>
        public float minDistanceX = 20f;
        public float minDistanceZ = 20f;
        public float maxDistanceX = 30f;
        public float maxDistanceZ = 30f;
        public int minZoom = 20;
        public int maxZoom = 60;

        [Header ("Monolith")]
        public bool deactivateMonolith;

        [Header ("Audio")]
        public bool setReverb;
        public bool reverbOn;

        [Header ("Spawning")]
        public bool despawnManually;

        [Header ("Reinforcement")]
        public bool deactivateReinforcement;
        /// <summary>
        /// If both reinforcement flags are set, activation wins because it runs after deactivation.
        /// </summary>
        public bool activateReinforcement;


        [Header("Objects enabling")]
        public List<GameObject> enableObjects;

        [Header("Objects disabling")]
        public List<GameObject> disableObjects;

        [Header("Objects terrain layer removale")]
        public List<GameObject> removeTerrainLayerObjects;

        /// <summary>
        /// Both delays are waited back to back after the step's changes, so startDelay 2 and
        /// endDelay 3 hold the step for 5 seconds. startDelay is also handed to FocusDelay when
        /// resetMainCamera is set.
        /// </summary>
        public float startDelay;
        public float endDelay;
    }

    public List<Timeline> timeline = new List<Timeline>();

    /// <summary>
    /// Calling this again while the sequence runs starts a second coroutine over the same list.
    /// </summary>
    public void StartTimeline()
    {
        // Tweens both bars to height 100 and width 0 over one second to form the letterbox.
        topBar.DOSizeDelta(new Vector2(0, 100), 1);
        bottomBar.DOSizeDelta(new Vector2(0, 100), 1);

        UIManager.Instance.ResumeGame();
        UIManager.Instance.mainCanvas.enabled = false;

        UIManager.Instance.overlayCanvas.GetComponent<Canvas>().enabled = false;

        StartCoroutine(StartTimelineIE());
    }

    private IEnumerator StartTimelineIE()
    {
        for(int i = 0; i < timeline.Count; i++)
        {
            // Particles
            if (timeline[i].playSandDustParticles)
            {
                timeline[i].sandDustParticles.Play();
            }

            // Enabling camera
            if(timeline[i].cameraObject != null)
            {
                timeline[i].cameraObject.SetActive(true);
            }

            // Disabling previous camera if available
            if ((i-1) >= 0 && timeline[i - 1].cameraObject != null)
            {
                timeline[i - 1].cameraObject.SetActive(false);
                // Focusing camera to proper Y rotation
                CameraNavigation.Instance.FocusRotate(timeline[i].yRotation);
            }

            if (timeline[i].dimLights)
            {
                // Needs a LightManager in the scene, and needs pointCenterLight assigned whenever
                // dimLights is set. The light's intensity tweens to 3 over 2 seconds.
                var lightManager = FindObjectOfType<LightManager>();
                lightManager.DimLights(5);
                var pointCenterLight = timeline[i].pointCenterLight;
                DOTween.To(() => pointCenterLight.intensity, x => pointCenterLight.intensity = x, 3, 2);
            }

            if(timeline[i].pointCenterLight != null)
            {
                timeline[i].pointCenterLight.DOColor(timeline[i].pointCenterLightColor, 2);
            }

            if(timeline[i].refreshReflectionProbe)
            {
                // Applies this step's refresh mode to every reflection probe found in the scene.
                ReflectionProbe[] reflectionProbes = FindObjectsOfType<ReflectionProbe>();
                foreach (var reflectionProbe in reflectionProbes)
                {
                    reflectionProbe.refreshMode = timeline[i].refreshMode;
                }
            }

            if(timeline[i].enableFog)
            {
                // Density is reset to 0.001 and the color set to a fixed value each time, before
                // density tweens to the step's fogDensity over 2 seconds.
                RenderSettings.fog = timeline[i].enableFog;
                RenderSettings.fogDensity = .001f;
                RenderSettings.fogMode = FogMode.ExponentialSquared;
                RenderSettings.fogColor = new Color(42f / 255f, 56f / 255f, 41f / 255f);
                DOTween.To(()=> RenderSettings.fogDensity, x=> RenderSettings.fogDensity = x, timeline[i].fogDensity, 2);
            }

            // Monolith
            if (timeline[i].deactivateMonolith)
            {
                EventManager.instance.Raise(new DeactivateMonolithSlotEvent());
            }

            // Audio
            if(timeline[i].setReverb)
            {
                AudioManager.Instance.SetReverb(timeline[i].reverbOn);
            }

            // Spawning
            if (timeline[i].despawnManually)
            {
                EventManager.instance.Raise(new DespawnGlobalEvent());
            }

            // Reinforcement
            if (timeline[i].deactivateReinforcement)
            {
                DBSystemManager.Instance.SetFloatValue("DBTechAvailability", "REINFORCEMENT_1", "_TechAvailable", 0);
                DBSystemManager.Instance.SetFloatValue("DBTechAvailability", "REINFORCEMENT_2", "_TechAvailable", 0);
                DBSystemManager.Instance.SetFloatValue("DBTechAvailability", "REINFORCEMENT_3", "_TechAvailable", 0);
            }

            if (timeline[i].activateReinforcement)
            {
                DBSystemManager.Instance.SetFloatValue("DBTechAvailability", "REINFORCEMENT_1", "_TechAvailable", 1);
                DBSystemManager.Instance.SetFloatValue("DBTechAvailability", "REINFORCEMENT_2", "_TechAvailable", 1);
                DBSystemManager.Instance.SetFloatValue("DBTechAvailability", "REINFORCEMENT_3", "_TechAvailable", 1);
            }

            // Enabling objects
            if (timeline[i].enableObjects.Count > 0)
                for (int j = 0; j < timeline[i].enableObjects.Count; j++)
                {
                    // Each toggle yields one frame, so a list of 10 objects adds 10 frames before
                    // the step's delays begin.
                    timeline[i].enableObjects[j].SetActive(true);
                    yield return null;
                }

            // Disabling objects
            if (timeline[i].disableObjects.Count > 0)
                for (int j = 0; j < timeline[i].disableObjects.Count; j++)
                {
                    timeline[i].disableObjects[j].SetActive(false);
                    yield return null;
                }

            // Removoing terrain layers (activating fow)
            if (timeline[i].removeTerrainLayerObjects.Count > 0)
                for (int j = 0; j < timeline[i].removeTerrainLayerObjects.Count; j++)
                {
                    // Moves each listed object onto the Default layer.
                    timeline[i].removeTerrainLayerObjects[j].layer = LayerMask.NameToLayer("Default");
                    yield return null;
                }

            // Removing decals
            var decals = FindObjectsOfType<EasyDecal>();
            // Runs on every step regardless of flags, destroying the GameObject of every EasyDecal
            // immediately.
            for (int j = 0; j < decals.Length; j++)
            {
                DestroyImmediate(decals[j].gameObject);
            }

            // Lock state and raycaster are set on every step, so a step with lockCameraNavigation
            // false unlocks navigation again.
            CameraNavigation.Instance.locked = timeline[i].lockCameraNavigation;
            if (timeline[i].lockCameraNavigation)
            {
                CameraNavigation.Instance.DisableRaycaster();
            }
            else
            {
                CameraNavigation.Instance.EnableRaycaster();
            }

            // If turn camera to main is true
            if (timeline[i].resetMainCamera)
            {
                // With a positive startDelay, the focus is delegated to FocusDelay; otherwise it
                // rotates at once.
                if (timeline[i].startDelay > 0)
                {
                    CameraNavigation.Instance.FocusDelay(timeline[i].startDelay, timeline[i].yRotation);
                }
                else
                {
                    CameraNavigation.Instance.FocusRotate(timeline[i].yRotation);
                }
            }

            // If camera settings is updated such as distance and zoom
            if (timeline[i].useDifferentCameraSetting)
            {
                CameraNavigation.Instance.cameraSettings.minZoom = timeline[i].minZoom;
                CameraNavigation.Instance.cameraSettings.maxZoom = timeline[i].maxZoom;
                CameraNavigation.Instance.cameraSettings.minDistanceX = timeline[i].minDistanceX;
                CameraNavigation.Instance.cameraSettings.minDistanceZ = timeline[i].minDistanceZ;
                CameraNavigation.Instance.cameraSettings.maxDistanceX = timeline[i].maxDistanceX;
                CameraNavigation.Instance.cameraSettings.maxDistanceZ = timeline[i].maxDistanceZ;
            }

            // WaitForSeconds uses scaled time, so these holds stretch or stall with
            // Time.timeScale.
            yield return new WaitForSeconds(timeline[i].startDelay);

            yield return new WaitForSeconds(timeline[i].endDelay);
        }

        // With an empty timeline, nothing yields, so this runs at once inside StartTimeline.
        topBar.DOSizeDelta(new Vector2(0, 0), 1);
        bottomBar.DOSizeDelta(new Vector2(0, 0), 1);

        UIManager.Instance.mainCanvas.enabled = true;

        UIManager.Instance.overlayCanvas.GetComponent<Canvas>().enabled = true;
    }
    #endregion
}
