/*
 * Drives the in-game perks window: opening it pauses the game, builds one button per perk from the
 * perk database on first use, and sets each button's lock, toggle and visibility state. Closing it
 * applies the perk chosen through PerksManager, resumes the game and may start a cooldown. During
 * the cooldown LateUpdate fills a progress image and keeps the perk button deactivated until time
 * runs out. Landing and game-resume events, subscribed while the component is enabled, set the
 * level's starting perk and close the window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using DG.Tweening;
using calnelio.FlowReactor;
using UnityEngine.UI;
using System.Linq;

public class UIPerksWindow : MonoBehaviour {

	public RectTransform topBar;
	public RectTransform perksWindow;
	public CanvasGroup perksContentGroup;

	public GameObject perkButton;
	public RectTransform perksLayoutPanel;
	public Text txtSelectedPerk;
	public UIButton btnPerk;

	/// <summary>
	/// True while the cooldown runs. While it is set, the perk button stays deactivated and closing
	/// the window does not apply a new perk.
	/// </summary>
	public bool perkCountdownActive = false;
	public Image perkProgress;

	/// <summary>
	/// Seconds left in the current cooldown. It is reset to maxPerkCountdown when the cooldown
	/// ends, so each cooldown runs the full length read in Start.
	/// </summary>
	private float tmpPerkCountdown;
	private float maxPerkCountdown;

	public Sprite perkSprite;
	public Sprite perkActiveSprite;
	public Sprite noPerkSprite;
	public Sprite noPerkActiveSprite;

	public Image noPerkLine;

	public Canvas canvasOverlay;
	public GameObject taskManager;

	public Text txtPerkCount;

	public List<PerkButtonSprite> perkSprites = new List<PerkButtonSprite>();

	public List<PerkButtonData> perkButtons = new List<PerkButtonData>();

	public Text btnApplyText;
	public UIButton btnSelectedPerk;

	[System.Serializable]
	public class PerkButtonSprite{
		public string ID;
		public Sprite spriteNormal;
		public Sprite spriteOver;
	}

	[System.Serializable]
	public class PerkButtonData{
		public string ID;
		public UIButton button;
		public RectTransform rect;

		public PerkButtonData(string _ID, UIButton _button, RectTransform _rect){
			ID = _ID;
			button = _button;
			rect = _rect;
		}
	}

	public bool perkWindowOpen = false;

	/// <summary>
	/// Set at the start of the build coroutine, so a second open never builds the button list
	/// twice.
	/// </summary>
	private bool buttonsInstantiated = false;

	void OnEnable(){
		EventManager.instance.AddListener<OnGameResume>(CloseOnResume);
		EventManager.instance.AddListener<LanderLandedEvent>(SetSelectedPerkOnStart);
	}

	void OnDisable(){
		EventManager.instance.RemoveListener<OnGameResume>(CloseOnResume);
		EventManager.instance.RemoveListener<LanderLandedEvent>(SetSelectedPerkOnStart);
	}

	void Start(){
		tmpPerkCountdown = DBSystemManager.Instance.ReturnFloatValue ("DBGlobal", "GAME", "_PerkCountdown");
		maxPerkCountdown = tmpPerkCountdown;
	}


	/// <summary>
	/// Time.deltaTime follows Time.timeScale, so the cooldown advances at the pause time scale
	/// while the window is open. Example: max 30, tmp 12 gives a fill of 1 - 12/30 = 0.6.
	/// </summary>
	void LateUpdate(){
		if (perkCountdownActive) {
			tmpPerkCountdown -= Time.deltaTime;

			perkProgress.fillAmount = 1 - (tmpPerkCountdown / maxPerkCountdown);

			if (tmpPerkCountdown <= 0.0f) {
				tmpPerkCountdown = maxPerkCountdown;
				perkProgress.gameObject.SetActive (false);
				btnPerk.SetActive ();
				perkCountdownActive = false;
			}
		}
	}


	/// <summary>
	/// The first time the window opens, the toggled button is taken from the profile's perk for the
	/// level. Later opens use PerksManager.activatedPerk.
	/// </summary>
	private bool firstTimeOpen = true;
	/// <summary>
	/// Perk that was active when the window last opened or was last applied. A cooldown starts only
	/// when the applied perk differs from it.
	/// </summary>
	private string lastSelectedPerk = string.Empty;

	public void ShowPerksWindow(){
		if (btnPerk.buttonState == UIButton.ButtonStates.Deactive) {
			return;
		}
		// Captured before the player changes anything, so SetSelectedPerks can tell whether the
		// choice changed.
		lastSelectedPerk = PerksManager.Instance.activatedPerk;
		perkWindowOpen = true;
		PerksManager.Instance.CheckUnlocks ();
		StartCoroutine (ShowPerksWindowIE());
	}

	/// <summary>
	/// Waits for the buttons to finish building before it shows the window, so SetPerkButtonState
	/// sees the whole list.
	/// </summary>
	IEnumerator ShowPerksWindowIE(){

		if (!buttonsInstantiated) {
			yield return StartCoroutine (BuildPerkButtons ());
		}

		perksWindow.gameObject.SetActive(true);
		Time.timeScale = UIManager.Instance.timescalePause;
		EventManager.instance.Raise(new OnGamePause());
		canvasOverlay.enabled = false;
		taskManager.gameObject.SetActive(false);

		//Open Animation
		DG.Tweening.Sequence _seq = DOTween.Sequence();
		_seq.Append(perksWindow.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.2f));
		_seq.Insert(0.0f,perksContentGroup.DOFade(1.0f, 0.2f));
		_seq.Insert(0.0f,topBar.DOAnchorPosY(100,0.2f));
		// Runs the tweens on unscaled time, so they still play while the time scale is set to the
		// pause value.
		_seq.SetUpdate(true);
		_seq.Play();


		SetPerkButtonState ();

		yield return null;
	}

	/// <summary>
	/// The flag is cleared first, so any later call, such as one from the resume listener, returns
	/// at the guard. A choice made while the cooldown is running is not applied.
	/// </summary>
	public void ClosePerksWindow(){

		if (!perkWindowOpen) {
			return;
		}

		perkWindowOpen = false;
		if (!perkCountdownActive) {
			SetSelectedPerks ();
		}
		UIManager.Instance.ResumeGame ();

		//Close Animation
		DG.Tweening.Sequence _seq = DOTween.Sequence();
		_seq.Insert(0.0f,perksContentGroup.DOFade(0.0f, 0.2f));
		_seq.Insert(0.0f,perksWindow.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.2f));
		_seq.Insert(0.0f,topBar.DOAnchorPosY(0,0.2f));
		// The window is deactivated only after the fade and scale finish, so the close animation
		// stays visible.
		_seq.AppendCallback(() => {
			perksWindow.gameObject.SetActive(false);
		});
		_seq.SetUpdate(true);
		_seq.SetEase(Ease.OutExpo);
		_seq.Play();

		canvasOverlay.enabled = true;
		taskManager.gameObject.SetActive(true);

	}

	private void CloseOnResume(OnGameResume _event){
		ClosePerksWindow ();
	}

	/// <summary>
	/// In outbreak mode the perk UI is hidden and no cooldown starts. Otherwise an empty profile
	/// entry is treated as DISABLEPERK for the title and sprites, and a cooldown always starts.
	/// </summary>
	public void SetSelectedPerkOnStart(LanderLandedEvent _event){

		if (LevelName.Instance.skirmishGameMode.Equals(SkirmishSettings.GameMode.outbreak)) {
			perkProgress.gameObject.SetActive (false);
			btnPerk.gameObject.SetActive (false);
			noPerkLine.gameObject.SetActive (true);
			return;
		}

		string _newPerk = ProfileManager.Instance.GetSelectedPerkFromLevelID (LevelName.Instance.levelID);
		if (_newPerk == string.Empty) {
			_newPerk = "DISABLEPERK";
		}

		// The localization key is "Perks/" plus the ID plus "TITLE", for example
		// "Perks/DISABLEPERKTITLE".
		txtSelectedPerk.text = I2.Loc.LocalizationManager.GetTranslation ("Perks/" + _newPerk + "TITLE");
		if (btnSelectedPerk != null) {
			if (_newPerk == "DISABLEPERK") {
				btnSelectedPerk.setNormalSprite = noPerkSprite;
				btnSelectedPerk.setOverSprite = noPerkActiveSprite;
			} else {
				btnSelectedPerk.setNormalSprite = perkSprite;
				btnSelectedPerk.setOverSprite = perkActiveSprite;
			}
		}

		perkProgress.gameObject.SetActive(true);
		perkProgress.fillAmount = 0.0f;
		perkCountdownActive = true;
		btnPerk.SetDeactive ();

	}

	/// <summary>
	/// Stores the active perk as lastActivePerk and updates the label and button sprites. It
	/// restarts the cooldown only for a real perk that differs from lastSelectedPerk, so choosing
	/// DISABLEPERK or keeping the same perk costs no cooldown.
	/// </summary>
	public void SetSelectedPerks(){

		string _newPerk =  PerksManager.Instance.activatedPerk;

		PerksManager.Instance.lastActivePerk = _newPerk;

		if (btnSelectedPerk != null) {
			if (_newPerk == "DISABLEPERK") {
				btnSelectedPerk.setNormalSprite = noPerkSprite;
				btnSelectedPerk.setOverSprite = noPerkActiveSprite;
			} else {
				btnSelectedPerk.setNormalSprite = perkSprite;
				btnSelectedPerk.setOverSprite = perkActiveSprite;
			}
		}

		txtSelectedPerk.text = I2.Loc.LocalizationManager.GetTranslation ("Perks/" + _newPerk + "TITLE");

		if (_newPerk != "DISABLEPERK" && _newPerk != lastSelectedPerk) {
			perkProgress.gameObject.SetActive(true);
			perkProgress.fillAmount = 0.0f;
			perkCountdownActive = true;
			btnPerk.SetDeactive ();

			lastSelectedPerk = _newPerk;

		}

	}

	/// <summary>
	/// Creates one button per root key of the perk database, in the dictionary's enumeration order.
	/// Child Text components named txtTitle and txtDesc get localized text, and each button is
	/// recorded in perkButtons with sprites looked up by ID. It yields one frame per button, so the
	/// build is spread over several frames.
	/// </summary>
	IEnumerator BuildPerkButtons() {

		buttonsInstantiated = true;


		Dictionary<string, DBData.DBValues> _perks = DBSystemManager.Instance.ReturnRootDictionaryFromDB (PerksManager.Instance.dbSystemID);

		foreach (var key in _perks.Keys) {
			GameObject _button = Instantiate (perkButton);

			Text[] _txt = _button.GetComponentsInChildren<Text> ();
			// Passing false keeps the prefab's local layout values instead of preserving its world
			// position under the layout panel.
			_button.transform.SetParent (perksLayoutPanel, false);

			if (_txt.Length > 0) {
				for (int i = 0; i < _txt.Length; i++) {
					if (_txt [i].name == "txtTitle") {
						if (key != "DISABLEPERK") {
							_txt [i].text = I2.Loc.LocalizationManager.GetTranslation ("Perks/" + key + "TITLE");
						} else {
							_txt [i].text = I2.Loc.LocalizationManager.GetTranslation ("Perks/DISABLEPERKTITLE");
						}
					}

					if (_txt [i].name == "txtDesc") {
						if (key != "DISABLEPERK") {
							_txt [i].text = I2.Loc.LocalizationManager.GetTranslation ("Perks/" + key);
						} else {
							_txt [i].text = I2.Loc.LocalizationManager.GetTranslation ("Perks/DISABLEPERK");
						}
					}
				}
			}

			UIPerkButton _perkButton = _button.GetComponent<UIPerkButton> ();

			if (_perkButton != null) {
				if ( key != "DISABLEPERK") {
					_perkButton.ID = key;
				} else {
					_perkButton.ID = "DISABLEPERK";
				}
				_perkButton.perkScreenIngame = this;
				_perkButton.isIngame = true;
				if (btnApplyText != null) {
					_perkButton.btnApplyText = btnApplyText;
				}

			}

			UIButton _uibutton = _button.GetComponent<UIButton>();

			_perkButton.button = _uibutton;

			perkButtons.Add(new PerkButtonData(_perkButton.ID, _uibutton, _perkButton.button.GetComponent<RectTransform>()));

			_uibutton.setNormalSprite = GetNormalSpriteFromID (_perkButton.ID);
			_uibutton.setOverSprite = GetOverSpriteFromID (_perkButton.ID);

			yield return null;
		}




	}

	/// <summary>
	/// A button whose perk is locked is deactivated, except DISABLEPERK. Every other button is
	/// activated and toggled on only if it matches the perk to check. When that perk is empty,
	/// DISABLEPERK is toggled on instead.
	/// </summary>
	private void SetPerkButtonState(){
		int _unlocked = 0;
		for (int i = 0; i < perkButtons.Count; i++) {
			if (!PerksManager.Instance.IsUnlocked(perkButtons[i].ID) && perkButtons[i].ID != "DISABLEPERK") {
				perkButtons[i].button.SetDeactive();
			} else {
				_unlocked++;

				perkButtons[i].button.SetActive();
						

				string _perkToCheck = string.Empty;

				if (firstTimeOpen) {
					_perkToCheck	= ProfileManager.Instance.GetSelectedPerkFromLevelID(LevelName.Instance.levelID);
				} else {
					_perkToCheck	= PerksManager.Instance.activatedPerk;
				}


				if (perkButtons[i].ID == _perkToCheck) {
					perkButtons[i].button.SetToggle(true);

				} else {
					if (_perkToCheck == string.Empty && perkButtons[i].ID == "DISABLEPERK") {
						perkButtons[i].button.SetToggle(true);
					} else {
						perkButtons[i].button.SetToggle(false);	
					}
				}

			}

			// Visibility depends on the current campaign level's _Locked value: a value of 0 shows
			// the button and any other value hides it. The database is read again for every
			// button.
			Dictionary<string, DBData.DBValues> _perksHide = DBSystemManager.Instance.ReturnRootDictionaryFromDB (PerksManager.Instance.dbSystemID);

			foreach (var key in _perksHide.Keys){
				if (perkButtons[i].ID == key) {

					if (DBSystemManager.Instance.ReturnFloatValue ("DBCampaign", LevelName.Instance.levelID, "_Locked") == 0) {
						perkButtons [i].button.gameObject.SetActive (true);
					} else {
						perkButtons[i].button.gameObject.SetActive (false);
					}

				}
			}


		}
		firstTimeOpen = false;

		// A DISABLEPERK button always reaches the unlocked branch, so one is subtracted from the
		// count. Example: 6 counted gives "5 / 20".
		txtPerkCount.text = (_unlocked - 1).ToString() + " / 20";

	}

	/// <summary>
	/// Turns off every toggle except the one with the given ID. A null or unmatched ID clears all
	/// of them.
	/// </summary>
	public void ResetToggles(string _exceptID){

		for (int i = 0; i < perkButtons.Count; i++) {
			if (perkButtons [i].ID != _exceptID) {
				perkButtons [i].button.SetToggle (false);
			}
		}
	}

	/// <summary>
	/// Returns the first entry whose ID matches, or null if no entry matches. GetOverSpriteFromID
	/// below follows the same rule.
	/// </summary>
	public Sprite GetNormalSpriteFromID(string _ID){

		for (int i = 0; i < perkSprites.Count; i++) {
			if (perkSprites [i].ID == _ID) {
				return perkSprites [i].spriteNormal;
			}
		}

		return null;

	}

	public Sprite GetOverSpriteFromID(string _ID){
		
		for (int i = 0; i < perkSprites.Count; i++) {
			if (perkSprites [i].ID == _ID) {
				return perkSprites [i].spriteOver;
			}
		}

		return null;

	}


	void HideComplete(){

		perksWindow.gameObject.SetActive(false);

	}


}
