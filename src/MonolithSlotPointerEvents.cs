/*
 * Drives a monolith slot: a ring menu lets the player install a left, right or both monoliths, a
 * crew member walks to the slot, and after a timed build the monoliths appear and may link by
 * lightning to a neighbouring slot whose laser lines damage enemies. OpenRing builds or reopens
 * the ring menu and hands this slot to its MonolithSlotInstall buttons; InstallLeft, InstallRight
 * and InstallBoth each start InstallTimer before SendCrew. InstallTimer waits for CrewArrived to
 * match the sent crew's InstallMonolithEvent, then shows a progress bar for installCountdown
 * seconds, updates installedMonolith, checks for links, starts WeaponLoop and sends the crew back
 * to the lander. Monolith counts on missionManager are changed here and given back on failure or
 * timeout, and DeactivateMonolithSlotEvent resets the slot and those counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class MonolithSlotPointerEvents : MonoBehaviour, IPointerExitHandler {

	public Mission20Debug missionManager;
	public MeshRenderer monolithSlotRenderer;
	public GameObject ringMenuMonolithPrefab;
	public Transform monolithSlotTransform;
	public GameObject crewTarget;
	public GameObject lightningPrefab;
	public LayerMask monolithLayerMask;
	public LayerMask enemyLayerMask;

	public GameObject leftGlow;
	public GameObject leftMonolith;
	public GameObject rightGlow;
	public GameObject rightMonolith;

	public GameObject leftLaserPosition;
	public GameObject rightLaserPosition;

	public GameObject uiTimer;

	/// <summary>
	/// Set here or by a neighbouring slot's LeftCheck or RightCheck when a lightning link exists on
	/// that side; WeaponLoop only casts on sides where the flag is true.
	/// </summary>
	public bool leftLightning;
	public bool rightLightning;
	public bool isEnabled;
	private float nextScan;

	/// <summary>
	/// True from the first step of InstallTimer until it finishes or times out; OpenRing does
	/// nothing while it is set.
	/// </summary>
	public bool isInstalling;
	/// <summary>
	/// Seconds the build takes; OpenRing overwrites it from the DBGlobal table each time the menu
	/// opens.
	/// </summary>
	public float installCountdown = 10;

	private float scanInterval = 0.05f;
	/// <summary>
	/// Makes OpenRing create the ring menu only once; later opens reuse it.
	/// </summary>
	private bool firstTime = true;
	/// <summary>
	/// Set only when the open tween finishes, so CloseRing ignores calls made during the 0.2 s
	/// opening.
	/// </summary>
	private bool isOpen;
	/// <summary>
	/// Set by CrewArrived, then polled and cleared by InstallTimer.
	/// </summary>
	private bool crewArrived;
	private List<MonolithSlotInstall> ringMenuButtons = new List<MonolithSlotInstall>();
	/// <summary>
	/// Index into CrewDistributionSystem.selection chosen when the ring opened; SendCrew reads it.
	/// </summary>
	private int crewSelectionIndex;
	private GameObject ringMenu;
	private UIFollowWorldObject ringMenuFollow;
	private RectTransform ringMenuRect;
	/// <summary>
	/// Holds the most recently spawned lightning effect; DeactivateMonolithSlot destroys this one.
	/// </summary>
	private GameObject lightning;
	/// <summary>
	/// Crew member sent to install; its instance ID is matched against InstallMonolithEvent ids.
	/// </summary>
	private GameObject crew;
	private PlaySoundResult soundMonolithFenceLoop;
	private Coroutine timerRoutine;
	/// <summary>
	/// Which monoliths stand in this slot; neighbouring slots read it in their raycast checks.
	/// </summary>
	public InstalledMonolith installedMonolith;

    /// <summary>
    /// Listeners are added and removed with the enable state, so a disabled slot reacts neither to
    /// deactivation nor to crew arrival.
    /// </summary>
    public void OnEnable() {
		EventManager.instance.AddListener<DeactivateMonolithSlotEvent>(DeactivateMonolithSlot);
		EventManager.instance.AddListener<InstallMonolithEvent>(CrewArrived);
	}

	public void OnDisable() {
		EventManager.instance.RemoveListener<DeactivateMonolithSlotEvent>(DeactivateMonolithSlot);
		EventManager.instance.RemoveListener<InstallMonolithEvent>(CrewArrived);
	}

	/// <summary>
	/// Ignored while an install is running. The first call instantiates the ring menu under the
	/// main canvas with worldPositionStays false, puts it first among siblings so later canvas
	/// children draw over it, registers this slot with UIManager and gives every
	/// MonolithSlotInstall button a reference to this slot; later calls just reactivate it and
	/// retarget it at the slot.
	/// </summary>
	public void OpenRing(int _crewSelectionIndex) {
		if(isInstalling) { return; }
		crewSelectionIndex = _crewSelectionIndex;
		UIManager.Instance.CloseRingMenu();
		if(firstTime) {
			firstTime = false;
			ringMenu = Instantiate(ringMenuMonolithPrefab, Vector3.zero, Quaternion.identity);
			ringMenuFollow = ringMenu.GetComponent<UIFollowWorldObject>();
			ringMenuRect = ringMenu.GetComponent<RectTransform>();
			ringMenuFollow.targetGO = monolithSlotTransform;
			ringMenu.transform.SetParent(UIManager.Instance.mainCanvas.transform, false);
			ringMenu.transform.SetAsFirstSibling();
			UIManager.Instance.monolithSlotPEs.Add(this);
			var buttons = ringMenu.transform.GetComponentsInChildren<MonolithSlotInstall>();
			for(int i = 0; i < buttons.Length; i++) {
				buttons[i].monolithSlot = this;
				ringMenuButtons.Add(buttons[i]);
			}
		}
		else {
			ringMenu.SetActive(true);
			ringMenuFollow.targetGO = monolithSlotTransform;
		}
		// The install time is reread on every open, so a changed table value applies to the next
		// install.
		installCountdown = DBSystemManager.Instance.ReturnFloatValue("DBGlobal", "MONOLITH", "_InstallTime");
		RingAnimate();
	}

	/// <summary>
	/// Draws a pale cyan outline of width 0.05; OnPointerExit clears it by setting the width back
	/// to 0.
	/// </summary>
	public void ShowHighlight() {
		monolithSlotRenderer.material.SetFloat("_ASEOutlineWidth", 0.05f);
		monolithSlotRenderer.material.SetColor("_ASEOutlineColor", new Color(0.627451f, 1f,0.92156863f));
	}

	public void OnPointerExit (PointerEventData _data) {
		monolithSlotRenderer.material.SetFloat("_ASEOutlineWidth", 0f);
	}

	/// <summary>
	/// Grows the menu to 240x240 over 0.2 s with an overshooting ease; SetUpdate(true) makes the
	/// tween ignore Time.timeScale. The buttons are refreshed with the mission's remaining monolith
	/// count at once, without waiting for the tween.
	/// </summary>
	public void RingAnimate() {
		MasterAudio.PlaySoundAndForget("ringmenuOpen");
        Sequence mySequence = DOTween.Sequence();
		mySequence.Append(ringMenuRect.DOSizeDelta(new Vector2(240, 240), 0.2f));
		mySequence.AppendCallback(() => { OpenComplete(); });
		mySequence.SetUpdate(true);
		mySequence.SetEase(Ease.OutBack);
        mySequence.Play();

		for(int i = 0; i < ringMenuButtons.Count; i++) {
			ringMenuButtons[i].UpdateState(missionManager.monolithLeft);
		}
    }

	/// <summary>
	/// Runs at the end of the open tween; only from here on will CloseRing act.
	/// </summary>
	private void OpenComplete() {
		isOpen = true;
		UIManager.Instance.buildingsMenuOpen = true;
		CursorManager.Instance.SetCursorNormal();
	}

 	/// <summary>
 	/// Shrinks the menu to 50x50 and hides it when done; does nothing unless the open tween has
 	/// finished.
 	/// </summary>
 	public void CloseRing() {
		if(!isOpen) {return;}
		MasterAudio.PlaySoundAndForget("ringmenuClose");
        Sequence mySequence = DOTween.Sequence();
		mySequence.Append(ringMenuRect.DOSizeDelta(new Vector2(50, 50), 0.2f));
		mySequence.AppendCallback(() => { CloseComplete(); });
		mySequence.SetUpdate(true);
		mySequence.SetEase(Ease.InBack);
        mySequence.Play();
    }

	private void CloseComplete() {
		ringMenu.SetActive(false);
		ringMenuFollow.targetGO = null;
		isOpen = false;
		CrewDistributionSystem.Instance.freezeCrewDistribution = false;
	} 

	/// <summary>
	/// Each install first reserves its monolith count with the mission, then starts InstallTimer,
	/// which runs to its first yield at once, setting isInstalling and closing the ring;
	/// timerRoutine is assigned before SendCrew so SendCrew's catch can stop it.
	/// </summary>
	public void InstallLeft() {
		missionManager.MonolithTempInstalled(1);
		timerRoutine = StartCoroutine(InstallTimer(InstalledMonolith.left));
		SendCrew(InstalledMonolith.left);
	}

	public void InstallRight() {
		missionManager.MonolithTempInstalled(1);
		timerRoutine = StartCoroutine(InstallTimer(InstalledMonolith.right));
		SendCrew(InstalledMonolith.right);
	}

	/// <summary>
	/// Same as InstallLeft but reserves two monoliths.
	/// </summary>
	public void InstallBoth() {
		missionManager.MonolithTempInstalled(2);
		timerRoutine = StartCoroutine(InstallTimer(InstalledMonolith.both));
		SendCrew(InstalledMonolith.both);
	}

	/// <summary>
	/// Raises CrewInActionEvent and sends the selected crew member to the slot in state
	/// MoveToMonolithFence. When the selection list is empty or crewSelectionIndex is past its end,
	/// it turns on global distribution and targets crewTarget's position; otherwise it reuses
	/// CrewDistributionSystem's current target.
	/// </summary>
	private void SendCrew(InstalledMonolith _im) {
		bool selectionIsValid = false;
		if(CrewDistributionSystem.Instance.selection.Count == 0 || crewSelectionIndex >= CrewDistributionSystem.Instance.selection.Count) {
			selectionIsValid = true;
		}
		if(selectionIsValid) {
			CrewDistributionSystem.Instance.ActivateGlobal();
			// If anything here throws, the catch turns distribution off, stops the timer, clears
			// isInstalling and gives the reserved monoliths back: installedMonoliths down and
			// monolithLeft up by 1 for left or right, by 2 for both.
			try {
				CrewDistributionSystem.Selection selection = CrewDistributionSystem.Instance.selection[crewSelectionIndex];
				CrewDistributionSystem.Target target = new CrewDistributionSystem.Target(crewTarget.transform.position, gameObject);
				target.isMonolithSlot = false;
				EventManager.instance.Raise(new CrewInActionEvent(1));
				crew = CrewDistributionSystem.Instance.SendCrewAutomatic(selection, target).gameObject;
				CrewMemberFSM crewFSM = crew.GetComponent<CrewMemberFSM>();
				crewFSM.ChangeState(CrewMemberFSM.CrewStates.MoveToMonolithFence);
			}
			catch {
				CrewDistributionSystem.Instance.Deactivate();
				StopCoroutine(timerRoutine);
				isInstalling = false;
				switch(_im) {
					case MonolithSlotPointerEvents.InstalledMonolith.left:
						missionManager.installedMonoliths-=1;
						missionManager.monolithLeft+=1;
						break;
					case MonolithSlotPointerEvents.InstalledMonolith.right:
						missionManager.installedMonoliths-=1;
						missionManager.monolithLeft+=1;
						break;
					case MonolithSlotPointerEvents.InstalledMonolith.both:
						missionManager.installedMonoliths-=2;
						missionManager.monolithLeft+=2;
						break;
				}
			}
		}
		else {
			CrewDistributionSystem.Selection selection = CrewDistributionSystem.Instance.selection[crewSelectionIndex];
			CrewDistributionSystem.Target target = CrewDistributionSystem.Instance.target;
			target.isMonolithSlot = false;
			EventManager.instance.Raise(new CrewInActionEvent(1));
			crew = CrewDistributionSystem.Instance.SendCrewAutomatic(selection, target).gameObject;
			CrewMemberFSM crewFSM = crew.GetComponent<CrewMemberFSM>();
			crewFSM.ChangeState(CrewMemberFSM.CrewStates.MoveToMonolithFence);
		}
	}

	/// <summary>
	/// Every slot receives every InstallMonolithEvent, so the event counts only if its id equals
	/// the instance ID of the crew this slot sent.
	/// </summary>
	public void CrewArrived(InstallMonolithEvent _event) {
		if(crew == null) {return;}
		if(_event.id == crew.gameObject.GetInstanceID()) {
			crewArrived = true;
		}
	}

	/// <summary>
	/// Waits up to 20 s of game time for the crew to arrive; on timeout it clears isInstalling,
	/// returns 1 or 2 monoliths to the mission counts and stops.
	/// </summary>
	private IEnumerator InstallTimer(InstalledMonolith _im) {
		isInstalling = true;
		CloseRing();
		float _startTime = Time.time;
		while(crewArrived == false) {
			if(Time.time > _startTime + 20f) {
				isInstalling = false;
				int _count = _im == InstalledMonolith.both ? 2 : 1;
				missionManager.installedMonoliths-=_count;
				missionManager.monolithLeft+=_count;
				yield break;
			}
			yield return null;
		}
		crewArrived = false;
		// A construction site sized from this slot's collider bounds shows during the build and is
		// hidden again when it ends.
		BuildManager.Instance.CreateGenericConstructionSite(gameObject.GetInstanceID(), "MONOLITHSLOT", transform, GetComponent<Collider>().bounds, 4f);
		GameObject _grp = GameObject.Find("unitHealthbars");
		uiTimer.SetActive(true);
		// The timer UI is moved under the object named unitHealthbars, keeping its local values,
		// and follows the left laser point.
		uiTimer.transform.SetParent(_grp.transform, false);
		uiTimer.GetComponent<MonolithHUD>().target = leftLaserPosition.transform;
		Image _pBar = uiTimer.GetComponent<Image>();
		_pBar.fillAmount = 0;
		// The bar fills linearly from 0 to 1 over installCountdown seconds, matching the wait loop
		// below; with 10 s it is half full after 5 s.
		_pBar.DOFillAmount(1, installCountdown).SetId("monolithTween").SetEase(Ease.Linear); 
		float startTime = Time.time;
		while(Time.time < startTime + installCountdown) {
			yield return null;
		}			
		uiTimer.gameObject.SetActive(false);
		BuildManager.Instance.HideMonolithConstructionSite(gameObject.GetInstanceID(), transform, GetComponent<Collider>().bounds);
		isInstalling = false;
		// Merges with what was already installed: a slot holding left that receives right becomes
		// both, and the reverse; any other case takes the new value.
		if(installedMonolith == InstalledMonolith.left && _im == InstalledMonolith.right) {
			installedMonolith = InstalledMonolith.both;
		}
		else if(installedMonolith == InstalledMonolith.right && _im == InstalledMonolith.left) {
			installedMonolith = InstalledMonolith.both;
		}
		else {
			installedMonolith = _im;
		}
		// Shows the glow and model for the side or sides just built and reports 1 or 2 to the
		// mission.
		switch(_im) {
			case MonolithSlotPointerEvents.InstalledMonolith.left:
				leftGlow.SetActive(true);
				leftMonolith.SetActive(true);
				missionManager.MonolithInstalled(1);
				break;
			case MonolithSlotPointerEvents.InstalledMonolith.right:
				rightGlow.SetActive(true);
				rightMonolith.SetActive(true);
				missionManager.MonolithInstalled(1);
				break;
			case MonolithSlotPointerEvents.InstalledMonolith.both:
				leftGlow.SetActive(true);
				leftMonolith.SetActive(true);
				rightGlow.SetActive(true);
				rightMonolith.SetActive(true);
				missionManager.MonolithInstalled(2);
				break;
		}
		LightningCheck();



		// WeaponLoop is started only once per activation; isEnabled stays true until
		// DeactivateMonolithSlot clears it.
		if(!isEnabled) {
			isEnabled = true;
			nextScan = UnityEngine.Random.Range(0f, 0.2f); 
			StartCoroutine(WeaponLoop());
		}

		
		// The crew member is then sent back to the lander building and counted as available again.
		CrewDistributionSystem.Selection selectionLander = new CrewDistributionSystem.Selection(crew.gameObject.transform, true, false, false, false, null);
		CrewDistributionSystem.Target targetLander = new CrewDistributionSystem.Target(false, false, true, false, false, BuildManager.Instance.landerBuildingInfo.building, BuildManager.Instance.landerBuildingInfo.building.prop.centerObject.transform.position, BuildManager.Instance.landerBuildingInfo.go);
		CrewDistributionSystem.Instance.SendCrewAutomatic(selectionLander, targetLander);
		EventManager.instance.Raise(new CrewAvailableEvent(1));
	}

	/// <summary>
	/// Runs the raycast check for each side that now holds a monolith, then starts the fence sounds
	/// if either side has a link.
	/// </summary>
	private void LightningCheck() {
		switch(installedMonolith) {
			case MonolithSlotPointerEvents.InstalledMonolith.left:
				LeftCheck();
				break;
			case MonolithSlotPointerEvents.InstalledMonolith.right:
				RightCheck();
				break;
			case MonolithSlotPointerEvents.InstalledMonolith.both:
				LeftCheck();
				RightCheck();
				break;
		}
		if(leftLightning || rightLightning) {
			MasterAudio.PlaySound3DAtTransformAndForget("MonolithFenceStart", transform);
			soundMonolithFenceLoop = MasterAudio.PlaySound3DAtTransform("MonolithFenceLoop", transform);
		}
	}

	/// <summary>
	/// Casts 100 units forward from the left laser point on the monolith layer; a link forms only
	/// if the slot hit holds a right or both monolith. Both ends are flagged at once, this slot's
	/// left and the other slot's right, so the other slot's RightCheck will not spawn a second
	/// effect for the same link.
	/// </summary>
	private void LeftCheck() {
		Ray ray = new Ray(leftLaserPosition.transform.position, leftLaserPosition.transform.TransformDirection(Vector3.forward));
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 100, monolithLayerMask)) {
			MonolithSlotPointerEvents mspe = hit.collider.gameObject.GetComponent<MonolithSlotPointerEvents>();
			if(mspe.installedMonolith == InstalledMonolith.right || mspe.installedMonolith == InstalledMonolith.both) {
				if(leftLightning == false) {
					lightning = Instantiate(lightningPrefab, new Vector3(0, 0, 0), Quaternion.identity);
					lightning.transform.parent = transform;
					lightning.transform.localRotation = Quaternion.Euler(0, 36, 0);
					leftLightning = true;
					mspe.rightLightning = true;
				}
			}
		}
	}

	/// <summary>
	/// Mirror of LeftCheck: the slot hit must hold left or both, and the flags set are this slot's
	/// right and the other slot's left.
	/// </summary>
	private void RightCheck() {
		Ray ray = new Ray(rightLaserPosition.transform.position, rightLaserPosition.transform.TransformDirection(Vector3.forward));
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 100, monolithLayerMask)) {
			MonolithSlotPointerEvents mspe = hit.collider.gameObject.GetComponent<MonolithSlotPointerEvents>();
			if(mspe.installedMonolith == InstalledMonolith.left || mspe.installedMonolith == InstalledMonolith.both) {
				if(rightLightning == false) {
					lightning = Instantiate(lightningPrefab, new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0));
					lightning.transform.parent = transform;
					lightning.transform.localRotation = Quaternion.Euler(0, 0, 0);
					rightLightning = true;
					mspe.leftLightning = true;
				}
			}
		}
	}

	/// <summary>
	/// At most every 0.05 s, each linked side sweeps two sphere casts 14 units forward on the enemy
	/// layer: one of radius 0.8 from the laser point and one of radius 1.2 from the same x and z at
	/// height 0.5. The closest hit of each cast takes Hit(2000, 2000, ...). The loop ends once
	/// isEnabled is false.
	/// </summary>
	private IEnumerator WeaponLoop() {
		while(isEnabled) {
			if(Time.time > nextScan + scanInterval) {
				nextScan = Time.time;
				if(leftLightning) {
					RaycastHit hit;
					if(Physics.SphereCast(leftLaserPosition.transform.position, 0.8f, leftLaserPosition.transform.TransformDirection(Vector3.forward), out hit, 14f, enemyLayerMask)) {
						hit.collider.gameObject.GetComponent<AgentBehaviour.AgentHit>().Hit(2000, 2000, transform, HitEvent.SenderID.none, null);
					}	
					RaycastHit _hit;
					Vector3 _pos = leftLaserPosition.transform.position;
					Vector3 _v3lp = new Vector3(_pos.x, 0.5f, leftLaserPosition.transform.position.z);
					if(Physics.SphereCast(_v3lp, 1.2f, leftLaserPosition.transform.TransformDirection(Vector3.forward), out _hit, 14f, enemyLayerMask)) {
						_hit.collider.gameObject.GetComponent<AgentBehaviour.AgentHit>().Hit(2000, 2000, transform, HitEvent.SenderID.none, null);
					}	
				}
				if(rightLightning) {
					RaycastHit hit;
					if(Physics.SphereCast(rightLaserPosition.transform.position, 0.8f, rightLaserPosition.transform.TransformDirection(Vector3.forward), out hit, 14f, enemyLayerMask)) {
						hit.collider.gameObject.GetComponent<AgentBehaviour.AgentHit>().Hit(2000, 2000, transform, HitEvent.SenderID.none, null);
					}
					RaycastHit _hit;
					Vector3 _pos = rightLaserPosition.transform.position;
					Vector3 _v3lp = new Vector3(_pos.x, 0.5f, rightLaserPosition.transform.position.z);
					if(Physics.SphereCast(_v3lp, 1.2f, rightLaserPosition.transform.TransformDirection(Vector3.forward), out _hit, 14f, enemyLayerMask)) {
						_hit.collider.gameObject.GetComponent<AgentBehaviour.AgentHit>().Hit(2000, 2000, transform, HitEvent.SenderID.none, null);
					}
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Every slot listens, so one event resets all of them: the fence sound fades over 2 s, and the
	/// links and the left monolith are cleared.
	/// </summary>
	public void DeactivateMonolithSlot(DeactivateMonolithSlotEvent _event) {
		MasterAudio.FadeOutSoundGroupOfTransform(transform, "MonolithFenceLoop", 2);
		isEnabled = false;
		leftLightning = false;
		rightLightning = false;
		leftGlow.SetActive(false);
		leftMonolith.SetActive(false);
		
		// The slot whose GameObject is named exactly monolithSlotFinal_mesh (9) keeps its right
		// monolith shown and its state right; every other slot is cleared to none.
		if(gameObject.name != "monolithSlotFinal_mesh (9)") {
			rightGlow.SetActive(false);
			rightMonolith.SetActive(false);
			installedMonolith = InstalledMonolith.none;
		}
		else {
			installedMonolith = InstalledMonolith.right;
		}
		if(lightning != null) {
			Destroy(lightning);
		}
		// Mission counts are reset to one installed monolith, and all collected monoliths become
		// available again.
		missionManager.installedMonoliths = 1;
		missionManager.finalInstalledMonoliths = 1;
		missionManager.monolithLeft = missionManager.collectedMonoliths;
	}

	/// <summary>
	/// Both means left and right; LeftCheck and RightCheck treat it as matching either side.
	/// </summary>
	public enum InstalledMonolith {
		none,
		left,
		right,
		both
	}
}
