/*
 * Charges for and starts a turret's special upgrade, chosen by the command's string ID. Execute
 * and ExecuteImmediate both store the target building in a field and run the same path. That path
 * plays a voice line, then calls one install helper. Each helper disables the building through an
 * event, deducts credits, shows an install timer, and hands the build time to the matching turret
 * component.
 */
using Commands;
using calnelio.TurretSystem;



public class CmdInstallSpecialUpgrades : Command {

    /// <summary>
    /// Set by both entry points before any install helper runs, because the helpers read the
    /// building from this field rather than from a parameter.
    /// </summary>
    private Building building;


    public CmdInstallSpecialUpgrades()
    { }


    #region PUBLIC METHODS

    public override void Execute(CommandParams _params)
    {
        building = _params.building;
        ExecuteIntern(_params);
    }

    public override void ExecuteImmediate(CommandParams _params)
    {
        building = _params.building;
        ExecuteIntern(_params);
    }

    #endregion


    #region PRIVATE METHODS

    private void ExecuteIntern(CommandParams _params)
    {
        // The voice line plays before the switch, so it also plays for a string ID that matches no
        // case, even though nothing else happens then.
        AudioManager.Instance.PlaySystemVoice("upgrading");

        // Maps a turret type to its upgrade row in DBDefence: machinegun to MINIGUN, rocket to
        // MORTAR, laser to PRISMA, tesla to TELEPORT and drones to MINES.
        switch (_params.stringID)
        {

            case "machinegun":

                InstallMinigun();
                break;


            case "rocket":

                InstallMortar();
                break;


            case "laser":
                
                InstallPrisma();
                break;


            case "tesla":
                
                InstallTeleport();
                break;


            case "drones":
                
                InstallMines();
                break;
                
        }
    }

    void InstallMinigun()
    {
        // The false argument is passed with the building's instance ID; the event is raised before
        // the credits are deducted or the component is called.
        EventManager.instance.Raise(new DisableBuildingEvent(building.instanceIDINT, false));

        // The float cost is truncated by the cast, so a stored 149.9 removes 149 credits. No
        // credit check is made here before RemoveCredits.
        int costs = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_BuildCosts");
        ResourcesManager.Instance.RemoveCredits(costs);

        int buildtime = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINIGUN", "_BuildTime");
        UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.install, buildtime);
        
        // The turret component is searched for on the building and its children, and it receives
        // the same build time that the info icon shows.
        building.gameObject.GetComponentInChildren<Machinegun>().InstallMinigun(buildtime, building);
    }


    void InstallMortar()
    {
        EventManager.instance.Raise(new DisableBuildingEvent(building.instanceIDINT, false));

        int costs = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MORTAR", "_BuildCosts");
        ResourcesManager.Instance.RemoveCredits(costs);

        int buildtime = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MORTAR", "_BuildTime");
        UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.install, buildtime);

        building.gameObject.GetComponentInChildren<Rocket>().InstallMortar(buildtime, building);
    }


    void InstallPrisma()
    {
        EventManager.instance.Raise(new DisableBuildingEvent(building.instanceIDINT, false));

        int costs = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "PRISMA", "_BuildCosts");
        ResourcesManager.Instance.RemoveCredits(costs);

        int buildtime = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "PRISMA", "_BuildTime");
        UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.install, buildtime);

        building.gameObject.GetComponentInChildren<Laser>().InstallPrisma(buildtime, building);
    }


    void InstallTeleport()
    {
        EventManager.instance.Raise(new DisableBuildingEvent(building.instanceIDINT, false));

        int costs = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "TELEPORT", "_BuildCosts");
        ResourcesManager.Instance.RemoveCredits(costs);

        int buildtime = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "TELEPORT", "_BuildTime");
        UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.install, buildtime);

        building.gameObject.GetComponentInChildren<Tesla>().InstallTeleport(buildtime, building);
    }


    void InstallMines()
    {
        EventManager.instance.Raise(new DisableBuildingEvent(building.instanceIDINT, false));

        int costs = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINES", "_BuildCosts");
        ResourcesManager.Instance.RemoveCredits(costs);

        int buildtime = (int)DBSystemManager.Instance.ReturnFloatValue("DBDefence", "MINES", "_BuildTime");
        UIManager.Instance.SetInfoIcon(building, UIBuildingInfoIcons.CurrentStatus.install, buildtime);

        // Unlike the other helpers, this uses GetComponent, so MinesSpawning must sit on the
        // building's own GameObject, not on a child.
        building.gameObject.GetComponent<MinesSpawning>().InstallMines(buildtime, building);
    }

    #endregion

}
