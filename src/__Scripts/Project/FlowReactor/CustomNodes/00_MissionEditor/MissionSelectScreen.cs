/*
 * Drives the mission select menu as a flow node. DoNode animates the level list and the terrain
 * grid shader in. OnEvent turns UI event strings into browsing, starting or leaving, and its
 * DoNextNode calls use outputs 0 to 3. NextMission and PrevMission step the shared
 * currentLevelIndex and currentLevelID through missionManager.unlockedLevels, then call
 * OpenMissionScreen, which fills the mission panel and writes the choice into LevelName.Instance.
 * UpdateProgress reads the profile's progress for that level at the loaded difficulty to set quest
 * markers and badges. StartMission fades to black and loads the loading scene asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using I2.Loc;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using Lean.Touch;
using ch.sycoforge.Decal;

namespace calnelio.FlowReactor
{
    [NodeData("MissionScene", "mission level select screen", true, 3)]
    public class MissionSelectScreen : Node {

        public GameObject cam;
        public Material terrainFXGrid;
        public CanvasGroup earlyAccessEndscreen;
        public CanvasGroup demoEndscreen;
        public Image blackOverlay;
        public GameObject missionScene;
        public CanvasGroup missionPanelChildGroup;
        public RectTransform uiBar;
        public GameObject levelSelectPanel;
        public CanvasGroup levelSelectPanelCanvasGroup;
        public GameObject projector;

        [Header("Selected Mission Panel")]
        public CanvasGroup missionPanelGroup;
        public Text missionTitleTxt;
        public RawImage missionThumbnail;
        public UIDifficultyDropdownExtension difficultyDropdown;
        public UIBtnDifficultySelect buttonNextDifficulty;
        public Image difficultyBadge;
        public Image difficultyBadgeBG;
        /// <summary>
        /// UpdateProgress indexes badgeSprites and badgeEmptySprites by difficulty progress index,
        /// clamped to the last entry.
        /// </summary>
        public Sprite[] badgeSprites;
        public Sprite[] badgeEmptySprites;
        public Text difficultyTitleEasy;
        public Text difficultyTitleNormal;
        public Text difficultyTitleHard;
        public CanvasGroup newPerkTxt;
        public Image newPerkGlow;
        public MissionMenuManager missionManager;
        public Image monolithEasy;
        public Texture2D introTexture;
        public Texture2D outroTexture;

        public GameObject btnNextMission;
        public GameObject btnPrevMission;

        public RectTransform difficultyPanel;
        public UIScrollSnap uiScrollSnap;
        public RectTransform easyDifficultyPanel;
        public RectTransform normalDifficultyPanel;
        public RectTransform hardDifficultyPanel;

        /// <summary>
        /// UpdateProgress expects at least three entries here: the lander, crew and buildings
        /// markers, in that order.
        /// </summary>
        public List<GameObject> missionQuestUIObjects = new List<GameObject>();
        public UIBtnPlayIntroOutro btnCutscenePlay;
        public MissionPerkScreen  perksScreen;
        /// <summary>
        /// Within this class only OpenMissionScreen reads this and only CloseMissionScreen writes
        /// it; when it is false, opening fades the panel in.
        /// </summary>
        public bool missionPanelOpen = false;
        public AsyncOperation loaderScene;
        /// <summary>
        /// Selected entry ID. OpenMissionScreen treats "INTRO" and "OUTRO" as cutscene entries
        /// rather than missions.
        /// </summary>
        public string currentLevelID = null;
        public Transform musicObject;
        /// <summary>
        /// Position in missionManager.unlockedLevels. OpenMissionScreen derives it again from
        /// currentLevelID through GetIndexFromID.
        /// </summary>
        public int currentLevelIndex = 0;

        public override void Init(FlowReactor _fr, int _nodeIndex) {
            windowSize = new Vector2(100, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin) {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Level select screen", _editorSkin.GetStyle("Node"));
        }
        /// <summary>
        /// The four labels name outputs 0 to 3 in the order the DoNextNode calls use them: MAIN 0,
        /// PERKS 1, demo end 2, QUIT 3.
        /// </summary>
        public void DoWindow(int _id) {
            GUILayout.Label("MAIN MENU");
            GUILayout.Label("PERKS");
            GUILayout.Label("DEMO END");
            GUILayout.Label("QUIT");

            if (GUILayout.Button("ADD OUTPUT")) { flowReactor.AddNewOutput(_id); }
            DefaultGUI(_id, windowRect, flowReactor);
            GUI.DragWindow();
        }

        /// <summary>
        /// Called with "BACKPERK" when returning from the perk screen and with anything else on a
        /// normal entry. param.ToString() is called, so param must not be null.
        /// </summary>
        public override void DoNode<T>(T param) {

            DG.Tweening.Sequence s = DOTween.Sequence();

            terrainFXGrid.SetFloat("_Radius", -0.3f); // to reset radius size when returning to this scene with endscreens
            // The grid starts at alpha 60/255. Below, the radius grows from -0.3 to 0.5 and the
            // colour fades to alpha 0.
            terrainFXGrid.SetColor("_Color", new Color(0.627451f, 1f, 0.92156863f, 60f/255f));

            // The panel is activated while transparent so the fade that follows can reveal it.
            levelSelectPanelCanvasGroup.alpha = 0f;
            levelSelectPanel.gameObject.SetActive(true);

            if (param.ToString() != "BACKPERK")
            {

                // Timeline: radius tween 0 to 2 s, bar slide 0 to 0.5 s, panel fade 0.2 to 0.7 s,
                // colour fade 0.5 to 1.0 s. The appended endscreen check therefore runs at 2 s.
                s.Append(terrainFXGrid.DOFloat(0.5f, "_Radius", 2f));
                s.Insert(0, uiBar.DOAnchorPos(new Vector2(0f, 0f), 0.5f));
                s.Insert(0.2f, levelSelectPanelCanvasGroup.DOFade(1f, 0.5f));
                s.Insert(0.5f, terrainFXGrid.DOColor(new Color(0.627451f, 1f, 0.92156863f, 0f), "_Color", 0.5f));

                // Demo builds run the demo endscreen check; all other builds run the early access
                // one.
                if (!DebugManager.Instance.demoVersion)
                {
                    s.AppendCallback(() =>
                    {
                        CheckForEarlyAccessEndscreen();
                    });
                }
                else
                {
                    s.AppendCallback(() =>
                    {
                        CheckForDemoEndscreen();
                    });
                }

            }
            else
            {
                // On return from perks there is no intro animation: the list stays at alpha 0, the
                // sequence is played empty, and only the perk selection is refreshed.
                levelSelectPanelCanvasGroup.alpha = 0f;
                perksScreen.SetSelectedPerks();
            }

            s.Play();

            // Runs on every entry so LevelName and the dropdown match the currently loaded data
            // folder.
            LevelName.Instance.levelDifficultyID = DBSystemManager.Instance.loadedDataFolderID;
            difficultyDropdown.value = DBSystemManager.Instance.loadedDataFolder;

        }

        void CheckForEarlyAccessEndscreen()
        {
        }

        /// <summary>
        /// Fires once after a return from BROKENPLAINS. levelIDLast is cleared before the flow
        /// leaves through output 2, so the next visit stays on this screen.
        /// </summary>
        void CheckForDemoEndscreen()
        {
            if (LevelName.Instance.levelIDLast == "BROKENPLAINS")
            {
                LevelName.Instance.levelIDLast = string.Empty;

                flowReactor.DoNextNode(string.Empty, 2, this);
            }
        }

        /// <summary>
        /// A sequence is created for every event and played at the end. Only MAIN, PERKS and QUIT
        /// add steps to it; the other cases act at once and leave it empty.
        /// </summary>
        public override void OnEvent(string _value) {

            DG.Tweening.Sequence s = DOTween.Sequence();

            switch (_value)
            {
                case "MISSION":
                    OpenMissionScreen();
                    break;
                case "PREVMISSION":
                    PrevMission();
                    break;
                case "NEXTMISSION":
                    NextMission();
                    break;
                case "STARTMISSION":
                    StartMission();
                    break;
                case "BACK":
                    // Stops the looping perk text tween by its id and hides the text and glow, so
                    // neither keeps showing on the level list.
                    earlyAccessEndscreen.gameObject.SetActive(false);

                    DOTween.Kill("PerkGlowTween");

                    newPerkTxt.alpha = 0f;
                    newPerkGlow.color = new Color(1f, 1f, 1f, 0f);

                    CloseMissionScreen();
                    break;
                case "MAIN":
                    earlyAccessEndscreen.gameObject.SetActive(false);

                    // The bar slides down 100 units over 0.5 s and the list is hidden at time 0.
                    // Output 0 fires after the slide and receives the event string.
                    s.Append(uiBar.DOAnchorPos(new Vector2(0f, -100f), 0.5f, false));
                    s.InsertCallback(0f, () => {
                        levelSelectPanel.gameObject.SetActive(false);
                    });
                    s.AppendCallback(() => {
                        flowReactor.DoNextNode(_value, 0, this);
                    });
                    break;
                case "PERKS":

                    DOTween.Kill("PerkGlowTween");

                    newPerkTxt.alpha = 0f;
                    newPerkGlow.color = new Color(1f, 1f, 1f, 0f);

                    // The mission panel content fades out and shrinks to 80% over 0.2 s, and
                    // output 1 fires afterwards.
                    s.Insert(0, missionPanelChildGroup.DOFade(0f, 0.2f));
                    s.Insert(0, missionPanelChildGroup.GetComponent<RectTransform>().DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.2f));
                    s.InsertCallback(0f, () => {
                        levelSelectPanel.gameObject.SetActive(false);
                    });
                    s.AppendCallback(() => {
                        flowReactor.DoNextNode(_value, 1, this);
                    });
                    break;
                case "QUIT":
                    earlyAccessEndscreen.gameObject.SetActive(false);

                    s.Append(uiBar.DOAnchorPos(new Vector2(0f, -100f), 0.5f, false));
                    s.InsertCallback(0f, () => {
                        levelSelectPanel.gameObject.SetActive(false);
                    });
                    // The camera rotates and moves over 1 s alongside the 0.5 s bar slide. The
                    // sequence lasts 1 s, so output 3 fires only once the camera move ends.
                    s.Insert(0, cam.gameObject.transform.DORotate(new Vector3(-40.0f, 0f, 0), 1f));
                    s.Insert(0, cam.gameObject.transform.DOMove(new Vector3(0f, 20f, -30f), 1f, false));
                    s.AppendCallback(() => {
                        flowReactor.DoNextNode(_value, 3, this);
                    });
                    break;
            }

            s.Play();

        }

        /// <summary>
        /// Wraps to 0 past the last unlocked level: with 5 unlocked, index 4 goes to 0. Demo builds
        /// also wrap after index 2, so with 5 unlocked, index 2 goes to 0. At least one unlocked
        /// level is needed for the lookup below.
        /// </summary>
        public void NextMission() {
            if (currentLevelIndex + 1 > missionManager.unlockedLevels.Count - 1) { // reset to first mission

                currentLevelIndex = 0;

            } else { // next mission

                if (DebugManager.Instance.demoVersion) {

                    if (currentLevelIndex + 1 > 2) { // demo, reset to first mission

                        currentLevelIndex = 0;

                    } else { // demo, mission is within 3 mission demo scope

                        currentLevelIndex++;

                    }

                } else {

                    currentLevelIndex++;

                }

            }
            currentLevelID = missionManager.unlockedLevels[currentLevelIndex].ID;
            OpenMissionScreen();
        }

        /// <summary>
        /// From index 0, non-demo builds jump to the last unlocked level (4 with 5 unlocked) and
        /// stay at 0 when only one is unlocked; demo builds jump to index 2. From any other index
        /// it steps back by one, except that in demo builds an index above 3 goes to 0.
        /// </summary>
        public void PrevMission() {
            if (currentLevelIndex - 1 < 0) { // last mission

                if (!DebugManager.Instance.demoVersion) {

                    if ((missionManager.unlockedLevels.Count - 1) > 0) { // any mission

                        currentLevelIndex = missionManager.unlockedLevels.Count - 1;

                    } else { // reset to first

                        currentLevelIndex = 0;

                    }

                } else {

                    currentLevelIndex = 2;

                }

            } else {

                if (DebugManager.Instance.demoVersion) {

                    if (currentLevelIndex - 1 > 2) { // demo, reset to first mission

                        currentLevelIndex = 0;

                    } else { // demo, mission is within 3 mission demo scope

                        currentLevelIndex--;

                    }

                } else {

                    currentLevelIndex--;

                }

            }
            currentLevelID = missionManager.unlockedLevels[currentLevelIndex].ID;
            OpenMissionScreen();
        }

        /// <summary>
        /// Hides the list and projector, slides the bar down and shows the mission panel. INTRO and
        /// OUTRO return early with a cutscene button, so LevelName and UpdateProgress are left
        /// alone for them.
        /// </summary>
        public void OpenMissionScreen() {

            uiBar.DOAnchorPos(new Vector2(0f, -100f), 0.2f);

            levelSelectPanel.gameObject.SetActive(false);
            projector.gameObject.SetActive(false);

            if (!missionPanelOpen)
            {
                missionPanelGroup.gameObject.SetActive(true);

                missionPanelGroup.DOFade(1f, 0.2f);
            }

            if (currentLevelID == "OUTRO") {
                
                currentLevelIndex = missionManager.GetIndexFromID(currentLevelID);
                missionTitleTxt.text = LocalizationManager.GetTranslation("Global/OUTRO").ToUpper();
                missionThumbnail.texture = outroTexture;

                difficultyPanel.gameObject.SetActive(false);
                btnCutscenePlay.gameObject.SetActive(true);

                btnCutscenePlay.id = "Outro";

                return;
            }

            if (currentLevelID == "INTRO") {

                currentLevelIndex = missionManager.GetIndexFromID(currentLevelID);
                missionTitleTxt.text = LocalizationManager.GetTranslation("Global/INTRO").ToUpper();
                missionThumbnail.texture = introTexture;

                difficultyPanel.gameObject.SetActive(false);
                btnCutscenePlay.gameObject.SetActive(true);

                btnCutscenePlay.id = "Intro";

                return;
            }

            currentLevelIndex = missionManager.GetIndexFromID(currentLevelID);
            MissionMenuManager.LevelInformations levelInfo = missionManager.GetLevelInformation(currentLevelID);

            difficultyPanel.gameObject.SetActive(true);
            btnCutscenePlay.gameObject.SetActive(false);

            // The index is zero-based but shown one-based: index 2 gives "MISSION 3 - " followed
            // by the translated title, all upper case.
            missionTitleTxt.text = LocalizationManager.GetTranslation("Global/MISSION").ToUpper() + " " + (currentLevelIndex + 1) + " - " + LocalizationManager.GetTranslation(levelInfo.ID + "/TITLE").ToUpper();
            
            missionThumbnail.texture = DBSystemManager.Instance.ReturnDataTexture2D("DBCampaign", currentLevelID);
            // Stores the chosen scene, ID and index on LevelName.Instance for use outside this
            // class.
            LevelName.Instance.level = levelInfo.levelScene;
            LevelName.Instance.levelID = currentLevelID;
            LevelName.Instance.levelIndex = currentLevelIndex;

            // The browse arrows are shown only when entry 1 of the profile's levelProgress is
            // unlocked.
            if (ProfileManager.Instance.usrProfile.data.levelProgress[1].unlocked) {

                btnNextMission.gameObject.SetActive(true);
                btnPrevMission.gameObject.SetActive(true);

            } else {

                btnNextMission.gameObject.SetActive(false);
                btnPrevMission.gameObject.SetActive(false);

            }
            
            if (LevelName.Instance.newPerkAvailable)
            {
                // Loops a yoyo fade forever under the id PerkGlowTween, which the BACK and PERKS
                // cases kill by that id.
                newPerkTxt.DOFade(1f, 1f).SetLoops(-1, LoopType.Yoyo).SetId("PerkGlowTween");
            }

            UpdateProgress();

        }

        /// <summary>
        /// Finds the loaded difficulty's position in the level's difficulties list, with 0 when no
        /// id matches. If the loaded id is the second entry, the index is 1. The level needs at
        /// least one difficulty entry.
        /// </summary>
        public void UpdateProgress() {

            string loadedDifficulty = DBSystemManager.Instance.loadedDataFolderID;

            Profile.Levels levels = ProfileManager.Instance.GetLevelInformation(currentLevelID);
            int currentLevelProgress = 0;

            LevelName.Instance.levelDifficultyID = loadedDifficulty;

            difficultyDropdown.value = DBSystemManager.Instance.loadedDataFolder;
            difficultyDropdown.RefreshDelayed(DBSystemManager.Instance.loadedDataFolder);

            for (var i = 0; i < levels.difficulties.Count; i++) {
                
                if (levels.difficulties[i].id == loadedDifficulty) {
                    currentLevelProgress = i;
                    break;
                }

            }

            // The scroll snap gets only the easy panel when the level is unlocked and no items
            // otherwise, and its itemCount is reset to 0.
            List<RectTransform> items = new List<RectTransform>();

            if (levels.unlocked) {

                items.Add(easyDifficultyPanel);

            } 

            uiScrollSnap.SetNewItems(items);
            uiScrollSnap.itemCount = 0;
            monolithEasy.gameObject.SetActive(levels.monolithOK);

            missionQuestUIObjects[0].SetActive(levels.difficulties[currentLevelProgress].landerOK);
            missionQuestUIObjects[1].SetActive(levels.difficulties[currentLevelProgress].crewOK);
            missionQuestUIObjects[2].SetActive(levels.difficulties[currentLevelProgress].buildingsOK);

            // When all three quests are done at this difficulty, the filled badge is used with a
            // gradient effect and a bright title; otherwise empty sprites and a grey title are
            // used. With 3 sprites, index 5 falls back to the last one.
            if (levels.difficulties[currentLevelProgress].landerOK && levels.difficulties[currentLevelProgress].crewOK && levels.difficulties[currentLevelProgress].buildingsOK) {

                if (currentLevelProgress >= badgeSprites.Length) {

                    difficultyBadge.sprite = badgeSprites[badgeSprites.Length - 1];
                    difficultyBadgeBG.sprite = badgeEmptySprites[badgeSprites.Length - 1];

                } else {

                    difficultyBadge.sprite = badgeSprites[currentLevelProgress];
                    difficultyBadgeBG.sprite = badgeEmptySprites[currentLevelProgress];

                }

                difficultyBadge.transform.parent.GetComponentInChildren<UIGradientFX>().FX();
                difficultyTitleEasy.color = new Color(0.627451f, 1f, 0.92156863f);

            } else {

                if (currentLevelProgress >= badgeEmptySprites.Length) {

                    difficultyBadge.sprite = badgeEmptySprites[badgeSprites.Length - 1];
                    difficultyBadgeBG.sprite = badgeEmptySprites[badgeSprites.Length - 1];

                } else {

                    difficultyBadge.sprite = badgeEmptySprites[currentLevelProgress];
                    difficultyBadgeBG.sprite = badgeEmptySprites[currentLevelProgress];

                }

                difficultyTitleEasy.color = new Color(60f/255f, 70f/255f, 70f/255f);

            }

            // Slides the difficulty panel back to x 0 and refreshes the perk selection after the
            // progress change.
            difficultyPanel.DOAnchorPosX(0f, 0.2f);

            perksScreen.SetSelectedPerks();

        }

        /// <summary>
        /// Returns to the level list at full alpha. The mission panel fades over 0.2 s and is
        /// deactivated only when that fade completes. The projector returns and the bar slides back
        /// up.
        /// </summary>
        public void CloseMissionScreen()
        {
            levelSelectPanelCanvasGroup.alpha = 1f;

            levelSelectPanel.gameObject.SetActive(true);

            missionPanelOpen = false;

            missionPanelGroup.DOFade(0f, 0.2f).OnComplete(() => {
                missionPanelGroup.gameObject.SetActive(false);
            });

            levelSelectPanel.gameObject.SetActive(true);
            projector.gameObject.SetActive(true);
            uiBar.DOAnchorPos(new Vector2(0f, 0f), 0.2f);
        }

        /// <summary>
        /// Moves the projector to the given world position before showing it.
        /// </summary>
        public void ShowProjector(Vector3 _pos) {

            projector.transform.position = _pos;
            projector.SetActive(true);
        }
        public void HideProjector() {

            projector.SetActive(false);
        }

        /// <summary>
        /// A 0.5 s fade to black, after which a coroutine loads "XX_loadingScene".
        /// </summary>
        public void StartMission() {

            Debug.Log("Start Mission");

            DG.Tweening.Sequence s = DOTween.Sequence();
            s.Append(blackOverlay.DOFade(1, 0.5f));
            s.OnComplete(() => {
                StartCoroutine(LoadSceneIE("XX_loadingScene"));
            });

            s.Play();

        }

        /// <summary>
        /// Waits one frame, then starts the asynchronous load by name with scene activation
        /// allowed. It polls each frame until progress reaches 0.9 and then destroys missionScene.
        /// </summary>
        IEnumerator LoadSceneIE(string _scene) {
            yield return null;


            AsyncOperation _aop = Application.LoadLevelAsync(_scene);
            _aop.allowSceneActivation = true;

            while (_aop.progress < 0.9f)
            {
                yield return null;
            }

            _aop.allowSceneActivation = true;

            Destroy(missionScene);
        }

    }
}
