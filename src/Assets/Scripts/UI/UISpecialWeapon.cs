/*
 * Button for the superweapon named by id. A click or KeyPress on an Active button puts a new
 * instance of the weapon's pooled prefab into BuildManager as the placement cursor, first aborting
 * and destroying any existing cursor. An AbortSpecialWeaponEvent with a matching id re-enables the
 * button if that weapon is researched.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISpecialWeapon : MonoBehaviour, IPointerClickHandler {

	public string id;
	public UIButton button;

	private float loadTime;


	private void OnEnable() {
		EventManager.instance.AddListener<AbortSpecialWeaponEvent>(Renable);
	}


	private void OnDisable() {
		EventManager.instance.RemoveListener<AbortSpecialWeaponEvent>(Renable);
	}

	private void Renable(AbortSpecialWeaponEvent _event) {
		if (_event.id == id) {
			for (int i = 0; i < SuperweaponManager.Instance.techtree.Count; i++) {
				if (SuperweaponManager.Instance.techtree[i].id == id) {
					if (SuperweaponManager.Instance.techtree[i].isResearched) {
						button.SetActive();
					}
				}
			}
		}
	}


	/// <summary>
	/// The click handler never reads the event data, so passing null is fine.
	/// </summary>
	public void KeyPress() {
		OnPointerClick(null);
	}


	public void OnPointerClick(PointerEventData eventData) {
		if (button.buttonState == UIButton.ButtonStates.Active) {
			if (BuildManager.Instance.cursor != null) {
				// The abort carries the previous cursor's link id, so that weapon's button can
				// reactivate before its cursor is destroyed.
				EventManager.instance.Raise(new AbortSpecialWeaponEvent(BuildManager.Instance.currentLinkID));
				Destroy(BuildManager.Instance.cursor);
			}
			GameObject _superweapon = DBSystemManager.Instance.ReturnGameObjectFromPool("DBGameObjects", id);
			GameObject _superweaponGo = Instantiate(_superweapon) as GameObject;
			BuildManager.Instance.cursor = _superweaponGo;
			BuildManager.Instance.currentLinkID = id;
			// The camera raycaster stays off while the weapon is being placed.
			UIManager.Instance.mainCameraRaycaster.enabled = false;

			if (id == "ATOMBOMB") {
				BuildManager.Instance.superweaponActive = true;
			}
			// ORBITLASER stays clickable while orbitlaserCount is above 0; every other weapon is
			// deactivated after one click until an abort re-enables it.
			if (id == "ORBITLASER") {
				if (SuperweaponManager.Instance.orbitlaserCount <= 0) {
					button.SetDeactive();
				}
			} else {
				button.SetDeactive();
			}
		}
	}
}
