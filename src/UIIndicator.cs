/*
 * Drives one spawner's on-screen indicator. It covers the radar ping, the glow and arrow states,
 * the spawn button in coffeetime, timed or frozen looks, and a confirmation popup on the side away
 * from the screen edge. It also runs a credit reward text tied to the progress fill and a one-time
 * completion animation. Several tweens use independent update, so they play even when
 * Time.timeScale is zero. The glowActive and indicatorComplete flags stop repeated calls from
 * restarting those effects.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

public class UIIndicator : MonoBehaviour {
    public UISpawnerInformation spawnerInformation;

    public GameObject spawnButton;
    public GameObject spawnConfirmation;
    public GameObject spawnConfirmationRight;

    public UIButton spawnButtonScript;

    public Image imageGlow;
    public Image gfxRadar;
    public Image gfxProgress;
    public Image gfxBGEnemy;
    public Image imgCompleted;
    public Image imgCompletedFill;
    public Image imgCompletedRing;

    public Sprite spEnemyActive;
    public Sprite spEnemyDeactive;
    public Sprite spEnemyTime;
    public Sprite spEnemyGlow;
    public Sprite spCoffeetime;
    public Sprite spCoffeetimeActive;

    public Image arrowLeft;
    public Image arrowRight;
    public Image arrowUp;
    public Image arrowDown;

    public Image difficultyMeter;
    public Image easyBar;
    public Image mediumBar;
    public Image hardBar;

    public Sprite spriteArrowActive;
    public Sprite spriteArrowDeactive;

    public Text txtMass;

    /// <summary>
    /// Guards ActivateGlow and DeactivateGlow, so each one acts only when the state actually
    /// changes.
    /// </summary>
    public bool glowActive = false;
    /// <summary>
    /// Set by ShowPathCompleted so that its animation plays only once per instance.
    /// </summary>
    private bool indicatorComplete = false;
    /// <summary>
    /// Decides in ShowIndicatorButton whether the button can be used or an early spawn fires, or
    /// whether only a frozen button is shown.
    /// </summary>
    public bool spawnEarlyOK;
    
    /// <summary>
    /// Resets the ring to 42 by 42 and opaque, then grows it to 160 while fading out over 0.5 s. It
    /// repeats three times, for about 1.5 s.
    /// </summary>
    public void ActivateRadar() {
        gfxRadar.gameObject.SetActive(true);
        Sequence mySequence = DOTween.Sequence();
        gfxRadar.color = new Color(1, 1, 1, 1);
        gfxRadar.rectTransform.sizeDelta = new Vector2(42, 42);
        mySequence.Append(gfxRadar.rectTransform.DOSizeDelta(new Vector2(160, 160), 0.5f));
        mySequence.Insert(0, gfxRadar.DOFade(0, 0.5f));
        mySequence.SetLoops(3);
        mySequence.SetUpdate(isIndependentUpdate: true);
        mySequence.Play();
    }

    public void ActivateGlow() {
        if (!glowActive) {
            // With -1 loops and Yoyo the glow pulses between its current alpha and 1 indefinitely,
            // until DeactivateGlow kills the tween and zeroes the alpha.
            imageGlow.DOFade(1, 0.5f).SetLoops(-1, LoopType.Yoyo).SetUpdate(isIndependentUpdate: true);
            glowActive = true;
            gfxBGEnemy.sprite = spEnemyActive;
            gfxBGEnemy.rectTransform.sizeDelta = new Vector2(42, 42);

            SetArrowActive();
        }
    }

    public void DeactivateGlow() {
        if (glowActive) {
            imageGlow.DOKill();
            imageGlow.color = new Color(1, 1, 1, 0);
            glowActive = false;
            gfxBGEnemy.sprite = spEnemyDeactive;
            gfxBGEnemy.rectTransform.sizeDelta = new Vector2(42, 42);

            SetArrowDeactive();
        }
    }

    public void SetArrowActive() {
        arrowLeft.sprite = spriteArrowActive;
        arrowRight.sprite = spriteArrowActive;
        arrowUp.sprite = spriteArrowActive;
        arrowDown.sprite = spriteArrowActive;
    }

    public void SetArrowDeactive() {
        arrowLeft.sprite = spriteArrowDeactive;
        arrowRight.sprite = spriteArrowDeactive;
        arrowUp.sprite = spriteArrowDeactive;
        arrowDown.sprite = spriteArrowDeactive;
    }

    public void SetCoffeetime() {
    }
    
    public void HideIndicatorButton() {
        spawnButton.gameObject.SetActive(false);
        spawnConfirmation.gameObject.SetActive(false);
        spawnConfirmationRight.gameObject.SetActive(false);
        gfxProgress.gameObject.SetActive(false);
    }

    public void ShowSpawnConfirmation() {
        if (spawnButtonScript.buttonState == UIButton.ButtonStates.Freezed) {
            return;
        }

        // A spawner marked at the left edge uses the right-hand popup, and every other position
        // uses the default one, so exactly one of the two is visible.
        if(spawnerInformation.screenPos == UISpawnIndicatorTextRect.screenPos.left) {
            spawnConfirmationRight.gameObject.SetActive(true);
            spawnConfirmation.gameObject.SetActive(false);
        } else {
            spawnConfirmation.gameObject.SetActive(true);
            spawnConfirmationRight.gameObject.SetActive(false);
        }

        StartCoroutine(SpawnConfirmationTimer());
    }
    IEnumerator SpawnConfirmationTimer() {
        float _startTime = Time.time;

        // Time.time is scaled time, so the popup stays up while the game is paused and hides after
        // 3 s of game time.
        while (Time.time < _startTime + 3) {
            yield return null;
        }

        spawnConfirmation.gameObject.SetActive(false);
        spawnConfirmationRight.gameObject.SetActive(false);
    }

    public void ShowIndicatorButton(bool _coffeetime, bool _passiveTimer) {
        //EARLY WAVE CHALLENGE ACTIVE
        float customActive = PerksManager.Instance.GetValue("CHALLENGE", "_Active");
        // A perk value above -1 marks the early-wave challenge as active. In that case the early
        // spawn fires immediately instead of showing the button.
        if (customActive > -1 && spawnEarlyOK) {
            Debug.Log("early wave" + GetComponent<UISpawnerInformation>().spawnerIndex.ToString());
            WaveManager.Instance.SpawnEarly(GetComponent<UISpawnerInformation>().spawnerIndex);
        } else if(spawnEarlyOK) {
            spawnButton.gameObject.SetActive(true);
            gfxProgress.gameObject.SetActive(true);
            // Coffeetime uses its own sprites at 56 by 56. A non-passive timer uses the timer
            // sprites at 42 by 42. A passive timer shows the button frozen.
            if (_coffeetime) {
                spawnButtonScript.setNormalSprite = spCoffeetime;
                spawnButtonScript.setOverSprite = spCoffeetimeActive;
                spawnButtonScript.mouseOverImage.rectTransform.sizeDelta = new Vector2(56, 56);
                spawnButtonScript.SetActive();
            } else if (_passiveTimer == false) { 
                spawnButtonScript.setNormalSprite = spEnemyTime;
                spawnButtonScript.setOverSprite = spEnemyGlow;
                spawnButtonScript.mouseOverImage.rectTransform.sizeDelta = new Vector2(42, 42);
                spawnButtonScript.SetActive();
            } else {
                spawnButtonScript.SetFreezed();
            }
        } else {
            spawnButton.gameObject.SetActive(true);
            gfxProgress.gameObject.SetActive(true);
            spawnButtonScript.SetFreezed();
        }
    }

    public void ShowMassText() { 
        // The text starts fully transparent at y 30 in the same tint as the energy texts, then
        // fades in.
        txtMass.color = new Color(160f / 255, 1, 235f / 255, 0);
        txtMass.rectTransform.anchoredPosition = new Vector3(0, 30, 0);
        // The reward truncates: a fill of 0.55 gives 90 * 0.55 = 49.5, which becomes 49 credits.
        int customNumber = (int)(90 * gfxProgress.fillAmount);
        txtMass.text = customNumber.ToString();

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(txtMass.DOFade(1, 0.2f));
        mySequence.Insert(0, txtMass.rectTransform.DOAnchorPosY(80, 0.4f));
        // The fade-out starts after the 0.4 s rise, so the whole text animation lasts 0.6 s. The
        // credits below are added at once, not when it ends.
        mySequence.Append(txtMass.DOFade(0, 0.2f));
        mySequence.SetUpdate(isIndependentUpdate: true);
        mySequence.Play();

        ResourcesManager.Instance.AddCredits(customNumber);
    }

    public void ShowPathCompleted() {
        if (indicatorComplete) {
            return;
        }

        indicatorComplete = true;

        Sequence mySequence = DOTween.Sequence();
        // At 0 s the badge appears and scales up over 0.3 s. At 0.3 s the arrows light, the enemy
        // background hides and the sound plays. The fill pulses four 0.1 s loops while the ring
        // fades and grows to four times its size, ending at 0.8 s.
        mySequence.AppendCallback(() => imgCompleted.gameObject.SetActive(true));
        mySequence.Append(imgCompleted.rectTransform.DOScale(new Vector3(1, 1, 1), 0.3f));
        mySequence.InsertCallback(0.3f, () => SetArrowActive());
        mySequence.InsertCallback(0.3f, () => gfxBGEnemy.gameObject.SetActive(false));
        mySequence.InsertCallback(0.3f, () => MasterAudio.PlaySoundAndForget("gui_020"));
        mySequence.Insert(0.3f, imgCompletedFill.DOFade(0.4f, 0.1f).SetLoops(4, LoopType.Yoyo));
        mySequence.Insert(0.3f, imgCompletedRing.DOFade(0, 0.5f));
        mySequence.Insert(0.3f, imgCompletedRing.rectTransform.DOScale(new Vector3(4, 4, 4), 0.5f));
        mySequence.Play();
    }
}
