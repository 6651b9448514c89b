/*
 * Turns a finished building into its mined, higher-level form and scatters mines around it.
 * InstallMines starts a coroutine that marks the building as upgrading and shows a construction
 * site for the build time. When that time ends, the coroutine hides the site and flags the mines
 * as installed, after re-enabling the building if crew and hub conditions hold. It then advances
 * the level, rescales health to the DRONES_4 maximum, parents a shield under this object and calls
 * Spawning. Spawning reads distance and radius from the database, destroys earlier mines and
 * places new ones on Poisson disc samples clipped to a circle. SpawningTest does the same using
 * the inspector values.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using DarkTonic.MasterAudio;
using Apex.WorldGeometry;

public class MinesSpawning : MonoBehaviour {
    public Building building;
    public GameObject mine;
    public GameObject center;
    public LayerMask layerMask;
    public GameObject shieldPrefab;

    public float radius;
    public int totalCount;
    /// <summary>
    /// Starts equal to totalCount at each spawn and is lowered only by RemoveMine.
    /// </summary>
    public int currentCount;
    private int width;
    private int height;
    public float distance = 0.5f;

    /// <summary>
    /// Mines created here, destroyed and replaced on every respawn.
    /// </summary>
    private List<GameObject> mines = new List<GameObject>();

    public void InstallMines(float _buildTime, Building _building)
    {
        StartCoroutine(InstallMinesIE(_buildTime, _building));
    }

    private IEnumerator InstallMinesIE(float _buildTime, Building _building)
    {
        // Stays true for the whole build wait.
        _building.isUpgrading = true;

        // BUILDING LEVEL INSTALLING
        Bounds _bounds = _building.levels[_building.currentLevel].go[0].gameObject.GetComponent<Collider>().bounds;
        BuildManager.Instance.CreateConstructionSite(_building.instanceIDINT, _building.dataID[_building.currentLevel], _building.transform, _bounds, _building);

        float _startTime = Time.time;

        while (Time.time < _startTime + _buildTime)
        {
            yield return null;
        }

		// Enables the building only when the crew exactly matches the requirement and a hub is
		// connected.
		if (_building.currentCrewCount == (int)_building.GetFloat("_CrewRequired")  && _building.connectedHub != null)
		{
			EventManager.instance.Raise (new EnableBuildingEvent (_building.instanceIDINT, _building.dataID[_building.currentLevel]));
		}

        BuildManager.Instance.HideConstructionSite(_building.instanceIDINT, _building.transform, _bounds, _building);

        _building.isUpgrading = false;
        _building.isMinesInstalled = true;

        MasterAudio.PlaySound3DAtTransformAndForget("SpecialUpgradeInstall", transform);

        // FX
        Transform _installFx = PoolManager.Pools["Particles"].prefabs["TowerSpecializationFX"];
        PoolManager.Pools["Particles"].Spawn(_installFx, _building.prop.centerObject.transform.position, _installFx.transform.rotation);

        // ESTO ES POR SI UN HIPOTETICO EVENTO HACIENDO EL DEFCON MAX DRONHUB
        float _oldHealth = _building.GetFloat("_Health");
        float _oldMaxHealth = _building.GetOriginalFloat("_Health");

        // The level advances only if a next one exists. The previous level's object and renderer
        // are then copied into the new slot so the model stays the same.
        if (_building.currentLevel+1 < _building.levels.Count)
            _building.currentLevel++;

        _building.levels[_building.currentLevel].go[0] = _building.levels[_building.currentLevel-1].go[0];
        _building.levels[_building.currentLevel].meshRenderer = _building.levels[_building.currentLevel-1].meshRenderer;
        // ESTO ES POR SI UN HIPOTETICO EVENTO HACIENDO EL DEFCON MAX DRONHUB

        if (_oldMaxHealth - _oldHealth <= 0)
        {
            float _value = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "DRONES_4", "_Health");

            _building.SetFloat("_Health", _value);
            _building.buildingHit.maxHealth = _value;
        }
        else
        {
            // LEVEL UP DRONHUB
            // ADJUST HEALTH ACCORDING TO DEFCON

            float _newMaximumHealth = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "DRONES_4", "_Health");

            // Keeps the damage ratio. For example, 60 of 100 health with a new maximum of 150
            // becomes floor(150 × 60 / 100) = 90.
            float _adjustedHealth = Mathf.Floor(_newMaximumHealth * _oldHealth / _oldMaxHealth);

            _building.SetFloat("_Health", _adjustedHealth);
            _building.buildingHit.maxHealth = _newMaximumHealth;
        }
		
        /// ********
        /// LEVEL 4 SHIELD PREFAB SHOULD BE INSTALLED
        GameObject _shield = Instantiate(shieldPrefab, Vector3.zero, Quaternion.identity);
        _shield.transform.parent = this.transform;
        _shield.transform.localPosition = Vector3.zero;
        /// ********

        Spawning();
    }

    public void Spawning()
    {
        distance = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINES", "_Distance");
        radius = DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINES", "_Radius");

        for (int i = 0; i < mines.Count; i++)
        {
            if (mines[i] != null)
                Destroy(mines[i]);
        }
        mines = new List<GameObject>();

        totalCount = 0;
        currentCount = 0;

        // The cast happens before doubling, so a radius of 4.7 gives 8.
        width = (int)radius*2;
        height = (int)radius*2;

        PoissonDiscSampler generator = new PoissonDiscSampler(width, height, distance);

        foreach (Vector2 sample in generator.Samples())
        {
            // Integer halving centers the sample square on center. For example, a width of 8
            // shifts samples by 4.
            Vector3 _position = center.transform.position - new Vector3(width / 2, 0, height / 2) + new Vector3(sample.x, 0, sample.y);
            Vector3 _position2 = _position;
            RaycastHit _hit;
            // The ray drops from y = 10 over 100 units against layerMask, and samples it misses
            // are skipped.
            if (Physics.Raycast(new Vector3(_position.x, 10, _position.z), -Vector3.up, out _hit, 100, layerMask))
            {

                _position2 = _hit.point;

                // The distance is measured only on the horizontal plane, so corner samples outside
                // the circle are dropped.
                var _dist = Vector3.Distance(new Vector3(_position2.x, 0, _position2.z), new Vector3(center.transform.position.x, 0, center.transform.position.z));

                if (_dist < radius)
                {
                    // Turns the mine's up axis onto the surface normal.
                    GameObject _go = Instantiate(mine, _position2, Quaternion.FromToRotation(mine.transform.up, _hit.normal));
                    _go.GetComponent<Mines>().mineController = this;
                    _go.transform.parent = this.transform;
                    mines.Add(_go);
                    totalCount++;
                    currentCount++;
                }
            }
        }
    }

    public void SpawningTest()
    {
        for (int i = 0; i < mines.Count; i++)
        {
            if (mines[i] != null)
                Destroy(mines[i]);
        }
        mines = new List<GameObject>();

        totalCount = 0;
        currentCount = 0;

        width = (int)radius * 2;
        height = (int)radius * 2;

        // Uses the radius and distance already set on this component instead of database values.
        PoissonDiscSampler generator = new PoissonDiscSampler(width, height, distance);

        foreach (Vector2 sample in generator.Samples())
        {
            Vector3 _position = center.transform.position - new Vector3(width / 2, 0, height / 2) + new Vector3(sample.x, 0, sample.y);
            Vector3 _position2 = _position;
            RaycastHit _hit;
            if (Physics.Raycast(new Vector3(_position.x, 10, _position.z), -Vector3.up, out _hit, 100, layerMask))
            {
                // Unlike Spawning, a missed ray keeps the sample at its flat position, and the
                // radius check runs either way.
                _position2 = _hit.point;
            }

            var _dist = Vector3.Distance(new Vector3(_position2.x, 0, _position2.z), new Vector3(center.transform.position.x, 0, center.transform.position.z));

            if (_dist < radius)
            {
                GameObject _go = Instantiate(mine, _position2, Quaternion.FromToRotation(mine.transform.up, _hit.normal));
                _go.GetComponent<Mines>().mineController = this;
                _go.transform.parent = this.transform;
                mines.Add(_go);
                totalCount++;
                currentCount++;
            }
        }
    }

    public void RemoveMine()
    {
        // Only currentCount changes, so totalCount still holds the number placed.
        currentCount--;
    }

}
