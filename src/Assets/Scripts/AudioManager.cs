/*
 * Drives game audio levels by writing OptionsManager volume settings into exposed AudioMixer
 * parameters, and routes one MasterAudio bus to a mixer group. Event handlers are subscribed in
 * OnEnable and removed in OnDisable; these events set levels up, assign the voice mixer, duck and
 * restore sound effects on pause and resume, and mark game over. Changes are written at once with
 * SetFloat or tweened with DOTween's DOSetFloat. A game-over flag, set by GameOver and cleared by
 * Setup, limits which system voice keys PlaySystemVoice lets through.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using PolyAndCode.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour 
{
    public bool audioManagerDisabled;
    public static AudioManager instance;

    public AudioMixer masterMixer;
    public bool pauseActive;

    public GameObject audio3DEmitter;
    public GameObject audio2DEmitter;
    public GameObject audio3DEmitterReverb;

    public int maxPoolCount = 10;
    public float range = 3f;
    public float volumeModifier = 1f;
    public bool setVolumeAtStart = true;
    public int minVolumeDB = -60;
    float checkTime = 0.3f;

    public bool spatialAudioRangeDetection = false;
    float checkMultiAudioPreventTime = 0f;

    public List<AudioPlaylist> audioPlaylists = new List<AudioPlaylist>();

    public List<AudioObject> audio3DObjects = new List<AudioObject>();
    public List<AudioObject> audio2DObjects = new List<AudioObject>();
    public List<AudioObject> audioMusicObjects = new List<AudioObject>();
    public List<AudioObject> audio3DReverbObjects = new List<AudioObject>();

    string lastAudioID = "";
    AudioEmitterType audioEmitterType;

    string systemVoiceKey = string.Empty;

    float lastZombiePlaytime = 0f;
    float lastZombieImpactPlaytime = 0f;

    bool isGameOver = false;

    public enum AudioEmitterType
    {
        twoD,
        threeD,
        threeDReverb,
        music
    }

    /// <summary>
    /// Serializable so the Inspector can edit it; pairs a string ID with a pool and the mixer group
    /// it outputs to.
    /// </summary>
    [System.Serializable]
    public class AudioPlaylist
    {
        public string ID;
        public AudioPool pool;
        public AudioMixerGroup mixer;
        public bool foldout;

        public AudioPlaylist()
        {
            ID = string.Empty;
            pool = null;
            mixer = null;
        }
    }

    [System.Serializable]
    public class AudioObject
    {
        public int ID;
        public AudioSource source;
        public GameObject go;
        public GameObject emitter;
        public AudioPool pool;
        public int poolIndex;
        public bool isFading;

        public bool playMusic;
        public float spawnTime;

        /// <summary>
        /// spawnTime records Time.time when the object is built.
        /// </summary>
        public AudioObject (int _id, AudioSource _source, GameObject _go, GameObject _emitter, AudioPool _pool)
        {
            ID = _id;
            source = _source;
            go = _go;
            emitter = _emitter;
            pool = _pool;
            poolIndex = 0;
            isFading = false;

            spawnTime = Time.time;
        }

        /// <summary>
        /// Copies ID, source, go, pool and isFading only; emitter, poolIndex and playMusic keep
        /// their defaults, and spawnTime is set to the current time rather than copied.
        /// </summary>
        public AudioObject (AudioObject _object)
        {
            ID = _object.ID;
            source = _object.source;
            go = _object.go;
            pool = _object.pool;
            isFading = _object.isFading;

            spawnTime = Time.time;
        }
    }

    /// <summary>
    /// Returns the cached instance, or searches the scene for one on first use; it stays null if no
    /// AudioManager exists.
    /// </summary>
    public static AudioManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(AudioManager)) as AudioManager;
            }
            return instance;
        }
    }

    private void Start()
    {
        // Reverb off starts a two-second tween, so the parameter reaches its off value only after
        // that time.
        SetReverb(false);
        if (setVolumeAtStart) UpdateVolume();
	}

	private void OnEnable()
    {
        // Needs EventManager.instance to exist when this object is enabled; each subscription here
        // has a matching removal in OnDisable, so disabled managers receive no events.
        EventManager.instance.AddListener<OnGameInitSetupReady>(Setup);
        EventManager.instance.AddListener<OnGameIsReady>(AssignMixer);
        EventManager.instance.AddListener<OnGamePause>(PauseSFX);
        EventManager.instance.AddListener<OnGameResume>(ResumeSFX);
        EventManager.instance.AddListener<GameOverEvent>(GameOver);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<OnGameInitSetupReady>(Setup);
        EventManager.instance.RemoveListener<OnGameIsReady>(AssignMixer);
        EventManager.instance.RemoveListener<OnGamePause>(PauseSFX);
        EventManager.instance.RemoveListener<OnGameResume>(ResumeSFX);
        EventManager.instance.RemoveListener<GameOverEvent>(GameOver);
    }

    private void GameOver(GameOverEvent _event)
    {
        isGameOver = true;
    }

    /// <summary>
    /// Option values are passed straight through as mixer parameter values; SystemVoiceVolume
    /// reuses voiceVolume and UIDuckVolume reuses uiVolume, so each pair always gets the same level
    /// here.
    /// </summary>
    public void UpdateVolume()
    {
        masterMixer.SetFloat("MasterVolume", OptionsManager.Instance.options.masterVolume);
		masterMixer.SetFloat("MusicVolume", OptionsManager.Instance.options.musicVolume);
        masterMixer.SetFloat("SFXVolume", OptionsManager.Instance.options.soundFXVolume);
        masterMixer.SetFloat("UIVolume", OptionsManager.Instance.options.uiVolume);
        masterMixer.SetFloat("VoiceVolume", OptionsManager.Instance.options.voiceVolume);
        masterMixer.SetFloat("SystemVoiceVolume", OptionsManager.Instance.options.voiceVolume);
        masterMixer.SetFloat("UIDuckVolume", OptionsManager.Instance.options.uiVolume);
    }

    void AssignMixer(OnGameIsReady _event)
    {
        // FindMatchingGroups returns every group matching "Voice"; only the first is used, and an
        // empty result throws on the index.
        var mixer = masterMixer.FindMatchingGroups("Voice")[0];
        MasterAudio.RouteBusToUnityMixerGroup("VOICE", mixer);
    }

    void Setup(OnGameInitSetupReady _event)
    {
        // Clearing the flag lets PlaySystemVoice play any key again in a new session.
        isGameOver = false;
        UpdateVolume();
    }

    public void FadeOutMixer(string _mixer)
    {
        // SetUpdate(true) runs the one-second tween on unscaled time, so the fade to -60 also
        // progresses while Time.timeScale is 0.
        masterMixer.DOSetFloat(_mixer, -60f, 1f).SetUpdate(true);
    }

    public void FadeInMixer(string _mixer)
    {
        // Tweens a known parameter back to its stored option value over one second; an unknown
        // name does nothing. These tweens use DOTween's default update, so they follow
        // Time.timeScale, unlike FadeOutMixer.
        switch(_mixer)
        {
            case "MasterVolume":
                masterMixer.DOSetFloat(_mixer, OptionsManager.Instance.options.masterVolume, 1f);
                break;
            case "MusicVolume":
                masterMixer.DOSetFloat(_mixer, OptionsManager.Instance.options.musicVolume, 1f);
                break;
            case "SFXVolume":
                masterMixer.DOSetFloat(_mixer, OptionsManager.Instance.options.soundFXVolume, 1f);
                break;
            case "UIVolume":
                masterMixer.DOSetFloat(_mixer, OptionsManager.Instance.options.uiVolume, 1f);
                break;
            case "UIDuckVolume":
                masterMixer.DOSetFloat(_mixer, OptionsManager.Instance.options.uiVolume, 1f);
                break;
            case "VoiceVolume":
                masterMixer.DOSetFloat(_mixer, OptionsManager.Instance.options.voiceVolume, 1f);
                break;
            case "SystemVoiceVolume":
                masterMixer.DOSetFloat(_mixer, OptionsManager.Instance.options.voiceVolume, 1f);
                break;
            default:
                break;
        }
    }

    public void FadeInImmidiate(string _mixer)
    {
        // Sets each known parameter at once, except SystemVoiceVolume, which is tweened over one
        // second.
        switch(_mixer)
        {
            case "MasterVolume":
                masterMixer.SetFloat(_mixer, OptionsManager.Instance.options.masterVolume);
                break;
            case "MusicVolume":
                masterMixer.SetFloat(_mixer, OptionsManager.Instance.options.musicVolume);
                break;
            case "SFXVolume":
                masterMixer.SetFloat(_mixer, OptionsManager.Instance.options.soundFXVolume);
                break;
            case "UIVolume":
                masterMixer.SetFloat(_mixer, OptionsManager.Instance.options.uiVolume);
                break;
            case "UIDuckVolume":
                masterMixer.SetFloat(_mixer, OptionsManager.Instance.options.uiVolume);
                break;
            case "VoiceVolume":
                masterMixer.SetFloat(_mixer, OptionsManager.Instance.options.voiceVolume);
                break;
            case "SystemVoiceVolume":
                masterMixer.DOSetFloat(_mixer, OptionsManager.Instance.options.voiceVolume, 1f);
                break;
            default:
                break;
        }
    }

    public void SetReverb(bool _on)
    {
		// On tweens AudioReverbSFX to 0 and off tweens it to -10000, both over two seconds.
		if(_on)
		{
            masterMixer.DOSetFloat("AudioReverbSFX", 0, 2.0f);
		}
		else
		{
            masterMixer.DOSetFloat("AudioReverbSFX", -10000, 2.0f);
        }
	}

    public void PlaySystemVoice(string _key)
    {
		// After game over only the MissionFailed and MissionAccomplished keys play; before it any
		// key plays. The two checks never both pass, because the flag does not change between
		// them.
		if(isGameOver)
		{
			if(_key == "MissionFailed" || _key == "MissionAccomplished")
				MasterAudio.PlaySoundAndForget(_key);
		}


		if(isGameOver == false)
            MasterAudio.PlaySoundAndForget(_key);
    }

    private void PauseSFX(OnGamePause _event)
    {
        // Killing the tween by its id first keeps repeated pauses from stacking tweens on
        // SFXVolume; the new one runs on unscaled time so it fades while the game is paused.
        DOTween.Kill("pauseSFXTween");
        masterMixer.DOSetFloat("SFXVolume", -60f, 1f).SetUpdate(true).SetId("pauseSFXTween");
    }

    private void ResumeSFX(OnGameResume _event)
    {
        // Stops any unfinished pause fade so it cannot overwrite the restored level, then jumps
        // straight to the stored effects volume.
        DOTween.Kill("pauseSFXTween");
        masterMixer.SetFloat("SFXVolume", OptionsManager.Instance.options.soundFXVolume);
    }
}
