/*
 * Shows a floating status badge over one building and keeps it pinned to that building's screen
 * position. SetIcon first clears everything through Disable, then turns on the one group matching
 * the status and starts either a pulsing glow or a linear progress-bar tween. It tags those tweens
 * with ids built from the building's instanceIDINT so Disable can kill them later. Progress tweens
 * call Disable(status, true) when they finish, which hides the groups and may at once show a
 * status that is still ongoing. LateUpdate destroys the badge once its target is gone and
 * otherwise re-anchors it to the target each frame while isEnabled is true.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class UIBuildingInfoIcons : MonoBehaviour
{
	public RectTransform rectTransform;

	public RectTransform panelCentered;

	public CanvasGroup icons;

	public GameObject upgradeGrp;

	public GameObject repairGrp;

	public GameObject energyGrp;

	public GameObject crewGrp;

	public GameObject crewGrpResearch;

	public GameObject crewWayGrp;

	public GameObject techResearchGrp;

	public GameObject reinforcementGrp;

	public GameObject buildGrp;

	public Image iconUpgrade;

	public Image iconResearch;

	public Image iconReinforcement;

	public Image[] iconsSuperweaponResearch;

	public Image[] iconsSuperweaponResearchBar;

	public Image energyGlow;

	public Image crewGlow;

	public Image crewWayGlow;

	public Image crewResearchGlow;

	public Sprite[] upgradeSprites;

	public Sprite[] reinforcementSprites;

	public Image upgradeBar;

	public Image repairBar;

	public Image researchBar;

	public Image reinforcementBar;

	public Image buildBar;

	public Image crewResearchBar;

	public CurrentStatus currentStatus;

	/// <summary>
	/// Set by SetIcon; Disable reads it for tween ids and crew checks, so SetIcon must have run
	/// before Disable is called from outside.
	/// </summary>
	private Building building;

	public GameObject target;

	private GameObject emptyTarget;

	/// <summary>
	/// Gates per-frame tracking in LateUpdate; SetIcon turns it on and Disable turns it off, while
	/// the destroyed-target check runs either way.
	/// </summary>
	public bool isEnabled = false;

	/// <summary>
	/// Raised by statuses that show a progress bar or superweapon slot, and cleared by Disable.
	/// </summary>
	private bool isActive;

	private Color colorA0 = new Color(1f, 1f, 1f, 0f);

	private Color colorA255 = new Color(1f, 1f, 1f, 1f);

	private void LateUpdate()
	{
		// Checked before isEnabled, so a badge whose target was destroyed is removed even while it
		// is idle.
		if (target == null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			if (!isEnabled)
			{
				return;
			}
			// With no status, the badge keeps tracking only while some superweapon slot is still
			// showing; Disable(none) leaves unfinished slots visible, and this is where tracking
			// stops once none remain.
			if (currentStatus == CurrentStatus.none)
			{
				bool flag = true;
				for (int i = 0; i < iconsSuperweaponResearch.Length; i++)
				{
					if (iconsSuperweaponResearch[i].transform.parent.gameObject.activeSelf)
					{
						flag = false;
					}
				}
				if (flag)
				{
					isEnabled = false;
					return;
				}
			}
			// Viewport coordinates run from 0 to 1 across the screen, like normalized anchors, so
			// giving anchorMin and anchorMax the same point pins the panel to the target; the
			// Vector2 conversion drops the depth.
			Vector2 vector = Camera.main.WorldToViewportPoint(target.transform.position);
			panelCentered.anchorMax = vector;
			panelCentered.anchorMin = vector;
		}
	}

	/// <summary>
	/// _time sets the starting fill for research, uplink and noCrewResearch, sets the tween length
	/// for upgrade, repair, build, install and reinforcement, and is ignored by the other statuses.
	/// </summary>
	public void SetIcon(Building _building, GameObject _target, CurrentStatus _status, float _time)
	{
		building = _building;
		icons.alpha = 1f;
		// Called without the follow-up flag, so it hides every group and kills this building's
		// tweens without calling back into SetIcon.
		Disable(_status);
		if (isActive)
		{
			DOTween.Kill("infoIcon" + building.instanceIDINT);
		}
		currentStatus = _status;
		switch (_status)
		{
		case CurrentStatus.noEnergy:
			energyGrp.SetActive(true);
			energyGlow.color = new Color(1f, 1f, 1f, 1f);
			// Alpha runs from 1 to 0 in 0.5 s and back, forever; only Disable stops it, through
			// the id.
			energyGlow.DOFade(0f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetId("energyGlowIconTween" + _building.instanceIDINT);
			break;
		case CurrentStatus.noCrew:
			crewGrp.SetActive(true);
			crewGlow.color = new Color(1f, 1f, 1f, 1f);
			crewGlow.DOFade(0f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetId("crewGlowIconTween" + _building.instanceIDINT);
			break;
		case CurrentStatus.noCrewResearch:
			crewGrpResearch.SetActive(true);
			crewResearchGlow.color = new Color(1f, 1f, 1f, 1f);
			crewResearchGlow.DOFade(0f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetId("crewResearchGlowIconTween" + _building.instanceIDINT);
			// The bar is set once with no tween: an original time of 60 with 15 remaining gives
			// (60 - 15) / 60 = 0.75.
			crewResearchBar.fillAmount = (TechManager2.Instance.originalResearchTime - _time) / TechManager2.Instance.originalResearchTime;
			isActive = true;
			break;
		case CurrentStatus.crewWay:
			crewWayGrp.SetActive(true);
			crewWayGlow.color = new Color(1f, 1f, 1f, 1f);
			crewWayGlow.DOFade(0f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetId("crewWayGlowIconTween" + _building.instanceIDINT);
			break;
		case CurrentStatus.upgrade:
			upgradeBar.fillAmount = 0f;
			upgradeGrp.SetActive(true);
			// The sprite comes from the building's current level, so upgradeSprites needs an entry
			// for each level that can be upgraded from.
			iconUpgrade.sprite = upgradeSprites[building.currentLevel];
			isActive = true;
			upgradeBar.DOFillAmount(1f, _time).OnComplete(delegate
			{
				Disable(CurrentStatus.upgrade, true);
			}).SetEase(Ease.Linear);
			break;
		case CurrentStatus.repair:
			repairBar.fillAmount = 0f;
			repairGrp.gameObject.SetActive(true);
			isActive = true;
			repairBar.DOFillAmount(1f, _time).OnComplete(delegate
			{
				Disable(CurrentStatus.repair, true);
			}).SetEase(Ease.Linear);
			break;
		case CurrentStatus.research:
			// Starts at the part already done: 60 s in all with 45 s left gives 0.25, and the
			// tween below fills the rest over the manager's researchTime.
			researchBar.fillAmount = (TechManager2.Instance.originalResearchTime - _time) / TechManager2.Instance.originalResearchTime;
			iconResearch.sprite = UIManagerTechtree.Instance.GetCurrentIcon(TechManager2.Instance.currentResearchID);
			techResearchGrp.SetActive(true);
			isActive = true;
			researchBar.DOFillAmount(1f, TechManager2.Instance.researchTime).SetId("infoIcon" + _building.instanceIDINT).OnComplete(delegate
			{
				Disable(CurrentStatus.research, true);
			}).SetEase(Ease.Linear);
			break;
		case CurrentStatus.researchSuperweapon:
			// Queue entry i drives slot i in both superweapon arrays, so each array must be at
			// least as long as the queue; finished entries are skipped.
			for (int i = 0; i < SuperweaponManager.Instance.researchQueue.Count; i++)
			{
				if (!SuperweaponManager.Instance.researchQueue[i].isDone)
				{
					iconsSuperweaponResearch[i].transform.parent.gameObject.SetActive(true);
					isActive = true;
					iconsSuperweaponResearchBar[i].fillAmount = (SuperweaponManager.Instance.researchQueue[i].originalResearchTime - SuperweaponManager.Instance.researchQueue[i].researchTime) / SuperweaponManager.Instance.researchQueue[i].originalResearchTime;
					iconsSuperweaponResearch[i].sprite = UIManagerSuperweapons.Instance.GetCurrentIcon(SuperweaponManager.Instance.researchQueue[i].researchID);
					// The index is appended to the building id, so building 42, slot 0 gives
					// infoIcon420. There is no completion callback, so a slot stays up until
					// Disable hides it.
					iconsSuperweaponResearchBar[i].DOFillAmount(1f, SuperweaponManager.Instance.researchQueue[i].researchTime).SetId("infoIcon" + _building.instanceIDINT + i).SetEase(Ease.Linear);
				}
			}
			break;
		case CurrentStatus.uplinkResearch:
			researchBar.fillAmount = (UplinkManager.Instance.originalResearchTime - _time) / UplinkManager.Instance.originalResearchTime;
			iconResearch.sprite = UplinkManager.Instance.uplinkIcon;
			techResearchGrp.SetActive(true);
			isActive = true;
			researchBar.DOFillAmount(1f, UplinkManager.Instance.researchTime).SetId("infoIcon" + _building.instanceIDINT).OnComplete(delegate
			{
				Disable(CurrentStatus.uplinkResearch, true);
			}).SetEase(Ease.Linear);
			break;
		case CurrentStatus.reinforcement:
			// The starting fill is the part of the countdown already elapsed, read from the main
			// building script rather than from _time.
			reinforcementBar.fillAmount = (UIManager.Instance.mainBldScript.reinforcementOriginalCountdown - UIManager.Instance.mainBldScript.incomingTime) / UIManager.Instance.mainBldScript.reinforcementOriginalCountdown;
			// The index is income minus one, so an income of 3 picks the third sprite.
			iconReinforcement.sprite = reinforcementSprites[UIManager.Instance.mainBldScript.reinforcementIncome - 1];
			reinforcementGrp.SetActive(true);
			isActive = true;
			reinforcementBar.DOFillAmount(1f, _time).SetId("infoIcon" + _building.instanceIDINT).OnComplete(delegate
			{
				Disable(CurrentStatus.reinforcement, true);
			}).SetEase(Ease.Linear);
			break;
		case CurrentStatus.build:
			buildBar.fillAmount = 0f;
			buildGrp.SetActive(true);
			isActive = true;
			// Runs on scaled time, so the bar freezes while Time.timeScale is 0.
			buildBar.DOFillAmount(1f, _time).OnComplete(delegate
			{
				Disable(CurrentStatus.build, true);
			}).SetId("infoIcon" + _building.instanceIDINT).SetUpdate(isIndependentUpdate: false)
				.SetEase(Ease.Linear);
			break;
		case CurrentStatus.install:
			buildBar.fillAmount = 0f;
			buildGrp.SetActive(true);
			isActive = true;
			buildBar.DOFillAmount(1f, _time).OnComplete(delegate
			{
				Disable(CurrentStatus.install, true);
			}).SetId("infoIcon" + _building.instanceIDINT).SetUpdate(isIndependentUpdate: false)
				.SetEase(Ease.Linear);
			break;
		case CurrentStatus.none:
			currentStatus = CurrentStatus.none;
			break;
		}
		// Moves the badge under the scene's buildingIcons container when one exists, keeping its
		// local layout values rather than its world position.
		GameObject gameObject = GameObject.Find("buildingIcons");
		if (gameObject != null)
		{
			base.transform.SetParent(gameObject.transform, worldPositionStays: false);
		}
		// A null target leaves the anchors at the viewport origin, and the next LateUpdate
		// destroys the badge.
		Vector2 vector = Vector2.zero;
		if (_target != null)
		{
			vector = Camera.main.WorldToViewportPoint(_target.transform.position);
		}
		panelCentered.anchorMax = vector;
		panelCentered.anchorMin = vector;
		rectTransform.anchoredPosition3D = new Vector3(0f, 0f, 0f);
		building = _building;
		target = _target;
		isEnabled = true;
	}

	/// <summary>
	/// Changes only visibility: tweens, status and tracking go on, and the next SetIcon restores
	/// full alpha.
	/// </summary>
	public void HideIcon()
	{
		icons.alpha = 0f;
	}

	public void UnhideIcon()
	{
		icons.alpha = 1f;
	}

	/// <summary>
	/// Clears every group and tween for this building. With _noCrewCheck true, as tween completion
	/// callbacks pass it, it then shows again any condition that is still ongoing.
	/// </summary>
	public void Disable(CurrentStatus _status, bool _noCrewCheck = false)
	{
		isActive = false;
		DOTween.Kill("infoIcon" + building.instanceIDINT);
		DOTween.Kill("crewGlowIconTween" + building.instanceIDINT);
		DOTween.Kill("energyGlowIconTween" + building.instanceIDINT);
		DOTween.Kill("crewWayGlowIconTween" + building.instanceIDINT);
		DOTween.Kill("crewResearchGlowIconTween" + building.instanceIDINT);
		energyGrp.gameObject.SetActive(false);
		crewGrp.gameObject.SetActive(false);
		crewWayGrp.gameObject.SetActive(false);
		repairGrp.gameObject.SetActive(false);
		upgradeGrp.gameObject.SetActive(false);
		techResearchGrp.gameObject.SetActive(false);
		reinforcementGrp.gameObject.SetActive(false);
		buildGrp.gameObject.SetActive(false);
		crewGrpResearch.gameObject.SetActive(false);
		// With status none, only finished superweapon slots are hidden and unfinished ones keep
		// running; any other status hides and stops every slot.
		for (int i = 0; i < SuperweaponManager.Instance.researchQueue.Count; i++)
		{
			if (!(_status == CurrentStatus.none) || !SuperweaponManager.Instance.researchQueue[i].isDone)
			{
				if (_status == CurrentStatus.none)
				{
					continue;
				}
				DOTween.Kill("infoIcon" + building.instanceIDINT + i);
				iconsSuperweaponResearch[i].transform.parent.gameObject.SetActive(false);
			}
			else
			{
				DOTween.Kill("infoIcon" + building.instanceIDINT + i);
				iconsSuperweaponResearch[i].transform.parent.gameObject.SetActive(false);
			}
		}
		currentStatus = CurrentStatus.none;
		isEnabled = false;
		// These checks run in order and each SetIcon replaces the previous badge, so when several
		// apply the last one wins: a tech center with no crew that is still researching ends on
		// the research icon.
		if (_status != CurrentStatus.noCrew && building.currentCrewCount == 0f && building.GetFloat("_CrewRequired") > 0f && _noCrewCheck)
		{
			SetIcon(building, target, CurrentStatus.noCrew, 0f);
		}
		if (_status != CurrentStatus.reinforcement && building.isLander && UIManager.Instance.reinforcementActive && _noCrewCheck)
		{
			SetIcon(building, target, CurrentStatus.reinforcement, UIManager.Instance.mainBldScript.incomingTime);
		}
		if (_status != CurrentStatus.research && building.isTechcenter && TechManager2.Instance.isResearching && _noCrewCheck)
		{
			SetIcon(building, target, CurrentStatus.research, TechManager2.Instance.researchTime);
		}
		if (_status != CurrentStatus.uplinkResearch && building.isUplink && UplinkManager.Instance.isResearching && _noCrewCheck)
		{
			SetIcon(building, target, CurrentStatus.uplinkResearch, UplinkManager.Instance.researchTime);
		}
	}

	private void OnDestroy()
	{
		UnityEngine.Object.Destroy(emptyTarget);
	}

	/// <summary>
	/// Each value but none selects one group in SetIcon; build and install share the build group.
	/// </summary>
	public enum CurrentStatus
	{
		none,
		noEnergy,
		noCrew,
		noCrewResearch,
		crewWay,
		repair,
		upgrade,
		research,
		researchSuperweapon,
		reinforcement,
		build,
		install,
		uplinkResearch
	}
}
