/*
 * Runs the uplink research countdown as a coroutine for the assigned building. The countdown
 * pauses while the building has no connected hub or no crew, and the building's status icon is
 * kept in step. When the time read from the database runs out, it clears the icon, opens the
 * uplink window, marks the uplink ready and plays a sound. Instance finds an existing component or
 * creates one.
 */
using System.Collections;
using UnityEngine;
using DarkTonic.MasterAudio;

public class UplinkManager : MonoBehaviour
{
    public static UplinkManager instance;

    public Building building;
	public Sprite uplinkIcon;

	public bool uplinkReady;
    
	public float researchTime;
    public float originalResearchTime;

	public bool readyForResearch = false;
	public bool isResearching = false;
    public bool isDeactive = false;
    public bool isPaused = false;

    private bool researchIconActive;

    public static UplinkManager Instance
    {
        get
        {

            if (instance == null)
            {
                instance = FindObjectOfType(typeof(UplinkManager)) as UplinkManager;

                if (instance == null)
                {
                    instance = new GameObject("_UplinkManager").AddComponent<UplinkManager>();
                }
                return instance;
            }
            else
            {
                return instance;
            }
        }
    }

    public void StartResearch()
    {
        StartCoroutine(Research());
    }

    IEnumerator Research()
    {
        float _researchTime = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "UPLINK", "_ResearchTime");
        
        // originalResearchTime keeps the full duration while researchTime counts down; for
        // example, 60 falls to 0 over 60 s of unpaused play.
        originalResearchTime = _researchTime;
        researchTime = _researchTime;

        isResearching = true;

        UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.uplinkResearch, researchTime);
        researchIconActive = true;


        // Frame by frame: with a hub present but no crew, isDeactive is set, cleared again in the
        // pause branch, and set again on the next frame, so the time stays frozen until crew
        // returns. Once the hub and crew are both present, the countdown resumes on the following
        // frame.
        while (researchTime > 0)
        {
            if (building.connectedHub == null)
            {
                isDeactive = true;
            }

            if(building.currentCrewCount == 0)
            {
                isDeactive = true;
            }

            if (isDeactive == false)
            {
                researchTime -= Time.deltaTime;
                // researchIconActive makes the icon update run once per pause or resume instead of
                // every frame.
                if (researchIconActive == false)
                {
                    researchIconActive = true;
                    UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.uplinkResearch, researchTime);
                }
            }
            else
            {
                isPaused = true;
                if (building.connectedHub != null)
                {
                    isDeactive = false;
                }

                if (researchIconActive == true)
                {
                    researchIconActive = false;
                    UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.uplinkResearch, researchTime);
                }
            }
            yield return null;
        }

        UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.none, 0);
        UIManager.Instance.ShowUplinkResearchWindow();

        isResearching = false;
        uplinkReady = true;

		MasterAudio.PlaySoundAndForget("UplinkReady");
	}
}
