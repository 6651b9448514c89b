/*
 * Holds the mission scene's inspector references and shared state: the mission menu manager, the
 * mission and difficulty panels, texts, thumbnail, difficulty buttons and badges, the scroll snap,
 * and the options and perks windows. It defines no methods. missionPanelOpen and perkWindowOpen
 * record which panel is open, and currentLevelID with currentLevelIndex record the selected level.
 */
using System.Collections.Generic;
using DarkTonic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class MissionSceneManager : MonoBehaviour
{
	public MissionMenuManager missionManager;

	public GameObject missionScene;

	public Image achievementsPanel;

	public GameObject levelSelectPanel;

	public CanvasGroup missionPanelGroup;

	public Text missionNameTxt;

	public Text missionNumberTxt;

	public RawImage missionThumbnail;

	public UIButton uiButtonEasy;

	public UIButton uiButtonNormal;

	public UIButton uiButtonHard;

	public Image badgeEasy;

	public Image badgeNormal;

	public Image badgeHard;

	public RectTransform difficultyPanel;

	public UIScrollSnap uiScrollSnap;

	public RectTransform easyDifficultyPanel;

	public RectTransform normalDifficultyPanel;

	public RectTransform hardDifficultyPanel;

	public Image optionsWindow;

	public UIPerksWindow uiPerksWindow;

	public GameObject projector;

	public bool missionPanelOpen;

	public bool perkWindowOpen;

	public AsyncOperation loaderScene;

	private string currentLevelID;

	private int currentLevelIndex;

	public List<GameObject> missionQuestUIObjects = new List<GameObject>();
}
