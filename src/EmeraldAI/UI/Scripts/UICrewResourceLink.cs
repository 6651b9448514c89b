/*
 * Keeps the crew counters in ResourcesManager in step with crew events and redraws the
 * available-over-pool label after each change. Reinforcements raise both pool and available, crew
 * going into action moves from available to in-action and back when freed, and deaths lower the
 * pool. Handlers respond only while enabled, since listeners are added in OnEnable and removed in
 * OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UICrewResourceLink : MonoBehaviour {

    bool barReady;
    float updateInterval = 0.2f;
    float nextUpdate = 0;

    float subtractCrew;
    float addedCrew;

    float newCrewPool;
    int deadCrew;

    public Text txtTotal;
    
    public Text txtDeadCrew;
    

    public UIButton btnCrew;

    public void OnEnable()
    {
        EventManager.instance.AddListener<ReinforcementArrivedEvent>(ReinforcementArrived);
        EventManager.instance.AddListener<CrewAvailableEvent>(NewCrewIsAvailable);
        EventManager.instance.AddListener<CrewInActionEvent>(NewCrewInAction);
        EventManager.instance.AddListener<CrewDeadEvent>(CrewDead);
        EventManager.instance.AddListener<SubtractResourcesEvent>(SubtractCrew);
        EventManager.instance.AddListener<LanderLandedEvent>(Activate);
    }

    public void OnDisable()
    {
        EventManager.instance.RemoveListener<ReinforcementArrivedEvent>(ReinforcementArrived);
        EventManager.instance.RemoveListener<CrewAvailableEvent>(NewCrewIsAvailable);
        EventManager.instance.RemoveListener<CrewInActionEvent>(NewCrewInAction);
        EventManager.instance.RemoveListener<CrewDeadEvent>(CrewDead);
        EventManager.instance.RemoveListener<SubtractResourcesEvent>(SubtractCrew);
        EventManager.instance.RemoveListener<LanderLandedEvent>(Activate);
    }

    /// <summary>
    /// Keeps the latest preview values from hover events; an all-zero event clears them.
    /// </summary>
    void SubtractCrew(SubtractResourcesEvent _event)
    {
        subtractCrew = _event.crewRemove;
        addedCrew = _event.crewAdd;
    }
    

    /// <summary>
    /// Runs when the lander has landed and draws the label for the first time.
    /// </summary>
    public void Activate(LanderLandedEvent _event)
    {
        barReady = true;
        UpdateCrewText();
    }

    public void NewCrewInAction(CrewInActionEvent _event)
    {
        // With no crew available the counters stay as they are, but the label is still redrawn.
        if(ResourcesManager.Instance.prop.crewAvailable > 0)
        {
            //ReinforcementBehaviors are not subtracted from the total amount
            //only from the crew available
            ResourcesManager.Instance.prop.crewAvailable -= _event.count;
            ResourcesManager.Instance.prop.crewInAction += _event.count;
        }


        UpdateCrewText();
    }

    public void NewCrewIsAvailable(CrewAvailableEvent _event)
    {
        ResourcesManager.Instance.prop.crewAvailable += _event.count;
        ResourcesManager.Instance.prop.crewInAction -= _event.count;

        UpdateCrewText();
    }

    public void ReinforcementArrived(ReinforcementArrivedEvent _event)
    {
        ResourcesManager.Instance.prop.crewPool += _event.count;
        ResourcesManager.Instance.prop.crewAvailable += _event.count;

        UpdateCrewText();
    }

    /// <summary>
    /// Example: 5 available of a pool of 8 shows 5/8 with the available count in the highlight
    /// color and enables the button; 0 available shows both numbers dimmed and disables it.
    /// </summary>
    void UpdateCrewText()
    {
        if (ResourcesManager.Instance.prop.crewAvailable > 0)
        {
            btnCrew.SetActive();
            txtTotal.text = "<color=#a0ffeb>" + ResourcesManager.Instance.prop.crewAvailable.ToString() + "</color><color=#3c4646>" + "/" + ResourcesManager.Instance.prop.crewPool.ToString() + "</color>";
        }
        else
        {
            btnCrew.SetDeactive();
            txtTotal.text = "<color=#3c4646>" + ResourcesManager.Instance.prop.crewAvailable.ToString() + "</color><color=#3c4646>" + "/" + ResourcesManager.Instance.prop.crewPool.ToString() + "</color>";
        }
    }

    void CrewDead(CrewDeadEvent _event)
    {

        // A death on the way lowers both pool and available; any other death lowers only the pool.
        if (_event.killedOnTheWay)
        {
            ResourcesManager.Instance.prop.crewPool--;
            ResourcesManager.Instance.prop.crewAvailable--;
        }
        else
        {
            ResourcesManager.Instance.prop.crewPool--;
        }

        ResourcesManager.Instance.prop.crewKilled++;
        // deadCrew counts deaths seen by this component and is written to the statistics table as
        // _DeadCrew on each death.
        deadCrew++;
        txtDeadCrew.text = deadCrew.ToString();


        DBSystemManager.Instance.SetFloatValue("DBStatistics", "Global", "_DeadCrew", deadCrew);

        UpdateCrewText();
    }
}
