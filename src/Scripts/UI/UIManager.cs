/*
 * Holds the mission scene's UI state, and other code reaches it through the lazily found singleton
 * Instance. Selecting a building goes through OpenRingMenu. It picks the ring menu from the
 * building's kind flags, closes the monolith slot rings and any menu already open, then records
 * the selection that CloseRingMenu and AbortBuildingMode read later. The speed methods write
 * Time.timeScale and gamePause, light one time-control button and raise OnGamePause or
 * OnGameResume through EventManager. While enabled, it listens for the ring-menu lock and unlock
 * events and for game over.
 */
using System;
using System.Collections.Generic;
using Commands;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.ImageEffects;

// The mission scene's UI centre: the selected building and its ring menu, building icons and radii, game speed and
// pause, the in-game options, the popup windows, reinforcements and the UI references and colours others share.
public class UIManager : MonoBehaviour
{
	/// <summary>
	/// Awake sets this field, and the getter fills it with FindObjectOfType if Instance is read
	/// before Awake has run. If the scene has no UIManager, Instance gives null.
	/// </summary>
	static UIManager instance;

	public static UIManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<UIManager>();
			}
			return instance;
		}
	}

	[Header("Selection")]
	[NonSerialized] public Building selectedScript;
	/// <summary>
	/// These two are set only when a hub's menu opens and are not cleared when another kind of
	/// building is selected, so they keep the last hub.
	/// </summary>
	[NonSerialized] public Hub selectedHubScript;
	[NonSerialized] public Building selectedHubBuildingScript;
	public Building mainBld;
	public MainBld mainBldScript;

	[Header("Ring menus")]
	public RingMenuDefence ringMenuDefence;
	public RingMenuProduction ringMenuProduction;
	public RingMenuHub ringMenuHub;
	public RingMenuLander ringMenuLander;
	public RingMenuTechcenter ringMenuTechcenter;
	public RingMenuUplink ringMenuUplink;
	public RingMenuSuperweapon ringMenuSuperweapon;
	public RingMenuWall ringMenuWall;
	/// <summary>
	/// Null while no ring menu is open; OpenRingMenu sets it and CloseRingMenu clears it.
	/// </summary>
	[NonSerialized] public RingMenu currentOpenRingMenu;
	public List<MonolithSlotPointerEvents> monolithSlotPEs = new List<MonolithSlotPointerEvents>();
	public bool buildingsMenuOpen;
	public bool ringMenuGlobalLock;
	/// <summary>
	/// Set from LockRingMenuButtonsEvent, with ringMenuLockOverrideID holding that event's
	/// exception; UnlockRingMenuButtonsEvent resets both to false and empty.
	/// </summary>
	public bool ringMenuLockOverride;
	public string ringMenuLockOverrideID = string.Empty;

	[Header("Building icons and radius")]
	public GameObject buildingInfoIcons;
	public UIFollowProjector uiFollowProjector;
	public Projector minRadiusProjector;
	public Projector maxRadiusProjector;
	public Projector infoMinRadiusProjector;
	public Projector infoMaxRadiusProjector;
	public Projector newRadiusProjector;
	public Material matGhost;

	[Header("Game speed")]
	public UITimeControl timeControl;
	/// <summary>
	/// Only PauseGame sets this to true, and SetSpeed clears it.
	/// </summary>
	public bool gamePause;
	/// <summary>
	/// SetSpeed also treats a Time.timeScale equal to this value as paused, so a pause set without
	/// PauseGame still raises OnGameResume on leaving it.
	/// </summary>
	public float timescalePause = 0f;
	public float timescaleSlow = 0.5f;
	public float timescaleFast = 2f;
	public float timescaleFast2 = 3f;

	[Header("Windows")]
	public GameObject optionsWindow;
	public UIIngameOptions ingameOptions;
	public bool isOptionsWindowOpen;
	public UIBaseUnderAttackWindow underAttackWindow;
	public UIResearchWindow researchWindow;
	public UIResearchWindow productionWindow;
	public UIAchievementWindow achievementWindow;

	[Header("Shared UI")]
	public Canvas mainCanvas;
	public GameObject overlayCanvas;
	public PhysicsRaycaster mainCameraRaycaster;
	public Blur cameraBlur;
	public GameObject healthbar;
	public GameObject unitHealthbarGroup;
	public GameObject screenshotMode;
	public bool reinforcementActive;
	public bool dialogActive;
	public bool isHelpbookOpen;
	public bool FPSMode;
	public bool endScreenVisible;
	public UIEndscreen2 endscreen;

	[Header("Colours")]
	public Color globalActiveColor = new Color(0.627451f, 1f, 0.92156863f, 1f);
	public Color globalDeactiveColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.3137255f);
	public Color globalWarningColor = new Color(0.6666667f, 0.23529412f, 0.19607843f, 1f);
	public Color nightLightColor = new Color(1f, 0.9f, 0.75f, 1f);

	public GameObject mainCanvasGo { get { return this.mainCanvas.gameObject; } }

	void Awake()
	{
		// Overwrites whatever the getter may have found earlier, so this component becomes the
		// instance.
		instance = this;
	}

	void OnEnable()
	{
		// EventManager.instance must already exist when this object is enabled; OnDisable removes
		// the same three handlers.
		EventManager.instance.AddListener<LockRingMenuButtonsEvent>(this.LockRingMenuButtons);
		EventManager.instance.AddListener<UnlockRingMenuButtonsEvent>(this.UnlockRingMenuButtons);
		EventManager.instance.AddListener<GameOverEvent>(this.GameOver);
	}

	void OnDisable()
	{
		EventManager.instance.RemoveListener<LockRingMenuButtonsEvent>(this.LockRingMenuButtons);
		EventManager.instance.RemoveListener<UnlockRingMenuButtonsEvent>(this.UnlockRingMenuButtons);
		EventManager.instance.RemoveListener<GameOverEvent>(this.GameOver);
	}

	// ---- ring menus ----

	RingMenu RingMenuFor(Building _building)
	{
		// The flags are tested in this order, so a building with several flags gets the first
		// match, and one with none gets the production menu.
		if (_building.isLander) return this.ringMenuLander;
		if (_building.isHub) return this.ringMenuHub;
		if (_building.isWall) return this.ringMenuWall;
		if (_building.isTechcenter) return this.ringMenuTechcenter;
		if (_building.isUplink) return this.ringMenuUplink;
		if (_building.isArmory) return this.ringMenuSuperweapon;
		if (_building.isDefence) return this.ringMenuDefence;
		return this.ringMenuProduction;
	}

	// Selects the building and opens the ring menu of its kind at the target; one open before closes first.
	public void OpenRingMenu(Building _building, Transform _target)
	{
		RingMenu _ringMenu = this.RingMenuFor(_building);
		// Asking again for the menu that is already open for the same building does nothing,
		// instead of closing and reopening it.
		if (_ringMenu == this.currentOpenRingMenu && _building == this.selectedScript && _ringMenu.isOpen)
			return;
		for (int i = 0; i < this.monolithSlotPEs.Count; i++)
			this.monolithSlotPEs[i].CloseRing();
		if (this.currentOpenRingMenu != null)
			this.currentOpenRingMenu.CloseRing(this.currentOpenRingMenu != _ringMenu);

		this.selectedScript = _building;
		if (_building.isHub)
		{
			this.selectedHubScript = _building.GetComponent<Hub>();
			this.selectedHubBuildingScript = _building;
		}
		// The info icon is hidden while the menu is open; UnhideInfoIcon shows it again.
		if (_building.uiInfoIconScript != null)
			_building.uiInfoIconScript.HideIcon();
		_building.ringMenuOpen = true;
		this.buildingsMenuOpen = true;
		this.currentOpenRingMenu = _ringMenu;
		// The menu object is activated before OpenRing is called on it.
		_ringMenu.gameObject.SetActive(true);
		_ringMenu.OpenRing(null, _building, _building.buildingHit, _target);
	}

	public void CloseRingMenu()
	{
		for (int i = 0; i < this.monolithSlotPEs.Count; i++)
			this.monolithSlotPEs[i].CloseRing();
		if (this.currentOpenRingMenu != null)
		{
			this.currentOpenRingMenu.CloseRing(true);
			this.currentOpenRingMenu = null;
			// Resets the outline width on the selected building's current-level material, and is
			// skipped when that level has no mesh renderer.
			if (this.selectedScript != null && this.selectedScript.levels[this.selectedScript.currentLevel].meshRenderer != null)
				this.selectedScript.levels[this.selectedScript.currentLevel].meshRenderer.material.SetFloat("_ASEOutlineWidth", 0f);
		}
		// Cleared even when no menu was open.
		this.buildingsMenuOpen = false;
	}

	void LockRingMenuButtons(LockRingMenuButtonsEvent _event)
	{
		this.ringMenuLockOverride = _event.locked;
		this.ringMenuLockOverrideID = _event.exception;
	}

	void UnlockRingMenuButtons(UnlockRingMenuButtonsEvent _event)
	{
		this.ringMenuLockOverride = false;
		this.ringMenuLockOverrideID = string.Empty;
	}

	// ---- building icons, info and radius ----

	public void SetInfoIcon(Building _building, UIBuildingInfoIcons.CurrentStatus _status, float _time = 0f)
	{
		// The icon object is created lazily. The first status other than none instantiates the
		// buildingInfoIcons prefab and caches it on the building; a none status on a building
		// without an icon returns early.
		if (_building.uiInfoIconScript == null)
		{
			if (_status == UIBuildingInfoIcons.CurrentStatus.none)
				return;
			_building.uiInfoIcons = Instantiate(this.buildingInfoIcons);
			_building.uiInfoIconScript = _building.uiInfoIcons.GetComponent<UIBuildingInfoIcons>();
		}
		// The icon follows prop.centerObject when one is set, otherwise the building itself.
		GameObject _target = _building.prop.centerObject != null ? _building.prop.centerObject : _building.gameObject;
		_building.uiInfoIconScript.SetIcon(_building, _target, _status, _time);
	}

	public void UnhideInfoIcon(Building _building)
	{
		if (_building.uiInfoIconScript != null)
			_building.uiInfoIconScript.UnhideIcon();
	}

	// Shows the range of a building (a hub: the radius it powers) around it when _radius is set.
	public void ShowBuildingInfo(bool _radius, Building _building, Transform _target)
	{
		// Both info projectors are hidden first, so a call with _radius false only hides them.
		this.HideBuildingInfo();
		if (!_radius)
			return;
		// For a hub the min size is 0, so PlaceRadius deactivates the min projector and only the
		// hub radius shows.
		this.PlaceRadius(this.infoMaxRadiusProjector, _building, _target, _building.GetFloat(_building.isHub ? "_HubRadius" : "_MaxRange"));
		this.PlaceRadius(this.infoMinRadiusProjector, _building, _target, _building.isHub ? 0f : _building.GetFloat("_MinRange"));
	}

	public void HideBuildingInfo()
	{
		this.infoMaxRadiusProjector.gameObject.SetActive(false);
		this.infoMinRadiusProjector.gameObject.SetActive(false);
	}

	// Shows the range the building's next level would have.
	public void ShowNewRadius(Building _building)
	{
		// Only when a next level exists. For example, with dataID.Length 3 and currentLevel 2, 3 <
		// 3 fails and nothing is shown.
		if (_building.currentLevel + 1 < _building.dataID.Length)
			this.PlaceRadius(this.newRadiusProjector, _building, _building.transform, DBSystemManager.Instance.ReturnFloatValue(_building.dbSystemID, _building.dataID[_building.currentLevel + 1], "_MaxRange"));
	}

	public void HideNewRadius()
	{
		this.newRadiusProjector.gameObject.SetActive(false);
	}

	// Clears the radius the build cursor showed (a hub's radius in build mode).
	public void HideHubRadius()
	{
		// Zeroing the size leaves the projector objects active, unlike HideBuildingInfo, which
		// deactivates them.
		this.maxRadiusProjector.orthographicSize = 0f;
		this.minRadiusProjector.orthographicSize = 0f;
	}

	public void SetFollowRadiusColor(Color _color)
	{
		this.maxRadiusProjector.material.color = _color;
		this.minRadiusProjector.material.color = _color;
	}

	void PlaceRadius(Projector _projector, Building _building, Transform _target, float _size)
	{
		// Centres the projector by adding half of the building's original "_Size" on x and z, at
		// height 10. For example, size 4 at target (10, y, 20) gives (12, 10, 22).
		float _half = _building.GetOriginalFloat("_Size") / 2f;
		_projector.transform.position = new Vector3(_target.position.x + _half, 10f, _target.position.z + _half);
		_projector.orthographicSize = _size;
		// A size of 0 or less hides the projector instead of showing an empty circle.
		_projector.gameObject.SetActive(_size > 0f);
	}

	public void AbortBuildingMode()
	{
		// Outside build mode this does nothing; inside it, the abort command gets the selected
		// building.
		if (BuildManager.Instance.buildMode)
			CommandManager.Instance.Execute(CommandManager.Instance.cmdAbortSelectBuilding, new Command.CommandParams(this.selectedScript));
	}

	// ---- game speed ----

	public void PauseGame()
	{
		// OnGamePause is raised on every call, even when the game is already paused.
		Time.timeScale = this.timescalePause;
		this.gamePause = true;
		// With no timeControl assigned the button is null, and ToggleTimeButton returns without
		// touching any buttons.
		this.ToggleTimeButton(this.timeControl == null ? null : this.timeControl.btnPause);
		EventManager.instance.Raise(new OnGamePause());
	}

	public void ResumeGame()
	{
		this.SetSpeed(1f, this.timeControl == null ? null : this.timeControl.btnPlay);
	}

	public void SlowGame()
	{
		this.SetSpeed(this.timescaleSlow, this.timeControl == null ? null : this.timeControl.btnSlowmo);
	}

	public void FastForwardGame()
	{
		this.SetSpeed(this.timescaleFast, this.timeControl == null ? null : this.timeControl.btnForward);
	}

	public void FastForwardGame2()
	{
		this.SetSpeed(this.timescaleFast2, this.timeControl == null ? null : this.timeControl.btnForward2);
	}

	// A running speed; leaving a pause (also one set by a window through timescalePause) raises OnGameResume.
	void SetSpeed(float _timeScale, UIButton _button)
	{
		// Read before Time.timeScale changes. Leaving the options pause (timeScale 0) raises
		// OnGameResume, while going from 1 to 2 raises nothing.
		bool _wasPaused = this.gamePause || Time.timeScale == this.timescalePause;
		Time.timeScale = _timeScale;
		this.gamePause = false;
		this.ToggleTimeButton(_button);
		if (_wasPaused)
			EventManager.instance.Raise(new OnGameResume());
	}

	void ToggleTimeButton(UIButton _button)
	{
		if (this.timeControl == null)
			return;
		// Only the passed button ends up toggled on; passing null turns all five off.
		foreach (UIButton b in new[] { this.timeControl.btnPlay, this.timeControl.btnSlowmo, this.timeControl.btnPause, this.timeControl.btnForward, this.timeControl.btnForward2 })
			b.SetToggle(b == _button);
	}

	// ---- in-game options ----

	// Escape: opens the options window over the paused game, or closes it again.
	public void OptionsMenu()
	{
		if (this.isOptionsWindowOpen)
		{
			// A second call closes the window, so one key press opens and closes it.
			this.HideMenuGeneral();
			return;
		}
		this.isOptionsWindowOpen = true;
		this.optionsWindow.SetActive(true);
		// Closing goes through HideMenuGeneral, which resumes at speed 1, so a slow or fast speed
		// chosen before opening is not restored.
		this.PauseGame();
		this.SetOptionsValue();
	}

	public void HideMenuGeneral()
	{
		this.isOptionsWindowOpen = false;
		this.optionsWindow.SetActive(false);
		this.ResumeGame();
	}

	// Shows the current music and effect volumes in the options window (in percent, as the main menu does).
	public void SetOptionsValue()
	{
		// Converts the stored dB volume to percent against minVolumeDB. With minVolumeDB -80 and a
		// volume of -20, this gives 100 - 25 = 75, shown as "75%" because the escaped % in the
		// format is a literal and does not multiply by 100.
		string _music = (100f - OptionsManager.Instance.options.musicVolume * 100f / AudioManager.Instance.minVolumeDB).ToString("0.\\%");
		string _sfx = (100f - OptionsManager.Instance.options.soundFXVolume * 100f / AudioManager.Instance.minVolumeDB).ToString("0.\\%");
		this.ingameOptions.txtMusicValue.text = _music;
		this.ingameOptions.txtMusicValueGlow.text = _music;
		this.ingameOptions.txtSFXValue.text = _sfx;
		this.ingameOptions.txtSFXValueGlow.text = _sfx;
	}

	// ---- windows and reinforcements ----

	public void ShowUnderAttackWindow()
	{
		this.underAttackWindow.ShowBaseUnderAttackWindow();
	}

	public void ShowResearchCompleteWindow(Action _callback)
	{
		// The research and uplink windows use the same call; the second argument is false here and
		// true for the uplink, which also passes no callback.
		this.researchWindow.ShowResearchCompleteWindow(_callback, false);
	}

	public void ShowProductionReadyWindow(Action _callback)
	{
		// The production window is another UIResearchWindow, shown through the same method.
		this.productionWindow.ShowResearchCompleteWindow(_callback, false);
	}

	public void ShowUplinkResearchWindow()
	{
		this.researchWindow.ShowResearchCompleteWindow(null, true);
	}

	public void ShowAchievementWindow(string _id, Texture2D _icon)
	{
		this.achievementWindow.ShowAchievementUnlockedWindow(_id, _icon);
	}

	public void CallForReinforcement(int _level)
	{
		// The coroutine is started on the main building's script, so it runs only while that
		// object is active.
		this.mainBldScript.StartCoroutine(this.mainBldScript.CallForReinforcementIE(_level));
	}

	// a win raises game over again when the last body despawns: the screen already shown stays
	void GameOver(GameOverEvent _event)
	{
		if (this.endScreenVisible)
			return;
		this.endScreenVisible = true;
		// victory is the inverse of the event's defeat flag, and it is set before Reset rebuilds
		// the end screen.
		this.endscreen.victory = !_event.defeat;
		this.endscreen.Reset();
	}
}
