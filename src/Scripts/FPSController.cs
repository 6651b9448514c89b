/*
 * Runs a first-person turret view tied to one building. While isEnabled is set, each frame turns
 * the camera from mouse input and lets the weapon model follow it smoothly. Holding the left
 * button raycasts from the screen center to hit targets, the right button zooms, and the
 * building's health is drawn as a bar. Firing spread grows with each shot and jitters the aim,
 * then resets when the button is released. Escape, game over, or the loss or destruction of the
 * building leads once into DestroyController, which restores the main UI, raycaster and audio
 * listener and destroys this object.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using Colorful;
using VolumetricFogAndMist;
using DG.Tweening;
using PathologicalGames;
using RTSCamera;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FPSController: MonoBehaviour {
	public Building building;
	public Camera fpsCamera;
	public Camera gunCamera;
	public float sensitivityX = 15F;
	public float sensitivityY = 15F;
	public float minimumX = -360F;
	public float maximumX = 360F;
	public float minimumY = -60F;
	public float maximumY = 60F;
	/// <summary>
	/// Accumulated pitch, kept within minimumY to maximumY. Yaw is read back from the camera each
	/// frame instead.
	/// </summary>
	private float rotationY = 0F;
	public enum RotationAxes { MouseXAndY = 0, MouseX = 1, MouseY = 2 }
	public RotationAxes axes = RotationAxes.MouseXAndY;
	[Header("Model")]
	public GameObject weaponModel;
	public GameObject gunL;
	public GameObject gunR;
	public float smooth;

	[Header("UI")]
	public GameObject noise;
	public Image bar;
	public RawImage bloodOverlay;
	public Image crosshairRing;
	public Image crosshair;
	public Color colRed;
	public Color colBlue;


	/// <summary>
	/// Time of the last accepted shot; Shoot waits until fireRate seconds have passed since then.
	/// </summary>
	private float nextFire;
	public bool isEnabled;
	private bool gunfireActive;
	public LayerMask targetLayerMask;
	private Vector3 midPoint;
	/// <summary>
	/// Random aim jitter within plus or minus spreadFactor, added to the camera angles in Update
	/// and zeroed when firing stops.
	/// </summary>
	private float midPointOffsetX;
	private float midPointOffsetY;
	/// <summary>
	/// Grows by 0.05 per shot, up to 0.2.
	/// </summary>
	private float spreadFactor;
	private PlaySoundResult gatlingLoopSound;
	public ParticleSystem gunfireL;
	public ParticleSystem gunfireR;
	public float fireRate;
	public float fireStrength;
	public float shieldAttack;
	private bool servoLoopSoundPlaying;
	private PlaySoundResult servoLoopSound;
	private PlaySoundResult ambientSound;
	private PlaySoundResult hitSound;
	private bool hitSoundPlaying;
	private bool ambientSoundPlaying;
	/// <summary>
	/// Health seen in the last frame; any change triggers the blood overlay.
	/// </summary>
	public float lastHealth;
	float lastMouseX;
	float lastMouseY;
	private float mouseMoveIntervalCheck = 0.1f;
	private float lastMouseMoveCheck;
	/// <summary>
	/// Time of the last enemy hit; the crosshair stays red for 0.04 s after it.
	/// </summary>
	private float hitTime;
	private bool isDestroying;
		
	/// <summary>
	/// The listener is added here and removed in OnDisable, so game over closes the view only while
	/// this component is enabled.
	/// </summary>
	void OnEnable(){
		EventManager.instance.AddListener<GameOverEvent>(GameOver);
	}
	void OnDisable(){
		EventManager.instance.RemoveListener<GameOverEvent>(GameOver);
	}
	void Update ()
	{
		if(!isEnabled)
			return;

		// Yaw comes from the current local angle plus mouse X, and pitch from the clamped
		// accumulator. The spread offsets are added after clamping, so jitter can move pitch past
		// the limits by up to 0.2 degrees.
		if (axes == RotationAxes.MouseXAndY)
		{
			float rotationX = fpsCamera.transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;
			
			rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
			
			fpsCamera.transform.localEulerAngles = new Vector3(-rotationY+midPointOffsetX, rotationX+midPointOffsetY, 0);

		}
		else if (axes == RotationAxes.MouseX)
		{
			fpsCamera.transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivityX+midPointOffsetX, 0);
		}
		else
		{
			rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
			
			fpsCamera.transform.localEulerAngles = new Vector3(-rotationY, fpsCamera.transform.localEulerAngles.y, 0);
		}
		// The weapon lags the camera, moving a Time.deltaTime times smooth fraction of the way
		// toward the camera's rotation each frame.
		weaponModel.transform.rotation = Quaternion.Slerp(weaponModel.transform.rotation , fpsCamera.transform.rotation, Time.deltaTime * smooth);
				
		// While the button is held, casts a ray through the viewport center against
		// targetLayerMask, up to 1000 units, every frame. Shoot limits the rate itself, and
		// gunfire effects start even when nothing is hit.
		if(Input.GetMouseButton(0)){
			midPoint = new Vector3(0.5f, 0.5f, 0);
			Ray _ray = fpsCamera.ViewportPointToRay(midPoint);
			RaycastHit _hit;
			if (Physics.Raycast(_ray, out _hit, 1000, targetLayerMask))
			{
				Shoot(_hit.collider.gameObject, _hit);
			}
			EnableGunfire();
		}
		if(Input.GetMouseButtonUp(0)){
			DisableGunfire();
		}

		if(Input.GetMouseButton(1)){
			ZoomIn();
		}
		if(Input.GetMouseButtonUp(1)){
			ZoomOut ();
		}


		// Checked after input handling, so once the building is gone the view shuts down before
		// its health is read.
		if (building == null) {
			DestroyController ();
			return;
		}
		float _currentHealth = building.buildingHit.health;
		float _maxHealth = building.buildingHit.maxHealth;
		// When the hit component reports no health, the building's _Health stat values are used
		// instead.
		if (_maxHealth <= 0f || _currentHealth <= 0f) {
			_maxHealth = building.GetOriginalFloat ("_Health");
			_currentHealth = building.GetFloat ("_Health");
		}
		if (lastHealth != _currentHealth) {
			BloodHitFX ();

		}

		// Maps health onto a bar up to 996 units wide; for example, 50 of 200 health gives 249.
		float armorLength = _currentHealth * (992 + 4) / _maxHealth;
		bar.rectTransform.sizeDelta = new Vector2 (armorLength, 10);
		lastHealth = _currentHealth;
		if (!ambientSoundPlaying) {
			ambientSound = MasterAudio.PlaySound3DAtTransform ("CockpitAmbience", transform);
			ambientSoundPlaying = true;
		}
		// Turns the crosshair back to blue 0.04 s after the last enemy hit.
		if (Time.time > hitTime + 0.04f) {
			crosshair.color = colBlue;
			crosshairRing.color = colBlue;
		}
		if(Input.GetKeyUp(KeyCode.Escape)) {
			DestroyController ();
		}
		// Leaves the view once the building's hit component marks it destroyed.
		if (building.buildingHit.isDestroyed || building == null) {
			DestroyController ();
		}
	}
	/// <summary>
	/// Tweens both cameras' field of view over 0.2 s; ZoomOut restores 70 and 40.
	/// </summary>
	void ZoomIn(){
		fpsCamera.DOFieldOfView (40, 0.2f);
		gunCamera.DOFieldOfView(30,0.2f);
	}
	void ZoomOut(){
		fpsCamera.DOFieldOfView (70, 0.2f);	
		gunCamera.DOFieldOfView(40,0.2f);
	}
	/// <summary>
	/// Fires at most once per fireRate seconds. Each accepted shot widens the spread, picks new aim
	/// offsets and scales the crosshair ring to 0.8 plus 0.6 times the spread, which is 0.92 at
	/// 0.2. The hit layer picks the outcome: enemies take damage and show blood, or sparks if
	/// tagged crasher. Buildings and landers show sparks, units take damage and show blood, and
	/// anything else shows dust.
	/// </summary>
	void Shoot(GameObject _enemy,RaycastHit _hit){
		if (Time.time > nextFire + fireRate) {
			nextFire = Time.time;
			Transform _fx = null;
			spreadFactor += 0.05f;
			spreadFactor = Mathf.Clamp (spreadFactor, 0, 0.2f);
			midPointOffsetX = Random.Range(-spreadFactor, spreadFactor);
			midPointOffsetY = Random.Range(-spreadFactor, spreadFactor);
			float scale = 0.6f * spreadFactor + 0.8f;
			crosshairRing.rectTransform.localScale = new Vector3 (scale,scale,1);
			if(_enemy == null)
				return;
			if(_enemy.layer == LayerMask.NameToLayer("Enemy") || _enemy.layer == LayerMask.NameToLayer("EnemyNoCollider")){
				_enemy.GetComponent<AgentBehaviour.AgentHit>().Hit(fireStrength,shieldAttack,transform,HitEvent.SenderID.fps);
				if (_enemy.gameObject.tag != "crasher") {
					// Integer Random.Range excludes its upper bound, so this picks FPSBloodHit1 to
					// FPSBloodHit6; the unit branch picks 1 to 8.
					int _rnd = Random.Range(0,6);
					_fx = PoolManager.Pools["Particles"].prefabs["FPSBloodHit"+(_rnd+1)];
				} else {
					_fx = PoolManager.Pools["Particles"].prefabs["HitSparks"];
				}
				crosshair.color = colRed;
				crosshairRing.color = colRed;
				PlayHitSound (true);
				hitTime = Time.time;
				

			}else if(_enemy.layer == LayerMask.NameToLayer("Buildings") || _enemy.layer == LayerMask.NameToLayer("Lander")){
				_fx = PoolManager.Pools["Particles"].prefabs["FPSHitSparks"];
				PlayHitSound(false);
			}
			else if(_enemy.layer == LayerMask.NameToLayer("Unit")){
				int _rnd = Random.Range(0,8);
				_fx = PoolManager.Pools["Particles"].prefabs["FPSBloodHit"+(_rnd+1)];
				_enemy.GetComponent<CrewHit>().Hit(fireStrength,0f,transform,HitEvent.SenderID.enemy);
				PlayHitSound(true);
			}else{
				_fx = PoolManager.Pools["Particles"].prefabs["FPSDustHit"];
			}
		
			if(_fx!=null){
				// The pooled effect is spawned at the hit point, facing along the surface normal.
				Transform _item = PoolManager.Pools["Particles"].Spawn(_fx,_hit.point,Quaternion.LookRotation(_hit.normal));
				if(_item!=null)_item.position = _hit.point;
			}
		}
	}
	/// <summary>
	/// Lets only one hit sound play at a time. The flag is set only when a sound actually played,
	/// and HitSoundFinished clears it through the variation's finish event.
	/// </summary>
	void PlayHitSound(bool _isBlood){
		if (!hitSoundPlaying) {
			if (_isBlood) {
				hitSound = MasterAudio.PlaySound3DAtTransform ("BloodHit1", transform,1.2f);
			} else {
				hitSound = MasterAudio.PlaySound3DAtTransform ("MetalHit1", transform,2f);
			}
			hitSoundPlaying = hitSound != null && hitSound.SoundPlayed;
			if (hitSound != null) {
				if (hitSound.SoundPlayed) {
					hitSound.ActingVariation.SoundFinished += HitSoundFinished;
				}
			}
		}
	}
	void HitSoundFinished(){
		hitSoundPlaying = false;
	}
	/// <summary>
	/// gunfireActive makes this run once per burst. It starts both muzzle effects, the loop sound
	/// and two looping yoyo tweens in opposite phase, so the left and right barrels alternate
	/// between z 0 and 0.5 every 0.05 s. The tween ids let DisableGunfire kill them.
	/// </summary>
	void EnableGunfire(){
		if (gunfireActive)
			return;
		
		gunfireL.Play ();
		gunfireR.Play ();
		gunfireActive = true;
		gatlingLoopSound = MasterAudio.PlaySound3DAtTransform ("GatlingLoop2", transform);
		gunL.transform.localPosition = new Vector3 (0f, 0, 0f);
		gunL.transform.DOLocalMoveZ (0.5f, 0.05f).SetEase (Ease.Linear).SetLoops(-1,LoopType.Yoyo).SetId("FPSGunLTween");
		gunR.transform.localPosition = new Vector3 (0f, 0, 0.5f);
		gunR.transform.DOLocalMoveZ (0f, 0.05f).SetEase (Ease.Linear).SetLoops(-1,LoopType.Yoyo).SetId("FPSGunRTween");

	}
	/// <summary>
	/// Stops the effects, swaps the loop sound for an end sound if one was playing and kills the
	/// barrel tweens by id. It also zeroes spread and jitter while the ring shrinks back to 0.8.
	/// </summary>
	void DisableGunfire(){
		gunfireL.Stop ();
		gunfireR.Stop ();
		gunfireActive = false;
		if (gatlingLoopSound != null) {
			gatlingLoopSound.ActingVariation.Stop ();
			MasterAudio.PlaySound3DAtTransform ("GatlingEnd2", transform);
		}
		DOTween.Kill ("FPSGunLTween");
		DOTween.Kill ("FPSGunRTween");
		spreadFactor = 0;
		midPointOffsetX = 0;
		midPointOffsetY = 0;
		crosshairRing.rectTransform.DOScale (new Vector3 (0.8f, 0.8f, 0.8f), 0.2f);
	}

	/// <summary>
	/// Flashes the overlay to full opacity in 0.2 s, then fades it out over 1 s.
	/// </summary>
	void BloodHitFX (){
		bloodOverlay.DOFade (1f, 0.2f).OnComplete (() =>
			bloodOverlay.DOFade (0f, 1f)
		); 
	}
	void GameOver(GameOverEvent _event){
		DestroyController ();
	}

	/// <summary>
	/// isDestroying makes the shutdown coroutine start only once, even though Update, Escape and
	/// game over can each ask for it repeatedly.
	/// </summary>
	void DestroyController(){
		if (isDestroying)
			return;
		isDestroying = true;
		StartCoroutine (DestroyControllerIE ());
	}
	/// <summary>
	/// Shows noise, leaves FPS mode and stops the ambience at once. After 0.5 s, restores the main
	/// canvas, overlay, camera raycaster and scene audio listener and shows the building meshes
	/// again. It re-enables the building through an event when the building is linked to a hub,
	/// fully crewed and neither a hub nor a lander. It then unlocks the cursor and destroys this
	/// object.
	/// </summary>
	IEnumerator DestroyControllerIE(){
		noise.SetActive (true);
		UIManager.Instance.FPSMode = false;
		MasterAudio.PlaySoundAndForget ("screenElectricity");
		if (ambientSound != null) {
			ambientSound.ActingVariation.Stop ();
			ambientSoundPlaying = false;
		}
		yield return new WaitForSeconds (0.5f);
		Canvas _mainCanvas = UIManager.Instance.mainCanvas;
		GameObject _overlayCanvas = UIManager.Instance.overlayCanvas;
		Camera _mainCamera = Camera.main;
		_mainCanvas.enabled = true;
		_overlayCanvas.gameObject.SetActive (true);
		_mainCamera.GetComponent<PhysicsRaycaster> ().enabled = true;
		GameObject.Find ("AudioListener").GetComponent<AudioListener> ().enabled = true;
		fpsCamera.GetComponent<AudioListener> ().enabled = false;
		if (building != null) {
			MeshRenderer[] _meshes = building.GetComponentsInChildren<MeshRenderer> ();
			foreach (var _mesh in _meshes) {
				_mesh.enabled = true;
			}
			if (building.connectedHub != null && building.currentCrewCount == building.GetFloat ("_CrewRequired") && !building.isHub && !building.isLander)
				EventManager.instance.Raise (new EnableBuildingEvent (building.instanceIDINT, building.dataID [building.currentLevel]));
		}
		Screen.lockCursor = false;
		isEnabled = false;
		if (gatlingLoopSound != null) {
			gatlingLoopSound.ActingVariation.Stop ();
		}
		if (servoLoopSound != null) {
			servoLoopSound.ActingVariation.Stop ();
		}
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Runs on both focus gain and focus loss, rebuilding fog of war only on skirmish maps outside
	/// the campaign.
	/// </summary>
	void OnApplicationFocus ( bool focusStatus){
		if (LevelName.Instance.skirmishMode && LevelName.Instance.dlcName != "Campaign") {
			Debug.Log ("reload fog data 0");
			ReloadFog ();
		}
	}
	public void ReloadFog() {
		StartCoroutine (ReloadFogIE ());
	}
	/// <summary>
	/// Does nothing unless the fog component is enabled and fog data exists. Otherwise it copies
	/// the stored data into tmpFog, resets the fog texture at size 64 and holds the center at
	/// (1,0,0) for one frame before (0,0,0). It then applies the texture data, a size of fogSize.x
	/// plus 20 on both X and Z, and the four stored color components.
	/// </summary>
	IEnumerator ReloadFogIE(){
		UGCManager ugcManager = FindObjectOfType<UGCManager> ();
		VolumetricFogAndMist.VolumetricFog fog = fpsCamera.GetComponent<VolumetricFogAndMist.VolumetricFog> ();
		if (fog.enabled) {
			if (ugcManager.fogData != null) {
				ugcManager.tmpFog = new Color32[ugcManager.fogData.Length];
				for (int i = 0; i < ugcManager.fogData.Length; i++) {
					ugcManager.tmpFog [i] = ugcManager.fogData [i];
				}
				Debug.Log ("reload fog data 1");
				fog.enabled = true;
				fog.fogOfWarTextureSize = 64;
				fog.ResetFogOfWar ();
				fog.fogOfWarCenter = new Vector3 (1, 0, 0);
				yield return null;
				fog.fogOfWarCenter = new Vector3 (0, 0, 0);
				fog.fogOfWarSize = new Vector3 (ugcManager.data.fogOfWarData.fogSize.x + 20, 0, ugcManager.data.fogOfWarData.fogSize.x + 20);
				fog.fogOfWarTextureData = ugcManager.tmpFog;
				fog.color = new Color (ugcManager.data.fogOfWarData.fogColor [0],
					ugcManager.data.fogOfWarData.fogColor [1],
					ugcManager.data.fogOfWarData.fogColor [2],
					ugcManager.data.fogOfWarData.fogColor [3]);

			}
		
		}
	}
}
