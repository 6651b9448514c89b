/*
 * Drives a unit's selection visuals: its health bar, its data card and a range ring projected
 * around it. While enabled it listens to global selection events. Each handler filters by this
 * object's instance ID, by the enemy or crew role, or by the locked flag, and then toggles those
 * visuals. The ring is spawned from the "UI" pool the first time any handler needs it and is only
 * toggled after that. Pointer hover shows the same visuals for a while, plus a material outline on
 * enemies while the crew distribution system is active. isSelected links hover and selection,
 * because hover exit leaves a selected unit's visuals untouched.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using PathologicalGames;
using Apex.WorldGeometry;
using ch.sycoforge.Decal;
using Apex.Steering;
using Apex;

public class UIUnit : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Picks the branch in every handler: enemies read stats from agent and use matEnemy, crew read
    /// from crew and use matCrew.
    /// </summary>
    public bool isEnemy = true;

    public AgentBehaviour.Agent agent;
    public CrewMember crew;

    /// <summary>
    /// Optional; when set, select-all skips this crew member while it is in the AnalyzeMonolith or
    /// MoveToBuilding state.
    /// </summary>
    public CrewMemberFSM crewFSM;

    /// <summary>
    /// Null until CreateRing runs. Every handler treats null as "ring not spawned yet" and calls
    /// CreateRing instead of toggling the object.
    /// </summary>
    public GameObject rangeObject;
    public Projector rangeProjector;

    /// <summary>
    /// When true, CreateRing also spawns a second ring. ShowRing activates rangeObjectSecondary
    /// whenever this is true, so that ring must already exist; CreateRing creates it together with
    /// the primary ring.
    /// </summary>
    public bool secondaryRange;
    public GameObject rangeObjectSecondary;
    public Projector rangeProjectorSecondary;

    public Material matEnemy;
    public Material matCrew;
    public SkinnedMeshRenderer meshEnemy;

    public Color selectionRingColorEnemy = new Color(0.666666667f, 0.23529412f, 0.19607843f);
    public Color selectionRingColorCrew = new Color(0.627451f, 1,0.92156863f);

    /// <summary>
    /// Copied from the selected event. A locked unit ignores OnUnitDeselectedEvent and is cleared
    /// only by OnUnitDeselectLockedEvent, and on death its enemy card is hidden with the forced
    /// call.
    /// </summary>
    public bool locked;
    public bool isSelected;
    public bool isSpecialBombingUnit;

    /// <summary>
    /// Records that hover raised the outline, so exit resets _Outline to 0 only when hover actually
    /// set it.
    /// </summary>
    bool outlineActive;

    /// <summary>
    /// Every listener added here is removed with the same delegate in OnDisable, so a disabled or
    /// pooled unit stops reacting to selection events.
    /// </summary>
    void OnEnable()
    {
        EventManager.instance.AddListener<OnUnitSelectedEvent>(OnSelected);
        EventManager.instance.AddListener<OnUnitDeselectedEvent>(OnDeselected);
        EventManager.instance.AddListener<OnAllUnitSelectedEvent>(OnSelectedAll);
        EventManager.instance.AddListener<OnAllCrewUnitDeselectedEvent>(OnDeselectAll);
        EventManager.instance.AddListener<OnUnitDeselectLockedEvent>(OnDeselectLocked);
    }

    void OnDisable()
    {
        EventManager.instance.RemoveListener<OnUnitSelectedEvent>(OnSelected);
        EventManager.instance.RemoveListener<OnUnitDeselectedEvent>(OnDeselected);
        EventManager.instance.RemoveListener<OnAllUnitSelectedEvent>(OnSelectedAll);
        EventManager.instance.RemoveListener<OnAllCrewUnitDeselectedEvent>(OnDeselectAll);
        EventManager.instance.RemoveListener<OnUnitDeselectLockedEvent>(OnDeselectLocked);
    }

    /// <summary>
    /// Hides a ring this object already holds when it is spawned again, so a reused unit starts
    /// without a visible range.
    /// </summary>
    void OnSpawned()
    {
        if(rangeObject != null)
        {
            rangeObject.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the card first if this unit was locked, then every ring it owns.
    /// rangeProjectorSecondary and rangeObjectSecondary refer to the same object when CreateRing
    /// made them.
    /// </summary>
    public void Dead()
    {
        if(locked)
        {
            DataSetcardsManager.Instance.HideSetcardEnemyForced();
        }

        if(rangeObject != null)
        {
            rangeObject.gameObject.SetActive(false);

            if(rangeProjectorSecondary != null)
            {
                rangeProjectorSecondary.gameObject.SetActive(false);
            }

            if (rangeObjectSecondary != null && secondaryRange)
            {
                rangeObjectSecondary.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Crew-only select-all. It skips units in the two FSM states, special bombing units and units
    /// tagged "crewNotSelectable". It never changes locked and shows no set card, only the health
    /// bar and the ring.
    /// </summary>
    void OnSelectedAll(OnAllUnitSelectedEvent _event)
    {
        if(isEnemy)
        {
            return;
        }

        if(crewFSM != null && (crewFSM.currentState == CrewMemberFSM.CrewStates.AnalyzeMonolith || crewFSM.currentState == CrewMemberFSM.CrewStates.MoveToBuilding))
        {
            return;
        }

        if(isSpecialBombingUnit)
        {
            return;
        }

        if(gameObject.tag == "crewNotSelectable")
        {
            return;
        }

        isSelected = true;
        crew.GetHealthbar(true);

        // The first selection spawns the ring already enabled; later selections reuse it.
        if (rangeObject == null)
        {
            CreateRing(true);
        } else
        {

            ShowRing();
        }
    }

    /// <summary>
    /// The event reaches every unit, and only the one whose instance ID matches reacts. locked is
    /// overwritten on every match, so an unlocked selection clears an earlier lock.
    /// </summary>
    void OnSelected(OnUnitSelectedEvent _event)
    {
        if (_event.id == gameObject.GetInstanceID())
        {
            isSelected = true;
            locked = _event.locked;

            // While the superweapon is active an enemy falls through both branches: it is marked
            // selected and gets its ring, but no card or health bar.
            if (isEnemy && !BuildManager.Instance.superweaponActive)
            {
                DataSetcardsManager.Instance.ShowEnemyCard(agent);
                agent.GetHealthbar(true, true, true);
            } else if(!isEnemy)
            {
                crew.GetHealthbar(true);

                if(_event.showCard)
                {
                    DataSetcardsManager.Instance.ShowSetcardCrew(crew);
                }
            }

            if (rangeObject == null)
            {
                CreateRing(true);
            }
            else
            {
                ShowRing();
            }
        }
    }

    /// <summary>
    /// Crew-only and not filtered by ID or locked, so it clears locked crew too. If no ring exists
    /// yet, CreateRing(false) spawns one hidden. Each crew unit calls HideSetcardCrew.
    /// </summary>
    void OnDeselectAll(OnAllCrewUnitDeselectedEvent _event)
    {
        if (isEnemy)
        {
            return;
        }

        isSelected = false;
        crew.GetHealthbar(false);
        
        if (rangeObject == null)
        {
            CreateRing(false);
        }
        else
        {
            rangeObject.gameObject.SetActive(false);

            if (rangeObjectSecondary != null && secondaryRange)
            {
                rangeObjectSecondary.gameObject.SetActive(false);
            }
        }

        DataSetcardsManager.Instance.HideSetcardCrew();
    }

    /// <summary>
    /// A matching but locked unit returns before anything changes, so a locked selection survives
    /// ordinary click-away deselection.
    /// </summary>
    void OnDeselected(OnUnitDeselectedEvent _event)
    {
        if (_event.id == gameObject.GetInstanceID())
        {
            if (locked)
            {
                return;
            }
            isSelected = false;
            if (isEnemy)
            {
                agent.GetHealthbar(false, false, false);
                DataSetcardsManager.Instance.HideSetcardEnemy();
            }
            else
            {
                crew.GetHealthbar(false);
                DataSetcardsManager.Instance.HideSetcardCrew();
            }
            
            if (rangeObject == null)
            {
                CreateRing(false);
            }
            else
            {
                rangeObject.gameObject.SetActive(false);

                if (rangeObjectSecondary != null && secondaryRange)
                {
                    rangeObjectSecondary.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Not filtered by ID: every unit whose locked flag is set clears its visuals. locked itself
    /// stays set until the next OnUnitSelectedEvent for this unit overwrites it.
    /// </summary>
    void OnDeselectLocked(OnUnitDeselectLockedEvent _event)
    {
        if(locked)
        {
            isSelected = false;
            if (isEnemy)
            {
                agent.GetHealthbar(false, false, false);
                DataSetcardsManager.Instance.HideSetcardEnemy();
            }
            else
            {
                crew.GetHealthbar(false);
                DataSetcardsManager.Instance.HideSetcardCrew();
            }

            if (rangeObject == null)
            {
                CreateRing(false);
            }
            else
            {
                rangeObject.gameObject.SetActive(false);

                if (rangeObjectSecondary != null && secondaryRange)
                {
                    rangeObjectSecondary.gameObject.SetActive(false);
                }
            }
        }
    }

    
    /// <summary>
    /// For an unselected, non-bombing unit, hover shows the enemy health bar (plus the outline when
    /// distribution is active) or the crew health bar and ring. A selected or bombing unit gets
    /// only the enemy outline.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!isSelected && !isSpecialBombingUnit)
        {
            if (isEnemy)
            {
                agent.GetHealthbar(true, false, true);
                if(CrewDistributionSystem.Instance.isActive)
                {
                    outlineActive = true;
                    // Renderer.material gives this renderer its own material instance, so the 0.07
                    // outline and its colour change only this mesh.
                    meshEnemy.material.SetFloat("_Outline", 0.07f);
                    meshEnemy.material.SetColor("_OutlineColor", UIManager.Instance.globalActiveColor);
                }
            } else
            {
                crew.GetHealthbar(true, true);

                if (rangeObject == null)
                {
                    CreateRing(true);
                }
                else
                {
                    ShowRing();
                }
            }
        }
        else
        {
            if (CrewDistributionSystem.Instance.isActive && isEnemy)
            {
                outlineActive = true;
                meshEnemy.material.SetFloat("_Outline", 0.07f);
                meshEnemy.material.SetColor("_OutlineColor", UIManager.Instance.globalActiveColor);
            }
        }
    }

    /// <summary>
    /// Undoes hover only for unselected units, so selection visuals persist after the pointer
    /// leaves. The outline is reset only when hover raised it.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        if(!isSelected)
        {
            if(isEnemy)
            {
                agent.GetHealthbar(false, false, false);

                if(outlineActive)
                {
                    outlineActive = false;
                    meshEnemy.material.SetFloat("_Outline", 0);
                }
            } else
            {
                crew.GetHealthbar(false);

                if (rangeObject != null)
                {
                    rangeObject.gameObject.SetActive(false);
                }

                if (rangeObjectSecondary != null && secondaryRange)
                {
                    rangeObjectSecondary.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Requires rangeObject. The primary size is re-read from the current _AttackRange on every
    /// show, so stat changes since creation apply. The secondary ring keeps the size set at
    /// creation.
    /// </summary>
    void ShowRing()
    {

        rangeObject.gameObject.SetActive(true);

        if (secondaryRange)
        {
            rangeObjectSecondary.gameObject.SetActive(true);
        }

        if (isEnemy)
        {
            rangeProjector.orthographicSize = agent.GetFloat("_AttackRange");
        } else
        {
            rangeProjector.orthographicSize = crew.GetFloat("_AttackRange");
        }
    }

    /// <summary>
    /// Spawns the rings from the "UI" pool as children of this unit, rotated 90° on X so the
    /// projector's forward axis points down. Enemies take their secondary size from _ShockRange, or
    /// from _JetpackRange when shock is 0 or less (shock 0 and jetpack 6 gives 6). Crew get no
    /// secondary size here.
    /// </summary>
    void CreateRing(bool _enabled)
    {
        Transform objPrimary = PoolManager.Pools["UI"].Spawn(PoolManager.Pools["UI"].prefabs["unitSelectionRing"], new Vector3(0,0.2f,0), Quaternion.Euler(new Vector3(90,0,0)), transform);
        if(secondaryRange)
        {
            Transform objSecondary = PoolManager.Pools["UI"].Spawn(PoolManager.Pools["UI"].prefabs["unitSelectionRingSecondary"], new Vector3(0, 0.2f, 0), Quaternion.Euler(new Vector3(90, 0, 0)), transform);
            rangeProjectorSecondary = objSecondary.GetComponent<Projector>();
            // The spawn position is replaced by a local offset 10 units above the unit, from where
            // the downward projector covers the ground around it.
            objSecondary.transform.localPosition = new Vector3(0, 10f, 0);
            rangeObjectSecondary = objSecondary.gameObject;
        }

        rangeProjector = objPrimary.GetComponent<Projector>();
        objPrimary.transform.localPosition = new Vector3(0, 10f, 0);
        rangeObject = objPrimary.gameObject;

        

        if (isEnemy)
        {
            rangeProjector.material = matEnemy;
            rangeProjector.orthographicSize = agent.GetFloat("_AttackRange");

            if (secondaryRange)
            {
                float secondaryValue = agent.GetFloat("_ShockRange");
                if(secondaryValue <= 0)
                {
                    secondaryValue = agent.GetFloat("_JetpackRange");
                }

                rangeProjectorSecondary.orthographicSize = secondaryValue;
            }
        }
        else
        {
            rangeProjector.material = matCrew;
            rangeProjector.orthographicSize = crew.GetFloat("_AttackRange");
        }

        // _enabled lets the deselect handlers create the ring hidden, so later calls only toggle
        // it.
        rangeObject.gameObject.SetActive(_enabled);

        if (secondaryRange)
        {
            rangeObjectSecondary.gameObject.SetActive(_enabled);
        }
    }
}
