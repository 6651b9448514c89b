/*
 * Runs a camera rig from mouse and keyboard input. Each LateUpdate, once ready, HandleMouse moves
 * the target pivot to pan, orbits this transform, and eases mainCam's local pitch, height and
 * field of view toward the zoom value held in distance. Input stays off until the game-start
 * event's intro flight finishes and sets ready and panReady. Settings load in Start from a
 * per-level JSON file under streaming assets, and SaveSettings writes them back.
 */
using UnityEngine;
using System.IO;
using DG.Tweening;
using Colorful;
using Newtonsoft.Json;
using UnityEngine.EventSystems;

public class CameraNavigation : MonoBehaviour { 

	// ##### DESCRIPTION #####
    /* Camera Controls, Pan, Rotate, Zoom & Orbit */

	// ##### VARIABLES #####
	
	private static CameraNavigation instance;

	/// <summary>
	/// Tuning values that LoadSettings and Save read from and write to the per-level JSON file. aP
	/// raises the lower bound of the pose math above minZoom, and aR sets how much pitch is taken
	/// off per zoom unit.
	/// </summary>
	[System.Serializable]
	public class CameraSettings
	{
		public float startZoom = 40f;
		public float startPositionX = -50f;
		public float startPositionY = 35f;
		public float startPositionZ = -50f;
		public float yRotation = 45f;

        public float aP = 5f;
        public float aR = 0.01f;

		public float mouseSensitivity = 0.3f;
		public float panSpeed = 10f;
		public float minDistanceX = 20f;
		public float minDistanceZ = 20f;
		public float maxDistanceX = 30f;
		public float maxDistanceZ = 30f;
		public float scrollSpeed = 50;
		public int defaultZoom = 30;		
		public int minZoom = 30;
		public int maxZoom = 60;
		public float zoomSpeed = 10;
		public float orbitYMinLimit = -10f;
		public float orbitYMaxLimit = 10f;			
		public float orbitSpeed = 200f;		
		public float orbitDampening = 10f;
	
		/// <summary>
		/// The constructor runs after the field initializers, so its values win: maxDistanceX and
		/// maxDistanceZ end up 50, not 30. Newtonsoft calls it before filling fields from JSON, so
		/// keys missing from the file keep these values.
		/// </summary>
		public CameraSettings()
		{
			startZoom = 40f;
			startPositionX = -50f;
			startPositionY = 35f;
			startPositionZ = -50f;
			yRotation = 45f;
			aP = 5f;
			aR = 0.01f;
			mouseSensitivity = 0.3f;
			panSpeed = 10f;
			minDistanceX = 20f;
			minDistanceZ = 20f;
			maxDistanceX = 50f;
			maxDistanceZ = 50f;
			scrollSpeed = 50f;
			defaultZoom = 30;
			minZoom = 30;
			maxZoom = 60;
			zoomSpeed = 10f;
			orbitYMinLimit = -10f;
			orbitYMaxLimit = 10f;
			orbitSpeed = 200f;
			orbitDampening = 10f;
		}
	}
		
	/// <summary>
	/// Replaced in Start by the loaded file when one exists; mouseSensitivity is rewritten every
	/// frame from distance.
	/// </summary>
	public CameraSettings cameraSettings = new CameraSettings();
 	 	
 	 	public AnalogTV analogFX;
   
	/// <summary>
	/// When true, axis and key panning move at 0.2 of the normal step.
	/// </summary>
	public bool smoothPanning;
	[HideInInspector]
	public Vector3 lastPosition = new Vector3();
	[HideInInspector]
	public Vector3 center = new Vector3();
	private string fileName = "cameranavigation";
    private string fileExtension = ".json";

	/// <summary>
	/// Start and end of the orbit lerp in OrbitCamera; desiredRotation starts as this transform's
	/// rotation in Start.
	/// </summary>
	public Quaternion currentRotation;
	public Quaternion desiredRotation;
	private Quaternion rotation;

	/// <summary>
	/// Accumulated orbit angles in degrees, yaw in xDeg and pitch in yDeg; the focus methods reset
	/// both to zero.
	/// </summary>
	private float xDeg;    
	private float yDeg;   
	/// <summary>
	/// Zoom value that drives mainCam's field of view and pose; it starts at 0 and Start clamps it
	/// into the zoom range.
	/// </summary>
	private float distance;
	private float firstPressTime;
	/// <summary>
	/// True while a 45 degree step rotation runs; RotateCamera ignores presses until RotateComplete
	/// clears it.
	/// </summary>
	private bool cameraRotationComplete = false;
	private bool screenPanning = false;
	private Vector2 firstPressPos;
	private Vector2 secondPressPos;
	private Vector2 currentSwipe;
	public PhysicsRaycaster cameraRaycaster;
	public LayerMask collisionCheckLayer;
	public GameObject animationOverride;

    public GameObject target;
	public Camera mainCam;
    // this is the 3D UI Game Camera
    public Camera uiCam; 

	private string saveContent;
	
	[HideInInspector]
	public bool ready = false;
	public bool locked = false;
	/// <summary>
	/// Blocks edge and key panning during a drag pan or orbit, and until the intro finishes.
	/// </summary>
	private bool panReady;

	private float prevRealTime;
	private float thisRealTime;
	/// <summary>
	/// Bindings looked up by option key name; rebuilt in Start and on each hotkey update so changed
	/// bindings take effect.
	/// </summary>
	private KeyInput keyCameraRotateLeft = new KeyInput("CAMERAROTATELEFTKEY");
	private KeyInput keyCameraRotateRight = new KeyInput("CAMERAROTATERIGHTKEY");
	private KeyInput keyCameraPan = new KeyInput("PANCAMERAKEY");
	private KeyInput keyCameraRotate = new KeyInput("ROTATECAMERAKEY");
	private KeyInput keyCameraReset = new KeyInput("RESETCAMERAKEY");
	private KeyInput keyCameraLeft = new KeyInput("CAMERALEFTKEY");
	private KeyInput keyCameraRight = new KeyInput("CAMERARIGHTKEY");
	private KeyInput keyCameraUp = new KeyInput("CAMERAUPKEY");
	private KeyInput keyCameraDown = new KeyInput("CAMERADOWNKEY");
	private GameObject followTarget;
	private bool follow = false;
	private bool bugreporterActive = false;
	
	#region Singleton

    public static CameraNavigation Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(CameraNavigation)) as CameraNavigation;
                if (instance == null)
                {
                    instance = new GameObject("UIGameCamera").AddComponent<CameraNavigation>();
                }
            }
           
            return instance;
        }
    }

    #endregion
    #region Eventlisteners

    /// <summary>
    /// Paired with OnDisable so a disabled or destroyed camera stops receiving game-start,
    /// bug-reporter and hotkey events.
    /// </summary>
    public void OnEnable()
	{
		EventManager.instance.AddListener<OnStartGameEvent>(GameLoadingFinished);
		EventManager.instance.AddListener<BugreporterEvent>(BugReport);
		EventManager.instance.AddListener<OnOptionsHotkeyUpdateEvent> (UpdateHotkeys);
	}


	public void OnDisable()
	{
		EventManager.instance.RemoveListener<OnStartGameEvent>(GameLoadingFinished);
		EventManager.instance.RemoveListener<BugreporterEvent>(BugReport);
		EventManager.instance.RemoveListener<OnOptionsHotkeyUpdateEvent> (UpdateHotkeys);
	}

	/// <summary>
	/// While the bug reporter is open, keyboard pan, reset, orbit and step rotation are skipped.
	/// </summary>
	void BugReport(BugreporterEvent _event)
	{
		bugreporterActive = _event.enabled;
	}

	void UpdateHotkeys(OnOptionsHotkeyUpdateEvent _event)
	{
		keyCameraRotateLeft = new KeyInput("CAMERAROTATELEFTKEY");	
		keyCameraRotateRight = new KeyInput("CAMERAROTATERIGHTKEY");
		keyCameraPan = new KeyInput("PANCAMERAKEY");
		keyCameraRotate = new KeyInput("ROTATECAMERAKEY");
		keyCameraReset = new KeyInput("RESETCAMERAKEY");
		keyCameraLeft = new KeyInput("CAMERALEFTKEY");
		keyCameraRight = new KeyInput("CAMERARIGHTKEY");
		keyCameraUp = new KeyInput("CAMERAUPKEY");
		keyCameraDown = new KeyInput("CAMERADOWNKEY");
	}
	#endregion

	/// <summary>
	/// Only the instance whose grandparent is named _UI keeps itself and plays the intro; any other
	/// copy destroys itself. A parent and grandparent must exist.
	/// </summary>
	private void GameLoadingFinished(OnStartGameEvent _event)
	{
		mainCam.gameObject.SetActive (true);
		if (transform.parent.parent.name != "_UI") {
			Destroy (gameObject);
			return;
		}
		CameraIntroSequence ();
      
	}

	/// <summary>
	/// Resets the pivot, sets mainCam to the pose HandleMouse eases toward, then flies
	/// animationOverride from an offset start to the landing point; StartWave enables input only
	/// when the flight ends.
	/// </summary>
	private void CameraIntroSequence()
	{
		center = LevelManager.Instance.landingPoint.position;
		target.transform.localPosition = new Vector3 (0f, 0f, 0f);
		target.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
        // Same pose formula as in HandleMouse; with distance 30 and defaults, tempDistance is 35,
        // height 35, z -48.4 and pitch 34.65 degrees.
        float tempDistance = Mathf.Clamp(distance, cameraSettings.minZoom + cameraSettings.aP, cameraSettings.maxZoom);
        float distanceOffset = (tempDistance - cameraSettings.minZoom ) / 5;
        float yOffset = 1.6f;
        mainCam.transform.localPosition = new Vector3(mainCam.transform.localPosition.x, tempDistance * 0.2f * 5f, -50f + distanceOffset * yOffset); 
        mainCam.transform.localEulerAngles = new Vector3(tempDistance - (tempDistance * (cameraSettings.aR)), 0f, 0f);
       
        // set the cameras position
        Vector3 positionTarget = new Vector3(center.x + cameraSettings.startPositionX, cameraSettings.startPositionY, center.z + cameraSettings.startPositionZ);
		animationOverride.transform.position = positionTarget;
		animationOverride.transform.rotation = Quaternion.Euler (new Vector3(-10f, 45f, 0f));
		// set the cameras zoom level
		mainCam.fieldOfView = cameraSettings.startZoom; 

		Sequence s = DOTween.Sequence ();
        s.Append(animationOverride.transform.DOLocalMove(center, 5, false).SetUpdate (true));
        // The level-out rotation starts at two seconds and lasts five, so the sequence runs seven
        // seconds before OnComplete fires.
        s.Insert(2, animationOverride.transform.DORotate(new Vector3(0, 45, 0), 5, RotateMode.Fast));
    
		// Field of view goes from startZoom to 30 over the first five seconds.
		s.Insert (0, DOTween.To (() => mainCam.fieldOfView, x => mainCam.fieldOfView = x, 30, 5));
		s.OnComplete(()=> StartWave());
		s.SetEase(Ease.OutSine);
		s.Play (); 

	}
	/// <summary>
	/// Only place in this class that sets ready true; it also tells listeners the lander has
	/// landed.
	/// </summary>
	private void StartWave()
	{
		ready = true;
		panReady = true;
		EventManager.instance.Raise(new LanderLandedEvent());
	}
	
	void Start() {

		cameraSettings = LoadSettings(BuildSaveLoadPath(fileName));

		if (cameraSettings == null) {
			cameraSettings = new CameraSettings();
		}

		// distance starts at 0, so this sets it to defaultZoom, 30 by default.
		distance = Mathf.Clamp(distance, cameraSettings.defaultZoom, cameraSettings.maxZoom);
		mainCam.orthographicSize = distance;
		desiredRotation = transform.rotation;

		keyCameraRotateLeft = new KeyInput("CAMERAROTATELEFTKEY");	
		keyCameraRotateRight = new KeyInput("CAMERAROTATERIGHTKEY");
		keyCameraPan = new KeyInput("PANCAMERAKEY");
		keyCameraRotate = new KeyInput("ROTATECAMERAKEY");
		keyCameraReset = new KeyInput("RESETCAMERAKEY");
		keyCameraLeft = new KeyInput("CAMERALEFTKEY");
		keyCameraRight = new KeyInput("CAMERARIGHTKEY");
		keyCameraUp = new KeyInput("CAMERAUPKEY");
		keyCameraDown = new KeyInput("CAMERADOWNKEY");
 
	}


	void LateUpdate() {

		// measure real time since the last frame

		prevRealTime = thisRealTime;
		// Stamps update before the ready check, so DeltaTimeIndependent has a previous-frame time
		// even during the intro.
		thisRealTime = Time.realtimeSinceStartup;

		if (!ready) 
			return;

        HandleMouse();


	}

	/// <summary>
	/// Handles input in a fixed order each frame: drag pan, follow, edge pan, key pan, position
	/// clamp, zoom easing, reset, orbit, step rotation, then cursor reset on release. The clamp
	/// follows every pan source so none leaves the allowed area.
	/// </summary>
	private void HandleMouse() {

		// Pan

		if (keyCameraPan.CheckKeyDown() && !locked) {			
			// Starting a drag cancels follow and blocks edge and key panning until release; the
			// pan cursor shows only in point-and-click mode with crew distribution closed.
			screenPanning = true;
			lastPosition = Input.mousePosition;	
			panReady = false;
			follow = false;
			if (!CrewDistributionSystem.Instance.isActive && UnitSelection.Instance.selectionType == UnitSelection.SelectionType.PointAndClick) {
				CursorManager.Instance.SetCursorPan();
			}

		}

		// Moves this transform, not the pivot, so the pivot's own offset is kept while following.
		if (follow) {			
			transform.position = followTarget.transform.position;
		}

		if (screenPanning) {

			if (keyCameraPan.CheckKeyUp()) {
				screenPanning = false;
			}

            // Pixel delta since last frame times half the sensitivity: at distance 30 sensitivity
            // is 0.3, so a 100 pixel drag moves the pivot 15 units against the mouse, or with it
            // when inverted.
            Vector3 dir = Input.mousePosition - lastPosition;

			// clamp position with maximum pan distance

            if (!OptionsManager.Instance.options.invertPanning)
            {
                target.transform.Translate(-(dir.x * (cameraSettings.mouseSensitivity / 2)), 0, -(dir.y * (cameraSettings.mouseSensitivity / 2)));
            }
            else
            {
                target.transform.Translate((-(dir.x * (cameraSettings.mouseSensitivity / 2)) * -1), 0, -(dir.y * (cameraSettings.mouseSensitivity / 2)) * -1);
            }

			// Keeps pivot x within -minDistanceX to maxDistanceX, with defaults -20 to 50, and z
			// likewise, then forces y to 0.
			target.transform.position = new Vector3 (Mathf.Clamp(target.transform.position.x, -cameraSettings.minDistanceX, cameraSettings.maxDistanceX),
				target.transform.position.y,
				Mathf.Clamp(target.transform.position.z, -cameraSettings.minDistanceZ, cameraSettings.maxDistanceZ));

				// keep the y at view level
			target.transform.position = new Vector3 (target.transform.position.x, 0, target.transform.position.z);

			lastPosition = Input.mousePosition;

		}

		// Triggers within 3 pixels of a screen edge at panSpeed times 1.2 units per unscaled
		// second, 12 by default, so it works while time is stopped.
		if (panReady && OptionsManager.Instance.options.screenEdgePan && !locked) {

			if (Input.mousePosition.x > Screen.width - 3) {				
				target.transform.Translate (cameraSettings.panSpeed * Time.unscaledDeltaTime * 1.2f, 0.0f, 0.0f);
			}

			if (Input.mousePosition.x < 0 + 3) {				
				target.transform.Translate (-cameraSettings.panSpeed * Time.unscaledDeltaTime * 1.2f, 0.0f, 0.0f);
			}

			if (Input.mousePosition.y < 0 + 3) {				
				target.transform.Translate (0.0f, 0.0f, -cameraSettings.panSpeed * Time.unscaledDeltaTime * 1.2f);
			}

			if (Input.mousePosition.y > Screen.height - 3) {				
				target.transform.Translate (0.0f, 0.0f, cameraSettings.panSpeed * Time.unscaledDeltaTime * 1.2f);

			}

		}

		// keyboard

		if (panReady && !bugreporterActive && !locked) {
			
			// use axis
			float panSpeedFactor = 1f;

			if (smoothPanning) {				
				panSpeedFactor = 0.2f;
			}

			// Axis values move the pivot by a fixed amount per frame, with no time factor.
			float translationH = Input.GetAxis ("Horizontal") * panSpeedFactor;
			float translationV = Input.GetAxis ("Vertical") * panSpeedFactor;

			target.transform.Translate (translationH, 0, translationV);

			// use keypress

			float moveX = 0f;
			float moveXNeg = 0f;
			float moveY = 0f;
			float moveYNeg = 0f;

			bool moveCancel = false;

			// While left Alt, Control or Shift is held, key panning is skipped.
			if (Input.GetKey (KeyCode.LeftAlt) || Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.LeftShift)) {
				moveCancel = true;
			}

			if (Input.GetKeyUp (KeyCode.LeftAlt) || Input.GetKeyUp (KeyCode.LeftControl) || Input.GetKeyUp (KeyCode.LeftShift)) {
				moveCancel = false;
			}

			if (!moveCancel) {
				
				if (keyCameraLeft.Check()) {
					// Lerp clamps t to 1, and Time.time * 2 reaches 1 after half a second of game
					// time, so from then on each held key gives the full step of panSpeedFactor.
					moveXNeg = Mathf.Lerp (0.0f, -1 * panSpeedFactor, Time.time * 2);
				}

				if (keyCameraRight.Check()) {
					moveX = Mathf.Lerp (0.0f, 1 * panSpeedFactor, Time.time * 2);
				}

				if (keyCameraUp.Check()) {
					moveY = Mathf.Lerp (0.0f, 1 * panSpeedFactor, Time.time * 2);
				}

				if (keyCameraDown.Check()) {				
					moveYNeg = Mathf.Lerp (0.0f, -1 * panSpeedFactor, Time.time * 2);
				}
			
			}

			// Opposite keys cancel: left and right together give -1 + 1 = 0.
			target.transform.Translate (moveXNeg + moveX, 0.0f, moveY + moveYNeg);

		}

		// clamp position with maximum pan distance

		target.transform.position = new Vector3 (Mathf.Clamp(target.transform.position.x, -cameraSettings.minDistanceX, cameraSettings.maxDistanceX),
			0f,
			Mathf.Clamp(target.transform.position.z, -cameraSettings.minDistanceZ, cameraSettings.maxDistanceZ));

		// zoom

		if (!locked) {
			// Mouse
			distance = distance - (Input.GetAxis ("Mouse ScrollWheel") * cameraSettings.scrollSpeed );
			// A positive scroll axis times scrollSpeed lowers distance, which stays within minZoom
			// to maxZoom, 30 to 60 by default.
			distance = Mathf.Clamp (distance, cameraSettings.minZoom, cameraSettings.maxZoom);
		}

        // tempDistance never drops below minZoom plus aP, so the pose stops changing below 35
        // while field of view still follows distance. At 60: height 60, z -40.4, pitch 59.4
        // degrees.
        float tempDistance = Mathf.Clamp(distance, cameraSettings.minZoom + cameraSettings.aP, cameraSettings.maxZoom);
        float distanceOffset = (tempDistance - cameraSettings.minZoom ) / 5;
        float yOffset = 1.6f;
        // Pose and field of view ease by unscaled delta times zoomSpeed, so zoom settles while
        // time is stopped.
        mainCam.transform.localRotation = Quaternion.Lerp (mainCam.transform.localRotation, Quaternion.Euler (new Vector3(tempDistance - (tempDistance * (cameraSettings.aR)), 0f, 0f)), Time.unscaledDeltaTime * cameraSettings.zoomSpeed);  
        mainCam.transform.localPosition = Vector3.Lerp (mainCam.transform.localPosition, new Vector3(mainCam.transform.localPosition.x, tempDistance * 0.2f * 5f, -50f + distanceOffset * yOffset), Time.unscaledDeltaTime * cameraSettings.zoomSpeed);
		mainCam.fieldOfView = Mathf.Lerp (mainCam.fieldOfView, distance, Time.unscaledDeltaTime * cameraSettings.zoomSpeed);
		// Sensitivity tracks zoom: distance 30 gives 0.3 and 60 gives 0.6, so dragging covers more
		// ground zoomed out.
		cameraSettings.mouseSensitivity = distance * 0.1f * 0.1f;
		// Reset / focus

		if (keyCameraReset.Check() && !locked && !bugreporterActive) {
			follow = false;
			Focus ();
			
		}


		// Rotate

		if (keyCameraRotate.Check() && !locked && !bugreporterActive) {
            // Runs on each frame keyCameraRotate.Check passes and, like a drag, blocks edge and
            // key panning until release.
            OrbitCamera();						
			panReady = false;

			if (UnitSelection.Instance.selectionType == UnitSelection.SelectionType.PointAndClick) {
				CursorManager.Instance.SetCursorRotate();
			}
		}		


		// Each press turns the pivot 45 degrees; invertRotation swaps the directions.
		if (keyCameraRotateRight.CheckKeyDown() && !bugreporterActive) {
			if (!OptionsManager.Instance.options.invertRotation) {
				RotateCamera (0);
			} else {
				RotateCamera (1);
			}
		}

		if (keyCameraRotateLeft.CheckKeyDown() && !bugreporterActive) {
			if (!OptionsManager.Instance.options.invertRotation) {
				RotateCamera (1);
			} else {
				RotateCamera (0);
			}
		} 
			

		// Mouseup to reset cursor to normal		
		if (keyCameraPan.CheckKeyUp() || keyCameraRotate.CheckKeyUp() && !locked) {
			// Re-enables edge and key panning and restores the normal cursor.
			panReady = true;
			screenPanning = false;
			if (UnitSelection.Instance.selectionType == UnitSelection.SelectionType.PointAndClick) {
				CursorManager.Instance.SetCursorNormal();
			}
		}

	}

	public void Focus()
	{
		FocusDelay(0.5f, 0f);
	}

	public void FocusRotate(float _yRotation)
	{
		FocusDelay(0.5f, _yRotation);
	}

	/// <summary>
	/// Zeroes mainCam's local x, then over _delay seconds tweens the pivot to the rig origin at the
	/// given yaw and distance to defaultZoom; HandleMouse's zoom step then eases the camera to
	/// match. Orbit angles reset so the next orbit starts from zero.
	/// </summary>
	public void FocusDelay(float _delay, float _yRotation)
	{		
		mainCam.transform.localPosition = new Vector3 (0f, mainCam.transform.localPosition.y, mainCam.transform.localPosition.z);
		Sequence seq = DOTween.Sequence ();
		seq.Append (target.transform.DOLocalMove(new Vector3(0f, 0f, 0f), _delay, false));
		seq.Insert (0f, target.transform.DOLocalRotate(new Vector3(0f, _yRotation, 0f), _delay, RotateMode.Fast));
		seq.Insert (0, DOTween.To (() => distance, x => distance = x, cameraSettings.defaultZoom, _delay));
		seq.SetUpdate (true);		
		seq.Play ();
		xDeg = 0f;
		yDeg = 0f;
	}

	/// <summary>
	/// In half a second, moves the rig to 10 local units behind the slot's crew target along its
	/// forward axis, turns the pivot to the slot's yaw minus 45, and tweens distance to maxZoom.
	/// </summary>
	public void RotateToMonolithSlot(MonolithSlotPointerEvents _slot)
	{						
		mainCam.transform.localPosition = new Vector3 (0f, mainCam.transform.localPosition.y, mainCam.transform.localPosition.z);
		Sequence seq = DOTween.Sequence ();
		Quaternion rotateTo = Quaternion.LookRotation(_slot.crewTarget.gameObject.transform.position - target.transform.position);
        Vector3 moveTo = _slot.crewTarget.transform.TransformPoint(-Vector3.forward * 10);
        seq.Append(transform.DOMove(moveTo, 0.5f, false));
		seq.Insert(0f, target.transform.DOLocalRotate(new Vector3(0f, _slot.gameObject.transform.localEulerAngles.y - 45, 0f), 0.5f, RotateMode.Fast));
		seq.Insert(0, DOTween.To (() => distance, x => distance = x, cameraSettings.maxZoom, 0.5f));
		seq.SetUpdate (true);		
		seq.Play ();
		xDeg = 0f;
		yDeg = 0f;
    }
	
	/// <summary>
	/// _dir 0 turns the pivot's yaw by -45 and any other value by +45; FastBeyond360 tweens the
	/// full change even past 360.
	/// </summary>
	void RotateCamera (int _dir)
	{
		if (cameraRotationComplete == false) {
			cameraRotationComplete = true;
			Vector3 temp = target.transform.localEulerAngles;
			if (_dir == 0)
            {
                temp = new Vector3(temp.x, temp. y - 45, temp.z);
                target.transform.DOLocalRotate(temp, 0.5f, RotateMode.FastBeyond360).OnComplete(RotateComplete).SetUpdate (true);
			} 
            else
            {
				temp = new Vector3(temp.x, temp. y + 45, temp.z);
                target.transform.DOLocalRotate(temp, 0.5f, RotateMode.FastBeyond360).OnComplete(RotateComplete).SetUpdate (true);
				
			}
		}
	}

	void RotateComplete ()
	{
		cameraRotationComplete = false;
	}


	public void FocusObject(Vector3 _pos)
	{
		transform.DOMove(_pos, 0.4f, false).SetUpdate(true);
	}


	/// <summary>
	/// After _delay, moves the rig to the object's position at that time, then starts following;
	/// distance tweens to minZoom meanwhile. The ids let AbortFocusAndFollow kill both before
	/// following begins; once on, a drag pan or reset clears follow.
	/// </summary>
	public void FocusObjectAndFollow(GameObject _target, float _delay)
	{
		transform.DOMove(_target.transform.position, 0.5f, false).SetUpdate(true).SetDelay(_delay).OnComplete(()=> FollowTarget(_target)).SetId("FocusCameraTween1");
		DOTween.To(() => distance, x => distance = x, cameraSettings.minZoom, 0.5f).SetDelay(_delay).SetId ("FocusCameraTween2");
	}


	public void AbortFocusAndFollow()
	{
		DOTween.Kill("FocusCameraTween1");
		DOTween.Kill("FocusCameraTween2");
	}

	void FollowTarget(GameObject _target)
	{		
		follow = true;
		followTarget = _target;
	}

	/// <summary>
	/// Orbits the camera.
	/// </summary>
	void OrbitCamera()      
	{
        // Mouse axes times orbitSpeed times 0.06, 12 degrees per axis unit by default, accumulate
        // into yaw and pitch; invertRotation flips both signs.
        if (!OptionsManager.Instance.options.invertRotation)
        {
            yDeg -= Input.GetAxis("Mouse Y") * cameraSettings.orbitSpeed * 0.06f;
            xDeg += Input.GetAxis("Mouse X") * cameraSettings.orbitSpeed * 0.06f;
        }
        else
        {
            yDeg -= (Input.GetAxis("Mouse Y") * cameraSettings.orbitSpeed * 0.06f) * -1;
            xDeg += (Input.GetAxis("Mouse X") * cameraSettings.orbitSpeed * 0.06f) * -1;
        }		
		yDeg = ClampAngle (yDeg, cameraSettings.orbitYMinLimit, cameraSettings.orbitYMaxLimit);
		desiredRotation = Quaternion.Euler (yDeg, xDeg, 0);
		currentRotation = transform.localRotation;
		// Moves a fraction of the way each frame: at 60 fps, 1/60 times 10 is about 0.17, whether
		// or not time is scaled.
		rotation = Quaternion.Lerp (currentRotation, desiredRotation, DeltaTimeIndependent * cameraSettings.orbitDampening);
		transform.localRotation = rotation;

	}

	public void DisableRaycaster()
	{
		cameraRaycaster.enabled = false;
	}

	public void EnableRaycaster()
	{
		cameraRaycaster.enabled = true;
	}

	void CollisionCheck()
	{

		// spherical raycast
		Vector3[] raycastDirections = GetSphereDirections(6);
		int rayDistance = 2;

		for (int i = 0; i < raycastDirections.Length; i++) {
			
			RaycastHit hit;

			if (Physics.Raycast (mainCam.transform.position, raycastDirections[i], out hit, rayDistance, collisionCheckLayer)) {
				
				Debug.DrawRay (mainCam.transform.position, raycastDirections [i], Color.blue); 
				Vector3 contactPoint = Vector3.Lerp (hit.point, mainCam.transform.position, 1);
				mainCam.transform.position = contactPoint;

			}

		}

	}

	/// <summary>
	/// Spreads unit vectors over a sphere: y steps evenly between -1 and 1 and each point turns by
	/// the golden angle around y. With 6, inc is 1/3 and y runs -5/6, -1/2, -1/6, 1/6, 1/2, 5/6.
	/// </summary>
	Vector3[] GetSphereDirections(int numDirections) {
		// The golden angle
		float PHI = Mathf.PI * (3 - Mathf.Sqrt(5));

		float inc = 2.0f / numDirections;

		Vector3[] directions = new Vector3[numDirections];
		for (int i = 0; i < numDirections; i++) {
			float y = i * inc - 1 + inc / 2;

			float r = Mathf.Sqrt(1 - y * y);
			float phi = i * PHI;

			float x = (float)(Mathf.Cos(phi) * r);
			float z = (float)(Mathf.Sin(phi) * r);

			directions[i] = new Vector3(x, y, z);
		}
		return directions;
	}
    
	/// <summary>
	/// Wraps by at most one turn, then clamps: -365 becomes -5, which stays -5 within limits of -10
	/// to 10.
	/// </summary>
	float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360F) {
			angle += 360F;
		} else if (angle > 360f) {
			angle -= 360F;
		}

		return Mathf.Clamp(angle, min, max);
	}

	#region Save / Load

	/// <summary>
	/// Returns null, not defaults, for a missing file, which Start checks. A JSON null also yields
	/// null.
	/// </summary>
	public static CameraSettings LoadSettings(string _path)
	{
        CameraSettings _settings = new CameraSettings();
		if (!File.Exists(_path)) {
			return null;
		} else {
			StreamReader _reader = new StreamReader(_path);
            string dataAsJson = _reader.ReadToEnd();
			_reader.Close();
            _settings = JsonConvert.DeserializeObject<CameraSettings>(dataAsJson);
		}
        return _settings;
	}

	public void SaveSettings()
	{
		Save(BuildSaveLoadPath(fileName));
	}

	/// <summary>
	/// Overwrites any existing file with indented JSON; File.WriteAllText throws if the settings
	/// folder does not exist.
	/// </summary>
	private void Save(string _path)
	{
		saveContent = string.Empty;
        JsonSerializerSettings jsonSettings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };
        var json = JsonConvert.SerializeObject(cameraSettings, Formatting.Indented, jsonSettings);
        File.WriteAllText(_path, json);

	}

	/// <summary>
	/// Builds streamingAssetsPath/DLC/dlcName/Levels/level/settings/cameranavigation.json, so each
	/// level has its own file and LevelName must be set before Start.
	/// </summary>
	private string BuildSaveLoadPath(string _name)
	{
		string _path = string.Empty;

		_path = Path.Combine(
			Path.Combine(
				Path.Combine(
					Path.Combine(
						Path.Combine(
							Path.Combine(Application.streamingAssetsPath, "DLC"), LevelName.Instance.dlcName), "Levels"), LevelName.Instance.level), "settings"), _name + fileExtension);
		return _path;
	}

	/// <summary>
	/// deltaTime divided by timeScale undoes scaling: 0.008 at scale 0.5 gives 0.016. At scale 0
	/// deltaTime is zero, so real time since the previous frame's stamp is used.
	/// </summary>
	public float DeltaTimeIndependent 
	{ 
		get 
		{ 
			if (Time.timeScale > 0)
				return Time.deltaTime / Time.timeScale; 
			else        
				return Time.realtimeSinceStartup - prevRealTime;        
		} 
	}

	#endregion

	#region Analog Interference
	/// <summary>
	/// Enables the analog effect, tweens Distortion to -1.5 over half a second on scaled time, and
	/// moves the rig to the object.
	/// </summary>
	public void CameraDistortionIn(GameObject _focusObject)
	{
		analogFX.enabled = true;
		DOTween.To(() => analogFX.Distortion, x => analogFX.Distortion = x, -1.5f, 0.5f);
		FocusObject(_focusObject.transform.position);
	}

	/// <summary>
	/// Clears distortion at once and turns the effect off.
	/// </summary>
	public void ResetCameraDistortion()
	{
		analogFX.Distortion = 0.0f;
		analogFX.enabled = false;
	}

	#endregion



}
