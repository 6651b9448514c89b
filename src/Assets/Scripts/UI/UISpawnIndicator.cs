/*
 * Keeps an on-screen marker for one spawner. SetupIndicator builds the marker on the overlay
 * canvas once, caches its arrows, its UIIndicator and its UISpawnerInformation, and starts the
 * CheckPath coroutine. Each frame, LateUpdate places the marker over the spawner, or clamps it to
 * a screen edge if the spawner is off screen, for as long as isActive is true. CheckPath polls
 * enemyCount and WaveManager data to switch the path renderers and arrows between a live state, a
 * countdown state and an idle state. SetTimer runs a radial countdown tween, and StopIndicator
 * kills the coroutine and the tween and resets the flags.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;

public class UISpawnIndicator : MonoBehaviour {

	public Canvas canvas;
	public Image indicator;
	public GameObject icon;
	/// <summary>
	/// Compared with KilledEvent.spawnIndex, and used as an index into WaveManager's
	/// spawnGroupTimes and spawners, so it must be a valid index for both.
	/// </summary>
	public int spawnerIndex;
	/// <summary>
	/// Decremented on each kill from this spawner, with no floor. CheckPath treats any value above
	/// zero as enemies on the way and resets any other value to 0.
	/// </summary>
	public int enemyCount;
	public bool useRotation;
	/// <summary>
	/// The four edge offsets scale the clamped edge coordinate in PlaceOffscreen; a value of 1
	/// keeps the marker exactly on the 70% bound.
	/// </summary>
	public float offsetUp;
	public float offsetDown;
	public float offsetLeft;
	public float offsetRight;

	/// <summary>
	/// EnemyKill reads only paths[0], so at least one entry must exist before kills arrive.
	/// </summary>
	public List<Paths> paths = new List<Paths>();

	[System.Serializable]
	public class Paths {
		public PathRenderer pathRenderer;
		public Paths(PathRenderer _renderer) {
			pathRenderer = _renderer;
		}
	}

	/// <summary>
	/// Minimum number of seconds between CheckPath evaluations; the coroutine itself still resumes
	/// every frame.
	/// </summary>
	public float scanInterval = 0.2f;
	private float nextScan;

	/// <summary>
	/// Recomputed in LateUpdate so that resolution changes are followed.
	/// </summary>
	private Vector3 screenCenter = new Vector3(Screen.width, Screen.height, 0f) * 0.5f;
	/// <summary>
	/// The marker is instantiated at this point, and its x and y also act as the right and top
	/// on-screen margins in PlaceIndicators.
	/// </summary>
	public Vector3 offScreen = new Vector3(100, 100, 0);
	public Image indicatorImage;
	public UIIndicator uiIndicator;
	private UISpawnerInformation indicatorInformation;
	public float spawnRadius = 2f;

	private Rect centerRect;
	private Bounds bounds;
	private Vector3 position;

	private Color colorEnabled = new Color(1,1,1,1);
	/// <summary>
	/// An alpha of 0 hides an arrow while leaving its GameObject active.
	/// </summary>
	private Color colorDisabled = new Color(1,1,1,0);

	public bool isActive;

	private Image leftArrow;
	private Image rightArrow;
	private Image upArrow;
	private Image downArrow;
	public Camera mainCamera;

	public bool spawnEarlyOK = true;
	/// <summary>
	/// True while the countdown tween runs; it stops HideIndicator from showing completion and
	/// keeps CheckPath from restarting the timer.
	/// </summary>
	private bool timerActive;
	/// <summary>
	/// While true, CheckPath skips its scans so that the state set by SetActiveOverwrite is not
	/// overwritten.
	/// </summary>
	private bool isOverwrite;
	private CoroutineHandle checkPathIE;

	public void OnEnable() {
		EventManager.instance.AddListener<KilledEvent>(EnemyKill);
	}


	public void OnDisable() {
		EventManager.instance.RemoveListener<KilledEvent>(EnemyKill);
	}


	/// <summary>
	/// Passing true enables each line renderer and clears visibilityOverride; passing false does
	/// the reverse. Entries with a null path, renderer or line renderer are skipped.
	/// </summary>
	public void SetVisibilityOverride(bool _visibility) {
		for (int i = 0; i < paths.Count; i++) {
			if (paths[i] != null && paths[i].pathRenderer != null && paths[i].pathRenderer.lr != null) {
				paths[i].pathRenderer.visibilityOverride = !_visibility;
				paths[i].pathRenderer.lr.enabled = _visibility;
			}
		}
	}



	/// <summary>
	/// indicate that an enemy is on its way
	/// </summary>
	public void SetupIndicator(bool _blink) {
		// The marker is built only on the first call; later calls reuse it and only re-arm the
		// radar, the camera and the coroutine.
		if (uiIndicator == null) {
			canvas = GameObject.Find("UICanvasOverlay").GetComponent<Canvas>();
			indicatorImage = Instantiate(indicator, offScreen, Quaternion.Euler(new Vector3(0, 0, 0))) as Image;
			indicatorImage.rectTransform.SetParent(canvas.transform, true);
			// Moving the marker to the first sibling draws it behind the other overlay elements.
			indicatorImage.rectTransform.SetAsFirstSibling();
			indicatorImage.rectTransform.localScale = new Vector3(1, 1, 1);
			centerRect.width = Screen.width / 2;
			centerRect.height = Screen.height / 2;
			centerRect.position = new Vector2(screenCenter.x - (centerRect.width / 2), screenCenter.y - (centerRect.height / 2));

			// The marker prefab needs children named left, right, up and down, each with an Image
			// component, or these lookups throw.
			leftArrow = indicatorImage.transform.Find("left").GetComponent<Image>();
			rightArrow = indicatorImage.transform.Find("right").GetComponent<Image>();
			upArrow = indicatorImage.transform.Find("up").GetComponent<Image>();
			downArrow = indicatorImage.transform.Find("down").GetComponent<Image>();

			indicatorInformation = indicatorImage.GetComponent<UISpawnerInformation>();
			indicatorInformation.spawnerIndex = spawnerIndex;
			uiIndicator = indicatorImage.GetComponent<UIIndicator>();
			uiIndicator.spawnEarlyOK = spawnEarlyOK;
		}

		if (_blink) {
			uiIndicator.ActivateRadar();
		}
		mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		isActive = true;
		// CancelWith ties this coroutine to this GameObject; StopIndicator kills it through the
		// stored handle.
		checkPathIE = Timing.RunCoroutine(CheckPath().CancelWith(gameObject));
		uiIndicator.SetArrowDeactive();
	}

	public void StopIndicator() {
		Timing.KillCoroutines(checkPathIE);
		enemyCount = 0;
		for (int i = 0; i < paths.Count; i++) {
			paths[i].pathRenderer.DisablePathRenderer(false);
		}
		uiIndicator.SetArrowDeactive();
		// The tween id includes the marker's instance ID, so only this spawner's countdown is
		// killed.
		DOTween.Kill("indicatorTimerTween" + uiIndicator.transform.GetInstanceID(), false);
		isActive = false;
		timerActive = false;
		isOverwrite = false;
	}

	private void HideIndicator() {
		if (!timerActive) {
			uiIndicator.ShowPathCompleted();
		}
	}

	/// <summary>
	/// isOverwrite is set before the renderers change, which stops the scan loop from reverting
	/// them.
	/// </summary>
	public void SetActiveOverwrite(bool _active) {
		isOverwrite = true;
		for (int i = 0; i < paths.Count; i++) {
			paths[i].pathRenderer.SetActiveOverwrite(_active);
		}
	}

	/// <summary>
	/// Returns control to CheckPath; each renderer is disabled using the current isActive flag.
	/// </summary>
	public void SetDeactiveOverwrite() {
		isOverwrite = false;
		for (int i = 0; i < paths.Count; i++) {
			paths[i].pathRenderer.DisablePathRenderer(isActive);
		}
	}

	/// <summary>
	/// Does nothing until SetupIndicator has created indicatorImage. The path width uses the
	/// groupStrength from the last SetTimer call, which is 0 when CheckPath started that timer.
	/// </summary>
	public void ActivateIndicator(bool _blink) {
		if (indicatorImage != null) {
			indicatorImage.gameObject.SetActive(true);
			if (_blink) {
				if (uiIndicator == null) {
					uiIndicator = indicatorImage.GetComponent<UIIndicator>();
				}
				uiIndicator.ActivateRadar();
				uiIndicator.SetArrowActive();
			}
			for (int i = 0; i < paths.Count; i++) {
				paths[i].pathRenderer.SetDifficultyWidth(groupStrength);
			}
		}
	}
	private float groupStrength;

	/// <summary>
	/// Requires SetupIndicator to have run first, because indicatorImage and uiIndicator are used
	/// without null checks.
	/// </summary>
	public void SetTimer(float _delay, bool _coffeetime, bool _passiveTimer, float _groupStrength, WaveManager.SpawnDifficulty _spawnDifficulty) {
		indicatorImage.gameObject.SetActive(true);
		uiIndicator.ShowIndicatorButton(_coffeetime, _passiveTimer);
		groupStrength = _groupStrength;

		if (!isActive) {
			for (int i = 0; i < paths.Count; i++) {
				paths[i].pathRenderer.isActive = false;
				paths[i].pathRenderer.SetActive(false);
			}
		}

		// Killing any running countdown first means only one tween, and one OnComplete, exists for
		// each marker.
		DOTween.Kill("indicatorTimerTween" + uiIndicator.transform.GetInstanceID(), false);
		timerActive = true;
		// A zero delay becomes 0.4 s, so SetTimer(0, …) still shows a short 1→0 fill and still
		// calls DeactivateAfterTimer.
		if (_delay == 0) {
			_delay = 0.4f;
		}
		uiIndicator.gfxProgress.fillAmount = 1f;


		uiIndicator.gfxProgress.DOFillAmount(0, _delay).SetEase(Ease.Linear).SetId("indicatorTimerTween" + uiIndicator.transform.GetInstanceID()).OnComplete(()=> {
			DeactivateAfterTimer();
		});
		uiIndicator.SetArrowActive();
	}

	/// <summary>
	/// timerActive is cleared before ActivateIndicator, so the next scan is free to show the live
	/// or idle state.
	/// </summary>
	void DeactivateAfterTimer() {
		timerActive = false;
		ActivateIndicator(true);
		uiIndicator.HideIndicatorButton();
		MasterAudio.PlaySoundAndForget("alarm");
	}

	void EnemyKill(KilledEvent _event) {
		if (_event.spawnIndex == spawnerIndex) {
			enemyCount--;
			paths[0].pathRenderer.RemovePointsFromPathWidth(_event.id);
		}
	}

	void LateUpdate() {
		if (isActive) {
			if (indicatorImage != null) {
				screenCenter = new Vector3(Screen.width, Screen.height, 0) * 0.5f;
				PlaceIndicators();
			}
		}
	}

	/// <summary>
	/// Waits 4 s, then resumes every frame. When there are enemies it shows the paths, the marker
	/// and the glow. Otherwise it handles each path: on the last group it disables the path, while
	/// a countdown runs it hides the path, and if the spawner has a countdown above 0 with
	/// currentSlot above 0 it starts a passive timer; if none of these apply it deactivates. Once
	/// the first path starts the timer, timerActive is true, so any remaining paths take the
	/// countdown branch.
	/// </summary>
	IEnumerator<float> CheckPath() {
		yield return Timing.WaitForSeconds(4f);
		while (true) {
			if (Time.time > nextScan && !isOverwrite) {
				nextScan = Time.time + scanInterval;
				if (enemyCount > 0) {

					for (int i = 0; i < paths.Count; i++) {
						paths[i].pathRenderer.SetActive(true);
					}
					indicatorImage.gameObject.SetActive(true);
					uiIndicator.ActivateGlow();
				} else {
					for (int i = 0; i < paths.Count; i++) {
						if (WaveManager.Instance.spawnGroupTimes[spawnerIndex].isLastGroup) {
							paths[i].pathRenderer.DisablePathRenderer(false);
							HideIndicator();
						} else {
							if (timerActive) {
								paths[i].pathRenderer.SetActive(false);
								uiIndicator.SetArrowActive();
							} else {
								enemyCount = 0;
								if (WaveManager.Instance.waves.spawners[spawnerIndex].countdown > 0 && WaveManager.Instance.waves.spawners[spawnerIndex].currentSlot > 0) {
									paths[i].pathRenderer.SetActive(false);
									uiIndicator.SetArrowActive();
									SetTimer(WaveManager.Instance.waves.spawners[spawnerIndex].countdown, false, true, 0, WaveManager.SpawnDifficulty.easy);
								} else {
									paths[i].pathRenderer.SetDeactive();
									uiIndicator.SetArrowDeactive();
								}
							}
						}
					}
					uiIndicator.DeactivateGlow();
				}
			}
			// A yield of 0f waits one frame.
			yield return 0f;
		}
	}

	/// <summary>
	/// With a 1920×1080 screen and offScreen at (100,100), the marker stays on the spawner while x
	/// is within [100,1820] and y is within [100,980]; outside that range it goes to the edge.
	/// </summary>
	private void PlaceIndicators() {
		position = gameObject.transform.position;
		if (mainCamera == null) {
			return;
		}
		Vector3 _screenPos = mainCamera.WorldToScreenPoint(position);

		if (_screenPos.x > Screen.width - offScreen.x || _screenPos.x < 100 || _screenPos.y < 100 || _screenPos.y > Screen.height - offScreen.y) {
			PlaceOffscreen(_screenPos);
		} else {
			leftArrow.color = colorDisabled;
			rightArrow.color = colorDisabled;
			upArrow.color = colorDisabled;
			downArrow.color = colorDisabled;
			indicatorImage.rectTransform.position = _screenPos;
		}
	}



	/// <summary>
	/// After centring, the angle is shifted by −90°, which makes _cos equal y/r and _sin equal
	/// −x/r, so _cos &gt; 0 means the spawner is above centre and _m equals −y/x.
	/// </summary>
	void PlaceOffscreen(Vector3 _screenPos) {
		// when spawnpoint is behind camera invert position
		if (_screenPos.z < 0f) {
			_screenPos *= -1f;
		}
		_screenPos -= screenCenter;
		float _angle = Mathf.Atan2(_screenPos.y, _screenPos.x);

		_angle -= 90 * Mathf.Deg2Rad;


		float _cos = Mathf.Cos(_angle);
		float _sin = Mathf.Sin(_angle);

		_screenPos = screenCenter + new Vector3(_sin * 150, _cos * 150, 0);
		// If the centred x is 0, _m becomes ±Infinity, and the up or down case yields an x of 0,
		// which centres the marker horizontally.
		float _m = _cos / _sin;

		// The marker is kept inside a box at 70% of the half-screen size, which is (672,378) on a
		// 1920×1080 screen.
		Vector3 _screenBounds = screenCenter * 0.7f;

		// The top or bottom edge is chosen first, and the left or right edge replaces it when the
		// projected x falls outside the box. Example: a centred offset of (1000,200) gives an up x
		// of 1890, which is more than 672, so the point becomes (672, 134.4) on the right edge, or
		// (1632, 674.4) on screen.
		if (_cos > 0) {
			_screenPos = new Vector3(-_screenBounds.y / _m, _screenBounds.y * offsetUp, 0);
			upArrow.color = colorEnabled;
			downArrow.color = colorDisabled;
			leftArrow.color = colorDisabled;
			rightArrow.color = colorDisabled;
			indicatorInformation.screenPos = UISpawnIndicatorTextRect.screenPos.up;
		} else {
			_screenPos = new Vector3(_screenBounds.y / _m, -_screenBounds.y * offsetDown, 0);
			upArrow.color = colorDisabled;
			downArrow.color = colorEnabled;
			leftArrow.color = colorDisabled;
			rightArrow.color = colorDisabled;
			indicatorInformation.screenPos = UISpawnIndicatorTextRect.screenPos.down;
		}

		if (_screenPos.x > _screenBounds.x) {
			_screenPos = new Vector3(_screenBounds.x * offsetRight, -_screenBounds.x * _m, 0);
			upArrow.color = colorDisabled;
			downArrow.color = colorDisabled;
			leftArrow.color = colorDisabled;
			rightArrow.color = colorEnabled;
			indicatorInformation.screenPos = UISpawnIndicatorTextRect.screenPos.right;
		} else if (_screenPos.x < -_screenBounds.x) {
			_screenPos = new Vector3(-_screenBounds.x * offsetLeft, _screenBounds.x * _m, 0);
			upArrow.color = colorDisabled;
			downArrow.color = colorDisabled;
			leftArrow.color = colorEnabled;
			rightArrow.color = colorDisabled;
			indicatorInformation.screenPos = UISpawnIndicatorTextRect.screenPos.left;
		}
		_screenPos += screenCenter;
		indicatorImage.rectTransform.position = _screenPos;
		// The angle is in radians, so it is converted; a value of 0 means the marker points up.
		if (useRotation) {
			indicatorImage.rectTransform.rotation = Quaternion.Euler(0, 0, _angle * Mathf.Rad2Deg);
		}
	}
}
