/*
 * Shows the superweapon panel when an UnlockSpecialWeaponsEvent arrives: it deactivates every
 * button, then activates those whose techtree entries are researched. A LockSpecialWeaponsEvent
 * deactivates every button whose id matches the event.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISpecialWeaponsPanel : MonoBehaviour {

	public GameObject superweaponPanel;
	private bool firstTime = true;
	public Sprite activeCountBG;
	public Sprite deactiveCountBG;
	public Image orbitlaserCountBG;
	public Text txtOrbitlaserCount;

	[System.Serializable]
	public class weapons {
		public string id = string.Empty;
		public UIButton button;
		public int unlockLevel;
	}

	public List<weapons> specialWeapons = new List<weapons>();

	public void OnEnable() {
		EventManager.instance.AddListener<UnlockSpecialWeaponsEvent>(UnlockSpecialWeapons);
		EventManager.instance.AddListener<LockSpecialWeaponsEvent>(LockSpecialWeapons);
	}

	public void OnDisable() {
		EventManager.instance.RemoveListener<UnlockSpecialWeaponsEvent>(UnlockSpecialWeapons);
		EventManager.instance.RemoveListener<LockSpecialWeaponsEvent>(LockSpecialWeapons);
	}

	public void UnlockSpecialWeapons(UnlockSpecialWeaponsEvent _event) {
		superweaponPanel.gameObject.SetActive(true);
		for (int i = 0; i < specialWeapons.Count; i++) {
			specialWeapons[i].button.SetDeactive();
		}
		// Buttons are matched by index, not by id, so techtree entry i controls specialWeapons[i].
		// Both lists must share an order, and specialWeapons must be at least as long as techtree.
		for (int i = 0; i < SuperweaponManager.Instance.techtree.Count; i++) {
			if (SuperweaponManager.Instance.techtree[i].isResearched) {
				specialWeapons[i].button.SetActive();
			}
		}
	}

	public void LockSpecialWeapons(LockSpecialWeaponsEvent _event) {
		// An event with an empty id is ignored; if several entries share an id, all of them are
		// deactivated.
		if (_event.id != string.Empty) {
			for (int i = 0; i < specialWeapons.Count; i++) {
				if (specialWeapons[i].id == _event.id) {
					specialWeapons[i].button.SetDeactive();
				}
			}
		}
	}
}
