/*
 * Drives the hub's ring menu around an energy bar. On opening it raises CheckAvailableBuildings
 * and tweens the bar to the selected hub's local energy divided by the energy production stored
 * for the next hub level. In skirmish outbreak mode it also freezes the tech-centre button.
 * ShowAdditionalInfo previews the bar with an amount taken off, and HideAdditionalInfo restores it
 * by previewing zero.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RingMenuHub : RingMenu
{
    public RectTransform ringMenu;
    public Image energyBar;
    public Image energySlots;
    public UIButton btnTechcenter;
    public List<Sprite> slotSprites = new List<Sprite>();

    public override void OpenRing(RectTransform _ringMenu, Building _building, BuildingHit _bldHit, Transform _target)
    {
        base.OpenRing(ringMenu, _building, _bldHit, _target);

        EventManager.instance.Raise(new CheckAvailableBuildings());

        SetEnergyBar();

        if (LevelName.Instance.skirmishMode && LevelName.Instance.skirmishGameMode == SkirmishSettings.GameMode.outbreak)
        {
            btnTechcenter.SetFreezed();
        }
  
    }

    public override void CloseRing(bool _deactivate)
    {
        base.CloseRing(_deactivate);

    }

    public override void OnOpenRingComplete()
    {
        if (building.isHub)
        {
            if (UIManager.Instance.selectedHubScript.localEnergy <= 0)
            {
                ShowDefaultHubCapacityFull();
            }

            float maxEnergyPerk = PerksManager.Instance.GetValue("SUPERCHARGE", "_Energy");
            // The DB key uses the level plus one, so a hub at currentLevel 1 reads HUB_2.
            float maxEnergyHub = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "HUB_" + (UIManager.Instance.selectedScript.currentLevel + 1).ToString(), "_EnergyProduction");

            float slotSprite = (maxEnergyHub / 40);
            // Each 40 units of production advance one slot sprite, starting at 120: 160 gives 4,
            // which selects index 1, so the list must cover production from 120 upward.
            energySlots.sprite = slotSprites[(int)slotSprite - 3];
        }
    }

    public override void UpdateValues()
    {
        base.UpdateValues();
    }

    void SetEnergyBar()
    {
        float maxEnergyHub = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "HUB_" + (UIManager.Instance.selectedScript.currentLevel + 1).ToString(), "_EnergyProduction");
        float energyFillPercent = (UIManager.Instance.selectedHubScript.localEnergy / maxEnergyHub);
        // Killing the tween by id first stops a running one from competing with the new one; with
        // false it is not completed, so the new tween starts from the bar's current fill.
        DOTween.Kill("energyHubTween",false);
        DOTween.To(() => energyBar.fillAmount, x => energyBar.fillAmount = x, energyFillPercent, 0.2f).SetId("energyHubTween");
    }

    public override void ShowAdditionalInfo(string _removeEnergyString)
    {
        float maxEnergyHub = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "HUB_" + (UIManager.Instance.selectedScript.currentLevel + 1).ToString(), "_EnergyProduction");
        float tmpEnergy;
        // A string that does not parse leaves tmpEnergy at 0, so the bar shows the full current
        // energy.
        float.TryParse(_removeEnergyString, out tmpEnergy);
        float energyFillPercent = (UIManager.Instance.selectedHubScript.localEnergy - tmpEnergy) / maxEnergyHub;
        DOTween.Kill("energyHubTween", false);
        DOTween.To(() => energyBar.fillAmount, x => energyBar.fillAmount = x, energyFillPercent, 0.2f).SetId("energyHubTween");
    }

    public override void HideAdditionalInfo()
    {
        ShowAdditionalInfo("0");
    }
}
