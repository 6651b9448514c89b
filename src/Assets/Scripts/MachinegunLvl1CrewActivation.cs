/*
 * Shows the crew model when this building is enabled and hides it when it is disabled, matching
 * events by instanceIDINT. On showing, and on every CrewUpgradeEvent, the crew texture is chosen
 * from the JUNIORS rank. The resulting material is then shared with the child renderers.
 */
using UnityEngine;
using PathologicalGames;

public class MachinegunLvl1CrewActivation : MonoBehaviour 
{
	public Building building;
	public GameObject crew;

    public Texture2D crewRankingTexture0;
    public Texture2D crewRankingTexture1;

    public SkinnedMeshRenderer crewRenderer;

    public SkinnedMeshRenderer[] crewChildRenderer;

    void OnEnable ()
	{
		EventManager.instance.AddListener<EnableBuildingEvent>(ShowCrew);
		EventManager.instance.AddListener<DisableBuildingEvent>(HideCrew);
        EventManager.instance.AddListener<CrewUpgradeEvent>(UpgradeCrew);
    }

	void OnDisable ()
	{
		EventManager.instance.RemoveListener<EnableBuildingEvent>(ShowCrew);
		EventManager.instance.RemoveListener<DisableBuildingEvent>(HideCrew);
        EventManager.instance.RemoveListener<CrewUpgradeEvent>(UpgradeCrew);
    }

    /// <summary>
    /// There is no id check, so any crew upgrade reapplies the skin on every instance of this
    /// component.
    /// </summary>
    void UpgradeCrew(CrewUpgradeEvent _event)
    {
        ChangeCrewSkin();
    }

	void ShowCrew (EnableBuildingEvent _event)
	{
		if (building.instanceIDINT == _event.id) {
			crew.gameObject.SetActive (true);
            ChangeCrewSkin();
        }
	}

    void ChangeCrewSkin ()
    {
        // When ranking data is missing or empty nothing changes, and the current texture stays in
        // place.
        if(building.rankingSystem.rankingData != null && building.rankingSystem.rankingData.Count > 0)
        {
            if(building.rankingSystem.rankingData[CrewCategory.JUNIORS].currentRank > 0)
            {
                // A rank above 0 selects crewRankingTexture1, and rank 0 selects
                // crewRankingTexture0. Reading .material gives the renderer its own material
                // instance, which the loop then assigns to every child renderer so they all show
                // the same texture.
                crewRenderer.material.SetTexture("_MainTex", crewRankingTexture1);

                for (int i = 0; i < crewChildRenderer.Length; i++)
                {
                    crewChildRenderer[i].material = crewRenderer.material;
                }
            }
            else
            {
                crewRenderer.material.SetTexture("_MainTex", crewRankingTexture0);
                for (int i = 0; i < crewChildRenderer.Length; i++)
                {
                    crewChildRenderer[i].material = crewRenderer.material;
                }
            }
        }
    }

	void HideCrew (DisableBuildingEvent _event)
	{
		if (building.instanceIDINT == _event.id) {
			crew.gameObject.SetActive (false);
		}
	}
}
