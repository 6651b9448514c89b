/*
 * Fills the end-of-mission screen from the profile entry for the current level. SetDefaultState
 * sets the title and the victory or defeat visuals. On a victory it also shows quest markers and
 * badges for each difficulty and records the level unlock. On a defeat it leaves only the easy
 * panel in the scroll snap. SetProgress then rebuilds the scroll snap from the difficulties the
 * profile marks unlocked. When SetDefaultState flagged a perk unlock, SetProgress also shows the
 * perk panel a second later, and the perkUnlocked field carries that flag between the two calls.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class UIEndscreen : MonoBehaviour
{
    public UIPerksWindow uiPerksWindow;
    public Text title;
    public Text txtVictory;

    public Image gfxState;
    public Image gfxOverlayState;
    public Sprite victorySprite;
    public Sprite defeatSprite;

    public GameObject btnEasy;
    public GameObject btnNormal;
    public GameObject btnHard;

    public Image endPicture;
    public Sprite victuryPicture;
    public Sprite defeatPicture;

    public UIScrollSnap uiScrollSnap;

    public Image easyBadge;
    public Image normalBadge;
    public Image hardBadge;

    public RectTransform easyDifficultyPanel;
    public RectTransform normalDifficultyPanel;
    public RectTransform hardDifficultyPanel;

    public GameObject unlockedPanel;
    public Image perkIcon;
    public Text perkText;
    /// <summary>
    /// Reset by each SetDefaultState call and set true only on a victory whose easy difficulty has
    /// firstTime set; ProgressTiming reads it.
    /// </summary>
    private bool perkUnlocked = false;

    /// <summary>
    /// Reads and writes isVictory, which both SetDefaultState and ProgressTiming branch on.
    /// </summary>
    public bool victory
    {
        get { return isVictory; }
        set { isVictory = value; }

    }
    public bool isVictory = false;

    /// <summary>
    /// Cached by SetDefaultState; difficulties is used as 0 easy, 1 normal, 2 expert.
    /// </summary>
    Profile.Levels lvlInfo;
    /// <summary>
    /// Quest markers in groups of three (lander, buildings-and-crew, monolith). Indexes 0-2 are
    /// used for easy, 4-6 for normal and 7-9 for expert, so a victory needs at least ten entries.
    /// </summary>
    public List<GameObject> uiMissionQuestUnlocks = new List<GameObject>();

    /// <summary>
    /// Sets the default state of the UI
    /// </summary>
    public void SetDefaultState()
    {
        int lvl = 0;
        // lvl stays 0 when the level string is not numeric, giving a title such as "MISSION 0 - "
        // followed by the level ID.
        int.TryParse(LevelName.Instance.level, out lvl);

        title.text = "MISSION " + lvl.ToString() + " - " + LevelName.Instance.levelID;
        lvlInfo = ProfileManager.Instance.GetLevelInformation(LevelName.Instance.levelID);

        uiPerksWindow.SetSelectedPerks();
        perkUnlocked = false; //Need to disable the perk unlock screen

        if (isVictory)
        {
            txtVictory.text = "VICTORY";
            gfxState.sprite = victorySprite;
            gfxOverlayState.sprite = victorySprite;

            // Markers for a difficulty are set only when its firstTime flag is false. When easy's
            // flag is true, the perk unlock is flagged instead.
            if (lvlInfo.difficulties[0].firstTime == false)
            {
                //The easy difficulty and we need to show the quests
                uiMissionQuestUnlocks[0].SetActive(lvlInfo.difficulties[0].landerOK);
                uiMissionQuestUnlocks[1].SetActive(lvlInfo.difficulties[0].buildingsAndCrewOK);
                uiMissionQuestUnlocks[2].SetActive(lvlInfo.monolithOK);

                // A badge needs all three quests, and the monolith flag is level-wide, shared by
                // every difficulty.
                if (lvlInfo.difficulties[0].landerOK && lvlInfo.difficulties[0].buildingsAndCrewOK && lvlInfo.monolithOK)
                {
                    easyBadge.gameObject.SetActive(true);
                    easyBadge.rectTransform.sizeDelta = new Vector2(54f, 54f);
                }
            }
            else
            {
                perkUnlocked = true;
            }

            // Normal and expert do nothing when firstTime is true, so their markers keep whatever
            // active state they already had.
            if (lvlInfo.difficulties[1].firstTime == false)
            {
                //The normal difficulty and we need to show the quests
                uiMissionQuestUnlocks[4].SetActive(lvlInfo.difficulties[1].landerOK);
                uiMissionQuestUnlocks[5].SetActive(lvlInfo.difficulties[1].buildingsAndCrewOK);
                uiMissionQuestUnlocks[6].SetActive(lvlInfo.monolithOK);

                if (lvlInfo.difficulties[1].landerOK && lvlInfo.difficulties[1].buildingsAndCrewOK && lvlInfo.monolithOK)
                {
                    normalBadge.gameObject.SetActive(true);
                    normalBadge.rectTransform.sizeDelta = new Vector2(54f, 54f);
                }
            }

            if (lvlInfo.difficulties[2].firstTime == false)
            {
                //The expert difficulty and we need to show the quests
                uiMissionQuestUnlocks[7].SetActive(lvlInfo.difficulties[2].landerOK);
                uiMissionQuestUnlocks[8].SetActive(lvlInfo.difficulties[2].buildingsAndCrewOK);
                uiMissionQuestUnlocks[9].SetActive(lvlInfo.monolithOK);

                if (lvlInfo.difficulties[2].landerOK && lvlInfo.difficulties[2].buildingsAndCrewOK && lvlInfo.monolithOK)
                {
                    hardBadge.gameObject.SetActive(true);
                    hardBadge.rectTransform.sizeDelta = new Vector2(54f, 54f);
                }
            }

            // Recorded only on victory; ProgressTiming fetches the profile entry again instead of
            // reusing lvlInfo.
            ProfileManager.instance.SetLevelUnlock(LevelName.Instance.levelID);
        }
        else
        {
            txtVictory.text = "DEFEAT";
            gfxState.sprite = defeatSprite;
            gfxOverlayState.sprite = defeatSprite;

            // On defeat the scroll snap holds only the easy panel and jumps to it, with the normal
            // and expert panels hidden.
            List<RectTransform> rectTransformList = new List<RectTransform>();

            btnNormal.SetActive(false);

            rectTransformList.Add(easyDifficultyPanel);
            normalDifficultyPanel.gameObject.SetActive(false);
            hardDifficultyPanel.gameObject.SetActive(false);

            uiScrollSnap.SetNewItems(rectTransformList);
            uiScrollSnap.GoToItem(0);
        }
    }

    /// <summary>
    /// Sets and shows buttons and badges based on progression
    /// </summary>
    public void SetProgress()
    {
        // StartCoroutine needs this GameObject to be active, because Unity refuses to start
        // coroutines on inactive objects.
        StartCoroutine(ProgressTiming());
    }

    /// <summary>
    /// Timing for the progress
    /// </summary>
    /// <returns></returns>
    IEnumerator ProgressTiming()
    {
        if (isVictory == true)
        {
            //Hide the buttons first
            btnHard.SetActive(false);
            btnNormal.SetActive(false);

            //Get Profile Information and show the Buttons of the next difficulty
            Profile.Levels levelInfo = ProfileManager.Instance.GetLevelInformation(LevelName.Instance.levelID);
            List<RectTransform> rectTransformList = new List<RectTransform>();

            // Each panel depends on the tier before it: easy needs the level unlocked, normal
            // needs easy's unlocked flag, and expert needs normal's. For example, a level with
            // easy unlocked but not normal gives the list [easy, normal], and the expert panel is
            // hidden.
            if (levelInfo.unlocked == true)
            {
                rectTransformList.Add(easyDifficultyPanel);
            }
            if (levelInfo.difficulties[0].unlocked == true)
            {
                normalDifficultyPanel.gameObject.SetActive(true);
                rectTransformList.Add(normalDifficultyPanel);
            }
            else
            {
                normalDifficultyPanel.gameObject.SetActive(false);
            }

            if (levelInfo.difficulties[1].unlocked == true)
            {
                hardDifficultyPanel.gameObject.SetActive(true);
                rectTransformList.Add(hardDifficultyPanel);
            }
            else
            {
                hardDifficultyPanel.gameObject.SetActive(false);
            }

            // Replaces the items set earlier; unlike the defeat path, no GoToItem call follows.
            uiScrollSnap.SetNewItems(rectTransformList);
        }

        if (perkUnlocked == true)
        {
            string perkID = PerksManager.Instance.GetUnlockedPerkIDFromLevelID();
            perkIcon.sprite = uiPerksWindow.GetNormalSpriteFromID(perkID);
            // The nested coroutine is started, not yielded, so ProgressTiming finishes after one
            // frame while the panel appears later.
            StartCoroutine(ShowAchievements());
        }

        yield return null;
    }

    IEnumerator ShowAchievements()
    {
        // WaitForSeconds uses scaled time, so with a time scale of zero the panel and beep never
        // appear.
        yield return new WaitForSeconds(1.0f);

        unlockedPanel.gameObject.SetActive(true);
        MasterAudio.PlaySoundAndForget("loadingBeep02");
    }
}
