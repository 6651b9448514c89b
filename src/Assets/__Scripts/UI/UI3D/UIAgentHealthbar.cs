/*
 * Floating health bar and stat panel for one agent. Activate reads the agent's base stats and
 * fills the text and skull icons. Until it runs, LateUpdate does nothing. After that, each late
 * update pins the panel over the collider's top and sizes the bars from the current health and
 * shield. Bar dimensions are picked by danger level.
 */
using UnityEngine;
using UnityEngine.UI;
using FluffyUnderware.Curvy;
using AgentBehaviour;

public class UIAgentHealthbar : MonoBehaviour {
    public AgentHit agentHit;
    public Agent agent;
    public RectTransform rectTransform;
    public RectTransform rtHealthBarWhite;
    public RectTransform rtHealthBar;
    public RectTransform rtShieldBar;
    public RectTransform rtHealthBarGroup;
    public Collider coll;
    public GameObject values;
    public Text txtTitle;
    public Text txtDPS;
    public Text txtRange;
    public Text txtSpeed;
    public Text txtHealth;
    public Text txtTwitchNameTag;
    public Image[] dangerLevels;
    public Sprite skullRed;
    public Sprite skullRedHalf;
    public Sprite skullGrey;
    float currentDangerLevel;
    bool isEnabled;
    float currentHealthWidth;
    float currentShieldWidth;
    float lastHealthWidth;
    /// <summary>
    /// Bar sizes per danger tier: up to 1 gives 21x4, 2 to 4 gives 46x4, and 5 gives 56x8.
    /// </summary>
    float healthBarWidth1 = 21.0f;
    float healthBarWidth2 = 46.0f;
    float healthBarWidth3 = 56.0f;
    float healthBarHeight1 = 4.0f;
    float healthBarHeight2 = 4.0f;
    float healthBarHeight3 = 8.0f;

    public void Activate (Collider _col, AgentHit _agentHit, Agent _agent) {
        coll = _col;
        agentHit = _agentHit;
        agent = _agent;

        float fireRate = agent.GetOriginalFloat("_FireRate");
        float fire = agent.GetOriginalFloat("_FireStrength");
        float range = agent.GetOriginalFloat("_AttackRange");
        float speed = agent.GetOriginalFloat("_MoveSpeed");
        float health = agent.GetOriginalFloat("_Health");
        float shield = agent.GetOriginalFloat("_Shield");
        currentDangerLevel = agent.GetOriginalFloat("_DangerLevel");

        // For these two agent ids the shown health is the shield alone; for every other agent it
        // is health plus shield.
        if (agent.dataID == "PARASITE" || agent.dataID == "CRYOFATWALKER") {
            health = shield;
        } else {
            health += shield;
        }

        if (agent.GetOriginalFloat("_FireRate") > 0.0f) {
            // DPS is strength divided by rate with at most one decimal, e.g. 10 / 3 shows "3.3".
            txtDPS.text = (fire / fireRate).ToString("0.#");
        } else {
            txtDPS.text = fire.ToString();
        }
        txtRange.text = range.ToString();
        txtSpeed.text = speed.ToString();
        txtHealth.text = health.ToString();

        for (int i = 0; i < dangerLevels.Length; i++) {
            dangerLevels[i].sprite = skullGrey;
        }
        // Exactly 0.5 shows a half skull. Otherwise the loop reds every index below the level,
        // e.g. 3 gives skulls 0 to 2 and 2.5 gives 0 to 2. Levels above the array length would
        // index out of range.
        if (currentDangerLevel == 0.5f) {
            dangerLevels[0].sprite = skullRedHalf;
        } else {
            for (int i = 0; i < currentDangerLevel; i++) {
                dangerLevels[i].sprite = skullRed;
            }
        }
        isEnabled = true;
    }

    private void LateUpdate () {
        // The `!coll` test also stops once the collider has been destroyed, through Unity's null
        // check.
        if (!isEnabled || !coll) return;

        if (!agent.gameObject.activeSelf) {
            // Disabling the panel takes effect after this frame, so the rest of this update still
            // runs.
            gameObject.SetActive(false);
        }
        Vector2 viewportPosition = Camera.main.WorldToViewportPoint(new Vector3(coll.bounds.center.x, coll.bounds.max.y, coll.bounds.center.z));
        rectTransform.anchoredPosition3D = new Vector3(-25.0f, 0.0f, 0.0f);
        rectTransform.anchorMax = viewportPosition;
        rectTransform.anchorMin = viewportPosition;

        float currentWidth = 0.0f;
        float currentHeight = 0.0f;
        // Levels outside these exact values, such as 1.5 or 6, leave width and height at 0, so the
        // bars collapse.
        if (currentDangerLevel <= 1) {
            currentWidth = healthBarWidth1;
            currentHeight = healthBarHeight1;
        } else if (currentDangerLevel == 2 || currentDangerLevel == 3 || currentDangerLevel == 4) {
            currentWidth = healthBarWidth2;
            currentHeight = healthBarHeight2;
        } else if (currentDangerLevel == 5) {
            currentWidth = healthBarWidth3;
            currentHeight = healthBarHeight3;
        }

        if (agentHit.maxShield > 0.0f) {
            rtShieldBar.gameObject.SetActive(true);
            // The shield width scales with the fraction left, e.g. a width of 46 with 30 of 60
            // shield gives 23.
            currentShieldWidth = (currentWidth * agentHit.shield) / agentHit.maxShield;
            rtHealthBarGroup.sizeDelta = new Vector2(50.0f, 14.0f);
            rtShieldBar.sizeDelta = new Vector2(currentShieldWidth, currentHeight);
        } else {
            rtShieldBar.gameObject.SetActive(false);
            // With no shield, the group frame is the bar plus 2 units on each side.
            rtHealthBarGroup.sizeDelta = new Vector2(currentWidth + 4.0f, currentHeight + 4.0f);
        }

        currentHealthWidth = (currentWidth * agentHit.health) / agentHit.maxHealth;
        // The rect is only touched when the width changes. The unclamped value is stored, so a
        // negative width that stays the same is not reapplied.
        if (currentHealthWidth != lastHealthWidth) {
            lastHealthWidth = currentHealthWidth;
            if (currentHealthWidth <= 0.0f) {
                currentHealthWidth = 0.0f;
                rtHealthBar.sizeDelta = new Vector2(currentHealthWidth, currentHeight);
            } else {
                rtHealthBar.sizeDelta = new Vector2(currentHealthWidth, currentHeight);
            }
        }
    }
}
