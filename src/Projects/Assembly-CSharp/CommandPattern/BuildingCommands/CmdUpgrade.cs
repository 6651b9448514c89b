/*
 * Upgrades a building by one level when it is idle and the player holds enough credits. The cost
 * is the next level's _UpgradeCosts plus the current repair costs. Buildings whose first data ID
 * contains DRONES may not upgrade into their last level.
 */
using Commands;



public class CmdUpgrade : Command {

    private Building building;


    public CmdUpgrade()
    { }


    #region PUBLIC METHODS

    public override void Execute(CommandParams _params)
    {
        building = _params.building;
        this.UpgradeBuilding();
    }

    public override void ExecuteImmediate(CommandParams _params) {

    }

    #endregion


    #region PRIVATE METHODS

    private void UpgradeBuilding()
    {
        // A building that is building, upgrading or repairing is never upgraded.
        if (building.isUpgrading || building.isBuilding || building.isRepairing) {
            return;
        }
        
        if (building.currentLevel + 1 < building.levels.Count && !building.dataID[0].Contains("DRONES")) {

            // The cost uses the next level's data ID. For example, an _UpgradeCosts of 300 and
            // repair costs of 50 need at least 350 credits. Credits are only compared here, not
            // deducted.
            int upgradeCosts = (int)DBSystemManager.Instance.ReturnFloatValue(building.dbSystemID, building.dataID[building.currentLevel + 1], "_UpgradeCosts") + building.GetRepairCosts();
            if (ResourcesManager.Instance.prop.credits >= upgradeCosts) {
                building.UpgradeBuilding();
            }
            return;
        }
        
        // Only DRONES buildings reach this check with a next level present. With three levels,
        // level 0 may upgrade (1 < 2) but level 1 may not (2 < 2 is false), so the last level
        // stays out of reach.
        if (building.currentLevel + 1 < building.levels.Count - 1) {

            int upgradeCosts = (int)DBSystemManager.Instance.ReturnFloatValue(building.dbSystemID, building.dataID[building.currentLevel + 1], "_UpgradeCosts") + building.GetRepairCosts();
            if (ResourcesManager.Instance.prop.credits >= upgradeCosts) {
                building.UpgradeBuilding();
            }
        }
    }

    #endregion

}
