/*
 * Powers the buildings around a hub. SetupHUB finds buildings inside a sphere of radius _HubRadius
 * and spends the hub's energy production on them in the order the colliders come back. Buildings
 * with a full crew are enabled, and buildings the remaining energy can't cover are disabled. The
 * powered non-hub buildings are recorded in buildingList. That list is later used to disable them
 * when the hub is sold, destroyed or disabled, and to request cables again after an upgrade. When
 * the SUPERCHARGE perk is present, cablePositions gets an extra connector slot,
 * additionalPosition, and all connectors are spaced evenly around the hub.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using PathologicalGames;

public class Hub : MonoBehaviour 
{
    /// <summary>
    /// The hub's own Building; every event handler compares incoming ids against its instanceIDINT.
    /// </summary>
    public Building building;
    /// <summary>
    /// Non-hub buildings powered by the last SetupHUB run; SetupHUB replaces it with a new list
    /// each time, so entries from an earlier scan don't survive.
    /// </summary>
    public List<Building> buildingList = new List<Building>();
    /// <summary>
    /// Index order matters: connector i is rotated to i * (360 / Count) degrees, and the perk slot
    /// is appended last wherever it is added, which lets UpdatePerk drop it with RemoveAt(Count -
    /// 1).
    /// </summary>
    public List<HubCablePositions> cablePositions = new List<HubCablePositions>();
    public LayerMask layerMask;
    public LayerMask resourceLayer;

    public Projector projector;

	/// <summary>
	/// Energy still unspent during a SetupHUB scan; it starts at the hub's original
	/// _EnergyProduction and drops by each accepted building's consumption.
	/// </summary>
	public int localEnergy;
    public int localCrewPool;
    public int resourceFields;

    bool isEnabled;

    /// <summary>
    /// True once additionalPosition is in cablePositions; it stops the slot being added twice and
    /// tells UpdatePerk whether to rescan when the perk goes away.
    /// </summary>
    bool superchargePerkActive;
    public HubCablePositions additionalPosition;

    public Color colBlocked = default(Color);
    public Color colNormal = default(Color);

    /// <summary>
    /// One connector slot: connector is the object rotated around the hub, cablePos is where a
    /// cable's hub-side end is placed, occupied is set while a cable uses the slot, and flare shows
    /// that state (warning colour when taken, active colour when free).
    /// </summary>
    [Serializable]
    public class HubCablePositions
    {
        public GameObject connector;
        public Transform cablePos;
        public bool occupied;
        public LensFlare flare;

        public HubCablePositions(GameObject _connector, Transform _pos, LensFlare _flare)
        {
            connector = _connector;
            cablePos = _pos;
            occupied = false;
            flare = _flare;
        }
    }

	/// <summary>
	/// Handlers live on the shared EventManager only while this component is enabled, so a disabled
	/// or destroyed hub stops reacting; each handler filters by this hub's own id.
	/// </summary>
	void OnEnable()
	{
		EventManager.instance.AddListener<SellBuildingEvent>(DisableAllConnectedBuildings);
		EventManager.instance.AddListener<BuildingDestroyedEvent>(HubDestroyed);
		EventManager.instance.AddListener<EnableBuildingEvent>(SetupHUB);
        EventManager.instance.AddListener<OnPerkUpdate>(UpdatePerk);
        EventManager.instance.AddListener<DisableBuildingEvent>(DisableHub);
        EventManager.instance.AddListener<UpgradeBuildingDoneEvent>(CheckNewConnectors);
    }

	void OnDisable()
	{
        EventManager.instance.RemoveListener<SellBuildingEvent>(DisableAllConnectedBuildings);
        EventManager.instance.RemoveListener<BuildingDestroyedEvent>(HubDestroyed);
        EventManager.instance.RemoveListener<EnableBuildingEvent>(SetupHUB);
        EventManager.instance.RemoveListener<OnPerkUpdate>(UpdatePerk);
        EventManager.instance.RemoveListener<DisableBuildingEvent>(DisableHub);
        EventManager.instance.RemoveListener<UpgradeBuildingDoneEvent>(CheckNewConnectors);
    }
    // Use this for initialization
    void Start ()
    {
        isEnabled = false;
        // A perk value above -1 means SUPERCHARGE is present. Without it Start does no scan, and
        // the hub waits for an EnableBuildingEvent carrying its id.
        if (PerksManager.Instance.GetValue("SUPERCHARGE", "_Energy") > -1)
        {
            if (!superchargePerkActive)
            {
                isEnabled = false;
                superchargePerkActive = true;
                additionalPosition.connector.gameObject.SetActive(true);
                // Only the height changes: the extra connector takes the y of the current level's
                // first model and keeps its own x and z.
                additionalPosition.connector.transform.position = new Vector3(additionalPosition.connector.transform.position.x, building.levels[building.currentLevel].go[0].transform.position.y, additionalPosition.connector.transform.position.z);
                cablePositions.Add(additionalPosition);
            }

            // Integer division spreads the connectors: 4 slots give a step of 90 (0, 90, 180,
            // 270); 7 slots give 51, so the last sits at 306 and the final gap is slightly wider.
            int rotationStep = 360 / cablePositions.Count;
            for (int i = 0; i < cablePositions.Count; i++)
            {
                cablePositions[i].connector.transform.rotation = Quaternion.Euler(new Vector3(0, rotationStep * i, 0));
            }

            // Passing the hub's own id makes SetupHUB's id check succeed.
            SetupHUB(new EnableBuildingEvent(building.instanceIDINT, building.dataID[0]));
        }
    }

    public void CheckNewConnectors (UpgradeBuildingDoneEvent _event)
	{        
        if (_event.instanceID == building.instanceIDINT)
        {
            StartCoroutine (RebuildAfterUpgrade ());
        }
	}

    /// <summary>
    /// Waits one second of scaled game time before reading the upgraded model, then rebuilds the
    /// slot list from scratch.
    /// </summary>
    IEnumerator RebuildAfterUpgrade ()
	{
		float time = Time.time;
		while (Time.time < time + 1f) {
			yield return null;
		}


        cablePositions = new List<HubCablePositions>();
        // Slots come from HubCablePosition markers under the current level's first model: the
        // marker's parent becomes the rotated connector, and the marker itself becomes the cable
        // end.
        HubCablePosition [] newLocators = building.levels [building.currentLevel].go [0].gameObject.GetComponentsInChildren<HubCablePosition> ();
		for (int i = 0; i < newLocators.Length; i++) {
            LensFlare lenz = newLocators[i].transform.GetComponentInChildren<LensFlare>();
           cablePositions.Add(new HubCablePositions (newLocators[i].transform.parent.gameObject, newLocators[i].transform, lenz));
		}

        // The list was just recreated, so the perk slot is appended without the
        // superchargePerkActive guard; only in this branch is every slot also freed and its flare
        // reset to the active colour.
        if (PerksManager.Instance.GetValue("SUPERCHARGE", "_Energy") > -1)
        {
            isEnabled = false;
            superchargePerkActive = true;
            additionalPosition.connector.gameObject.SetActive(true);
            additionalPosition.connector.transform.position = new Vector3(additionalPosition.connector.transform.position.x, building.levels[building.currentLevel].go[0].transform.position.y, additionalPosition.connector.transform.position.z);
            cablePositions.Add(additionalPosition);

            int rotationStep = 360 / cablePositions.Count;
            for (int i = 0; i < cablePositions.Count; i++)
            {
                cablePositions[i].occupied = false;
                cablePositions[i].flare.color = UIManager.Instance.globalActiveColor;
                cablePositions[i].connector.transform.rotation = Quaternion.Euler(new Vector3(0, rotationStep * i, 0));
            }
        }

        // This runs after the slots are replaced: every building from the last scan gets
        // cableAvailable cleared and BuildCable called, so anything reading cablePositions from
        // there sees the new list.
        for(int i = 0; i < buildingList.Count; i++)
        {
            buildingList[i].cableAvailable = false;
			buildingList[i].BuildCable();
        }
	}

    /// <summary>
    /// Reacts only to the hub's own disable event and passes it on to each built, non-wall building
    /// in buildingList.
    /// </summary>
    void DisableHub(DisableBuildingEvent _event)
    {
        if (_event.id == building.instanceIDINT)
        {
            for (int i = 0; i < buildingList.Count; i++)
            {
                if (buildingList[i].isBuilded && !buildingList[i].isWall)
                {
                    EventManager.instance.Raise(new DisableBuildingEvent(buildingList[i].instanceIDINT, true));
                }
            }
        }
    }

	public void DisableAllConnectedBuildings (SellBuildingEvent _event)
	{
		if (_event.id == building.instanceIDINT)
        {
            for (int i = 0; i < buildingList.Count; i++)
            {
				if(buildingList[i].isBuilded && !buildingList[i].isWall)
				{
                    EventManager.instance.Raise(new DisableBuildingEvent(buildingList[i].instanceIDINT, true));
                }
            }
		}
	}

    void HubDestroyed (BuildingDestroyedEvent _event)
	{
		if (_event.id == building.instanceIDINT) {
			// Reuses the sell path by building a SellBuildingEvent with the hub's own id, which
			// satisfies its id check.
			DisableAllConnectedBuildings(new SellBuildingEvent (building.instanceIDINT, building.dataID [building.currentLevel], null));
		}
	}

    /// <summary>
    /// SplineCableGenerator calls this on every built hub when a cable's building has disappeared.
    /// </summary>
    public void ForceSetupHUB()
    {
        isEnabled = false;
        SetupHUB(new EnableBuildingEvent(building.instanceIDINT, building.dataID[0]));
    }

	void SetupHUB (EnableBuildingEvent _event)
	{
		if(_event.id == building.instanceIDINT)
		{
            // Each run starts from an empty list, so afterwards it holds only buildings accepted
            // in this scan.
            buildingList = new List<Building>();
            isEnabled = true;

            if (PerksManager.Instance.GetValue("SUPERCHARGE", "_Energy") > -1 && !superchargePerkActive)
            {
                isEnabled = false;
                superchargePerkActive = true;
                additionalPosition.connector.gameObject.SetActive(true);
                additionalPosition.connector.transform.position = new Vector3(additionalPosition.connector.transform.position.x, building.levels[building.currentLevel].go[0].transform.position.y, additionalPosition.connector.transform.position.z);
                cablePositions.Add(additionalPosition);

                int rotationStep = 360 / cablePositions.Count;
                for (int i = 0; i < cablePositions.Count; i++)
                {
                    cablePositions[i].connector.transform.rotation = Quaternion.Euler(new Vector3(0, rotationStep * i, 0));
                }
            }


            localEnergy = (int)building.GetOriginalFloat ("_EnergyProduction");

			Collider[] cols = Physics.OverlapSphere (building.prop.centerObject.transform.position, building.GetFloat ("_HubRadius"), layerMask);

			for (int i = 0; i < cols.Length; i++) 
			{
                // Inside the loop this local shadows the field and means the building found by the
                // collider; the hub itself is reached as this.building.
                Building building = cols[i].transform.parent.GetComponent<Building>();
                if (building != null && !building.isWall && !building.isSelling)
                {
					// Energy goes in collider order. Example: a production of 100 and four
					// buildings consuming 30 each leave 70, 40 and then 10; the fourth fails 10 -
					// 30 >= 0 and is disabled.
					if (localEnergy - building.GetFloat ("_EnergyConsumption") >= 0)
					{
						building.connectedHub = this;
						float crewRequired = building.GetFloat ("_CrewRequired");

						// A building is enabled only when its crew count exactly equals
						// _CrewRequired. Hubs and landers are never enabled or given an icon here,
						// but they still get connectedHub and are charged their consumption.
						if (building.currentCrewCount == crewRequired && !building.isHub && !building.isLander) 
						{
                            EventManager.instance.Raise(new EnableBuildingEvent(building.instanceIDINT, building.dataID[building.currentLevel]));
                            UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.none, 0);
                        } 
						else if(!building.isHub && !building.isLander)
						{
							UIManager.Instance.SetInfoIcon (building, UIBuildingInfoIcons.CurrentStatus.noCrew, 0);
						}

						// The check above uses the float value, while this subtraction truncates
						// to int, so a consumption of 12.7 removes 12.
						localEnergy -= (int)building.GetFloat ("_EnergyConsumption");

						// Cables are requested here only while the hub is at level 0; at higher
						// levels RebuildAfterUpgrade requests them.
						if (this.building.currentLevel == 0) 
						{
							building.cableAvailable = false;
							building.BuildCable();
						}

                        if (!building.isHub)
                        {
                            buildingList.Add(building);
                        }
                    } 
					else 
					{
						// The connectedHub of a building disabled here is left as it was.
						EventManager.instance.Raise (new DisableBuildingEvent (building.instanceIDINT, true));
					}
				}
            }

			{
				// The braces scope this local array, which shares its name with the field written
				// through this.resourceFields.
				Collider[] resourceFields = Physics.OverlapSphere (building.prop.centerObject.transform.position, building.GetFloat ("_HubRadius"), resourceLayer);
				this.resourceFields = resourceFields.Length;
			}
        }
    }

    /// <summary>
    /// Keeps the perk slot in step with the SUPERCHARGE perk: it adds the slot and rescans while
    /// the perk is present, and removes the slot and rescans once when the perk goes away.
    /// </summary>
    void UpdatePerk (OnPerkUpdate _event)
    {
        if (PerksManager.Instance.GetValue("SUPERCHARGE", "_Energy") > -1)
        {
            if (!superchargePerkActive)
            {
                isEnabled = false;
                superchargePerkActive = true;
                additionalPosition.connector.gameObject.SetActive(true);
                additionalPosition.connector.transform.position = new Vector3(additionalPosition.connector.transform.position.x, building.levels[building.currentLevel].go[0].transform.position.y, additionalPosition.connector.transform.position.z);
                cablePositions.Add(additionalPosition);
            }

            int rotationStep = 360 / cablePositions.Count;
            for (int i = 0; i < cablePositions.Count; i++)
            {
                cablePositions[i].connector.transform.rotation = Quaternion.Euler(new Vector3(0, rotationStep * i, 0));
            }

            SetupHUB(new EnableBuildingEvent(building.instanceIDINT, building.dataID[0]));
        }
        else
        {
            // The base slot count is original _EnergyProduction / 40 in integer division; with a
            // production of 120 that is 3, so a list of 4 loses its last entry, the perk slot.
            if(cablePositions.Count > (int)building.GetOriginalFloat ("_EnergyProduction") / 40)
            {
                additionalPosition.connector.gameObject.SetActive(false);
                cablePositions.RemoveAt(cablePositions.Count - 1);

                int rotationStep = 360 / cablePositions.Count;
                for (int i = 0; i < cablePositions.Count; i++)
                {
                    cablePositions[i].connector.transform.rotation = Quaternion.Euler(new Vector3(0, rotationStep * i, 0));
                }
            }

            // SetupHUB runs before the flag is cleared, but its perk block is skipped anyway
            // because the perk value is no longer above -1.
            if(superchargePerkActive)
            {
                SetupHUB(new EnableBuildingEvent(building.instanceIDINT, building.dataID[0]));
                superchargePerkActive = false;
            }
        }
    }
}
