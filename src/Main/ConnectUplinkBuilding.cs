/*
 * Ties one building's enable and disable events to the uplink's particle effects and
 * UplinkManager's readyForResearch flag. Events are shared by all buildings, so each handler acts
 * only when the event id matches this building. Enabling also opens the research window and plays
 * a sound if the uplink is already ready. Start hands this building to the UplinkManager
 * singleton.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ConnectUplinkBuilding : MonoBehaviour {

    public Building building;

    public ParticleSystem uplinkParticles1;
    public ParticleSystem uplinkParticles2;

    void OnEnable()
    {
        EventManager.instance.AddListener<EnableBuildingEvent>(UplinkOnline);
        EventManager.instance.AddListener<DisableBuildingEvent>(UplinkOffline);
    }

    void OnDisable()
    {
        EventManager.instance.RemoveListener<EnableBuildingEvent>(UplinkOnline);
        EventManager.instance.RemoveListener<DisableBuildingEvent>(UplinkOffline);
    }

    void UplinkOnline(EnableBuildingEvent _event)
    {
        // Every building's events reach this listener; the id check filters for this one.
        if(_event.id == building.instanceIDINT)
        {
            uplinkParticles1.enableEmission = true;
            uplinkParticles2.enableEmission = true;

            UplinkManager.Instance.readyForResearch = true;

            // Only when uplinkReady is set; otherwise the flag is raised and the window waits.
            if (UplinkManager.Instance.uplinkReady)
                {
                    UIManager.Instance.ShowUplinkResearchWindow();
                    MasterAudio.PlaySoundAndForget("UplinkReady");
                }
        }
    }

    void UplinkOffline(DisableBuildingEvent _event)
    {
        if(_event.id == building.instanceIDINT)
        {
            uplinkParticles1.enableEmission = false;
            uplinkParticles2.enableEmission = false;
            UplinkManager.Instance.readyForResearch = false;
        }
    }

    void Start()
    {
        UplinkManager.Instance.building = this.building;
    }
}
