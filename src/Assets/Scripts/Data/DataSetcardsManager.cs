/*
 * Drives the crew and enemy info cards in the UI, using images from a DataSetcards asset. A normal
 * enemy card can be replaced or hidden freely. A "new enemy" card shown after a delay sets
 * `enemyCardLocked`, which blocks both until HideSetcardEnemyForced clears it. A game-over event
 * force-hides both cards, and the listener for it is added in OnEnable and removed in OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;
using UnityEngine.UI;
using System.Collections;
using I2.Loc;
using DarkTonic.MasterAudio;

public class DataSetcardsManager : MonoBehaviour
{
    private static DataSetcardsManager instance;
    public DataSetcards dataUnits;
	public GameObject enemyPanel;
	public GameObject crewPanel;
	public GameObject newEnemyPanel;
	public GameObject btnCloseEnemyCard;
	public GameObject gfxBracketEnd;
	public RawImage enemyThumbnail;
	public RawImage crewThumbnail;
	public Image crewIcon;
	public Sprite crewNormalSprite;
	public Sprite crewSpecialSprite;
	public Text enemyTitle;
	public Text crewTitle;
    private GameObject enemyObject;
	public bool enemyCardLocked;
	public Sprite skullGrey;
	public Sprite skullRed;
	public Sprite skullRedHalf;
	public AgentBehaviour.Agent currentSelectedAgent;
	public List<Image> skulls = new List<Image>();
	public void OnEnable()
    {
		EventManager.instance.AddListener<GameOverEvent> (GameOver);
    }
	public void OnDisable()
	{
		EventManager.instance.RemoveListener<GameOverEvent> (GameOver);
	}
    /// <summary>
    /// Finds the scene instance on first access and caches it. Stays null if none exists.
    /// </summary>
    public static DataSetcardsManager Instance
	{
		get
		{
            if (instance == null)
			{
                instance = FindObjectOfType(typeof(DataSetcardsManager)) as DataSetcardsManager;
			}
            return instance;
		}
	}

	/// <summary>
	/// Does nothing while a dialog is active. Crew members with rank above 0 get image index 1 and
	/// the special icon, and the others get index 0 and the normal icon. For example, a female at
	/// rank 2 shows CREWFEMALE image 1.
	/// </summary>
	public void ShowSetcardCrew(CrewMember crewData)
	{
		if (UIManager.Instance.dialogActive) {
			return;
		}
		crewPanel.SetActive (true);
		int upgradeCount = 0;
		if (crewData.crewRanking.rankingData [0].currentRank > 0) {
			upgradeCount = 1;//add one to next upgrade level
		}
		string setcardName = "";
		if (!(crewData.female)) {
			setcardName = "CREWMALE";
		} else {
			setcardName = "CREWFEMALE";
		}
		crewThumbnail.texture = GetSetcard (setcardName, upgradeCount);	
		crewThumbnail.SetNativeSize ();
		crewTitle.text = crewData.name.ToUpper();
		if (crewData.crewRanking.rankingData [0].currentRank > 0) {
			crewIcon.sprite = crewSpecialSprite;
		} else {
			crewIcon.sprite = crewNormalSprite;
		}
	}
	public void HideSetcardCrew()
	{
		crewPanel.SetActive (false);
	}
	/// <summary>
	/// Has no effect while a new-enemy card is locked, so only the forced hide closes it.
	/// </summary>
	public void HideSetcardEnemy()
	{
		if (enemyCardLocked) {
			return;
		}
		enemyPanel.SetActive (false);
	}
	/// <summary>
	/// Clears the lock so that later ShowEnemyCard calls work again, and raises the deselect event.
	/// </summary>
	public void HideSetcardEnemyForced()
	{
		enemyPanel.SetActive (false);
		enemyCardLocked = false;
		//un-select unit
		EventManager.instance.Raise (new OnUnitDeselectLockedEvent ());
	}
	void GameOver(GameOverEvent _event)
	{
		HideSetcardEnemyForced ();
		HideSetcardCrew ();
	}
	/// <summary>
	/// Ignored while locked. Unlike the new-enemy path, it hides the close button and the new-enemy
	/// panel and does not set `enemyObject`.
	/// </summary>
	public void ShowEnemyCard(AgentBehaviour.Agent _agent)
	{
		if (enemyCardLocked) {
			return;
		}
		currentSelectedAgent = _agent;
		enemyPanel.SetActive (true);
		enemyThumbnail.texture = GetSetcard (_agent.dataID, 0);
		enemyThumbnail.SetNativeSize ();
		enemyTitle.text = LocalizationManager.GetTranslation("Enemies/"+_agent.dataID);	
		btnCloseEnemyCard.SetActive (false);
		newEnemyPanel.SetActive (false);
		gfxBracketEnd.SetActive (true);
		float _dangerLevel = _agent.GetOriginalFloat ("_DangerLevel");
		// Resets every skull to grey first, so skulls from an earlier, higher danger level do not
		// stay red.
		for (int i = 0; i < skulls.Count; i++)
		{
			skulls[i].sprite = skullGrey;
		}
		// A danger level of exactly 0.5 shows one half skull. Otherwise the loop fills skulls
		// while i < level, so 2 fills skulls 0 and 1, and 1.5 also fills 0 and 1.
		if (_dangerLevel == 0.5f)
		{
			skulls[0].sprite = skullRedHalf;
		}
		else
		{
			for (int i = 0; i < _dangerLevel; i++)
			{
				skulls[i].sprite = skullRed;
			}
		}
	}
	public void ShowNewEnemyCard(AgentBehaviour.Agent _agent, GameObject _go,float _delay)
	{
		Timing.RunCoroutine(ShowNewEnemyCardIE(_agent,_go,_delay));
	}
	/// <summary>
	/// Waits `_delay` seconds on the MEC Timing scheduler before it locks the card, plays the
	/// notification and selects the agent as locked. The skull logic is the same as in
	/// ShowEnemyCard.
	/// </summary>
	IEnumerator<float> ShowNewEnemyCardIE(AgentBehaviour.Agent _agent,GameObject _go,float _delay)
	{
		yield return Timing.WaitForSeconds (_delay);
		currentSelectedAgent = _agent;
		//un-select unit
		EventManager.instance.Raise (new OnUnitDeselectLockedEvent());
		enemyCardLocked = true;
		MasterAudio.PlaySoundAndForget("notification");
		enemyPanel.SetActive (true);
		enemyThumbnail.texture = GetSetcard (_agent.dataID, 0);
		enemyThumbnail.SetNativeSize ();
		enemyTitle.text = LocalizationManager.GetTranslation("Enemies/"+_agent.dataID);	
		enemyObject = _go;
		btnCloseEnemyCard.SetActive (true);
		newEnemyPanel.SetActive (true);
		gfxBracketEnd.SetActive (false);
		UnitSelection.Instance.SelectUnitLocked (_agent.gameObject);
		float _dangerLevel = _agent.GetOriginalFloat ("_DangerLevel");
		for (int i = 0; i < skulls.Count; i++)
		{
			skulls[i].sprite = skullGrey;
		}
		if (_dangerLevel == 0.5f)
		{
			skulls[0].sprite = skullRedHalf;
		}
		else
		{
			for (int i = 0; i < _dangerLevel; i++)
			{
				skulls[i].sprite = skullRed;
			}
		}
	}

	/// <summary>
	/// Focuses the object stored by the last new-enemy card. ShowEnemyCard never sets it.
	/// </summary>
	public void GotoEnemy()
	{
		CameraNavigation.Instance.FocusObjectAndFollow (enemyObject,0);
	}
	/// <summary>
	/// Does a linear search and returns image `_level` of the first card whose ID matches. Returns
	/// null when no ID matches.
	/// </summary>
	public Texture2D GetSetcard(string _id,int _level)
	{
		for (int i = 0; i < dataUnits.setcards.Count; i++) {
			if (dataUnits.setcards [i].ID == _id) {
				return dataUnits.setcards [i].image [_level];
			}
		}
		return null;
	}
}
