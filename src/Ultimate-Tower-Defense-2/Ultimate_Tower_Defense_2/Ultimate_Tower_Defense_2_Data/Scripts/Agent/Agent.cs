/*
 * A pooled agent component that drives its sub-behaviours from Unity's frame callbacks and keeps
 * its stats in the DB system. On each spawn, Setup registers the object under its instance ID in a
 * temp system. It then copies base health and shield (scaled in skirmish mode) into that
 * per-instance record and into AgentHit, and sets the move speed. GetFloat and SetFloat work on
 * the per-instance copy, while GetOriginalFloat reads base data by dataID. The healthbar is
 * spawned from the UI pool on the first GetHealthbar call and reused after that; the Twitch tag
 * state is cleared on despawn.
 */
using UnityEngine.PostProcessing;
using UnityEngine;
using PathologicalGames;

namespace AgentBehaviour
{
    public class Agent : MonoBehaviour
    {
        /// <summary>
        /// Update and LateUpdate call these sub-components with no null checks, so each must be
        /// assigned before the first frame.
        /// </summary>
        public AgentCrowd agentCrowd;
        public AgentHit agentHit;
        public AgentGravity agentGravity;
        public AgentTargetSearch agentTargetSearch;
        public AgentPath agentPath;
        public AgentAnimations agentAnimations;

        public SkinnedMeshRenderer mesh;

        [Header("DB")]
        public string dbSystemID;
        /// <summary>
        /// DB system that holds per-instance copies, keyed by instanceIDSTRING; GetFloat and
        /// SetFloat use it.
        /// </summary>
        public string dbTempSystemID;
        /// <summary>
        /// Record key for base values; Setup also lowercases it to restore the tag of a deactivated
        /// agent.
        /// </summary>
        public string dataID;
        public int instanceIDINT;
        /// <summary>
        /// Setup sets this from the object's instance ID, so it is empty until the first spawn.
        /// </summary>
        public string instanceIDSTRING;

        public int spawnerMember;

        public Rigidbody rigid;
        /// <summary>
        /// If this is left unassigned, Start and CreateHealthbar fill it from the GameObject.
        /// </summary>
        public Collider collider;
        public GameObject[] shootPositions;
        public Transform projectile;
        public GameObject explosion;

        public GameObject model;
        public GameObject healthbar;
        /// <summary>
        /// Stays null until CreateHealthbar spawns a healthbar.
        /// </summary>
        public UIAgentHealthbar healthbarScript;

        public bool isSelected;
        public bool isTwitchSpawn;
        /// <summary>
        /// Name shown in the healthbar's name tag while isTwitchSpawn is true.
        /// </summary>
        public string twitchTag = string.Empty;

        private void Start()
        {
            if (collider == null)
            {
                collider = GetComponent<Collider>();
            }
        }

        /// <summary>
        /// Runs on each spawn; all per-spawn state is rebuilt in Setup, so a reused pooled instance
        /// starts from base values.
        /// </summary>
        public void OnSpawned()
        {
            Setup();
        }

        /// <summary>
        /// Clears the Twitch state and name tag so the next reuse of this instance does not show
        /// the previous name.
        /// </summary>
        private void OnDespawned()
        {
            isTwitchSpawn = false;
            twitchTag = string.Empty;

            if (healthbarScript != null)
            {
                if (healthbarScript.txtTwitchNameTag != null)
                {
                    healthbarScript.txtTwitchNameTag.text = string.Empty;
                    healthbarScript.txtTwitchNameTag.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Per frame the order is crowd movement, then path, then target search.
        /// </summary>
        private void Update()
        {
            agentCrowd.UpdateLoop();
            agentPath.UpdateLoop();
            agentTargetSearch.UpdateLoop();
        }

        /// <summary>
        /// Gravity runs after every Update, so it acts on the position the crowd and path steps
        /// produced this frame.
        /// </summary>
        private void LateUpdate()
        {
            agentGravity.LateUpdateLoop();
        }

        private void Setup()
        {
            isSelected = false;

            // A "deactive" tag marks a disabled agent; the tag is rebuilt from the lowercased
            // dataID and the collider is switched back on.
            if (transform.tag == "deactive")
            {
                transform.tag = dataID.ToLower();
                GetComponent<Collider>().enabled = true;
            }

            // The instance ID must be set before registration, because its string form is the key
            // of the temp record.
            instanceIDINT = gameObject.GetInstanceID();
            instanceIDSTRING = instanceIDINT.ToString();

            // The temp record must exist before the SetFloat calls below write health and shield
            // into it.
            DBSystemManager.Instance.RegisterToTempSystem(dbSystemID, dbTempSystemID, dataID, instanceIDSTRING, gameObject);

            // Base values here already include any skirmish multiplier from GetOriginalFloat.
            agentHit.health = GetOriginalFloat("_Health");
            agentHit.shield = GetOriginalFloat("_Shield");

            SetFloat("_Health", agentHit.health);
            SetFloat("_Shield", agentHit.shield);

            // Max values equal the starting values, so every spawn begins at full health and
            // shield.
            agentHit.maxHealth = agentHit.health;
            agentHit.maxShield = agentHit.shield;

            agentCrowd.SetSpeed(GetOriginalFloat("_MoveSpeed"));

            if (LevelManager.Instance.levelProperties.enableLights)
            {
                // sharedMaterial is changed, so the tint applies to every renderer using this
                // material; 200/255 is about 0.78 grey when lights are on, and white otherwise.
                agentHit.agentRenderer.sharedMaterial.SetColor("_Color", new Color(200f / 255f, 200f / 255f, 200f / 255f, 1));
            }else
            {
                agentHit.agentRenderer.sharedMaterial.SetColor("_Color", new Color(1, 1, 1, 1));
            }

        }

        private void CreateHealthbar(bool _showValues, bool _showHealth)
        {
            // Returns while paused and leaves healthbar null, so a later GetHealthbar call tries
            // to create it again.
            if (UIManager.Instance.gamePause == true) { return; }

            Transform obj = PoolManager.Pools["UI"].Spawn(PoolManager.Pools["UI"].prefabs["unitHealthbar"], transform.position, Quaternion.identity);

            healthbar = obj.gameObject;

            GameObject unitHealthbarGroup = UIManager.Instance.unitHealthbarGroup;

            // Passing false to SetParent keeps the local values rather than the world position
            // when the bar is moved under the healthbar group.
            obj.SetParent(unitHealthbarGroup.transform, false);
            healthbarScript = obj.GetComponent<UIAgentHealthbar>();

            if (collider == null)
            {
                collider = GetComponent<Collider>();
            }

            healthbarScript.Activate(collider, GetComponent<AgentHit>(), GetComponent<Agent>());

            // The values panel is shown only when the infoboxes option is on; otherwise it stays
            // hidden whatever _showValues is.
            if (OptionsManager.Instance.options.infoboxes)
            {
                healthbarScript.values.SetActive(_showValues);
            }
            else
            {
                healthbarScript.values.SetActive(false);
            }

            healthbarScript.rtHealthBarGroup.gameObject.SetActive(_showHealth);

            // A Twitch spawn forces the bar visible with its name tag.
            if (isTwitchSpawn)
            {
                healthbar.SetActive(true);
                healthbarScript.txtTwitchNameTag.gameObject.SetActive(true);
                healthbarScript.txtTwitchNameTag.text = twitchTag;
            }
        }

        /// <summary>
        /// The first call creates the bar and ignores _enable; later calls toggle the existing bar,
        /// and Twitch spawns stay visible whatever _enable is.
        /// </summary>
        public void GetHealthbar(bool _enable, bool _showValues, bool _showHealth)
        {
            if (healthbar == null)
            {
                CreateHealthbar(_showValues, _showHealth);
            }
            else
            {
                if (isTwitchSpawn)
                {
                    healthbar.SetActive(true);
                    healthbarScript.txtTwitchNameTag.gameObject.SetActive(true);
                    healthbarScript.txtTwitchNameTag.text = twitchTag;
                }
                else
                {
                    healthbar.SetActive(_enable);
                }
                
                healthbarScript.rtHealthBarGroup.gameObject.SetActive(_showHealth);

                if (OptionsManager.Instance.options.infoboxes)
                {
                    if (healthbarScript != null)
                    {
                        healthbarScript.values.SetActive(_showValues);
                    }
                }
                else
                {
                    if (healthbarScript != null)
                    {
                        healthbarScript.values.SetActive(false);
                    }
                }
            }
        }

        public void SetTwitchTag(string _name, string _color)
        {
            isTwitchSpawn = true;
            twitchTag = _name;
            // Shows the bar with the name tag but without the values panel or the health group.
            GetHealthbar(true, false, false);
        }

        public float GetFloat(string _key)
        {
            return DBSystemManager.Instance.ReturnFloatValue(dbTempSystemID, instanceIDSTRING, _key);
        }

        /// <summary>
        /// Only 7-character keys go on to the skirmish checks, which covers "_Health" and
        /// "_Shield"; the compares ignore case. Example: base health 100 with multiplier 0.5 gives
        /// 100 + 50 = 150; a multiplier of 0 leaves it unchanged. Any other key returns the
        /// unscaled base value.
        /// </summary>
        public float GetOriginalFloat(string _key)
        {
            if (_key.Length == 7 && LevelName.Instance.skirmishMode)
            {
                if (string.Compare(_key, "_Health", true) == 0)
                {
                    float health = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, dataID, _key);
                    health += (health * WaveManager.Instance.skirmishHealthMultiplier);
                    return health;
                }
                else if (string.Compare(_key, "_Shield", true) == 0)
                {
                    float shield = DBSystemManager.Instance.ReturnFloatValue(dbSystemID, dataID, _key);
                    shield += (shield * WaveManager.Instance.skirmishShieldMultiplier);
                    return shield;
                }
                else
                {
                    return DBSystemManager.Instance.ReturnFloatValue(dbSystemID, dataID, _key);
                }
            }
            else
            {
                return DBSystemManager.Instance.ReturnFloatValue(dbSystemID, dataID, _key);
            }

        }

        /// <summary>
        /// Writes only the per-instance copy; base values read by GetOriginalFloat stay unchanged.
        /// </summary>
        public void SetFloat(string _key, float _value)
        {
            DBSystemManager.Instance.SetFloatValue(dbTempSystemID, instanceIDSTRING, _key, _value);
        }

    }
}
