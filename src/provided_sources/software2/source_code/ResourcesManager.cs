/*
 * Tracks the player's credits and crew and builds resource fields from a per-level map file. Game
 * events drive it: OnStartGameEvent resets the counters and starts a coroutine that applies net
 * production once per cRateStep seconds. OnGameInitSetupReady loads the field positions and spawns
 * one object per position. Credit changes from other systems go through the Add, Remove, Buy and
 * Sell methods, which share the maxCreditLevel cap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Newtonsoft.Json;
using MovementEffects;

public class ResourcesManager : MonoBehaviour
{
    static ResourcesManager instance;
    /// <summary>
    /// Lazy singleton: it returns the cached instance, else finds one in the scene, else creates a
    /// new GameObject carrying the component.
    /// </summary>
    public static ResourcesManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(ResourcesManager)) as ResourcesManager;

                if (instance == null)
                {
                    instance = new GameObject("_ResourcesManager").AddComponent<ResourcesManager>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Credit and crew counters. creditsAmount is the net change applied on each tick; the Total
    /// fields accumulate over the session.
    /// </summary>
    [System.Serializable]
    public class Properties
    {
        public int credits;
        public int creditsAmount;
        public int creditsConsumption;
        public int creditsProduction;
        public int creditsGatheredTotal;
        public int creditsSpendTotal;
        public int crewPool;
        public int crewAvailable;
        public int crewInAction;
        public int crewKilled;
    }

    /// <summary>
    /// Upper clamp applied by every method that adds credits.
    /// </summary>
    public int maxCreditLevel = 9999;
    public LayerMask layerMask;
    /// <summary>
    /// Time.time at which the next tick is due. It starts at 0, so the first loop iteration ticks
    /// immediately.
    /// </summary>
    float cRate;
    float cRateStep = 1.0f;
    int originalCreditsLevel;

    public Properties prop = new Properties();
    [System.Serializable]
    public class ResourceFields
    {
        public List<Vector3> fields;
    }
    public ResourceFields resourceFields;
    public GameObject resourcefieldObject, resourcefieldObjectSkirmish;

    bool active = true;
    /// <summary>
    /// Spawned field objects, kept index-aligned with resourceFields.fields; RemoveField depends on
    /// that alignment.
    /// </summary>
    public List<GameObject> fieldGO;

    /// <summary>
    /// Subscribes while enabled and unsubscribes in OnDisable, so a disabled manager ignores game
    /// start and setup events.
    /// </summary>
    public void OnEnable()
    {
        EventManager.instance.AddListener<OnStartGameEvent>(StartManager);
        EventManager.instance.AddListener<OnGameInitSetupReady>(BuildResourceFields);
    }

    public void OnDisable()
    {
        EventManager.instance.RemoveListener<OnStartGameEvent>(StartManager);
        EventManager.instance.RemoveListener<OnGameInitSetupReady>(BuildResourceFields);
    }

    /// <summary>
    /// Session totals always reset. Credits and crew are set from level data only when no savepoint
    /// was loaded, and the crew pool includes LevelManager.additionalCrew.
    /// </summary>
    public void StartManager(OnStartGameEvent _event)
    {
        prop.crewKilled = 0;
        prop.creditsGatheredTotal = LevelManager.Instance.levelProperties.startMass;
        prop.creditsSpendTotal = 0;
        if (!FindObjectOfType<SaveManager>().savepointLoaded) // a loaded savegame keeps its credits and crew
        {
            prop.credits = LevelManager.Instance.levelProperties.startMass;
            prop.crewAvailable = LevelManager.Instance.levelProperties.startCrewPool + LevelManager.Instance.additionalCrew;
            prop.crewPool = LevelManager.Instance.levelProperties.startCrewPool + LevelManager.Instance.additionalCrew; //Max pool size
        }
        originalCreditsLevel = LevelManager.Instance.levelProperties.startMass;
        Timing.RunCoroutine(CreditsCounter());
    }

    /// <summary>
    /// On each tick, production minus consumption is added and clamped to [0, maxCreditLevel].
    /// Gathered total grows by the full amount even when clamped at the top, but is untouched when
    /// credits drop to 0. For example, 9990 plus 20 gives 9999 with gathered +20, and 5 minus 10
    /// gives 0.
    /// </summary>
    IEnumerator<float> CreditsCounter()
    {
        while (active)
        {
            if (Time.time > cRate)
            {
                prop.creditsAmount = prop.creditsProduction -  prop.creditsConsumption;
                cRate = Time.time + cRateStep;
                if (prop.credits + prop.creditsAmount > 0)
                {
                    if (prop.credits + prop.creditsAmount <= maxCreditLevel)
                    {
                        prop.credits += prop.creditsAmount;
                        prop.creditsGatheredTotal += prop.creditsAmount;
                    }
                    else
                    {
                        prop.credits = maxCreditLevel;
                        prop.creditsGatheredTotal += prop.creditsAmount;
                    }

                }
                else
                {
                    prop.credits = 0;
                }
                // Raised every tick, including when credits hit 0, so building availability is
                // re-checked on each change.
                EventManager.instance.Raise(new CheckAvailableBuildings());
            }
            // Yields control so the loop resumes on a later frame and checks the timer again.
            yield return 0.0f;
        }
    }

    /// <summary>
    /// Same clamp as AddCredits: the balance caps at maxCreditLevel while gathered total still
    /// counts the full amount.
    /// </summary>
    public void AddTwitchCredits(int _credits)
    {
        if (prop.credits + _credits >= maxCreditLevel)
        {
            prop.credits = maxCreditLevel;
        }
        else
        {
            prop.credits += _credits;
        }

        prop.creditsGatheredTotal += _credits;
    }

    public void AddCredits(int _credits)
    {
        if (prop.credits + _credits >= maxCreditLevel)
        {
            prop.credits = maxCreditLevel;
        }
        else
        {
            prop.credits += _credits;
        }

        prop.creditsGatheredTotal += _credits;
    }

    /// <summary>
    /// No lower clamp here. A value above the balance leaves it negative until the next
    /// CreditsCounter tick, which sets a non-positive result to 0.
    /// </summary>
    public void RemoveCredits(int _credits)
    {
        prop.credits -= _credits;
        prop.creditsSpendTotal += _credits;
    }

    public void BuyBuilding(int _price)
    {
        prop.credits -= _price;
        prop.creditsSpendTotal += _price;
    }

    /// <summary>
    /// Capped at maxCreditLevel, but gathered total counts the full return in both branches.
    /// </summary>
    public void SellBuilding(int _returnPrice)
    {
        if (prop.credits + _returnPrice >= maxCreditLevel)
        {
            prop.creditsGatheredTotal += _returnPrice;
            prop.credits = maxCreditLevel;
        }
        else
        {
            prop.credits += _returnPrice;
            prop.creditsGatheredTotal += _returnPrice;
        }
    } 

    /// <summary>
    /// Writes to StreamingAssets/DLC/&lt;dlcName&gt;/Levels/&lt;level&gt;/settings/resfieldmap.map,
    /// the same file BuildResourceFields reads.
    /// </summary>
    public void SaveResourceFile()
    {
        Debug.Log("save");
        string path = string.Empty;	
	    path = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(Application.streamingAssetsPath, "DLC"), LevelName.Instance.dlcName), "Levels"), LevelName.Instance.level), "settings"), "resfieldmap.map");
 
        // ReferenceLoopHandling.Ignore makes Json.NET skip members that would loop back into an
        // object already being written, rather than throw.
        var json = JsonConvert.SerializeObject(resourceFields, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        File.WriteAllText(path, json);
    }
    
     /// <summary>
     /// If the map file is missing, it returns without spawning, and resourceFields keeps whatever
     /// it already held.
     /// </summary>
     public void BuildResourceFields(OnGameInitSetupReady _event)
    {  
		string loadPath = string.Empty;
		loadPath = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(Application.streamingAssetsPath, "DLC"), LevelName.Instance.dlcName), "Levels"), LevelName.Instance.level), "settings"), "resfieldmap.map");

        if (!File.Exists(loadPath))
        {
            return;
        }   
        StreamReader reader = new StreamReader(loadPath);
        string json = reader.ReadToEnd();
        reader.Close();
        resourceFields = JsonConvert.DeserializeObject<ResourceFields>(json);
        BuildResources();
    }

    /// <summary>
    /// Each field gets a random yaw in steps of 20 degrees, from 20 to 340 (Random.Range(1, 18)
    /// gives 1..17). It is then dropped onto the layerMask surface within 100 units below the
    /// stored point. On a miss it stays at the stored point.
    /// </summary>
    public void BuildResources()
    {
        if (resourceFields.fields != null)
        {
            fieldGO = new List<GameObject>();
            for (int i = 0; i < resourceFields.fields.Count; i++)
            {
                int randomrotation = Random.Range(1, 18);
                Quaternion rotation = Quaternion.Euler(new Vector3(0, randomrotation * 20, 0));
                GameObject fieldGo = Instantiate(resourcefieldObject, resourceFields.fields[i], rotation);
                RaycastHit hit = new RaycastHit();             

                if (Physics.Raycast(resourceFields.fields[i], Vector3.down, out hit, 100f, layerMask))
                {
                    fieldGo.transform.position = hit.point;
                }

                GridProjectionSystem gridprojetion = fieldGo.GetComponentInChildren<GridProjectionSystem>();
                gridprojetion.Generate(true, false, false, string.Empty);
                // Parenting under the manager keeps the spawned fields grouped with it.
                fieldGo.transform.parent = this.transform;
                fieldGO.Add(fieldGo);
            }
        }
        else
        {
            // An empty list lets later calls such as RemoveField iterate without a null check.
            resourceFields.fields = new List<Vector3>();
        }
    }

    /// <summary>
    /// Same as BuildResources but spawns the skirmish prefab, and logs the field count or the null
    /// case.
    /// </summary>
    public void BuildResourcesSkirmish()
    {
        if (resourceFields.fields != null)
        {
            Debug.Log("build resource fields " + resourceFields.fields.Count);
            fieldGO = new List<GameObject>();
            for (int i = 0; i < resourceFields.fields.Count; i++)
            {
                int randomrotation = Random.Range(1, 18);
                Quaternion rotation = Quaternion.Euler(new Vector3(0, randomrotation * 20, 0));
                GameObject fieldGo = Instantiate(resourcefieldObjectSkirmish, resourceFields.fields[i], rotation);
                RaycastHit hit = new RaycastHit();

                if (Physics.Raycast(resourceFields.fields[i], Vector3.down, out hit, 100f, layerMask))
                {
                    fieldGo.transform.position = hit.point;
                }

                GridProjectionSystem gridprojetion = fieldGo.GetComponentInChildren<GridProjectionSystem>();
                gridprojetion.Generate(true, false, false, string.Empty);
                fieldGo.transform.parent = this.transform;
                fieldGO.Add(fieldGo);
            }
        }
        else
        {
            Debug.Log("res fields are null");
            resourceFields.fields = new List<Vector3>();
        }
    }

    /// <summary>
    /// Matches on horizontal distance only: a squared XZ distance below 1 means within one unit,
    /// whatever the height. The matching entries are removed from both lists at the same index.
    /// </summary>
    public void RemoveField(Vector3 _pos)
    {
        for (int i = 0; i < resourceFields.fields.Count; i++)
        {
            float distance = (new Vector2(resourceFields.fields[i].x, resourceFields.fields[i].z) - new Vector2(_pos.x, _pos.z)).sqrMagnitude;

            if (distance < 1)
            {
                resourceFields.fields.RemoveAt(i);
                if (i < fieldGO.Count)
                {
                    fieldGO.RemoveAt(i);
                }
            }
        }
    }
}
