/*
 * Runs as a FlowReactor node that shows the profile screen. It builds the mission, perk and
 * achievement rows on the first visit, recolours them from the saved profile on every visit, then
 * tweens from the main screen to the profile screen. DoNode refreshes perk unlocks and starts
 * CheckProfileScreenIE. That coroutine waits for BuildIE only while isCreated is false, then calls
 * SetProgressStatus and OpenProfileScreen in that order, so the component lists always exist
 * before they are recoloured. A "BACK" event fades the profile screen out and passes control on
 * through the node's "BACK" output.
 */
using Events;
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace calnelio.FlowReactor
{
    [NodeData("MissionScene", "Profile - Achievement Screen", true, 1)]
    public class MissionProfileAchievementScreen : Node
    {
        /// <summary>
        /// Used only to look up each perk's normal sprite by ID when the perk rows are filled in.
        /// </summary>
        public MissionPerkScreen missionPerkScreen;
        public GameObject profileScreen;
        public CanvasGroup logo;
        public Text missionProgressText;
        public Text perksProgressText;
        public Text achievementProgressText;
        public RectTransform perkContent;
        public GameObject perk;
        public RectTransform missionContent;
        /// <summary>
        /// Template row that BuildIE clones once per mission and then hides.
        /// </summary>
        public RectTransform mission;
        public RectTransform achievementContent;
        public GameObject achievement;
        public RectTransform lineL;
        public RectTransform lineR;
        public CanvasGroup mainScreen;
        public CanvasGroup profileScreenCanvas;
        /// <summary>
        /// Duration in seconds of the main screen and logo fades; the line and profile canvas
        /// tweens use a fixed 0.2 s.
        /// </summary>
        public float blendSpeed = 0.2f;

        /// <summary>
        /// These lists are filled by BuildIE and indexed by SetProgressStatus, so they stay null
        /// until the first build has run.
        /// </summary>
        List<UIProfileScreenMissionComponent> missionComponents;
        List<UIProfileScreenPerkComponent> perkComponents;
        List<UIProfileScreenAchievementComponent> achievementComponents;

        /// <summary>
        /// Set at the end of BuildIE so later visits reuse the existing rows instead of cloning a
        /// second set.
        /// </summary>
        bool isCreated;
        Color colWhite = Color.white;
        Color colUnlocked = new Color(0.627451f, 1f, 0.92156863f);
        Color colLocked = new Color(0.23529412f, 0.27450982f, 0.27450982f);

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            
            windowSize = new Vector2(100, 70);
        }

        // This show how to draw the pop up window of this node for GUI edditing purposes
        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            // Define the pop up window layout 
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Profile/Achievement screen", _editorSkin.GetStyle("Node"));
        }

        public void DoWindow(int _id)
        {
            GUILayout.FlexibleSpace();
            DefaultGUI(_id, windowRect, flowReactor);
            GUI.DragWindow();
        }

        // This function gets called first when starting the FlowReactor Interaction
        public override void DoNode<T>(T param)
        {
            // Refreshes unlock state before SetProgressStatus asks IsUnlocked for each perk row.
            PerksManager.Instance.CheckUnlocks();
            StartCoroutine(CheckProfileScreenIE());

        }

        IEnumerator CheckProfileScreenIE()
        {
            if (!isCreated)
            {
                // Yielding on the nested coroutine makes the recolouring wait until every row has
                // been created.
                yield return StartCoroutine(BuildIE());
            }
            SetProgressStatus();
            OpenProfileScreen();
        }

        void OpenProfileScreen()
        {
            // With blendSpeed 0.2 the timeline runs like this: both lines shrink and the logo
            // fades from 0 to 0.2 s, the main screen fades from 0.2 to 0.4 s, the profile screen
            // is activated at 0.4 s and its canvas fades in until 0.6 s.
            DG.Tweening.Sequence s = DOTween.Sequence();

            s.Append(lineL.DOSizeDelta(new Vector2(0, 1), 0.2f));
            s.Insert(0, lineR.DOSizeDelta(new Vector2(0, 1), 0.2f));
            // Append returns the sequence, so this OnComplete belongs to the whole sequence, and
            // the main screen is deactivated only after the profile fade-in ends.
            s.Append(mainScreen.DOFade(0f, blendSpeed)).OnComplete(() => { mainScreen.gameObject.SetActive(false); });
            s.Insert(0, logo.DOFade(0f, blendSpeed));
            s.AppendCallback(() =>
            {
                profileScreen.gameObject.SetActive(true);
            });
            s.Append(profileScreenCanvas.DOFade(1f, 0.2f));

            s.Play();

        }

        public override void OnEvent(string _value)
        {
            DG.Tweening.Sequence s = DOTween.Sequence();

            // Only "BACK" adds tweens; any other value plays an empty sequence and leaves the
            // screens as they are.
            switch (_value)
            {
                case "BACK":
                    // The main screen is reactivated before the profile canvas starts fading out.
                    mainScreen.gameObject.SetActive(true);
                    s.Append(profileScreenCanvas.DOFade(0, 0.2f));
                    s.AppendCallback(() =>
                    {
                        profileScreen.gameObject.SetActive(false);
                    });
                    // The next node runs only after the fade and the deactivation callback have
                    // finished.
                    s.OnComplete(() =>
                    {
                        flowReactor.DoNextNode("BACK", 0, this);
                    });
                    break;
            }

            
            s.SetEase(Ease.InOutSine);
            s.Play();
        }


        IEnumerator BuildIE()
        {
            missionComponents = new List<UIProfileScreenMissionComponent>();
            // Creates a fixed 20 mission rows titled 1 to 20. SetProgressStatus reads
            // levelProgress[i] for each row, so the profile must hold at least 20 levels.
            for (int i = 0; i < 20; i++)
            {
                RectTransform missionObj = Instantiate(mission) as RectTransform;
                missionObj.transform.SetParent(missionContent, false);
                UIProfileScreenMissionComponent comp = missionObj.GetComponent<UIProfileScreenMissionComponent>();
                comp.missionTitle.text = (i + 1).ToString();
                missionComponents.Add(comp);
            }

            // Templates are hidden only after cloning, so the clones were copied while active and
            // stay visible.
            mission.gameObject.SetActive(false);
            
            perkComponents = new List<UIProfileScreenPerkComponent>();
            // One perk row for each root key of the perk database, in the dictionary's key order,
            // skipping the "DISABLEPERK" key.
            Dictionary<string, DBData.DBValues> dit = DBSystemManager.Instance.ReturnRootDictionaryFromDB(PerksManager.Instance.dbSystemID);
            foreach (string item in dit.Keys)
            {
                if(item != "DISABLEPERK")
                {
                    GameObject obj = Instantiate(perk) as GameObject;
                    obj.transform.SetParent(perkContent, false);
                    UIProfileScreenPerkComponent comp = obj.GetComponent<UIProfileScreenPerkComponent>();
                    comp.ID = item;
                    perkComponents.Add(comp);
                }
            }
            perk.SetActive(false);


            achievementComponents = new List<UIProfileScreenAchievementComponent>();
            // Achievement keys come from DBAchievements via its _Sorting field, and the rows are
            // created in the order the keys are returned.
            var list = DBSystemManager.Instance.ReturnDBKeys("DBAchievements", "_Sorting");
            for (int i = 0; i < list.Count; i++)
            {
                GameObject obj = Instantiate(achievement) as GameObject;
                obj.transform.SetParent(achievementContent, false);
                UIProfileScreenAchievementComponent comp = obj.GetComponent<UIProfileScreenAchievementComponent>();
                comp.ID = list[i];
                comp.title.text = LocalizationManager.GetTranslation("Achievements/" + list[i] + "_TITLE").ToUpper() + "\n<size=18>" +
                    LocalizationManager.GetTranslation("Achievements/" + list[i] + "_DESC").ToUpper() + "</size>";
                comp.icon.texture = AchievementManager.Instance.ReturnAchievementIcon(list[i]);

                achievementComponents.Add(comp);
            }
            // The content height is 140 per row, so 12 achievements give a height of 1680.
            achievementContent.sizeDelta = new Vector2(0, 140 * list.Count);
            achievement.SetActive(false);

            isCreated = true;
            // All the work above runs in one frame; this yield only delays the caller's resume by
            // one frame.
            yield return null;
        }


        void SetProgressStatus()
        {
            Profile.Data progr = ProfileManager.Instance.usrProfile.data;
            // This is 20 mission rows times 3 difficulties, the largest value completedOnes can
            // reach.
            int totalLevels = 60;
            int completedOnes = 0;

            for (int i = 0; i < missionComponents.Count; i++)
            {
                int missionCount = 0;
                for (int j = 0; j < 3; j++)
                {
                    // Every difficulty is first reset to the locked colours, so reopening the
                    // screen reflects the current data rather than the earlier colouring.
                    missionComponents[i].icons[j].color = colLocked;
                    missionComponents[i].difficultyTxt[j].color = colLocked;

                    missionComponents[i].progressHealthIcons[j].color = colLocked;
                    missionComponents[i].progressSkullIcons[j].color = colLocked;
                    missionComponents[i].progressBuildingsIcons[j].color = colLocked;

                    if (progr.levelProgress[i].difficulties[j].unlocked)
                    {
                        int missionConditions = 0;
                        if (progr.levelProgress[i].difficulties[j].landerOK)
                        {
                            missionConditions++;
                            missionComponents[i].progressHealthIcons[j].color = colUnlocked;
                        }

                        if (progr.levelProgress[i].difficulties[j].crewOK)
                        {
                            missionConditions++;
                            missionComponents[i].progressSkullIcons[j].color = colUnlocked;
                        }

                        if (progr.levelProgress[i].difficulties[j].buildingsOK)
                        {
                            missionConditions++;
                            missionComponents[i].progressBuildingsIcons[j].color = colUnlocked;
                        }

                        // A difficulty counts as complete only when the lander, crew and buildings
                        // conditions are all met.
                        if (missionConditions == 3)
                        {
                            missionComponents[i].icons[j].color = colWhite;
                            missionComponents[i].difficultyTxt[j].color = colUnlocked;

                            completedOnes++;
                            missionCount++;
                        }

                    }

                }

                missionComponents[i].flag.gameObject.SetActive(progr.levelProgress[i].unlocked);
                missionComponents[i].monolith.gameObject.SetActive(progr.levelProgress[i].monolithOK);

                // The flag background appears only when all three difficulties of that mission are
                // complete.
                if (missionCount == 3)
                {
                    missionComponents[i].flagBack.gameObject.SetActive(true);
                }
                else
                {
                    missionComponents[i].flagBack.gameObject.SetActive(false);
                }                

            }
            // Integer division truncates, so 45 completed difficulties give 4500 / 60 = 75, and 1
            // gives 100 / 60 = 1.
            int completedLevelPP = (completedOnes * 100 / totalLevels);
            missionProgressText.text = completedLevelPP.ToString() + "/<size=18>100%</size>";


            //Perks
            int perkCount = 1;
            // Starts at the total and is decremented once for each locked perk.
            int perksUnlocked = perkComponents.Count;
            for (int i = 0; i < perkComponents.Count; i++)
            {
                perkComponents[i].icon.sprite = missionPerkScreen.GetNormalSpriteFromID(perkComponents[i].ID);
                // The LVL number is the row's position plus one, counted by perkCount, and not a
                // value read from the perk.
                perkComponents[i].txtDescription.text = "<size=28>" + LocalizationManager.GetTranslation("Perks/" + perkComponents[i].ID + "TITLE") + "</size><size=18> " +
                    LocalizationManager.GetTranslation("Perks/" + perkComponents[i].ID) + "<color=#3C4646FF> LVL" + perkCount + "</color></size>";

                if (!PerksManager.Instance.IsUnlocked(perkComponents[i].ID))
                {
                    // Locked perks are dimmed by lowering the icon's alpha and greying the text.
                    perkComponents[i].icon.color = new Color(1, 1, 1, 0.23529412f);
                    perkComponents[i].txtDescription.color = colLocked;
                    perksUnlocked--;
                }
                perkCount++;
            }
            perksProgressText.text = perksUnlocked.ToString() + "/<size=18>" + perkComponents.Count.ToString() + "</size>";


            //Achievements progress
            int achievementsPlayerFinished = achievementComponents.Count;
            for (int i = 0; i < achievementComponents.Count; i++)
            {
                // The progress widgets are hidden by default and shown again only for locked
                // achievements that have a multi-step target.
                achievementComponents[i].txtProgress.gameObject.SetActive(false);
                achievementComponents[i].progressBG.gameObject.SetActive(false);
                for (int j = 0; j < progr.achievementsLocked.Count; j++)
                {
                    if(achievementComponents[i].ID == progr.achievementsLocked[j].ID)
                    {
                        achievementComponents[i].title.color = colLocked;
                        achievementComponents[i].icon.color = new Color(1, 1, 1, 0.23529412f);
                        achievementsPlayerFinished--;

                        //Check progress
                        
                        float toUnlock = DBSystemManager.Instance.ReturnFloatValue("DBAchievements", achievementComponents[i].ID, "_UnlockValue");
                        
                        int curValue = progr.achievementsLocked[j].score;

                        // A target of 1 or less is a single-step achievement, so no progress bar
                        // is shown for it.
                        if(toUnlock > 1)
                        {
                            achievementComponents[i].txtProgress.gameObject.SetActive(true);
                            achievementComponents[i].progressBG.gameObject.SetActive(true);
                            achievementComponents[i].txtProgress.text = curValue.ToString() + " / " + toUnlock.ToString();

                            float sizeFull = 510;
                            // The bar scales linearly from a full width of 510: a score of 3 out
                            // of 10 gives 510 * 3 / 10 = 153.
                            float sizeProg = sizeFull * curValue / toUnlock;

                            achievementComponents[i].progress.rectTransform.sizeDelta = new Vector2(sizeProg, 15);
                        }
                        else
                        {
                            achievementComponents[i].txtProgress.gameObject.SetActive(false);
                            achievementComponents[i].progressBG.gameObject.SetActive(false);
                        }
                    }
                }

                // The title text is fetched again on each refresh, so it follows the localization
                // that is current at that time.
                achievementComponents[i].title.text = LocalizationManager.GetTranslation("Achievements/" + achievementComponents[i].ID + "_TITLE").ToUpper() + "\n<size=18>" +
                    LocalizationManager.GetTranslation("Achievements/" + achievementComponents[i].ID + "_DESC").ToUpper() + "</size>";

            }
            achievementProgressText.text = achievementsPlayerFinished.ToString() + "/<size=18>" + achievementComponents.Count.ToString() + "</size>";
        }
    }
}
