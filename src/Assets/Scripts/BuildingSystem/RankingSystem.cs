/*
 * Ranks up a special crew member and applies the bonus, either to the crew member itself or, when
 * building is set, to the building the crew occupies. Points arrive through AddRankPoint, and
 * UpgradeCrew raises the rank once they reach a threshold, then recalculates stats in
 * ModifyDataValues, updates visuals in CheckMaterial and raises upgrade and achievement events.
 * Records move between crew and building through AddRankingDataToCrew, AddRankingDataToBuilding
 * and the stack-like Get and PopRankingData; the first record decides rank and stats, and points
 * are scaled by buildingMultiplier while a building holds them.
 */
using DarkTonic.MasterAudio;
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;

public class RankingSystem : MonoBehaviour
{
    public Building building;
    public CrewMember crew;
    public SkinnedMeshRenderer crewRenderer;
    public SkinnedMeshRenderer[] crewChildRenderer;
    public GameObject boosterPrefab;
    private GameObject localBooster;

    public List<Texture2D> crewRankingTexture = new List<Texture2D>();
    public List<RankingData> rankingData = new List<RankingData>();

    public int upgradePoints = 0;
    public int buildingMultiplier = 6;
    public float valueMultiplier = 1.2f;

    private bool isActive = true;

    private void Start()
    {
        // Database values replace the inspector defaults, so thresholds and multipliers come from
        // the CREW entry once Start has run.
        upgradePoints = (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", "CREW", "_SpecialCrewPoints");
        buildingMultiplier = (int)DBSystemManager.Instance.ReturnFloatValue("DBUnits", "CREW", "_SpecialCrewPointsBldMultiplier");
        valueMultiplier = DBSystemManager.Instance.ReturnFloatValue("DBUnits", "CREW", "_SpecialCrewMultiplier");
    }

    public bool CheckPerk()
    {
        bool _bool = false;

        return _bool;
    }

    public void AddRankPoint(int _points)
    {
        if (!isActive)
        {
            return;
        }

        // Only the first record collects points.
        if (rankingData.Count > 0)
        {
            rankingData[0].rankPoints += _points;
            UpgradeCrew();
        }
    }

    public void UpgradeCrew()
    {
        // A building's threshold is scaled by buildingMultiplier to match the scaled points it
        // holds: upgradePoints 10 and multiplier 6 mean a crew member needs 10 points and a
        // building 60. rankingData must not be empty here, as index 0 is read directly.
        int _pointsMultiplier = 1;
        if (building != null)
        {
            _pointsMultiplier = buildingMultiplier;
        }

        // The rank check lets only rank 0 advance, so 1 is the highest rank reachable.
        if (((rankingData[0].currentRank + 1) < 2) && (rankingData[0].rankPoints >= upgradePoints * _pointsMultiplier))
        {
            rankingData[0].currentRank++;
            Transform _particles = PathologicalGames.PoolManager.Pools["Particles"].prefabs["psRankingUp1"];
            Vector3 _spawnPosition = transform.position;
            if (building != null)
            {
                // For a building the effect is moved 1.5 units along x and z from its origin.
                _spawnPosition = new Vector3(transform.position.x + 1.5f, transform.position.y, transform.position.z + 1.5f);
            }
            PathologicalGames.PoolManager.Pools["Particles"].Spawn(_particles, _spawnPosition, _particles.transform.rotation);
            MasterAudio.PlaySound3DAtTransformAndForget("crewUpgrade", this.transform);

            ModifyDataValues();
            CheckMaterial();
            int _id = 0;
            if (building != null)
            {
                _id = building.instanceIDINT;
            }
            else
            {
                _id = crew.instanceIDINT;
            }
            EventManager.instance.Raise(new CrewUpgradeEvent(_id));
            EventManager.instance.Raise(new AchievementEvent("ACH_FIRSTCREWUPGRADE", true));
            EventManager.instance.Raise(new AchievementEvent("ACH_10SPECIALCREWS", true));
        }
    }

    public void AddRankingDataToCrew(RankingData _data)
    {
        if (_data != null)
        {
            // A new record replaces the whole list, and points go back to crew scale by integer
            // division: 43 building points with multiplier 6 become 7. The record's health is
            // pushed into the crew's stats.
            rankingData = new List<RankingData>();
            RankingData _newData = new RankingData(_data);
            _newData.rankPoints /= buildingMultiplier;
            crew.SetFloat("_Health", _newData.health);
            crew.SetFloat("_MaxHealth", _newData.maxHealth);
            rankingData.Add(_newData);
        }
        else
        {
            // With no record, the existing first entry is reset to rank 0 with no points, so the
            // list must already hold one.
            rankingData[0].rankPoints = 0;
            rankingData[0].currentRank = 0;
        }
        if (!CheckPerk())
        {
            ModifyDataValues();
            CheckMaterial();
        }
    }

    public void AddRankingDataToBuilding(RankingData _data, float _health, float _maxHealth)
    {
        if (_data != null)
        {
            RankingData _newData = new RankingData(_data);
            // The record is copied and appended, so a building can hold several; points move to
            // building scale (7 becomes 42 with multiplier 6), and the record takes the health
            // passed in rather than its own.
            _newData.rankPoints *= buildingMultiplier;
            _newData.health = _health;
            _newData.maxHealth = _maxHealth;
            rankingData.Add(_newData);
        }

        // Landers keep records, but their stats and booster are never changed.
        if (!building.isLander)
        {
            ModifyDataValues();
            CheckMaterial();
        }
    }

    public RankingData GetRankingData()
    {
        // Returns the most recently added record without removing it; an empty list throws.
        RankingData _data = rankingData[rankingData.Count - 1]; ;
        return _data;
    }

    public RankingData PopRankingData()
    {
        // Removes the newest record and recomputes stats and visuals from what remains; on an
        // empty list only the visuals are refreshed and null is returned.
        if (rankingData.Count > 0)
        {
            RankingData _data = null;
            _data = rankingData[rankingData.Count - 1];
            rankingData.RemoveAt(rankingData.Count - 1);

            ModifyDataValues();
            CheckMaterial();

            return _data;
        }

        CheckMaterial();
        return null;
    }

    private void ModifyDataValues()
    {
        if (!isActive)
        {
            return;
        }

        // Stats are always recomputed from the database base value times valueMultiplier, never
        // from the current value, so repeated calls do not compound: base fire strength 20 with
        // multiplier 1.2 stays at 24.
        if (building != null)
        {
            if (building.isLander)
            {
                return;
            }

            if (rankingData.Count > 0)
            {
                if (rankingData[0].currentRank > 0)
                {
                    if (building.isDefence)
                    {
                        float _strength = DBSystemManager.Instance.ReturnFloatValue(building.dbSystemID, building.dataID[building.currentLevel], "_FireStrength");
                        _strength *= valueMultiplier;
                        building.SetFloat("_FireStrength", _strength);
                    }
                    else if (building.isExtractor)
                    {
                        float _strength = DBSystemManager.Instance.ReturnFloatValue(building.dbSystemID, building.dataID[building.currentLevel], "_MassProduction");
                        _strength *= valueMultiplier;
                        building.SetFloat("_MassProduction", _strength);
                    }
                }
                else
                {
                    // Rank 0 restores the base value; any building that is not defence gets its
                    // mass production reset.
                    if (building.isDefence)
                    {
                        building.SetFloat("_FireStrength", DBSystemManager.Instance.ReturnFloatValue(building.dbSystemID, building.dataID[building.currentLevel], "_FireStrength"));
                    }
                    else
                    {
                        building.SetFloat("_MassProduction", DBSystemManager.Instance.ReturnFloatValue(building.dbSystemID, building.dataID[building.currentLevel], "_MassProduction"));
                    }
                }
            }
            else
            {
                if (building.isDefence)
                {
                    building.SetFloat("_FireStrength", DBSystemManager.Instance.ReturnFloatValue(building.dbSystemID, building.dataID[building.currentLevel], "_FireStrength"));
                }
                else
                {
                    building.SetFloat("_MassProduction", DBSystemManager.Instance.ReturnFloatValue(building.dbSystemID, building.dataID[building.currentLevel], "_MassProduction"));
                }
            }
        }
        else
        {
            if (rankingData.Count > 0)
            {
                if (rankingData[0].currentRank > 0)
                {
                    // Crew stats start from the original values; attack range, fire strength, move
                    // speed and max health all scale by valueMultiplier.
                    float _attackRange = crew.GetOriginalFloat("_AttackRange");
                    float _strength = crew.GetOriginalFloat("_FireStrength");
                    float _moveSpeed = crew.GetOriginalFloat("_MoveSpeed");
                    float _currentMaxHealth = crew.GetOriginalFloat("_Health");
                    float _currentHealth = crew.GetFloat("_Health");

                    bool _fullHealth = false;
                    // Full health is judged against the original max health, before scaling.
                    if (_currentHealth >= _currentMaxHealth)
                    {
                        _fullHealth = true;
                    }


                    _attackRange *= valueMultiplier;
                    _strength *= valueMultiplier;
                    _moveSpeed *= valueMultiplier;
                    _currentMaxHealth *= valueMultiplier;

                    crew.SetFloat("_AttackRange", _attackRange);
                    crew.SetFloat("_FireStrength", _strength);
                    crew.SetFloat("_MoveSpeed", _moveSpeed);
                    crew.SetFloat("_MaxHealth", _currentMaxHealth);

                    // The first time a full-health crew member is upgraded it is marked special
                    // and topped up to the new maximum: original 100 becomes 120 at multiplier 1.2
                    // and health is set to 120. A damaged member keeps its health and is not
                    // marked, so a later call can still top it up.
                    if (!crew.isSpecial)
                    {
                        if (_fullHealth)
                        {
                            crew.isSpecial = true;
                            crew.SetFloat("_Health", _currentMaxHealth);
                        }
                    }
                }
                else
                {
                    // Rank 0 resets the four stats to their originals; current health is not
                    // changed.
                    float _attackRange = crew.GetOriginalFloat("_AttackRange");
                    float _strength = crew.GetOriginalFloat("_FireStrength");
                    float _moveSpeed = crew.GetOriginalFloat("_MoveSpeed");
                    float _currentMaxHealth = crew.GetOriginalFloat("_Health");

                    crew.SetFloat("_AttackRange", _attackRange);
                    crew.SetFloat("_FireStrength", _strength);
                    crew.SetFloat("_MoveSpeed", _moveSpeed);
                    crew.SetFloat("_MaxHealth", _currentMaxHealth);

                }
            }
            else
            {
                float _attackRange = crew.GetOriginalFloat("_AttackRange");
                float _strength = crew.GetOriginalFloat("_FireStrength");
                float _moveSpeed = crew.GetOriginalFloat("_MoveSpeed");
                float _currentMaxHealth = crew.GetOriginalFloat("_Health");

                crew.SetFloat("_AttackRange", _attackRange);
                crew.SetFloat("_FireStrength", _strength);
                crew.SetFloat("_MoveSpeed", _moveSpeed);
                crew.SetFloat("_MaxHealth", _currentMaxHealth);
            }
        }
    }

    private void CheckMaterial()
    {
        if (!isActive)
        {
            return;
        }

        if (building != null)
        {
            if (building.isLander)
            {
                return;
            }
            if (rankingData.Count > 0)
            {
                if (rankingData[0].currentRank > 0)
                {
                    // The booster effect is created once as a child of the building and later only
                    // reactivated.
                    if (localBooster == null)
                    {
                        localBooster = Instantiate(boosterPrefab, building.transform.position, Quaternion.identity);
                        localBooster.transform.parent = building.transform;
                    }                    
                    else
                    {
                        localBooster.SetActive(true);
                    }
                }
            }
            else
            {
                // Only an empty list hides the booster; a first record at rank 0 leaves it as it
                // is.
                if (localBooster != null)
                {
                    localBooster.SetActive(false);
                }
            }
        }
        else
        {
            if (crewRenderer != null)
            {
                // The texture is picked by rank, so crewRankingTexture needs an entry for each
                // reachable rank, indices 0 and 1. Reading Renderer.material gives this renderer
                // its own material instance, and that same instance is assigned to every child
                // renderer so they all show the rank texture.
                if (rankingData[0].currentRank > 0)
                {
                    crewRenderer.material.SetTexture("_MainTex", crewRankingTexture[rankingData[0].currentRank]);
                    for(int i = 0; i < crewChildRenderer.Length; i++)
                    {
                        crewChildRenderer[i].material = crewRenderer.material;
                    }
                }
                else
                {
                    crewRenderer.material.SetTexture("_MainTex", crewRankingTexture[rankingData[0].currentRank]);
                    for (int i = 0; i < crewChildRenderer.Length; i++)
                    {
                        crewChildRenderer[i].material = crewRenderer.material;
                    }
                }
            }
        }
    }
}
