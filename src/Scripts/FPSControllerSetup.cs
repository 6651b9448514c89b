/*
 * Switches a building into first-person turret control. EnableFPSController starts a coroutine
 * that plays a camera distortion and an activation sound, then spawns the controller prefab at
 * center, facing the way the turret points. After 0.3 s it gives the controller the building and
 * its stats. It then hides the building meshes, disables the building through an event, hides the
 * main UI and raycaster, hands audio to the FPS camera and locks the cursor. FPSController's
 * shutdown reverses these steps.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using DarkTonic.MasterAudio;
using Colorful;
using DG.Tweening;
using calnelio.TurretSystem;
using RTSCamera;

public class FPSControllerSetup: MonoBehaviour {

	public GameObject controller;
	public GameObject center;
	public Building building;
	
	public void EnableFPSController(){
		StartCoroutine (EnableFPSControllerIE ());
	}
	IEnumerator EnableFPSControllerIE(){
		CameraNavigation.Instance.CameraDistortionIn (building.prop.centerObject);
		MasterAudio.PlaySoundAndForget("FPSActivation");
		// The rotation comes from the Y axis of the current level's first turret object, so the
		// view starts where the turret points.
		Quaternion _rotation = building.levels[building.currentLevel].go[0].GetComponent<TurretAim>().YAxis.transform.rotation;
		GameObject _inst = Instantiate (controller, center.transform.position, _rotation) as GameObject;
		yield return new WaitForSeconds (0.3f);
		UIManager.Instance.FPSMode = true;
		UIManager.Instance.CloseRingMenu ();
		FPSController _instScript = _inst.GetComponent<FPSController> ();
		_instScript.building = building;
		_instScript.isEnabled = true;
		_instScript.fpsCamera.gameObject.SetActive (true);
		_instScript.fpsCamera.GetComponent<AudioListener> ().enabled = true;
		// Non-skirmish maps and campaign skirmish maps apply the fog mask; other skirmish maps
		// rebuild fog from stored data.
		if(!LevelName.Instance.skirmishMode)
			_instScript.fpsCamera.GetComponent<VolumeFogTextureAssign> ().ApplyMask (new OnStartGameEvent ());
		else if (LevelName.Instance.skirmishMode && LevelName.Instance.dlcName == "Campaign") {
			_instScript.fpsCamera.GetComponent<VolumeFogTextureAssign> ().ApplyMask (new OnStartGameEvent ());
		} else {		
			_instScript.ReloadFog ();
		}
		AnalogTV _analog = _instScript.gunCamera.GetComponent<AnalogTV> ();
		// Fades the gun camera's analog distortion to zero over 0.4 s.
		DOTween.To (() => _analog.Distortion, x => _analog.Distortion = x, 0, 0.4f);
		_instScript.fireRate = building.GetFloat("_FireRate");
		// Fire strength and shield attack are double the building's stats.
		_instScript.fireStrength = building.GetFloat("_FireStrength")*2;
		_instScript.shieldAttack = building.GetFloat("_ShieldAttack")*2;
		_instScript.lastHealth = building.GetFloat ("_Health");
		MeshRenderer[] _meshes = building.GetComponentsInChildren<MeshRenderer> ();
		foreach (var _mesh in _meshes) {
			_mesh.enabled = false;
		}
		EventManager.instance.Raise (new DisableBuildingEvent (building.instanceIDINT, false));
		Canvas _mainCanvas = UIManager.Instance.mainCanvas;
		GameObject _overlayCanvas = UIManager.Instance.overlayCanvas;
		Camera _mainCamera = Camera.main;
		_mainCanvas.enabled = false;
		_overlayCanvas.gameObject.SetActive(false);
		_mainCamera.GetComponent<UnityEngine.EventSystems.PhysicsRaycaster> ().enabled = false;
		GameObject.Find ("AudioListener").GetComponent<AudioListener> ().enabled = false;
		CameraNavigation.Instance.ResetCameraDistortion ();
		Screen.lockCursor = true;
	}
}
