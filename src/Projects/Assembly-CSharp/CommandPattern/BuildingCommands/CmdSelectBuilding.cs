/*
 * Enters build mode by spawning a placement ghost for the building type named in the command. It
 * checks for pause first. It then updates BuildManager state, turns hub IDs such as HUB_2 into the
 * HUB_1 prefab at a given level, and sets up range projectors for defences. Finally it raises
 * BuildModeActiveEvent.
 */
using Commands;
using DG.Tweening;

using TechTree;
using UnityEngine;



public class CmdSelectBuilding : Command {

    private Building building;
    private string id;
    /// <summary>
    /// Copied into BuildManager; any value other than -1 also ghosts the existing building's mesh.
    /// </summary>
    private int dismantleID;


    public CmdSelectBuilding()
    { }


    #region PUBLIC METHODS

    public override void Execute(CommandParams _params) {

        id = _params.stringID;
        dismantleID = _params.intID;
        building = _params.building;
        this.SelectBuilding();
    }

    public override void ExecuteImmediate(CommandParams _params) {

        id = _params.stringID;
        dismantleID = _params.intID;
        building = _params.building;
        this.SelectBuilding();
    }

    #endregion


    #region PRIVATE METHODS

    private void SelectBuilding()
    {
        // When the game runs at the pause timescale, the command returns early and leaves all
        // build state untouched.
        if (Time.timeScale == UIManager.Instance.timescalePause) {
            return;
        }

        BuildManager.Instance.dismantleID = dismantleID;

        BuildManager.Instance.buildMode = true;

        if (dismantleID != -1) {
            // Uses the passed building, so a building is needed whenever dismantleID is not -1.
            building.levels[building.currentLevel].meshRenderer.sharedMaterial = UIManager.Instance.matGhost;
        }

        if (UIManager.Instance.buildingsMenuOpen) {
            UIManager.Instance.CloseRingMenu();
        }

        // Every hub level is spawned from the HUB_1 prefab. For "HUB_3", level becomes "HUB_3" and
        // id becomes "HUB_1", so the switch below sets currentLevel to 2. Non-hub IDs keep level
        // "HUB_1", which sets currentLevel 0.
        string level = "HUB_1";
        if (id.Contains("HUB")) {
            level = id;
            id = "HUB_1";
        }

        // Disables the main camera raycaster while the ghost is dragged. Nothing here turns it
        // back on.
        UIManager.Instance.mainCameraRaycaster.enabled = false;
        GameObject _prefab = DBSystemManager.Instance.ReturnGameObjectFromPool("DBGameObjects", id);
        GameObject _hub = Instantiate(_prefab);

        BuildManager.Instance.cursor = _hub;
        Building buildingScript = _hub.GetComponent<Building>();

        // An ID that contains HUB but is not HUB_1 to HUB_3 matches no case, so currentLevel keeps
        // the prefab's value.
        switch (level) {

            case "HUB_1":
                buildingScript.currentLevel = 0;
                break;

            case "HUB_2":
                buildingScript.currentLevel = 1;
                break;

            case "HUB_3":
                buildingScript.currentLevel = 2;
                break;
        }

        // This must come after the switch, because dataID is indexed by the level just chosen.
        BuildManager.Instance.currentLinkID = buildingScript.dataID[buildingScript.currentLevel];
        BuildManager.Instance.currentBuildingScript = buildingScript;

        if (buildingScript.isSuperweapon) {
            BuildManager.Instance.isSpecialWeapon = true;
        }
        else {
            BuildManager.Instance.isSpecialWeapon = false;
        }

        BuildManager.Instance.isDragging = true;

        // Range circles are shown only for defences that are not superweapons. Hubs show their
        // _HubRadius with no inner ring. Other defences show their original min and max range. The
        // follow projector is attached only when the outer radius is above zero.
        if (buildingScript.isDefence && !BuildManager.Instance.isSpecialWeapon) {

            if (buildingScript.isHub) {
                float hubRadius = buildingScript.GetFloat("_HubRadius");
                UIManager.Instance.maxRadiusProjector.orthographicSize = hubRadius;
                UIManager.Instance.minRadiusProjector.orthographicSize = 0;

                if (UIManager.Instance.maxRadiusProjector.orthographicSize > 0) {
                    UIManager.Instance.uiFollowProjector.Activate(_hub.transform, buildingScript);
                }

            }
            else {
                float maxRange = buildingScript.GetOriginalFloat("_MaxRange");
                float minRange = buildingScript.GetOriginalFloat("_MinRange");
                UIManager.Instance.maxRadiusProjector.orthographicSize = maxRange;
                UIManager.Instance.minRadiusProjector.orthographicSize = minRange;

                if (UIManager.Instance.maxRadiusProjector.orthographicSize > 0) {
                    UIManager.Instance.uiFollowProjector.Activate(_hub.transform, buildingScript);
                }
            }
        }

        //Raise BuildModeActiveEvent
        EventManager.instance.Raise(new BuildModeActiveEvent(dismantleID));
    }

    #endregion

}
