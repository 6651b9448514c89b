/*
 * Pins an energy label one unit above the top of a collider each frame. It shows the remaining
 * energy, start energy minus built hubs, over the start energy. The colour and the icon switch
 * once nothing remains. Nothing happens until Activate supplies the collider.
 */
using DG.Tweening;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIEnergyHUD : MonoBehaviour {
    public RectTransform rectTransform;
    public new Collider collider;
    public Image energyIcon;

    public Sprite spEnergyOK;
    public Sprite spEnergyNotOK;

    public Text textEnergy;

    public void Activate(Collider _col) {
        collider = _col;
    }

    private void LateUpdate() {
        if (collider == null) return;

        // Viewport coordinates run from 0 to 1, so they can serve directly as the anchor point;
        // anchoredPosition is zeroed so the label sits exactly on that anchor.
        Vector2 pos = Camera.main.WorldToViewportPoint(new Vector3(collider.bounds.center.x, collider.bounds.max.y + 1f, collider.bounds.center.z));
        rectTransform.anchoredPosition3D = new Vector3(0, 0, 0);

        rectTransform.anchorMax = pos;
        rectTransform.anchorMin = pos;

        
        // With start energy 5 and 3 hubs built this shows a highlighted 2 over a grey 5; with 5
        // hubs it shows "0/5" all in grey with the not-OK icon.
        if(BuildManager.Instance.buildedHubCount < LevelManager.Instance.levelProperties.startEnergy) {
            textEnergy.text = "<color=#a0ffeb>" + (LevelManager.Instance.levelProperties.startEnergy - BuildManager.Instance.buildedHubCount) + "</color><color=#3c4646>/" + LevelManager.Instance.levelProperties.startEnergy + "</color>";
            energyIcon.sprite = spEnergyOK;
        } else {
            textEnergy.text = "<color=#3c4646>" + (LevelManager.Instance.levelProperties.startEnergy - BuildManager.Instance.buildedHubCount) + "/" + LevelManager.Instance.levelProperties.startEnergy + "</color>";
            energyIcon.sprite = spEnergyNotOK;
        }
    }
}
