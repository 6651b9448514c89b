/*
 * Builds and plays the end-of-level screen for victory or defeat. Reset puts every animated widget
 * back into its starting pose and then calls Animate, which fades the SFX mixer and runs
 * OpenEndScreen. OpenEndScreen loads the level's profile record into lvlInfo and plays an opening
 * DOTween sequence. In skirmish mode that sequence ends by filling and fading in the stats rows.
 * In campaign mode a defeat goes straight to SetUnlocksCampaignIE, while a victory first raises
 * EnableOutroEvent. Outro lines then arrive through ShowDialog until Skip or SkipOutroEvent start
 * the unlock coroutine, which reveals the three objectives, badge, difficulty, monolith and perk
 * in timed steps. isVictory must be set before Reset, because every stage branches on it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Holds inspector-wired scene references plus a little runtime state: the level record, the lazily
/// created dialog boxes, the sound handles and the skip and first-dialog flags.
/// </summary>
public class UIEndscreen2 : MonoBehaviour
{
    /// <summary>
    /// Turned off in Reset and on in OpenEndScreen just before the opening sequence plays, so the
    /// blur lasts for the whole end screen.
    /// </summary>
    public Blur cameraBlur;
    public CanvasGroup fadeGroup;
    public RectTransform missionTitlePanel;
    public RectTransform missionUnlockPanel;
    public RectTransform missionDifficultyPanel;
    /// <summary>
    /// Carries the difficulty panels. Its item list is rebuilt with SetNewItems in Reset and again
    /// in SetUnlocksCampaignIE, and its navigation buttons stay hidden until the unlock coroutine
    /// finishes.
    /// </summary>
    public UIScrollSnap uiScrollSnap;
    public UIPerksWindow uiPerksWindow;
    public Image gfxVictory;
    public Image gfxVictoryGlow;
    public Image gfxVictoryWings;
    public Image gfxVictoryFinal;
    public Image gfxDefeat;
    public CanvasGroup gfxDefeatGroup;
    public CanvasGroup gfxVictoryGroup;
    public RawImage victoryBG;
    public Text txtMissionTitle;
    public Image gradientFXBig;
    public Image gradientFXBigRing;

    /// <summary>
    /// Success effects for the three objectives. Reset deactivates all nine, but the shown code
    /// only ever activates the Easy ones. The crew check activates buildingsOKEasyFX and the
    /// buildings check activates crewOKEasyFX.
    /// </summary>
    public GameObject landerOKEasyFX;
    public GameObject buildingsOKEasyFX;
    public GameObject crewOKEasyFX;
    public GameObject landerOKNormalFX;
    public GameObject buildingsOKNormalFX;
    public GameObject crewOKNormalFX;
    public GameObject landerOKHardFX;
    public GameObject buildingsOKHardFX;
    public GameObject crewOKHardFX;

    /// <summary>
    /// Failure counterparts of the success effects. A victory activates the Easy ones for whichever
    /// checks failed, and a defeat activates all three Easy ones one after another.
    /// </summary>
    public GameObject landerFailEasyFX;
    public GameObject buildingsFailEasyFX;
    public GameObject crewFailEasyFX;
    public GameObject landerFailNormalFX;
    public GameObject buildingsFailNormalFX;
    public GameObject crewFailNormalFX;
    public GameObject landerFailHardFX;
    public GameObject buildingsFailHardFX;
    public GameObject crewFailHardFX;

    /// <summary>
    /// The "COMPLETED n/3" meter. Its bar fill is tweened to missions/3 after each passed objective
    /// and later reused for the difficulty-unlock flash.
    /// </summary>
    public RectTransform levelProgressRect;
    public CanvasGroup levelProgress;
    public Image levelProgressBar;

    public Text landerFailEasyText;
    public Text landerFailNormalText;
    public Text landerFailHardText;

    public Text txtCrewNormal;
    public Text txtCrewOK;
    public Text txtCrewFail;

    public Text txtMonolithQuest;
    public Text txtMonolithFail;
    public Text txtMonolithOK;

    public GameObject landerOKEasyTextGO;
    public GameObject landerOKNormalTextGO;
    public GameObject landerOKHardTextGO;

    public Text txtLevelCompleted;
    public Text txtLevelUnlocked;
    public Image badgeProgress;
    public Sprite spriteBadgeEasyForm;
    public Sprite spriteBadgeNormalForm;
    public Sprite spriteBadgeHardForm;
    public Image badgeAnimated;
    public CanvasGroup badgeCanvasGroup;
    public Sprite spBadgeEasy;
    public Sprite spBadgeEasyGlow;
    public Sprite spBadgeNormal;
    public Sprite spBadgeHard;    
    public GameObject badgeUnlockFX;
    public GameObject monolithUnlockFX;
    public GameObject perkUnlockFX;
    public Image monolithAnimated;
    public Text txtMonolith1;
    public Text txtMonolith2;
    public Sprite monolithSprite;

    public Image perkAnimated;
    public Text txtPerk1;
    public Text txtPerk2;
    public Text txtPerk3;

    public RectTransform easyDifficultyPanel;
    public RectTransform normalDifficultyPanel;
    public RectTransform hardDifficultyPanel;
    public Text easyTitleText;
    public Text normalTitleText;
    public Text hardTitleText;
    public GameObject btnNextDifficulty;
    public GameObject btnPreviousDifficulty;
    /// <summary>
    /// Indexed by the position of the current difficulty ID inside the level record's difficulties
    /// list. Both arrays need at least as many entries as that list.
    /// </summary>
    public Sprite[] badgeSprites;
    public Sprite[] badgeEmptySprites;
    public Image difficultyBadgeBackground;
    public Image difficultyBadge;
    public GameObject iconMonolithEasy;
    public GameObject iconMonolithNormal;
    public GameObject iconMonolithHard;
    public Image iconPerkEasy;
    public Image iconPerkNormal;
    public Image iconPerkHard;
    public RectTransform rectTopBar;
    public RectTransform btnReplay;
    public RectTransform btnContinue;
    public RectTransform btnSkip;
    public Image imageUnlockBG;
    public RawImage imageDefeat;
    /// <summary>
    /// On defeat one texture is picked with Random.Range(0, Length), whose integer upper bound is
    /// exclusive, so any index from 0 to Length-1 can come up.
    /// </summary>
    public Texture[] enemies;

    public GameObject missionPanel;
    public GameObject tobinTextBox;
    public GameObject sashaTextBox;
    /// <summary>
    /// Created on the first ShowDialog call from the tobinTextBox and sashaTextBox prefabs. The
    /// Text and CanvasGroup fields below are cached from these instances at the same time.
    /// </summary>
    private GameObject tobinTextBoxInst;
    private GameObject sashaTextBoxInst;
    private Text tobinText;
    private Text sashaText;
    private CanvasGroup tobinGroup;
    private CanvasGroup sashaGroup;
    /// <summary>
    /// Set by SkipOutroEvent. Once true, ShowDialog ignores every further outro line.
    /// </summary>
    private bool skipOutro = false;

    /// <summary>
    /// Read from the profile in OpenEndScreen, before SetUnlocksCampaignIE calls SetLevelUnlock.
    /// Its monolithOK therefore reflects the state before this run, which lets the coroutine tell a
    /// newly collected monolith from an old one.
    /// </summary>
    private Profile.Levels lvlInfo;

    /// <summary>
    /// Kept so EndPlayVictorySound can stop whichever of the two sounds is playing.
    /// victorySoundLoopResult stays null until the victory sound finishes and the loop starts.
    /// </summary>
    private PlaySoundResult victorySoundLoopResult;
    private PlaySoundResult defeatSoundResult;

    [Header("Skirmish")]
    public UniversalMediaPlayer umpSkirmish;
    public CanvasGroup skirmishGroup;
    public RawImage skirmishEndImage;
    public Image skirmishStats;
    public List<SkirmishStatsUI> skirmishStatsUI;
    /// <summary>
    /// Selects the victory or defeat branch everywhere in the class. It is read at the start of
    /// OpenEndScreen, so it must be assigned before Reset or Animate is called.
    /// </summary>
    public bool isVictory = false;
    /// <summary>
    /// Guards the one-time instantiation of the two dialog boxes in ShowDialog.
    /// </summary>
    private bool firstTimeDialog = true;

    /// <summary>
    /// One row of the skirmish stats panel. SetSkirmishStats fills rows 0 to 4 by list position,
    /// and AnimateSkirmishStats fades each row's group in list order.
    /// </summary>
    [System.Serializable]
    public class SkirmishStatsUI
    {
        public CanvasGroup skirmisHStatsGroup;
        public Text skirmishTextA;
        public Text skirmishTextB;
        public Image skirmishProgress;
        public Image skirmishProgressBgBar;
    }

    /// <summary>
    /// Property wrapper over the isVictory field; both names read and write the same value.
    /// </summary>
    public bool victory
    {
        get { return isVictory; }
        set { isVictory = value; }
    }

    /// <summary>
    /// Subscribes to outro events while the component is enabled. OnDisable removes the same two
    /// handlers, so dialog and skip events are only handled while the screen is active.
    /// </summary>
    private void OnEnable()
    {
        EventManager.instance.AddListener<ShowOutroDialogEvent>(ShowDialog);
        EventManager.instance.AddListener<SkipOutroEvent>(SkipOutroEvent);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveListener<ShowOutroDialogEvent>(ShowDialog);
        EventManager.instance.RemoveListener<SkipOutroEvent>(SkipOutroEvent);
    }

    /// <summary>
    /// Returns every animated element to the pose the sequences expect to start from, then calls
    /// Animate. Calling Reset therefore starts the whole end screen.
    /// </summary>
    public void Reset()
    {
        cameraBlur.enabled = false;
        // Starts at scale 1.5 so the opening sequence's scale to GFXScale (1) plays as a shrink-in
        // while the group fades from alpha 0.
        gfxVictory.rectTransform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        gfxVictoryGroup.alpha = 0f;

        gfxVictory.rectTransform.anchoredPosition3D = new Vector3(0, 0, 0);
        // The glow starts at x -300 and the victory sequence tweens it to x 300, giving a 600-unit
        // sweep.
        gfxVictoryGlow.rectTransform.anchoredPosition = new Vector2(-300, 0);
        // Starting size for the wings; the victory sequence grows them to 850 by 150.
        gfxVictoryWings.rectTransform.sizeDelta = new Vector2(600, 100);

        // A Y scale of 0 collapses the panels; the opening sequence scales them back to 1 so they
        // unfold vertically.
        missionTitlePanel.localScale = new Vector3(1, 0, 1);
        missionUnlockPanel.localScale = new Vector3(1, 0, 1);
        missionDifficultyPanel.localScale = new Vector3(1, 0, 1);

        landerOKEasyFX.gameObject.SetActive(false);
        landerOKNormalFX.gameObject.SetActive(false);
        landerOKHardFX.gameObject.SetActive(false);
        buildingsOKEasyFX.gameObject.SetActive(false);
        buildingsOKNormalFX.gameObject.SetActive(false);
        buildingsOKHardFX.gameObject.SetActive(false);
        crewOKEasyFX.gameObject.SetActive(false);
        crewOKNormalFX.gameObject.SetActive(false);
        crewOKHardFX.gameObject.SetActive(false);

        badgeAnimated.gameObject.SetActive(true);
        // The same start pose (y 60, scale 2, alpha 0) that the badge reveal in
        // SetUnlocksCampaignIE animates from: scale 2 to 1, then shrink to 0.5 and move to the
        // corner.
        badgeAnimated.rectTransform.anchoredPosition3D = new Vector3(0, 60, 0);
        badgeAnimated.rectTransform.localScale = new Vector3(2, 2, 2);
        badgeCanvasGroup.alpha = 0;
        badgeUnlockFX.gameObject.SetActive(false);

        txtLevelCompleted.text = "";
        levelProgressBar.fillAmount = 0;
        levelProgress.alpha = 0;
        // The bar colour is reset to opaque white because the unlock animations fade the bar to
        // alpha 0.
        levelProgressBar.color = new Color(1, 1, 1, 1);
        levelProgressRect.localScale = new Vector3(1, 1, 1);
        levelProgressBar.rectTransform.localScale = new Vector3(1, 1, 1);

        monolithAnimated.gameObject.SetActive(true);
        monolithAnimated.rectTransform.anchoredPosition3D = new Vector3(0, 60, 0);
        monolithAnimated.rectTransform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        monolithAnimated.color = new Color(1, 1, 1, 0);
        monolithUnlockFX.gameObject.SetActive(false);

        perkAnimated.gameObject.SetActive(true);
        perkAnimated.rectTransform.anchoredPosition3D = new Vector3(0, 60, 0);
        perkAnimated.rectTransform.localScale = new Vector3(4f, 4f, 4f);
        perkAnimated.color = new Color(1, 1, 1, 0);
        perkUnlockFX.gameObject.SetActive(false);

        // The unlock label starts slightly enlarged and fully transparent, and only the
        // difficulty-unlock sequence fades it in.
        txtLevelUnlocked.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        txtLevelUnlocked.color = new Color(0.627451f, 1f, 0.92156863f, 0);

        btnNextDifficulty.SetActive(false);
        btnPreviousDifficulty.SetActive(false);
        imageDefeat.gameObject.SetActive(false);

        // Faint accent tint for the unlock background. A defeat replaces it with a transparent red
        // tone in OpenEndScreen.
        imageUnlockBG.color = new Color(0.627451f, 1f, 0.92156863f, 0.078431375f);

        // The list holds both the Easy and Normal panels, and the Normal panel is forced active.
        // SetUnlocksCampaignIE later rebuilds the list, adding Normal only when all three
        // objectives pass.
        var easy = new List<RectTransform>();
        easy.Add(easyDifficultyPanel);
        normalDifficultyPanel.gameObject.SetActive(true);
        easy.Add(normalDifficultyPanel);

        uiScrollSnap.SetNewItems(easy);

        // The item count is cleared and the snap is placed on the first panel before its
        // navigation buttons are hidden for the animation.
        uiScrollSnap.itemCount = 0;
        uiScrollSnap.GoToItemStatic(0);

        uiScrollSnap.showNavigationButtons = false;

        Animate();
    }

    public void Animate()
    {
        // Fades the SFX mixer group before the end screen starts.
        AudioManager.instance.FadeOutMixer("SFXVolume");
        OpenEndScreen();
    }

    private void OpenEndScreen()
    {
        // When the profile has no record for this level, or the record has no difficulties, a
        // "TUTORIAL" record is built with one DifficultyProgress per data folder. Later reads of
        // lvlInfo.monolithOK and the difficulty-index loops then always have a record to work on.
        lvlInfo = ProfileManager.Instance.GetLevelInformation(LevelName.Instance.levelID);
        if(lvlInfo == null || lvlInfo.difficulties.Count == 0)
        {
            lvlInfo = new Profile.Levels("TUTORIAL", true, false, false);
            for(int i=0; i < DBSystemManager.Instance.dataFolders.Count; i++)
            {
                lvlInfo.difficulties.Add(new Profile.DifficultyProgress(DBSystemManager.Instance.dataFolders[i], true, true, true, true, false));
            }
        }

        CursorManager.Instance.SetCursorNormal();

        // Target scale for the title graphic, which Reset left at 1.5.
        var GFXScale = 1f;

        Image gfx = null;
        CanvasGroup group = null;

        // Replay and Continue stay hidden until SetUnlocksCampaignIE or SetSkirmishStats decide
        // which of them to show.
        btnReplay.gameObject.SetActive(false);
        btnContinue.gameObject.SetActive(false);

        if (isVictory)
        {
            imageUnlockBG.color = new Color(0.627451f, 1f, 0.92156863f, 0.078431375f);

            gfx = gfxVictory;
            group = gfxVictoryGroup;
        }
        else
        {
            // Picks a random enemy image for the defeat backdrop.
            imageDefeat.texture = enemies[Random.Range(0, enemies.Length)];
            imageDefeat.gameObject.SetActive(true);

            // Reddish tint with alpha 0 for the defeat case, replacing the accent tint set in
            // Reset.
            imageUnlockBG.color = new Color(0.6666667f, 0.23529412f, 0.19607843f, 0f);

            gfx = gfxDefeat;
            group = gfxDefeatGroup;
        }

        // Append places a tween at the sequence's current end and Insert at an absolute time. In a
        // victory the scale runs 0–0.2, the glow 0.2–0.7, the wings 0.3–0.6, the move up 0.9–1.1
        // and fadeGroup 1.3–1.5, and the inserted panels end at 1.6. In a defeat fadeGroup ends at
        // 1.0, yet the fixed inserts still stretch the sequence to 1.6.
        var sequence = DOTween.Sequence();


        // The blur is switched on before the sequence plays, so the gameplay view is blurred
        // behind the whole animation.
        cameraBlur.enabled = true;

        sequence.Append(gfx.rectTransform.DOScale(new Vector3(GFXScale, GFXScale, GFXScale), 0.2f));
        sequence.Insert(0, group.DOFade(1f, 0.2f));
        // The top bar slides to y 100 while the title scales in.
        sequence.Insert(0, rectTopBar.DOAnchorPosY(100f, 0.2f, false));

        if (isVictory)
        {
            sequence.Append(gfxVictoryGlow.rectTransform.DOAnchorPosX(300f, 0.5f, false));
            sequence.Insert(0.3f, gfxVictoryWings.rectTransform.DOSizeDelta(new Vector2(850f, 150f), 0.3f, false));
        }


        sequence.AppendInterval(0.2f);

        // Lifts the title graphic to y 340 to clear space for the panels that unfold underneath.
        sequence.Append(gfx.rectTransform.DOAnchorPos3D(new Vector3(0f, 340f, 0f), 0.2f, false));

        sequence.AppendInterval(0.2f);

        sequence.Append(fadeGroup.DOFade(1, 0.2f));

        if (isVictory)
        {
            sequence.Insert(1.2f, gfxVictoryFinal.DOFade(1f, 0.2f));
        }

        // Campaign levels unfold the unlock and difficulty panels at 1.2 and 1.4 seconds. Skirmish
        // scales in the end image and stats panel at the same times instead.
        if (!LevelName.Instance.skirmishMode)
        {
            sequence.Insert(1.2f, missionUnlockPanel.DOScale(new Vector3(1, 1, 1), 0.2f));
            sequence.Insert(1.4f, missionDifficultyPanel.DOScale(new Vector3(1, 1, 1), 0.2f));
        }else
        {
            sequence.Insert(1.2f, skirmishEndImage.rectTransform.DOScale(new Vector3(1, 1, 1), 0.2f));
            sequence.Insert(1.4f, skirmishStats.rectTransform.DOScale(new Vector3(1, 1, 1), 0.2f));

            if (isVictory)
            {
                // The video path is set at 1.0 seconds and Play is called at 1.2 seconds, so the
                // player always has its path before it starts.
                sequence.InsertCallback(1f, delegate
                {
                    umpSkirmish.Path = "file:///Video/skirmish_victory_loop.mp4";
                });
            }else
            {
                sequence.InsertCallback(1f, delegate
                {
                    umpSkirmish.Path = "file:///Video/skirmish_defeat_loop.mp4";
                });
            }

            sequence.InsertCallback(1.2f, delegate
            {
                umpSkirmish.Play();
            });
        }

        // On defeat, completion goes straight to the unlock coroutine. On victory, completion
        // raises EnableOutroEvent, the outro plays through ShowDialog, and the skip button is
        // shown. SetUnlocksIE then waits for Skip or SkipOutroEvent.
        if (!LevelName.Instance.skirmishMode)
        {
            if (!isVictory)
            {
                sequence.OnComplete(delegate
                {
                    StartCoroutine(SetUnlocksIE());
                });
            }else
            {
                sequence.OnComplete(delegate
                {
                    EventManager.instance.Raise(new EnableOutroEvent());
                });
                btnSkip.gameObject.SetActive(true);
            }
        }else
        {
            // Stats are written immediately so the rows already hold their text. The fade-in
            // callback is appended after everything else, at 1.6 seconds.
            SetSkirmishStats();
            sequence.AppendCallback(delegate
            {
                AnimateSkirmishStats();
            });
        }

        sequence.Play();

        if (isVictory)
        {
            // The loop is chained through SoundFinished only when MasterAudio reports the sound
            // actually played. Otherwise no loop starts and victorySoundLoopResult stays null.
            var sound = MasterAudio.PlaySound("victory");

            if(sound != null)
            {
                if (sound.SoundPlayed)
                {
                    sound.ActingVariation.SoundFinished += PlayVictoryLoopSound;

                }               
            }
        }else
        {
            defeatSoundResult = MasterAudio.PlaySound("defeat");
        }
    }

    /// <summary>
    /// Called when the one-shot victory sound ends; it stores the loop's handle for
    /// EndPlayVictorySound.
    /// </summary>
    void PlayVictoryLoopSound()
    {
        victorySoundLoopResult = MasterAudio.PlaySound("victoryLoop");
    }


    /// <summary>
    /// Stops the loop on victory or the defeat sound otherwise. The null checks cover a sound that
    /// never started.
    /// </summary>
    public void EndPlayVictorySound()
    {
        if (isVictory)
        {
            if(victorySoundLoopResult != null)
                victorySoundLoopResult.ActingVariation.Stop();
        }else
        {
            if (defeatSoundResult != null)
                defeatSoundResult.ActingVariation.Stop();
        }
    }

    /// <summary>
    /// Handles one outro line. It creates the two character boxes on first use, resolves the event
    /// key to localized text, and shows it in the box for the speaking character while hiding the
    /// other box.
    /// </summary>
    public void ShowDialog(ShowOutroDialogEvent _event)
    {
        if (skipOutro)
            return;

        string text = _event.key;
        calnelio.FlowReactor.Dialog.Character character = _event.character;

        if (firstTimeDialog)
        {
            tobinTextBoxInst = Instantiate(tobinTextBox) as GameObject;
            sashaTextBoxInst = Instantiate(sashaTextBox) as GameObject;

            // Passing false to SetParent keeps the prefab's local position and scale under
            // missionPanel rather than preserving its world position.
            tobinTextBoxInst.transform.SetParent(missionPanel.transform, false);
            sashaTextBoxInst.transform.SetParent(missionPanel.transform, false);

            tobinText = tobinTextBoxInst.GetComponentInChildren<Text>();
            sashaText = sashaTextBoxInst.GetComponentInChildren<Text>();

            tobinGroup = tobinTextBoxInst.GetComponent<CanvasGroup>();
            sashaGroup = sashaTextBoxInst.GetComponent<CanvasGroup>();

            firstTimeDialog = false;
        }

        string _final = string.Empty;

        // Keys containing "REPORT" are looked up under the "REPORTS/" category. Any other key uses
        // the level ID as its category, so a key K on level L resolves "L/K".
        if (text.Contains("REPORT"))
        {
            _final = I2.Loc.LocalizationManager.GetTranslation("REPORTS/" + text);
        }
        else
        {
            string levelID = LevelName.Instance.levelID;
            bool reportSwitcher = false;

            // On "THERISING" with fewer than 19 collected monoliths the category switches to
            // "TERMINUS". For example, 18 monoliths and key K resolve "TERMINUS/K".
            if (LevelName.Instance.levelID == "THERISING" && ProfileManager.Instance.GetCollectedMonoliths() < 19)
            {
                levelID = "TERMINUS";
                reportSwitcher = true;
            }

            if (!reportSwitcher)
            {
                _final = I2.Loc.LocalizationManager.GetTranslation(levelID + "/" + text);
            }
            else
            {
                _final = I2.Loc.LocalizationManager.GetTranslation(levelID + "/" + text);
            }
        }

        // The speaking character's box fades in over 0.2 seconds while the other fades out. Any
        // other character value leaves both boxes and texts unchanged.
        switch (character)
        {
            case calnelio.FlowReactor.Dialog.Character.tobin:
                {
                    sashaGroup.DOFade(0, 0.2f);
                    tobinGroup.DOFade(1, 0.2f);
                    tobinText.text = _final;
                    break;
                }
            case calnelio.FlowReactor.Dialog.Character.sasha:
                {
                    sashaGroup.DOFade(1, 0.2f);
                    tobinGroup.DOFade(0, 0.2f);
                    sashaText.text = _final;
                    break;
                }
        }

    }

    /// <summary>
    /// Raises SkipDialogEvent. For any dlcName other than "Campaign" it also starts the unlocks
    /// itself. For Campaign, the only starters in this class are the defeat completion handler and
    /// SkipOutroEvent.
    /// </summary>
    public void Skip()
    {
        EventManager.instance.Raise(new SkipDialogEvent());

        if(LevelName.Instance.dlcName != "Campaign")
            StartCoroutine(SetUnlocksIE());
    }

    /// <summary>
    /// The flag is set first so any dialog event arriving afterwards is ignored. The voice mixer
    /// and both boxes then fade out before the unlock sequence starts.
    /// </summary>
    private void SkipOutroEvent(SkipOutroEvent _event)
    {
        skipOutro = true;
        AudioManager.instance.FadeOutMixer("VoiceVolume");
        sashaGroup.DOFade(0, 0.2f);
        tobinGroup.DOFade(0, 0.2f);
        StartCoroutine(SetUnlocksIE());
    }

    /// <summary>
    /// Starts the campaign unlock coroutine as an independent coroutine on this component and then
    /// waits one frame. The inner coroutine keeps running after this one ends.
    /// </summary>
    private IEnumerator SetUnlocksIE()
    {
        StartCoroutine(SetUnlocksCampaignIE());
        yield return null;
    }


    /// <summary>
    /// Runs the post-level reveal in timed steps. It resets the difficulty panels, then on victory
    /// checks lander health, crew and buildings one at a time, counting passes in missions. With 3
    /// passes it animates the badge, unlocks the next difficulty, reveals a newly collected
    /// monolith and the level's perk. On defeat it shows the three failures in turn. The navigation
    /// buttons are enabled only at the very end.
    /// </summary>
    private IEnumerator SetUnlocksCampaignIE()
    {
        // Takes a snapshot from the pre-run record. When the monolith was already collected it is
        // copied into LevelManager, so the new-monolith test below (LevelManager true, snapshot
        // false) cannot fire.
        bool monolithOK = lvlInfo.monolithOK;

        if(monolithOK)
        {
            LevelManager.Instance.monolithOK = true;
        }

        txtMonolithQuest.text = I2.Loc.LocalizationManager.GetTranslation("Global/QUEST3").ToUpper();

        uiScrollSnap.gameObject.SetActive(true);
        uiScrollSnap.showNavigationButtons = false;

        btnSkip.gameObject.SetActive(false);

        // The Easy title gets the accent colour and the other two are dimmed.
        easyTitleText.color = new Color(0.627451f, 1f, 0.92156863f);
        normalTitleText.color = new Color(0.23529412f, 0.27450982f, 0.27450982f);
        hardTitleText.color = new Color(0.23529412f, 0.27450982f, 0.27450982f);

        // The title comes from the "Global/" category plus the uppercased difficulty ID.
        easyTitleText.text = I2.Loc.LocalizationManager.GetTranslation("Global/" + LevelName.Instance.levelDifficultyID.ToUpper()).ToUpper();


        var easy = new List<RectTransform>();
        easyDifficultyPanel.gameObject.SetActive(true);
        easy.Add(easyDifficultyPanel);

        // The Normal panel is added only outside easyModeOnly and when all three objectives pass,
        // which are the same three checks that make missions reach 3 below. So when missions is 3
        // and easyModeOnly is off, item index 1 exists for GoToItem.
        if (!DebugManager.easyModeOnly && LevelManager.Instance.landerHealth >= LevelManager.Instance.levelProperties.minLanderHealth && LevelManager.Instance.crewOK && LevelManager.Instance.buildingsOK)
        {
            normalDifficultyPanel.gameObject.SetActive(true);
            easy.Add(normalDifficultyPanel);
        }

        // Campaign levels show the perk slot at once, using the sprite returned for an empty ID.
        if (LevelName.Instance.dlcName == "Campaign")
        {
            var spr = uiPerksWindow.GetNormalSpriteFromID("");
            iconPerkEasy.gameObject.GetComponent<Image>().sprite = spr;
            iconPerkEasy.gameObject.SetActive(true);
        }

        if (monolithOK)
        {
            // An already collected monolith shows its icon in the Easy slot before any animation.
            iconMonolithEasy.GetComponent<Image>().sprite = monolithSprite;
            iconMonolithEasy.SetActive(true);
        }

        uiScrollSnap.SetNewItems(easy);
        uiScrollSnap.itemCount = 0;
        uiScrollSnap.GoToItemStatic(0);




        if (isVictory)
        {
            victoryBG.DOFade(1f, 0.2f);

            // Records the level unlock in the profile, except in skirmish mode.
            if(!LevelName.Instance.skirmishMode)
                ProfileManager.instance.SetLevelUnlock(LevelName.Instance.levelID);

            GameObject badgeGameObject = null;
            GameObject perkGameObject = null;
            GameObject monolithGameObject = null;
            Image monolithImage = null;


            // Re-reads the record after the unlock, falling back to lvlInfo, and finds the current
            // difficulty's position. The index stays 0 if the ID is not found. For example,
            // difficulties [A, B, C] with ID B give index 1, so badgeSprites[1] and
            // badgeEmptySprites[1] are used.
            var levelProg = ProfileManager.Instance.GetLevelInformation(LevelName.Instance.levelID) ?? lvlInfo;
            var indexID = 0;
            for (int i = 0; i < levelProg.difficulties.Count; i++)
            {
                if (levelProg.difficulties[i].id == LevelName.Instance.levelDifficultyID)
                {
                    indexID = i;
                    break;
                }
            }

            badgeAnimated.sprite = badgeSprites[indexID];
            difficultyBadge.sprite = badgeSprites[indexID];
            difficultyBadgeBackground.sprite = badgeEmptySprites[indexID];

            badgeProgress.sprite = badgeEmptySprites[indexID];

            // All reveal targets are the Easy slots on the difficulty panel.
            badgeGameObject = difficultyBadge.gameObject;
            monolithGameObject = iconMonolithEasy;
            perkGameObject = iconPerkEasy.gameObject;
            monolithImage = iconMonolithEasy.GetComponent<Image>();

            yield return new WaitForSeconds(0.5f);

            // Restores the start scales, since an earlier run may have left the animated icons
            // shrunk.
            badgeAnimated.rectTransform.localScale = new Vector3(2, 2, 2);
            monolithAnimated.rectTransform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            perkAnimated.rectTransform.localScale = new Vector3(2, 2, 2);

            // Counts passed objectives from 0 to 3. Each pass tweens the bar to missions/3; for
            // example, two passes give a fill of 0.667.
            var missions = 0;

            levelProgressRect.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            levelProgressRect.DOScale(new Vector3(1, 1, 1), 0.2f);

            levelProgress.DOFade(1, 0.2f);
            txtLevelCompleted.DOFade(1, 0.2f);

            levelProgressBar.fillAmount = 0;

            // Lander health as a percentage of its original value. For example, 450 of 600 gives
            // 75, which the failure text shows truncated by the int cast as "75%".
            float landerHealth = BuildManager.Instance.landerBuildingInfo.building.GetFloat(Enums.BasicStat.HEALTH) * 100 / BuildManager.Instance.landerBuildingInfo.building.GetOriginalFloat(Enums.BasicStat.HEALTH);


            // Passes when the health tracked by LevelManager reaches the level's minLanderHealth.
            // Each objective step ends with a 1.2-second wait, so the three checks take about 3.6
            // seconds.
            if (LevelManager.Instance.landerHealth >= LevelManager.Instance.levelProperties.minLanderHealth)
            {
                landerOKEasyFX.SetActive(true);

                missions++;
                var txt = I2.Loc.LocalizationManager.GetTranslation("Global/COMPLETED").ToUpper() + " - " + missions.ToString() + "/3";
                txtLevelCompleted.text = txt;

                levelProgressBar.DOFillAmount(missions / 3f, 0.2f);

                MasterAudio.PlaySoundAndForget("loadingConfirm");
                yield return new WaitForSeconds(1.2f);
            }
            else
            {
                // A failed step clears the counter text instead of showing the running count.
                txtLevelCompleted.text = string.Empty;
                landerFailEasyFX.SetActive(true);

                landerFailEasyText.text = I2.Loc.LocalizationManager.GetTranslation("Skirmish/LANDERHEALTH").ToUpper() + ": " + ((int)landerHealth).ToString() + "%";
                landerOKEasyTextGO.SetActive(false);

                MasterAudio.PlaySoundAndForget("buttonError01");
                yield return new WaitForSeconds(1.2f);
            }

            if (LevelManager.Instance.crewOK)
            {
                missions++;
                buildingsOKEasyFX.SetActive(true);

                txtCrewOK.text = I2.Loc.LocalizationManager.GetTranslation("Global/QUEST2OK").ToUpper();
                txtCrewNormal.text = txtCrewOK.text;

                var txt = I2.Loc.LocalizationManager.GetTranslation("Global/COMPLETED").ToUpper() + " - " + missions.ToString() + "/3";
                txtLevelCompleted.text = txt;

                levelProgressBar.DOFillAmount(missions / 3f, 0.2f);

                MasterAudio.PlaySoundAndForget("loadingConfirm");
                yield return new WaitForSeconds(1.2f);
            }
            else
            {
                buildingsFailEasyFX.SetActive(true);

                // The dead-crew figure comes from the statistics database and is prefixed to the
                // quest label as a float.
                float deadCrew = DBSystemManager.Instance.ReturnFloatValue("DBStatistics", DBUtilitySOStats.STATS_GLOBAL, DBUtilitySOStats.GLOBAL_DEADCREW);

                txtCrewFail.text = deadCrew + " " + I2.Loc.LocalizationManager.GetTranslation("Global/QUEST2").ToUpper();
                txtCrewNormal.text = txtCrewFail.text;

                txtLevelCompleted.text = string.Empty;

                MasterAudio.PlaySoundAndForget("buttonError01");
                yield return new WaitForSeconds(1.2f);
            }

            if (LevelManager.Instance.buildingsOK)
            {
                crewOKEasyFX.SetActive(true);

                missions++;
                var txt = I2.Loc.LocalizationManager.GetTranslation("Global/COMPLETED").ToUpper() + " - " + missions.ToString() + "/3";

                txtMonolithQuest.text = I2.Loc.LocalizationManager.GetTranslation("Global/QUEST3").ToUpper();
                txtMonolithOK.text = I2.Loc.LocalizationManager.GetTranslation("Global/QUEST3").ToUpper();

                txtLevelCompleted.text = txt;

                levelProgressBar.DOFillAmount(missions / 3f, 0.2f);

                MasterAudio.PlaySoundAndForget("loadingConfirm");
                yield return new WaitForSeconds(1.2f);
            }
            else
            {
                txtLevelCompleted.text = string.Empty;
                crewFailEasyFX.SetActive(true);

                // Both monolith-quest texts are prefixed with the number of destroyed buildings.
                txtMonolithQuest.text = BuildManager.Instance.destroyedBuildings.ToString() + " " + I2.Loc.LocalizationManager.GetTranslation("Global/QUEST3NO").ToUpper();
                txtMonolithFail.text = BuildManager.Instance.destroyedBuildings.ToString() + " " + I2.Loc.LocalizationManager.GetTranslation("Global/QUEST3NO").ToUpper();

                MasterAudio.PlaySoundAndForget("buttonError01");
                yield return new WaitForSeconds(1.2f);
            }

            // With all three passed and no new perk flagged, the perk icon appears at once. When a
            // new perk is flagged, the animated reveal further down handles it instead.
            if (missions == 3 && !LevelName.Instance.newPerkAvailable)
            {
                var unlocked = PerksManager.Instance.GetUnlockedPerkIDFromLevelID();
                var sprDois = uiPerksWindow.GetNormalSpriteFromID(unlocked);
                perkGameObject.GetComponent<Image>().sprite = sprDois;
                perkGameObject.SetActive(true);
            }

            // The badge scales 2 to 1 over 0–0.2. The gradient grows to 2 over 0–0.8 and the ring
            // to 4 over 0–0.6, so the sequence is 0.8 long when the 1-second interval is appended.
            // The move to the corner therefore runs 1.8–2.3, while the shrink to 0.5 and the
            // gradient fade are inserted at 1.2–1.7. The 2.5-second wait outlasts the 2.3-second
            // sequence.
            if (missions == 3)
            {
                txtLevelCompleted.DOFade(0f, 0.2f);

                gradientFXBig.color = new Color(0.627451f, 1f, 0.92156863f, 0);
                gradientFXBig.rectTransform.localScale = new Vector3(1, 1, 1);
                gradientFXBigRing.rectTransform.localScale = new Vector3(0, 0, 0);

                var sequence = DOTween.Sequence();
                sequence.Append(badgeAnimated.rectTransform.DOScale(new Vector3(1, 1, 1), 0.2f));
                sequence.Insert(0, badgeCanvasGroup.DOFade(1f, 0.1f));

                sequence.Insert(0, gradientFXBig.rectTransform.DOScale(new Vector3(2, 2, 2), 0.8f));
                sequence.Insert(0, gradientFXBig.DOFade(1f, 0.2f));

                sequence.Insert(0, gradientFXBigRing.rectTransform.DOScale(new Vector3(4, 4, 4), 0.6f));

                sequence.Insert(0.2f, gradientFXBig.DOFade(0.2f, 0.2f));
                sequence.Insert(0.2f, levelProgressBar.DOFade(0, 0.2f));
                sequence.Insert(0.2f, levelProgress.DOFade(0, 0.2f));

                sequence.AppendInterval(1f);
                sequence.Append(badgeAnimated.rectTransform.DOAnchorPos3D(new Vector3(-280, -313, 0), 0.5f, false));
                sequence.Insert(1.2f, badgeAnimated.rectTransform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f));
                sequence.Insert(1.2f, gradientFXBig.DOFade(0f, 0.5f));

                // The final callbacks swap the flying badge for the static badge on the panel once
                // it has reached the corner.
                sequence.AppendCallback(delegate
                {
                    badgeGameObject.SetActive(true);
                });
                sequence.AppendCallback(delegate
                {
                    badgeAnimated.gameObject.SetActive(false);
                });

                sequence.Play();

                MasterAudio.PlaySoundAndForget("VictoryUnlock");
                yield return new WaitForSeconds(2.5f);
            }
            else
            {
                txtLevelCompleted.DOFade(0f, 0.2f);
            }

            // The four branches cover every combination of missions being 3 and easyModeOnly. Only
            // the first unlocks the next difficulty, scrolling to panel 1 and showing Continue
            // centred with Replay hidden.
            if (missions == 3 && !DebugManager.easyModeOnly)
            {
                var unlockedDifficulty = "SPECIALIST";
                var indexMid = 1;

                var sprBadge = spriteBadgeNormalForm;

                badgeProgress.sprite = sprBadge;

                txtLevelUnlocked.text = unlockedDifficulty + " " + I2.Loc.LocalizationManager.GetTranslation("Global/UNLOCKED").ToUpper();
                uiScrollSnap.GoToItem(indexMid);
                btnPreviousDifficulty.SetActive(true);

                yield return new WaitForSeconds(0.5f);

                levelProgressBar.rectTransform.localScale = new Vector3(1, 1, 1);
                levelProgressBar.fillAmount = 1;
                levelProgressRect.localScale = new Vector3(1.5f, 1.5f, 1.5f);

                // The meter pops from scale 1.5 to 1 while fading in over 0–0.2. The bar then
                // grows to scale 2 over 0.2–1.2 while fading out over 0.2–0.7 and the unlocked
                // label fades in over 0.2–0.4.
                var sequence2 = DOTween.Sequence();
                sequence2.Append(levelProgress.DOFade(1, 0.2f));
                sequence2.Insert(0f, levelProgressRect.DOScale(new Vector3(1, 1, 1), 0.2f));
                sequence2.Append(levelProgressBar.rectTransform.DOScale(new Vector3(2, 2, 2), 1.0f));
                sequence2.Insert(0.2f, levelProgressBar.DOFade(0, 0.5f));
                sequence2.Insert(0.2f, txtLevelUnlocked.DOFade(1, 0.2f));

                sequence2.Play();

                MasterAudio.PlaySoundAndForget("guiHit02");

                btnReplay.gameObject.SetActive(false);
                btnContinue.anchoredPosition3D = new Vector3(0, -495, 0);
                btnContinue.gameObject.SetActive(true);
            }
            else if (missions != 3 && !DebugManager.easyModeOnly)
            {
                // Continue is shifted 75 units right to sit beside the Replay button, which is
                // shown whenever an objective failed.
                btnContinue.anchoredPosition3D = new Vector3(75, -495, 0);
                btnReplay.gameObject.SetActive(true);
                btnContinue.gameObject.SetActive(true);

                yield return new WaitForSeconds(3f);

                levelProgress.DOFade(0, 0.2f);
                levelProgressBar.DOFade(0, 0.2f);
                yield return new WaitForSeconds(0.2f);
            }
            else if (missions == 3 && DebugManager.easyModeOnly)
            {
                btnReplay.gameObject.SetActive(false);
                btnContinue.anchoredPosition3D = new Vector3(0, -495, 0);
                btnContinue.gameObject.SetActive(true);

                levelProgress.DOFade(0, 0.2f);
                levelProgressBar.DOFade(0, 0.2f);
                yield return new WaitForSeconds(0.2f);
            }
            else if(missions != 3 && DebugManager.easyModeOnly)
            {
                btnReplay.gameObject.SetActive(true);
                btnContinue.anchoredPosition3D = new Vector3(75, -495, 0);
                btnContinue.gameObject.SetActive(true);

                levelProgress.DOFade(0, 0.2f);
                levelProgressBar.DOFade(0, 0.2f);
                yield return new WaitForSeconds(0.2f);
            }

            if (!LevelName.Instance.skirmishMode)
            {
                // A monolith counts as new when LevelManager reports it collected but the pre-run
                // snapshot does not. The total is counted over every profile entry with monolithOK
                // and shown as n/20.
                if (LevelManager.Instance.monolithOK && !monolithOK)
                {
                    int monoCollected = 0;
                    for (int i = 0; i < ProfileManager.Instance.usrProfile.data.levelProgress.Count; i++)
                    {
                        if (ProfileManager.Instance.usrProfile.data.levelProgress[i].monolithOK)
                        {
                            monoCollected++;
                        }
                    }

                    txtMonolith1.text = I2.Loc.LocalizationManager.GetTranslation("Global/MONOLITHNEW").ToUpper();
                    txtMonolith2.text = I2.Loc.LocalizationManager.GetTranslation("Global/MONOLITHCOLLECTED").ToUpper() + " - " + monoCollected + "/20";

                    gradientFXBig.color = new Color(0.627451f, 1f, 0.92156863f, 0);
                    gradientFXBig.rectTransform.localScale = new Vector3(1, 1, 1);
                    gradientFXBigRing.rectTransform.localScale = new Vector3(0, 0, 0);


                    // The monolith appears and its two texts fade in one after the other. The
                    // inserted gradient makes the sequence 0.8 long before the 1-second interval,
                    // so the move to (180, -313) runs 1.8–2.3 while the shrink and text fades run
                    // from 1.2. The 3-second wait covers it all.
                    var sequence2 = DOTween.Sequence();
                    sequence2.Append(monolithAnimated.rectTransform.DOScale(new Vector3(1, 1, 1), 0.2f));
                    sequence2.Insert(0, monolithAnimated.DOFade(1, 0.2f));

                    sequence2.Append(txtMonolith1.DOFade(1, 0.2f));
                    sequence2.Append(txtMonolith2.DOFade(1, 0.2f));


                    sequence2.Insert(0, gradientFXBig.rectTransform.DOScale(new Vector3(2, 2, 2), 0.8f));
                    sequence2.Insert(0, gradientFXBig.DOFade(1f, 0.2f));

                    sequence2.Insert(0, gradientFXBigRing.rectTransform.DOScale(new Vector3(4, 4, 4), 0.6f));

                    sequence2.Insert(0.2f, gradientFXBig.DOFade(0.2f, 0.2f));

                    sequence2.AppendInterval(1f);
                    sequence2.Append(monolithAnimated.rectTransform.DOAnchorPos3D(new Vector3(180, -313, 0), 0.5f, false));
                    sequence2.Insert(1.2f, monolithAnimated.rectTransform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f));

                    sequence2.Insert(1.2f, txtMonolith1.DOFade(0f, 0.2f));
                    sequence2.Insert(1.2f, txtMonolith2.DOFade(0f, 0.2f));

                    sequence2.Insert(1.2f, gradientFXBig.DOFade(0f, 0.5f));




                    sequence2.AppendCallback(delegate
                    {
                        monolithImage.sprite = monolithSprite;
                    });
                    sequence2.AppendCallback(delegate
                    {
                        monolithAnimated.gameObject.SetActive(false);
                    });

                    sequence2.Play();

                    MasterAudio.PlaySoundAndForget("VictoryUnlock");
                    yield return new WaitForSeconds(3f);
                }
                else if (monolithOK)
                {
                    monolithImage.sprite = monolithSprite;
                    monolithGameObject.SetActive(true);
                }
            }

            if (LevelName.Instance.dlcName == "Campaign")
            {
                var unlockedPerk = PerksManager.Instance.GetUnlockedPerkIDFromLevelID();

                // The new-perk reveal. The label shows the unlocked count plus one out of 20, and
                // the title and description come from the "Perks/" category.
                if (missions == 3 && LevelName.Instance.newPerkAvailable)
                {
                    LevelName.Instance.newPerkAvailable = true;

                    var sequence = DOTween.Sequence();

                    gradientFXBig.color = new Color(0.627451f, 1f, 0.92156863f, 0);
                    gradientFXBig.rectTransform.localScale = new Vector3(1, 1, 1);
                    gradientFXBigRing.rectTransform.localScale = new Vector3(0, 0, 0);


                    this.perkAnimated.sprite = uiPerksWindow.GetOverSpriteFromID(unlockedPerk);

                    var newPerkLabel = I2.Loc.LocalizationManager.GetTranslation("Global/NEWPERK").ToUpper();

                    txtPerk1.text = newPerkLabel + " - " + (PerksManager.Instance.ReturnAllUnlockedPerks() + 1).ToString() + "/20";
                    txtPerk2.text = I2.Loc.LocalizationManager.GetTranslation("Perks/" + unlockedPerk + "TITLE");
                    txtPerk3.text = I2.Loc.LocalizationManager.GetTranslation("Perks/" + unlockedPerk);

                    // The perk scales in over 0–0.2 and its first text fades in over 0.2–0.4. The
                    // gradient makes the sequence 0.8 long, so the 2-second interval pushes the
                    // move to (295, -313) to 2.8–3.3. The resize and text fades are inserted at
                    // 2.0.
                    sequence.Append(perkAnimated.rectTransform.DOScale(new Vector3(1, 1, 1), 0.2f));
                    sequence.Insert(0, perkAnimated.DOFade(1, 0.2f));
                    sequence.Append(txtPerk1.DOFade(1, 0.2f));
                    sequence.Insert(0.2f, txtPerk2.DOFade(1, 0.2f));
                    sequence.Insert(0.2f, txtPerk3.DOFade(1, 0.2f));

                    sequence.Insert(0, gradientFXBig.rectTransform.DOScale(new Vector3(2, 2, 2), 0.8f));
                    sequence.Insert(0, gradientFXBig.DOFade(1f, 0.2f));

                    sequence.Insert(0, gradientFXBigRing.rectTransform.DOScale(new Vector3(4, 4, 4), 0.6f));

                    sequence.Insert(0.2f, gradientFXBig.DOFade(0.2f, 0.2f));

                    sequence.AppendInterval(2f);
                    sequence.Append(perkAnimated.rectTransform.DOAnchorPos3D(new Vector3(295, -313, 0), 0.5f, false));
                    sequence.Insert(2f, perkAnimated.rectTransform.DOSizeDelta(new Vector2(105, 75), 0.5f, false));
                    sequence.Insert(2f, gradientFXBig.DOFade(0f, 0.5f));

                    sequence.Insert(2f, txtPerk1.DOFade(0f, 0.2f));
                    sequence.Insert(2f, txtPerk2.DOFade(0f, 0.2f));
                    sequence.Insert(2f, txtPerk3.DOFade(0f, 0.2f));


                    // The first callback lands at 3.3. The fade inserted at 3.0–3.5 then extends
                    // the sequence, so the second callback at 3.5 hides the perk only after it has
                    // faded. The 4-second wait outlasts the sequence.
                    sequence.AppendCallback(delegate
                    {
                        perkGameObject.GetComponent<Image>().sprite = uiPerksWindow.GetNormalSpriteFromID(unlockedPerk);
                    });
                    sequence.Insert(3f, perkAnimated.DOFade(0f, 0.5f));
                    sequence.AppendCallback(delegate
                    {
                        perkAnimated.gameObject.SetActive(false);
                    });

                    sequence.Play();

                    MasterAudio.PlaySoundAndForget("VictoryUnlock");
                    yield return new WaitForSeconds(4f);
                }
                else if (missions == 3 && !LevelName.Instance.newPerkAvailable)
                {
                    var unlocked = PerksManager.Instance.GetUnlockedPerkIDFromLevelID();
                    var sprDois = uiPerksWindow.GetNormalSpriteFromID(unlocked);
                    perkGameObject.GetComponent<Image>().sprite = sprDois;
                    perkGameObject.SetActive(true);
                }
            }
            else
            {
                // Non-Campaign content shows the currently active perk's icon instead of the
                // level's unlock.
                var unlocked = PerksManager.Instance.GetActivePerk();
                var _defPerkSprite = uiPerksWindow.GetNormalSpriteFromID(unlocked);
                perkGameObject.GetComponent<Image>().sprite = _defPerkSprite;
                perkGameObject.SetActive(true);
            }

            // Once every reveal has finished, the victory background is tinted fully white.
            victoryBG.DOColor(Color.white, 0.2f);
        }
        else
        {
            // A defeat still shows the level's perk icon when no new perk is flagged.
            if (!LevelName.Instance.newPerkAvailable)
            {
                var unlocked = PerksManager.Instance.GetUnlockedPerkIDFromLevelID();
                var sprite = uiPerksWindow.GetNormalSpriteFromID(unlocked);
                iconPerkEasy.gameObject.GetComponent<Image>().sprite = sprite;
                iconPerkEasy.gameObject.SetActive(true);
            }


            // The three failure markers appear at 1.0, 1.8 and 2.6 seconds.
            yield return new WaitForSeconds(1f);

            landerFailEasyFX.SetActive(true);

            yield return new WaitForSeconds(0.8f);

            buildingsFailEasyFX.SetActive(true);

            yield return new WaitForSeconds(0.8f);

            crewFailEasyFX.SetActive(true);


            txtMonolithQuest.text = BuildManager.Instance.destroyedBuildings.ToString() + " " + I2.Loc.LocalizationManager.GetTranslation("Global/QUEST3NO").ToUpper();
            txtMonolithFail.text = BuildManager.Instance.destroyedBuildings.ToString() + " " + I2.Loc.LocalizationManager.GetTranslation("Global/QUEST3NO").ToUpper();

            btnContinue.anchoredPosition3D = new Vector3(75, -495, 0);
            btnReplay.gameObject.SetActive(true);
            btnContinue.gameObject.SetActive(true);

            // The same difficulty-index lookup as in the victory branch, used here only to show
            // the empty badge frame.
            var levelProg = ProfileManager.Instance.GetLevelInformation(LevelName.Instance.levelID) ?? lvlInfo;
            var indexID = 0;
            for (int i = 0; i < levelProg.difficulties.Count; i++)
            {
                if (levelProg.difficulties[i].id == LevelName.Instance.levelDifficultyID)
                {
                    indexID = i;
                    break;
                }
            }

            difficultyBadgeBackground.sprite = badgeEmptySprites[indexID];
        }


        // The player can browse the difficulty panels only after every reveal above has finished.
        uiScrollSnap.showNavigationButtons = true;
    }

    /// <summary>
    /// Fills up to five stat rows by list position: lander health, crew, buildings, credits and
    /// enemies. Each bar width comes from returnProgressSize, where 720 means full. Most rows
    /// colour their second text and bar background with the warning colour when there was a loss.
    /// Rows beyond index 4 are left untouched.
    /// </summary>
    private void SetSkirmishStats()
    {
        btnContinue.anchoredPosition3D = new Vector3(75, -495, 0);
        btnReplay.gameObject.SetActive(true);
        btnContinue.gameObject.SetActive(true);

        for (int i=0; i < skirmishStatsUI.Count; i++)
        {
            switch (i)
            {
                case 0:

                    float health = BuildManager.Instance.landerBuildingInfo.building.GetFloat(Enums.BasicStat.HEALTH);
                    float maxHealth = BuildManager.Instance.landerBuildingInfo.building.GetOriginalFloat(Enums.BasicStat.HEALTH);
                    // For example, health 300 of 600 prints "50%" and sets the bar width to 360.
                    skirmishStatsUI[i].skirmishTextA.text = I2.Loc.LocalizationManager.GetTranslation("Skirmish/LANDERHEALTH") + ": " + ((int)(health * 100 / maxHealth)).ToString() + "%";
                    skirmishStatsUI[i].skirmishTextB.text = "/ 100%";

                    var newHealthSize = returnProgressSize(health, maxHealth);
                    skirmishStatsUI[i].skirmishProgress.rectTransform.sizeDelta = new Vector2(newHealthSize, 14f);

                    if (health < maxHealth)
                    {
                        skirmishStatsUI[i].skirmishTextB.color = UIManager.Instance.globalWarningColor;
                        skirmishStatsUI[i].skirmishProgressBgBar.color = UIManager.Instance.globalWarningColor;
                    }
                    else
                    {
                        skirmishStatsUI[i].skirmishTextB.color = UIManager.Instance.globalDeactiveColor;
                        skirmishStatsUI[i].skirmishProgressBgBar.color = UIManager.Instance.globalDeactiveColor;
                    }

                    break;
                case 1:

                    skirmishStatsUI[i].skirmishTextA.text = I2.Loc.LocalizationManager.GetTranslation("Skirmish/CREWTOTAL") + ": " + ResourcesManager.Instance.prop.crewPool;
                    skirmishStatsUI[i].skirmishTextB.text = "/ " + I2.Loc.LocalizationManager.GetTranslation("Skirmish/LOST") + ": " + ResourcesManager.Instance.prop.crewKilled;

                    // The bar shows surviving crew. For example, a pool of 10 with 3 killed gives
                    // 7 * 720 / 10 = 504.
                    var newCrewSize = returnProgressSize(ResourcesManager.Instance.prop.crewPool - ResourcesManager.Instance.prop.crewKilled, ResourcesManager.Instance.prop.crewPool);
                    skirmishStatsUI[i].skirmishProgress.rectTransform.sizeDelta = new Vector2(newCrewSize, 14f);

                    if (ResourcesManager.Instance.prop.crewKilled > 0)
                    {
                        skirmishStatsUI[i].skirmishTextB.color = UIManager.Instance.globalWarningColor;
                        skirmishStatsUI[i].skirmishProgressBgBar.color = UIManager.Instance.globalWarningColor;
                    }
                    else
                    {
                        skirmishStatsUI[i].skirmishTextB.color = UIManager.Instance.globalDeactiveColor;
                        skirmishStatsUI[i].skirmishProgressBgBar.color = UIManager.Instance.globalDeactiveColor;
                    }
                    break;
                case 2:

                    skirmishStatsUI[i].skirmishTextA.text = I2.Loc.LocalizationManager.GetTranslation("Skirmish/BUILDINGSCONSTRUCTED") + ": " + BuildManager.Instance.totalBuildings;
                    skirmishStatsUI[i].skirmishTextB.text = "/ " +I2.Loc.LocalizationManager.GetTranslation("Skirmish/DESTROYED") + ": " + BuildManager.Instance.destroyedBuildings;

                    // The bar shows buildings still standing out of all constructed.
                    var buildingSize = returnProgressSize(BuildManager.Instance.totalBuildings - BuildManager.Instance.destroyedBuildings, BuildManager.Instance.totalBuildings);
                    skirmishStatsUI[i].skirmishProgress.rectTransform.sizeDelta = new Vector2(buildingSize, 14f);

                    if (BuildManager.Instance.destroyedBuildings > 0)
                    {
                        skirmishStatsUI[i].skirmishTextB.color = UIManager.Instance.globalWarningColor;
                        skirmishStatsUI[i].skirmishProgressBgBar.color = UIManager.Instance.globalWarningColor;
                    }
                    else
                    {
                        skirmishStatsUI[i].skirmishTextB.color = UIManager.Instance.globalDeactiveColor;
                        skirmishStatsUI[i].skirmishProgressBgBar.color = UIManager.Instance.globalDeactiveColor;
                    }
                    break;
                case 3:

                    skirmishStatsUI[i].skirmishTextA.text = I2.Loc.LocalizationManager.GetTranslation("Skirmish/BUILDINGMATERIALGATHERED") + ": " + ResourcesManager.Instance.prop.creditsGatheredTotal;
                    skirmishStatsUI[i].skirmishTextB.text = "/ " + I2.Loc.LocalizationManager.GetTranslation("Skirmish/SPEND") + ": " + ResourcesManager.Instance.prop.creditsSpendTotal;

                    // The bar shows the unspent share of gathered credits. This row never changes
                    // colour.
                    var spendCreditsSize = returnProgressSize(ResourcesManager.Instance.prop.creditsGatheredTotal - ResourcesManager.Instance.prop.creditsSpendTotal, ResourcesManager.Instance.prop.creditsGatheredTotal );
                    skirmishStatsUI[i].skirmishProgress.rectTransform.sizeDelta = new Vector2(spendCreditsSize, 14f);
                    break;

                case 4:
                    // On victory the survivor count stays 0, and the bar is measured against the
                    // kill count itself, so any kills give the full 720 width. On defeat it is
                    // kills out of total enemies.
                    int enemiesAlive = 0;
                    if (!isVictory)
                        enemiesAlive = WaveManager.Instance.totalEnemies - WaveManager.Instance.totalKilledEnemies;

                    skirmishStatsUI[i].skirmishTextA.text = I2.Loc.LocalizationManager.GetTranslation("Skirmish/ENEMIESKILLED") + ": " + WaveManager.Instance.totalKilledEnemies;
                    skirmishStatsUI[i].skirmishTextB.text = "/ " + I2.Loc.LocalizationManager.GetTranslation("Skirmish/SURVIVED") + ": " + enemiesAlive;

                    var enemiesSize = 0f;

                    if (isVictory)
                    {
                        enemiesSize = returnProgressSize(WaveManager.Instance.totalKilledEnemies, WaveManager.Instance.totalKilledEnemies);
                    }
                    else
                    {
                        enemiesSize = returnProgressSize(WaveManager.Instance.totalKilledEnemies, WaveManager.Instance.totalEnemies);
                    }

                    skirmishStatsUI[i].skirmishProgress.rectTransform.sizeDelta = new Vector2(enemiesSize, 14f);

                    if (enemiesAlive > 0)
                    {
                        skirmishStatsUI[i].skirmishTextB.color = UIManager.Instance.globalWarningColor;
                        skirmishStatsUI[i].skirmishProgressBgBar.color = UIManager.Instance.globalWarningColor;
                    }
                    else
                    {
                        skirmishStatsUI[i].skirmishTextB.color = UIManager.Instance.globalDeactiveColor;
                        skirmishStatsUI[i].skirmishProgressBgBar.color = UIManager.Instance.globalDeactiveColor;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Fades the rows in one after another at 0.2 seconds each, so five rows take 1.0 second.
    /// Independent update makes the sequence run on unscaled time, ignoring Time.timeScale.
    /// </summary>
    private void AnimateSkirmishStats()
    {
        var sequence = DOTween.Sequence();

        for(int i=0; i < skirmishStatsUI.Count; i++)
        {
            sequence.Append(skirmishStatsUI[i].skirmisHStatsGroup.DOFade(1f, 0.2f));
        }

        sequence.SetUpdate(isIndependentUpdate: true);
        sequence.Play();
    }

    /// <summary>
    /// Maps a value onto a 720-unit bar: value * 720 / max. Negative results are clamped to 0 and
    /// larger ones are not capped. For example, 900 of 600 gives 1080.
    /// </summary>
    private float returnProgressSize(float _value, float _maxValue)
    {
        float x = (_value * 720 / _maxValue);

        if (x < 0)
            x = 0;

        return x;
    }
}
