/*
 * Runs a staged mission in which mainGroup rises to a new height at each stage, swapping wave
 * files, spawners, fog, music and starting credits, while tracking monolith counts in a UI panel.
 * Start loads per-stage credit values from a JSON file and starts a coroutine that prunes the
 * enemies recorded on the platform. The panel is built only when a LanderLandedEvent arrives, so
 * MonolithInstalled needs that event to have fired first. Each Load call drives one stage through
 * LoadIE, which tears down the old spawners, wires up the stage's group and then raises
 * StartGameManuallyEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using DG.Tweening;
using calnelio.FlowReactor;
using DFVolumetricTextFx;
using Newtonsoft.Json;
using TheVegetationEngine;
using UnityEngine;
using VolumetricFogAndMist;
using UnityEngine.UI;

public class Mission20Debug : MonoBehaviour
{
    public calnelio.FlowReactor.FlowReactor flowReactor;
    public Light pointCenterLight;
    /// <summary>
    /// Target Y of mainGroup per stage; yPositions, spawnerGroups, waveFileNames and
    /// cameraDirectors are all indexed by the same stage index passed to Load.
    /// </summary>
    public List<float> yPositions = new List<float>();
    public List<GameObject> spawnerGroups = new List<GameObject>();
    public List<string> waveFileNames = new List<string>();
    public List<CameraDirector> cameraDirectors = new List<CameraDirector>();
    public GameObject uiMonolithInfo;
    private RectTransform rectMonolithInfo;
    private Text txtMonolithCollected;
    private Text txtMonolithInstalled;
    private CanvasGroup cgMonolithInfo;
    private VolumetricFog fog;
    private FOWVolume fogVolume;
    private AudioMusicStreamer audioMusic;
    private DarkTonic.MasterAudio.PlaySoundResult mission20music;

    private int platformIndex;
    public int collectedMonoliths;
    /// <summary>
    /// installedMonoliths is the count shown in the panel and is raised by MonolithTempInstalled;
    /// finalInstalledMonoliths is raised by MonolithInstalled and ends the count at 20. Start sets
    /// both to 1.
    /// </summary>
    public int installedMonoliths;
    public int finalInstalledMonoliths;
    public int monolithLeft;
    public bool enemyPlatformCheck;
    private float nextCheck;
    private float checkInterval = 2;
    /// <summary>
    /// Enemy-layer objects that entered this object's trigger, added by OnTriggerEnter and removed
    /// by the EnemyPlatformCheck loop.
    /// </summary>
    public List<GameObject> enemyOnPlatform;
    public GameObject mainGroup;
    public TheRisingSettings settings;

    private void OnEnable()
    {
        EventManager.instance.AddListener<LanderLandedEvent>(Setup);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<LanderLandedEvent>(Setup);
    }

    #region START
    void Start()
    {
        //Settings
        settings = new TheRisingSettings();
        // If the JSON file is absent, settings stays the fresh instance created above, so every
        // resource level is 0.
        LoadJson(); //re-load values after scene restarts
        enemyOnPlatform = new List<GameObject>();
        collectedMonoliths = ProfileManager.instance.GetCollectedMonoliths();
        installedMonoliths = 1;
        finalInstalledMonoliths = 1;
        // monolithLeft starts at the profile's collected total and is lowered only by
        // MonolithTempInstalled.
        monolithLeft = collectedMonoliths;
        enemyPlatformCheck = true;
        // The coroutine keeps running every frame for as long as enemyPlatformCheck stays true.
        StartCoroutine(EnemyPlatformCheck());
    }
    #endregion

    #region UI INFO
    //WAIT FOR LANDING.
    private void Setup(LanderLandedEvent _event)
    {
        // Instantiates the panel and parents it to the main canvas with worldPositionStays false,
        // so it keeps its local layout; putting it first means later siblings draw over it.
        GameObject lmObject = Instantiate(uiMonolithInfo, Vector3.zero, Quaternion.identity);
        rectMonolithInfo = lmObject.GetComponent<RectTransform>();
        cgMonolithInfo = lmObject.GetComponent<CanvasGroup>();
        rectMonolithInfo.transform.SetParent(UIManager.Instance.mainCanvas.transform, false);
        rectMonolithInfo.transform.SetAsFirstSibling();
        rectMonolithInfo.anchoredPosition = new Vector3(90, -120);
        txtMonolithCollected = rectMonolithInfo.Find("txtCollected").GetComponent<Text>();
        txtMonolithInstalled = rectMonolithInfo.Find("txtInstalled").GetComponent<Text>();
        // The "/ 20" shown here is the same total at which MonolithInstalled ends the count.
        txtMonolithCollected.text = collectedMonoliths.ToString() + " / 20";
        txtMonolithInstalled.text = I2.Loc.LocalizationManager.GetTranslation("Global/MONOLITHINSTALLED").ToUpper() + ": " + installedMonoliths;
        // Fades the panel's canvas group alpha to 1 over 0.2 seconds.
        DOTween.To(() => cgMonolithInfo.alpha, x => cgMonolithInfo.alpha = x, 1, 0.2f);
    }

    public void MonolithInstalled(int _count)
    {
        // Example: at 18, a call with 2 gives exactly 20, raises the event with 19 and fades the
        // panel out. Any other total, including one that passes 20, raises the event with 1.
        finalInstalledMonoliths += _count;
        if (finalInstalledMonoliths == 20)
        {
            EventManager.instance.Raise(new Mission20MonolithInstalledEvent(19));
            DOTween.To(() => cgMonolithInfo.alpha, x => cgMonolithInfo.alpha = x, 0, 0.2f);
        }
        else
        {
            EventManager.instance.Raise(new Mission20MonolithInstalledEvent(1));
        }
        
        // The label is refreshed from installedMonoliths, which MonolithTempInstalled changes.
        txtMonolithInstalled.text = I2.Loc.LocalizationManager.GetTranslation("Global/MONOLITHINSTALLED").ToUpper() + ": " + installedMonoliths;
    }
    public void MonolithTempInstalled(int _count)
    {
        // Moves count from monolithLeft to installedMonoliths without touching the label; the next
        // MonolithInstalled call updates the display.
        installedMonoliths += _count;
        monolithLeft -= _count;
     
    }
    #endregion

    #region RISE UP
    public void Load(int _index, bool _lockGameOver)
    {
        // Runs as a coroutine because a stage change waits on the camera timeline delay, then 10
        // seconds, then 1 more second.
        StartCoroutine(LoadIE(_index, _lockGameOver));
    }

    IEnumerator LoadIE(int _index, bool _lockGameOver)
    {
        platformIndex = _index;
        // A null director skips both its timeline and the wait for its first entry's start delay.
        if(cameraDirectors[_index]!=null)
        {
            cameraDirectors[_index].StartTimeline();
            yield return new WaitForSeconds(cameraDirectors[_index].timeline[0].startDelay);
        }
        //Check Fog
        if (fog == null)
        {
            // The fog components are found once and cached for later stages.
            fog = FindObjectOfType<VolumetricFog>();
            fogVolume = FindObjectOfType<FOWVolume>();
        }

        // Stage 0 leaves credits as they are; stages 1 to 4 set credits to the matching settings
        // value, truncated from float to int.
        switch (platformIndex)
        {
            case 0:

                break;
            case 1:
                ResourcesManager.Instance.prop.credits = (int)settings.resourceLevel1;
                break;
            case 2:
                ResourcesManager.Instance.prop.credits = (int)settings.resourceLevel2;
                break;
            case 3:
                ResourcesManager.Instance.prop.credits = (int)settings.resourceLevel3;
                break;
            case 4:
                ResourcesManager.Instance.prop.credits = (int)settings.resourceLevel4;
                break;
        }

        //Handle Movement
        mainGroup.transform.DOMoveY(yPositions[_index], 15).SetEase(Ease.InOutSine).OnComplete(() =>
        {
            // Runs when the 15-second sine-eased rise of mainGroup to yPositions[_index]
            // completes, restarting the music stream that is stopped below.
            StartMusicStream();
        });

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("DoorMovement", mainGroup.transform);

        if(audioMusic==null)
        {
            audioMusic = FindObjectOfType<AudioMusicStreamer>();
        }
        
        // Streamed music stops for the rise; only stage 1 also starts a separate cue, whose result
        // is kept in mission20music.
        audioMusic.StopStream(null);
        if (_index == 1)
        {
            mission20music = DarkTonic.MasterAudio.MasterAudio.PlaySound("SuspeciousMusic");
        }

        EventManager.instance.Raise(new ChangeAmbientClipEvent(ChangeAmbientClipEvent.Type.room));

        // Later stages thicken the fog over 3 seconds and raise both the fog baseline and the fog
        // volume by 27 units over 15 seconds, in step with the rise. Stage 0 instead snaps the fog
        // to fixed starting values.
        if (_index > 0)
        {
            DOTween.To(() => fog.distance, x => fog.distance = x, 100, 3);
            DOTween.To(() => fog.distanceFallOff, x => fog.distanceFallOff = x, 1.5f, 3);

            DOTween.To(() => fog.baselineHeight, x => fog.baselineHeight = x, fog.baselineHeight + 27, 15);
            DOTween.To(() => fogVolume.transform.position, x => fogVolume.transform.position = x, new Vector3(fogVolume.transform.position.x, fogVolume.transform.position.y + 27, fogVolume.transform.position.z), 15);
        }
        else
        {
            fog.baselineHeight = 5;
            fogVolume.transform.position = new Vector3(0, 5, 0);
            fog.distance = 0;
            fog.distanceFallOff = 0;

        }
        
        // Spawning stops at once; from stage 2 on, a DespawnGlobalEvent is raised as well.
        WaveManager.Instance.StopWaveSpawner();
        if(_index>1)
        {
            EventManager.instance.Raise(new DespawnGlobalEvent());
        }
        // The wave swap happens 10 seconds in, while the 15-second rise is still under way.
        yield return new WaitForSeconds(10f);

        //Swith wavefiles
        WaveManager.Instance.lockGameOver = _lockGameOver;
        WaveManager.Instance.waveFileName = waveFileNames[_index];
        // Setup reads waveFileName, so the file name and lockGameOver have to be set before this
        // call.
        WaveManager.Instance.Setup(new OnGameInitSetupReady());
        //Reset Spawners
        for (int i = 0; i < WaveManager.Instance.spawnerPool.spawners.Count; i++)
        {
            // Each old spawner's UI indicator and spawner object are destroyed with one frame's
            // wait between them, so clearing n spawners takes n frames.
            if (WaveManager.Instance.spawnerPool.spawners[i].spawnIndicator.uiIndicator != null)
            {
                Destroy(WaveManager.Instance.spawnerPool.spawners[i].spawnIndicator.uiIndicator.gameObject);
            }
            yield return null;
            if (WaveManager.Instance.spawnerPool.spawners[i].spawner != null)
            { 
                Destroy(WaveManager.Instance.spawnerPool.spawners[i].spawner);
            }
        }

        //Setup new ones
        var spawners = spawnerGroups[_index].GetComponentsInChildren<SpawnerComponent>();
        
        // The stage group's SpawnerComponents are wired into the pool, and the game starts again
        // one second later.
        WaveManager.Instance.spawnerPool.SetupPathsManually(spawnerGroups[_index], spawners);
        yield return new WaitForSeconds(1f);

        EventManager.instance.Raise(new StartGameManuallyEvent());
    }
    #endregion 
    #region MUSIC
    void StartMusicStream()
    {
        audioMusic.StartStream(null);
    }
    #endregion

    #region Helpers, Checks
    IEnumerator EnemyPlatformCheck()
    {
        // Runs once per frame until enemyPlatformCheck is set to false.
        while (enemyPlatformCheck)
        {
            if (Time.time > nextCheck + checkInterval)
            {
                for (int i = 0; i < enemyOnPlatform.Count; i++)
                {
                    // An enemy is dropped once it is inactive or tagged "deactive".
                    if (!enemyOnPlatform[i].activeSelf || enemyOnPlatform[i].gameObject.tag == "deactive")
                    {
                        enemyOnPlatform.RemoveAt(i);
                    }
                }
            }
            yield return null;
        }
    }

    public void OnTriggerEnter(Collider _collider)
    {
        // Only colliders on the Enemy layer are recorded.
        if (_collider.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            enemyOnPlatform.Add(_collider.gameObject);
        }
    }
    #endregion
    #region SETTINGS
    /// <summary>
    /// Starting credits for stages 1 to 4, read from and written to TheRisingSettings.json.
    /// </summary>
    public class TheRisingSettings
    {
        public float resourceLevel1;
        public float resourceLevel2;
        public float resourceLevel3;
        public float resourceLevel4;
    }

    public void SaveSettings()
    {
        // Builds StreamingAssets/DLC/<dlcName>/Levels/<level>/settings/TheRisingSettings.json, the
        // same path LoadJson reads from.
        string filePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath, "DLC"), LevelName.Instance.dlcName), "Levels"), LevelName.Instance.level), "settings"), "TheRisingSettings.json");

        string json = string.Empty;
        // Indented output keeps the file hand-editable, and reference loops are skipped during
        // serialization.
        json = JsonConvert.SerializeObject(settings, Formatting.Indented, new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        });
        // WriteAllText replaces any existing file, and the settings folder must already exist.
        File.WriteAllText(filePath, json);
    }

    public void LoadJson()
    {
        string filePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath, "DLC"), LevelName.Instance.dlcName), "Levels"), LevelName.Instance.level), "settings"), "TheRisingSettings.json");
        if (!File.Exists(filePath))
        {
            return;
        }
        // Reads the whole file and replaces settings with the values deserialized from it.
        StreamReader reader = new StreamReader(filePath);
        string json = reader.ReadToEnd();
        reader.Close();
        settings = JsonConvert.DeserializeObject<TheRisingSettings>(json);
    }
    #endregion
}
