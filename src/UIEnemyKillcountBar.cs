/*
 * Shows the enemies still to kill as a number and as a bar that shrinks toward zero width. A
 * SetKillCountEvent resets both counters, stores the new total and tweens the bar back to full
 * width. Each KilledEvent adds one kill and resizes the bar in proportion to the enemies left.
 * Both listeners exist only while the component is enabled.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIEnemyKillcountBar : MonoBehaviour {
    public Image progressBar;
    public Text txtMaxEnemies;
    public int maxEnemies;
    public int killedEnemies;

    public void OnEnable() {
        EventManager.instance.AddListener<KilledEvent>(Killed);
        EventManager.instance.AddListener<SetKillCountEvent>(SetKillcounter);
    }

    public void OnDisable() {
        EventManager.instance.RemoveListener<KilledEvent>(Killed);
        EventManager.instance.RemoveListener<SetKillCountEvent>(SetKillcounter);
    }

    public void SetKillcounter(SetKillCountEvent _event) {
        maxEnemies = 0;
        killedEnemies = 0;

        // killedEnemies was just zeroed, so maxEnemies ends up equal to the event's count.
        maxEnemies = _event.count - killedEnemies;
        txtMaxEnemies.text = maxEnemies.ToString();

        progressBar.GetComponent<RectTransform>().DOSizeDelta(new Vector2(94, 14), 0.5f).SetUpdate(isIndependentUpdate: true);
    }

    public void Killed(KilledEvent _event) {
        killedEnemies = killedEnemies + 1;
        UpdateBar();
    }

    void UpdateBar() {
        int customNumber = maxEnemies - killedEnemies;
        if (customNumber < 0) {
            customNumber = 0;
        }

        // The bar is 94 units wide when full, with integer division: 10 enemies and 3 killed give
        // 7 * 94 / 10 = 65.
        Vector2 targetVector = new Vector2(customNumber * 94 / maxEnemies, 14);
        txtMaxEnemies.text = customNumber.ToString();
        progressBar.rectTransform.sizeDelta = targetVector;
    }
}
