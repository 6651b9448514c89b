/*
 * Shows a marker for a building, placed at this object's position plus targetOffset on screen, or
 * pushed toward the screen edge with a direction arrow when that point is near the edge, off
 * screen or behind the camera. ShowWarningIndicator builds the marker from the UI pool on first
 * use or after Despawn, starts a looping glow tween and may sound an alarm; LateUpdate then
 * repositions it each frame while visible. HideWarningIndicator stops the glow and rearms the
 * alarm.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PathologicalGames;

public class UIWarningIndicator : MonoBehaviour
{
	//variables
	public GameObject indicatorPrefab;
	public GameObject indicator;
	public Image indicatorImage;
	public bool useRotation;
	public Vector3 targetOffset;
	public Vector3 offScreen = new Vector3(100, 100, 0);
	public Image healthbar;

	Building building;
	Camera mainCamera;
	Image leftArrow;
	Image rightArrow;
	Image upArrow;
	Image downArrow;
	Image glowImage;
	Rect centerRect;
	Canvas canvas;
	Vector3 targetPosition;
	bool ready;
	bool isVisible;
	bool warningSound;
	float lastWarningSound;

	/// <summary>
	/// Scale the edge coordinate in PlaceOffscreen: up and down scale y, left and right scale x.
	/// </summary>
	float offsetUp = 1.05f;     // offsets indicator for nicer look
	float offsetDown = 1.26f;   // offsets indicator for nicer look
	float offsetLeft = 1.33f;   // offsets indicator for nicer look
	float offsetRight = 1.33f;  // offsets indicator for nicer look


	Color colorEnabled = new Color(1f, 1f, 1f, 1f);
	Color colorDisabled = new Color(1f, 1f, 1f, 0f);
	Vector3 screenCenter;

	float warningSoundInterval = 5f;



	public void ShowWarningIndicator(Building _building)
	{
		building = _building;
		targetOffset = _building.prop.centerObject.transform.localPosition;


		if (!ready || indicator == null)
		{
			Setup();
			// Pushes the first alarm back: with Setup at t = 3 this becomes 8, and the alarm waits
			// until t > 13.
			lastWarningSound = Time.time + warningSoundInterval;
		}
		if (indicator != null)
		{
			glowImage.DOFade(1f, 0.2f).SetLoops(-1, LoopType.Yoyo).SetId(_building.instanceIDINT + "warningIndicatorTween");
			indicator.SetActive(true);
			isVisible = true;
		}
		// warningSound blocks repeats until HideWarningIndicator clears it; the time check spaces
		// alarms at least warningSoundInterval apart.
		if (!warningSound && Time.time > lastWarningSound + warningSoundInterval)
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("alarm2");
			warningSound = true;
			lastWarningSound = Time.time;
		}
	}

	public void HideWarningIndicator()
	{
		if (indicator != null)
		{
			indicator.SetActive(false);
		}
		DG.Tweening.DOTween.Kill(building.instanceIDINT + "warningIndicatorTween");
		isVisible = false;
		warningSound = false;
	}

	public void Despawn()
	{
		if (indicator != null)
			PoolManager.Pools["UI"].Despawn(indicator.transform);
		ready = false;
	}

	public void Setup()
	{
		GameObject goCanvas = GameObject.Find("UICanvasOverlay");
		// Returning before the spawn leaves ready false, so the next Show tries Setup again.
		if (goCanvas == null)
			return;

		canvas = goCanvas.GetComponent<Canvas>();
		mainCamera = CameraNavigation.Instance.mainCam;

		Transform spawned = PoolManager.Pools["UI"].Spawn(indicatorPrefab, offScreen, Quaternion.identity);
		indicator = spawned.gameObject;
		indicatorImage = indicator.GetComponent<Image>();

		indicatorImage.rectTransform.SetParent(canvas.transform, true);
		indicatorImage.rectTransform.SetAsFirstSibling();
		indicatorImage.rectTransform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
		screenCenter = new Vector3(Screen.width, Screen.height, 0f) * 0.5f;
		// The middle half of the screen, e.g. 1920x1080 gives 960x540 starting at (480, 270).
		centerRect.width = (Screen.width / 2);
		centerRect.height = (Screen.height / 2);
		centerRect.position = new Vector2(screenCenter.x - centerRect.width / 2, screenCenter.y - centerRect.height / 2);

		leftArrow = indicatorImage.transform.Find("left").GetComponent<Image>();
		rightArrow = indicatorImage.transform.Find("right").GetComponent<Image>();
		upArrow = indicatorImage.transform.Find("up").GetComponent<Image>();
		downArrow = indicatorImage.transform.Find("down").GetComponent<Image>();
		glowImage = indicatorImage.transform.Find("glow").GetComponent<Image>();
		ready = true;
	}
	void LateUpdate()
	{
		if (!isVisible)
			return;
		PlaceIndicators();
	}
	void PlaceIndicators()
	{
		targetPosition = transform.position + targetOffset;
		screenCenter = new Vector3(Screen.width, Screen.height, 0f) * 0.5f;
		if (mainCamera == null)
			return;

		// Points within offScreen.x or offScreen.y of the right or top edge, or 100 pixels of the
		// left or bottom, go to the edge path; with the default (100, 100) on a 1920-wide screen,
		// x = 1850 does.
		Vector3 screenPos = mainCamera.WorldToScreenPoint(targetPosition);
		// condition added to fix the cutting off of indicator
		if (screenPos.x > Screen.width - offScreen.x || screenPos.x < 100 || screenPos.y < 100 || screenPos.y > Screen.height - offScreen.y)
		{
			PlaceOffscreen(screenPos);
		}
		else
		{
			leftArrow.color = colorDisabled;
			rightArrow.color = colorDisabled;
			upArrow.color = colorDisabled;
			downArrow.color = colorDisabled;

			indicatorImage.rectTransform.position = screenPos;
		}
	}
	void PlaceOffscreen(Vector3 _screenPos)
	{
		// Mirroring a point behind the camera makes the arrow point toward the target rather than
		// away.
		if (_screenPos.z < 0) _screenPos *= -1;		// behind camera
		_screenPos -= screenCenter;
		// atan2 calculates the individual quadrants
		float angle = Mathf.Atan2(_screenPos.y, _screenPos.x);
		// After this shift cos equals the offset's y / length and sin equals -x / length, so cos >
		// 0 means above center and m = cos / sin = -y / x.
		angle -= Mathf.PI / 2;
		float cos = Mathf.Cos(angle);
		float sin = Mathf.Sin(angle);
		// fixed size of 150 instead of trigonometric calculation
		_screenPos = screenCenter + new Vector3(sin * 150, cos * 150, 0);
		float m = cos / sin;
		Vector3 screenBounds = screenCenter * 0.7f;
		// At 1920x1080 the center is (960, 540) and bounds (672, 378); an offset of (400, 800)
		// gives m = -2, so x = 189, y = 378 · 1.05 = 396.9 with the up arrow, landing at (1149,
		// 936.9).
		if (cos > 0)
		{
			_screenPos = new Vector3(-screenBounds.y / m, screenBounds.y * offsetUp, 0f);
			upArrow.color = colorEnabled;
			downArrow.color = colorDisabled;
			leftArrow.color = colorDisabled;
			rightArrow.color = colorDisabled;
		}
		else
		{
			_screenPos = new Vector3(screenBounds.y / m, -screenBounds.y * offsetDown, 0f);
			upArrow.color = colorDisabled;
			downArrow.color = colorEnabled;
			leftArrow.color = colorDisabled;
			rightArrow.color = colorDisabled;
		}
		// When the top or bottom point passes a side bound, the marker moves to that side at the
		// line's height there, with x scaled by 1.33.
		if (_screenPos.x > screenBounds.x)  // out to the right
		{
			_screenPos = new Vector3(screenBounds.x * offsetRight, -screenBounds.x * m, 0f);
			upArrow.color = colorDisabled;
			downArrow.color = colorDisabled;
			leftArrow.color = colorDisabled;
			rightArrow.color = colorEnabled;
		}
		else if (_screenPos.x < -screenBounds.x)// out to the left
		{
			_screenPos = new Vector3(-screenBounds.x * offsetLeft, screenBounds.x * m, 0f);
			upArrow.color = colorDisabled;
			downArrow.color = colorDisabled;
			leftArrow.color = colorEnabled;
			rightArrow.color = colorDisabled;
		}
		_screenPos += screenCenter;
		indicatorImage.rectTransform.position = _screenPos;
		// A target straight above center gives angle 0, so no rotation.
		if (useRotation)
			indicatorImage.rectTransform.rotation = Quaternion.Euler(0f, 0f, angle * Mathf.Rad2Deg);
	}
}
