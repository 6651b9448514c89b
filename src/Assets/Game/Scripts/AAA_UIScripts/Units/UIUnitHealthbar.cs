/*
 * Draws a screen-space health bar that follows a target transform. Create instantiates UIManager's
 * health-bar prefab under the main canvas and calls SetHealthbar, which takes the starting health
 * as maximum and the rect's size as the full bar; Update then anchors the rect at the target's
 * viewport point and scales the inner bar's width by health / maxHealth.
 */
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

public class UIUnitHealthbar : MonoBehaviour {
    
    public Transform target;
    public RectTransform rectTransform;
    public RectTransform healthbar;
    public float health;
    
    private float maxHealth;
    private float barWidth;
    private float barHeight;
    
    
    public static UIUnitHealthbar Create(Transform _target, float _health)
    {
        GameObject gob = Instantiate(UIManager.Instance.healthbar);
        gob.transform.SetParent(UIManager.Instance.mainCanvas.transform, false);
        
        UIUnitHealthbar UIhealthbar = gob.GetComponent<UIUnitHealthbar>();
        UIhealthbar.SetHealthbar(_target, _health);
        
        return UIhealthbar;
    }
    
    
    public void SetHealthbar(Transform _target, float _health)
    {
        target = _target;
        maxHealth = _health;
        health = _health;
        
        barWidth = rectTransform.sizeDelta.x;
        barHeight = rectTransform.sizeDelta.y;
    }

    void Update()
    {
        if (target != null)
        {
            float hbw = 0;
            
            Vector2 ViewportPosition = Camera.main.WorldToViewportPoint(target.transform.position);
            rectTransform.anchorMax = ViewportPosition;
            rectTransform.anchorMin = ViewportPosition;

            // E.g. barWidth 100 with 30 of 120 health gives 25; health is not clamped, so values
            // above maxHealth draw wider than full.
            hbw = barWidth * health / maxHealth;
            Vector2 sizeNew = new Vector2(hbw, barHeight);
            healthbar.sizeDelta = sizeNew;
        }
    }
}
