/*
 * Runs the loading screen shown before a level: it loads the listed scenes asynchronously and
 * holds back their activation until every one is nearly ready. On the mission path it then fades
 * straight to black. Otherwise it plays an intro voice clip and shows the matching briefing text,
 * which scrolls over the clip's length. When OnWaveReadyEvent arrives, it fills in the level
 * statistics, switches the prompt to continue and waits for a click or key. The fade then turns
 * off the screen effects, raises OnStartGameEvent and destroys the loading container. QuitGame
 * takes a separate path that raises QuitMissionEvent and loads another scene through LevelManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine.UI;
using UnityEngine.PostProcessing;

using I2.Loc;
using DarkTonic.MasterAudio;

public class LoadingMissionSceneManager : MonoBehaviour
{
    /// <summary>
    /// Receives the intro clip's audio source, which drives the waveform coroutine and the scroll
    /// duration in CheckBriefingLength.
    /// </summary>
    public LoadingUIAnimationEvents animationEvents;

    public GameObject loadingSceneContainer;
    public GameObject camera;
    public GameObject btnBack;
    public Image imageBlack;
    public RawImage imageNoise;

    public Text txtContinue;
    public Text txtBriefing;
    public RectTransform briefingMask;

    public AmplifyBloom.AmplifyBloomBase bloom;
    public Colorful.TVVignette tvVignette;
    public Colorful.AnalogTV analogTV;

    public Text txtProgress;
    public RectTransform progressBar;

    public Text txtResourceFields;
    public Text txtMass;
    public Text txtPowerStations;
    public Text txtCrewMembers;
    public Text txtWaves;

    public RectTransform gfxMissionTitle;
    public RectTransform gfxMissionContent;

    /// <summary>
    /// LoadingScene appends one scene name to whatever this list already holds, and every entry is
    /// then loaded in order.
    /// </summary>
    public List<string> scenes = new List<string>();
    /// <summary>
    /// One operation per scene entry, kept so that activation can be released for all of them
    /// together once each has reached 0.9.
    /// </summary>
    private AsyncOperation[] asyncOps;

    /// <summary>
    /// Set when the player skips while the intro voice is still playing; only DoFadeToBlack reads
    /// it, adding the electricity sound and noise burst.
    /// </summary>
    private bool abort = false;
    private PlaySoundResult introAudioResult;

    public void OnEnable()
    {
        // Paired with the removal in OnDisable, so ShowLevelData only runs while this component is
        // enabled.
        EventManager.instance.AddListener<OnWaveReadyEvent>(ShowLevelData);
    }

    public void OnDisable()
    {
        EventManager.instance.RemoveListener<OnWaveReadyEvent>(ShowLevelData);
    }

    //just for fadeout the music
    public void Start()
    {
        //---set playlist to 0---
        MasterAudio.FadePlaylistToVolume(0.0f, 0.2f);
        // The playlist fades to zero over 0.2 s, and this stops it by name three seconds later.
        Invoke("StopPlaylist", 3);
    }

    public void StartLoading()
    {
        txtContinue.text = LocalizationManager.GetTranslation("Global/LOADING").ToUpper();
        // With -1 loops and Yoyo the text pulses forever; the id lets WaitForFade kill this tween.
        txtContinue.DOFade(1.0f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetId("TweenTxtContinue");
        StartCoroutine(LoadingScene());                                                             //---start loading the loading-ui and wait, until you can send the message to fade it-out---
    }

    private void StopPlaylist()
    {
        MasterAudio.StopPlaylist();
    }

    //---just for the loading screen---
    IEnumerator LoadingScene()
    {
        //---reset the timescale, so it can load---
        Time.timeScale = 1.0f;

        //depending if it is the main scene or a custom scene load the right differents levels
        if (LevelName.Instance.level == "mission")
        {
            scenes.Add("02_missionScene");

            //=== Loading mission scene ===
            asyncOps = new AsyncOperation[scenes.Count];
            for (int i = 0; i < scenes.Count; i++)
            {
                asyncOps[i] = Application.LoadLevelAsync(scenes[i]);
                // With activation disabled, Unity holds progress at 0.9, so the loop below waits
                // for that point and starts each scene only after the previous one gets there.
                asyncOps[i].allowSceneActivation = false;
                while (asyncOps[i].progress < 0.9f)
                {
                    yield return null;
                }
            }

            // One more frame passes before activation is released for every operation.
            yield return null;

            for (int i = 0; i < asyncOps.Length; i++)
            {
                asyncOps[i].allowSceneActivation = true;
            }

            // The mission path has no briefing and fades out right away.
            DoFadeToBlack();
            AudioManager.Instance.SetReverb(false);
        }
        else
        {
            scenes.Add("Init");

            //=== Loading mission scene ===
            asyncOps = new AsyncOperation[scenes.Count];
            float _totalProgress = 0;
            for (int i = 0; i < scenes.Count; i++)
            {
                asyncOps[i] = Application.LoadLevelAsync(scenes[i]);
                asyncOps[i].allowSceneActivation = false;
                while (asyncOps[i].progress < 0.9f)
                {
                    yield return null;
                }
            }
            yield return null;

            for (int i = 0; i < asyncOps.Length; i++)
            {
                asyncOps[i].allowSceneActivation = true;
            }

            // Half a second passes after activation before the voice volume is restored and the
            // intro plays.
            yield return new WaitForSeconds(0.5f);

            string _language = LocalizationManager.CurrentLanguage;
            AudioManager.Instance.FadeInImmidiate("VoiceVolume");

            string _missionText = LevelName.Instance.levelID;

            // For THERISING with 19 or more collected monoliths, its own intro plays; with 18, for
            // example, TERMINUSINTRO plays and the briefing key becomes "TERMINUS/INTRO".
            if (LevelName.Instance.levelID.ToUpper() == "THERISING")
            {
                if (ProfileManager.instance.GetCollectedMonoliths() >= 19)
                {
                    introAudioResult = MasterAudio.PlaySound(LevelName.Instance.levelID.ToUpper() + "INTRO");
                }
                else
                {
                    introAudioResult = MasterAudio.PlaySound("TERMINUSINTRO");
                    _missionText = "TERMINUS";
                }
            }
            else
            {
                introAudioResult = MasterAudio.PlaySound(LevelName.Instance.levelID.ToUpper() + "INTRO");
            }


            //---setup the spectogram---
            if (introAudioResult != null)
            {
                // When PlaySound returns null, the audio source keeps its previous value, and
                // CheckBriefingLength skips scrolling if that value is null.
                animationEvents.audioSource = introAudioResult.ActingVariation.VarAudio;
            }
            StartCoroutine(animationEvents.GenerateWaveform());

            txtBriefing.text = LocalizationManager.GetTranslation(_missionText + "/INTRO");
            // The mask grows to 300 by 400 over one second, and only then is the text height
            // compared with that 400.
            briefingMask.DOSizeDelta(new Vector2(300, 400), 1.0f).OnComplete(() =>
            {
                CheckBriefingLength();
            }
            );
        }
    }

    //---just for the loading screen---
    void CheckBriefingLength()
    {
        Vector2 _briefingSize = txtBriefing.rectTransform.sizeDelta;
        if (_briefingSize.y > 400 && animationEvents.audioSource != null)
        {
            // Text 520 high gives an overshoot of 120, so the text rises 120 units over the clip's
            // length and its last line comes into view as the voice ends.
            float _overshoot = (txtBriefing.rectTransform.sizeDelta.y - 400);
            txtBriefing.rectTransform.DOAnchorPosY(_overshoot, animationEvents.audioSource.clip.length);
        }
    }

    //---just if the new mission loads and needs data to show---
    private void ShowLevelData(OnWaveReadyEvent _event)
    {
        // The statistics are read in a coroutine, half a second after the event.
        StartCoroutine(WaitForLoad());
    }

    IEnumerator WaitForLoad()
    {
        yield return new WaitForSeconds(0.5f);

        // set level data
        txtResourceFields.text = ResourcesManager.Instance.resourceFields.fields.Count.ToString();
        txtMass.text = LevelManager.Instance.levelProperties.startMass.ToString();
        txtPowerStations.text = LevelManager.Instance.levelProperties.startEnergy.ToString();
        txtCrewMembers.text = LevelManager.Instance.levelProperties.startCrewPool.ToString();

        // Counts groups across all spawners that are neither event points nor savepoints; a
        // spawner with three groups, one of them a savepoint, adds 2.
        int _numberSpawners = 0;
        for (int i = 0; i < WaveManager.Instance.waves.spawners.Count; i++)
        {
            for (int j = 0; j < WaveManager.Instance.waves.spawners[i].groups.Count; j++)
            {
                if (!WaveManager.Instance.waves.spawners[i].groups[j].isEventPoint && !WaveManager.Instance.waves.spawners[i].groups[j].isSavepoint)
                {
                    _numberSpawners++;
                }
            }
        }
        txtWaves.text = _numberSpawners.ToString();

        gfxMissionTitle.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.2f);
        gfxMissionContent.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.2f);
        // Called at once, while the 0.2 s scale tweens are still running.
        WaitForFade();
    }

    private void WaitForFade()
    {
        //---apply global lut for readable briefing---
        PostProcessingProfile _profile = CameraNavigation.Instance.mainCam.GetComponent<PostProcessingBehaviour>().profile;
        // The settings are read out, changed and assigned back as a whole so that the new
        // contribution reaches the profile.
        UserLutModel.Settings _lutSettings = _profile.userLut.settings;
        _lutSettings.contribution = 0.2f;
        _profile.userLut.settings = _lutSettings;
        // Started before the prompt changes; the coroutine runs its first input check during this
        // call.
        StartCoroutine(WaitForClick());
        //---turn on buttons & text---
        DOTween.Kill("TweenTxtContinue");
        txtContinue.text = LocalizationManager.GetTranslation("Global/CONTINUE").ToUpper();
        // Alpha starts at 0 so the endless pulse begins from invisible.
        txtContinue.color = new Color32(160, 255, 235, 0);
        txtContinue.DOFade(1.0f, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    IEnumerator WaitForClick()
    {
        bool _wait = true;
        btnBack.gameObject.SetActive(true);
        while (_wait)
        {
            // Reacts on release of the left mouse button, Space or Return.
            if (Input.GetMouseButtonUp(0) || Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.Return))
            {
                _wait = false;

                // Skipping mid-voice fades the clip out in 0.1 s and marks the fade as aborted.
                if (introAudioResult != null && introAudioResult.ActingVariation.IsPlaying)
                {
                    abort = true;
                    introAudioResult.ActingVariation.FadeOutNow(0.1f);
                }
                else
                {
                    abort = false;
                }

                // init ambient music
                animationEvents.FadeAmbientSound();

                //show main scene with no bloom or screeneffects
                DoFadeToBlack();
            }
            // After a press, _wait is false, so the loop ends after this frame's yield.
            yield return null;
        }
    }

    void DoFadeToBlack()
    {

        if (abort)
        {
            MasterAudio.PlaySoundAndForget("screenElectricity");
        }
        // Without abort the sequence is 0.5 s of black fade plus 0.2 s, so 0.7 s. With abort,
        // noise fades in from time 0 within the black fade, then 0.1 + 0.5 + 0.2 follow, so 1.3 s.
        Sequence _sequence = DOTween.Sequence();

        _sequence.Append(imageBlack.DOFade(1.0f, 0.5f));

        if (abort)
        {
            _sequence.Insert(0.0f, imageNoise.DOFade(0.9f, 0.1f));
            _sequence.Insert(0.0f, imageNoise.rectTransform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.2f));
            _sequence.AppendInterval(0.1f);
            _sequence.Append(imageNoise.DOFade(0.0f, 0.5f));
        }
        _sequence.AppendInterval(0.2f);
        _sequence.OnComplete(FadeToBlackDone);
        _sequence.Play();
    }

    void FadeToBlackDone()
    {
        Debug.Log("fade to black done");

        // The effects are turned off before the start event so the mission is shown without them.
        bloom.enabled = false;
        analogTV.enabled = false;
        tvVignette.enabled = false;

        //---raise event, that the mission can start---
        EventManager.instance.Raise(new OnStartGameEvent());

        // The camera goes off at once, while the container is destroyed one second later.
        camera.SetActive(false);
        Destroy(loadingSceneContainer.gameObject, 1.0f);
    }

    //using this function for Quit. Needed for indicating Mission-Aborts
    public void QuitGame()
    {
        // The voice is faded out just as in WaitForClick, but this sequence never reads abort: it
        // is always a plain 0.7 s black fade.
        if (introAudioResult != null && introAudioResult.ActingVariation.IsPlaying)
        {
            abort = true;
            introAudioResult.ActingVariation.FadeOutNow(0.1f);
        }

        Sequence _sequence = DOTween.Sequence();
        _sequence.Append(imageBlack.DOFade(1.0f, 0.5f));
        _sequence.AppendInterval(0.2f);
        _sequence.OnComplete(QuitGameCoroutine);
        _sequence.Play();
    }

    //for handling the coroutine
    void QuitGameCoroutine()
    {
        // OnComplete takes a plain callback, so this wrapper starts the coroutine.
        StartCoroutine(QuitGameIE());
    }

    //---this is just used for quitting, because there must be some time for shutting down all services---
    IEnumerator QuitGameIE()
    {
        //---show main scene with no bloom or screeneffects---
        bloom.enabled = false;
        analogTV.enabled = false;
        tvVignette.enabled = false;

        //---raise event, that the mission should be aborted---
        EventManager.instance.Raise(new QuitMissionEvent());

        //---loading the next scene---
        if (!LevelName.Instance.skirmishMode)
        {
            // Outside skirmish mode the mission scene is loaded again; in skirmish mode 01_main is
            // loaded instead, both through the generic loading scene.
            LevelName.Instance.sceneToLoad = "02_missionScene";
            StartCoroutine(LevelManager.Instance.LoadGenericLoadingScene());
        }
        else
        {
            LevelName.Instance.sceneToLoad = "01_main";
            StartCoroutine(LevelManager.Instance.LoadGenericLoadingScene());
        }

        // Time.time follows timeScale, so this waits 0.2 s of scaled time before the camera and
        // container are removed.
        float startTime = Time.time;
        while (Time.time < startTime + 0.2f)
        {
            yield return null;
        }

        camera.SetActive(false);
        Destroy(loadingSceneContainer.gameObject, 1.0f);
    }
}
