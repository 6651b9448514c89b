/*
 * Holds a crew unit's identity and its per-instance stats, and manages its pooled health bar. On
 * spawn the unit registers a temporary DB record keyed by its instance ID string. GetFloat and
 * SetFloat work on that record, while GetOriginalFloat reads the base record named by dataID.
 * GetFloat therefore needs OnSpawned to have run first. The health bar is spawned from the UI pool
 * on first use, then shown or hidden through GetHealthbar, CrewHit and the HUD events. On a first
 * birth the unit gets a random localized name.
 */
using PathologicalGames;
using UnityEngine;
using Apex.Units;
using Apex.Steering;
using DarkTonic.MasterAudio;
using I2.Loc;

public class CrewMember : MonoBehaviour {

    public CrewMemberFSM crewFSM;

    public RankingSystem crewRanking = new RankingSystem();

    public string name;
    public bool female = true;
    public bool isSpecial;

    [Header("DB")]
    public string dbSystemID;
    public string dbTempSystemID;
    public string dataID = string.Empty;

    public int instanceIDINT;
    public string instanceIDSTRING;

    public bool isSelected = false;

    public GameObject crewHud;
    public GameObject healthbar;
    public UICrewHealthbar healthbarScript;

    private Collider coll;

    public bool healthbarEnabled;
    public float healthbarTimeout = 3f;
    public float healthbarTime;

    public bool firstTimeBirth = true;

    private void OnEnable()
    {
        EventManager.instance.AddListener<SetHUDAllCrew>(ShowCrewHUD);
        EventManager.instance.AddListener<SetHUDRequiredCrew>(HideCrewHUD);
        EventManager.instance.AddListener<CrewUpgradeEvent>(CrewUpgrade);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<SetHUDAllCrew>(ShowCrewHUD);
        EventManager.instance.RemoveListener<SetHUDRequiredCrew>(HideCrewHUD);
        EventManager.instance.RemoveListener<CrewUpgradeEvent>(CrewUpgrade);
    }

    /// <summary>
    /// Upgrade events carry an instance ID; the matching unit re-reads "_MoveSpeed" from its record
    /// and applies it to the steering facade.
    /// </summary>
    void CrewUpgrade(CrewUpgradeEvent _event)
    {
        if(_event.id == instanceIDINT)
        {
            IUnitFacade facade = this.GetUnitFacade(true);
            facade.SetPreferredSpeed(GetFloat("_MoveSpeed"));
        }
    }

    public void OnSpawned()
    {
        isSelected = false;

        // The string form is the key for the temp DB record, so it must be set before
        // RegisterToTempSystem and any GetFloat call.
        instanceIDINT = this.gameObject.GetInstanceID();
        instanceIDSTRING = instanceIDINT.ToString();

        DBSystemManager.Instance.RegisterToTempSystem(dbSystemID, dbTempSystemID, dataID, instanceIDSTRING, gameObject);

        IUnitFacade facade = this.GetUnitFacade(true);
        facade.SetPreferredSpeed(GetFloat("_MoveSpeed"));

        coll = GetComponent<Collider>();

        // A new name is rolled only when firstTimeBirth is set, on the first spawn or after
        // CrewHit marks a death. A pooled unit that simply respawns keeps its name.
        if (firstTimeBirth) //name
        {
            float rand = Random.Range(0f, 1f);
            string nameType = string.Empty;

            // About 70% of rolls give a male name list, the rest a female one.
            if(rand < 0.7f)
            {
                nameType =  "CrewMale";
                female = false;
            }
            else
            {
                nameType =  "CrewFemale";
                female = true;
            }

            string[] keys = LocalizationManager.GetTermsList(nameType).ToArray();
            // Picks a random term key from the list (the upper bound is exclusive), then the next
            // line replaces it with its translated text.
            name = keys[Random.Range(0, keys.Length)];

            name = LocalizationManager.GetTranslation(name);

            firstTimeBirth = false;
        }
    }

    public void CreateHealthbar()
    {
        Transform crewHudClone = PoolManager.Pools["UI"].Spawn(PoolManager.Pools["UI"].prefabs["crewHealthbar"], this.transform.position, Quaternion.identity);

        crewHud = crewHudClone.gameObject;
        healthbar = crewHudClone.gameObject.transform.Find("Healthbar").gameObject;
        GameObject unitHealthbarParent = GameObject.Find("unitHealthbars");
        // Passing false keeps local coordinates, so the bar is positioned relative to the
        // "unitHealthbars" UI parent.
        crewHudClone.SetParent(unitHealthbarParent.transform, false);

        healthbarScript = crewHudClone.GetComponent<UICrewHealthbar>();
        healthbarScript.Activate(coll, GetComponent<CrewHit>(), this);

        healthbarEnabled = true;

        healthbarTime = Time.time + healthbarTimeout;
    }

    public void GetHealthbar(bool _enabled, bool _showValues = false)
    {
        // A living crew below max health always gets a visible bar. For example, 40 of 100 health
        // forces _enabled to true even if the caller asked to hide it.
        if (healthbarScript != null && healthbarScript.crewHit.crew.GetFloat("_Health") < healthbarScript.crewHit.crew.GetFloat("_MaxHealth") && healthbarScript.crewHit.crew.GetFloat("_Health") > 0)
        {
            _enabled = true;
        }

        GetHealthbarIntern(_enabled, true, _showValues);
    }

    void GetHealthbarIntern(bool _enabled, bool _active, bool _showValues)
    {
        // Creates the bar on first use. A bar whose object was deactivated is re-activated with
        // this unit's collider and CrewHit.
        if(healthbar == null)
        {
            CreateHealthbar();
        }
        else if(!healthbar.activeSelf)
        {
            healthbarScript.Activate(coll, GetComponent<CrewHit>(), this);
        }

        if (_enabled)
        {
            healthbarScript.enabled = true;
        }
        else if (!_enabled)
        {
            healthbarScript.enabled = false;
        }

        healthbarScript.healthbarGroup.gameObject.SetActive(_enabled);

        // Numeric values appear only when the infoboxes option is on; otherwise they stay hidden
        // whatever _showValues asks.
        if (OptionsManager.Instance.options.infoboxes)
        {
            healthbarScript.values.SetActive(_showValues);
        }
        else
        {
            healthbarScript.values.SetActive(false);
        }

        healthbarEnabled = _enabled;
        // Every show or hide restarts the timeout that LateUpdate in CrewHit checks.
        healthbarTime = Time.time + healthbarTimeout;
    }

    void ShowCrewHUD(SetHUDAllCrew _event)
    {
        // In these states and in AnalyzeMonolith the bar is shown without values; other states
        // leave it as it is.
        if (crewFSM.currentState == CrewMemberFSM.CrewStates.Idle || crewFSM.currentState == CrewMemberFSM.CrewStates.Attack || crewFSM.currentState == CrewMemberFSM.CrewStates.MoveToPosition)
        {
            GetHealthbarIntern(true, true, false);
        }
        else if(crewFSM.currentState == CrewMemberFSM.CrewStates.AnalyzeMonolith)
        {
            GetHealthbarIntern(true, false, false);
        }
    }

    void HideCrewHUD(SetHUDRequiredCrew _event)
    {
        GetHealthbarIntern(false, false, false);
    }

    public float GetFloat(string _key)
    {
        return DBSystemManager.Instance.ReturnFloatValue(dbTempSystemID, instanceIDSTRING, _key);
    }

    public float GetOriginalFloat(string _key)
    {
        // Reads from the base record by dataID, so temp-record changes such as damage or upgrades
        // are not seen here.
        float _value = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, dataID, _key);
        return _value;
    }
    public void SetFloat(string _key, float _value)
    {
        DBSystemManager.Instance.SetFloatValue(dbTempSystemID, instanceIDSTRING, _key, _value);
    }
}
