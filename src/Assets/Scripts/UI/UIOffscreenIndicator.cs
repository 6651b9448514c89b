/*
 * Keeps a pulsing marker on the screen edge, pointing to a unit group's centre while that centre
 * is off screen. Create makes a host object, assigns the group and calls Setup. Setup adds the
 * marker image to the overlay canvas behind its siblings, loops its growth and fade on unscaled
 * time, and parents the host under _SceneUI. Each LateUpdate then projects the centre and either
 * parks the marker off screen or places it through PlaceOffscreen.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using Apex.Units;
using DG.Tweening;

public class UIOffscreenIndicator : MonoBehaviour {
	
	public Canvas canvas;
	Image offSprite;
	Rect centerRect;
	Bounds bounds;

	bool isReady = false;
	Vector3 screenCenter = new Vector3(Screen.width, Screen.height, 0) * 0.5f;
	Vector3 offScreen = new Vector3(-100, -100, 0);
	bool displayOffscreen = true;
	public DefaultTransientUnitGroup unitGrp;

	public static UIOffscreenIndicator Create(DefaultTransientUnitGroup _grp)
	{
		GameObject go = new GameObject ("offscreenIndicator");
		UIOffscreenIndicator ind = go.AddComponent<UIOffscreenIndicator> ();
		ind.unitGrp = new DefaultTransientUnitGroup (_grp.count);
		ind.unitGrp = _grp;
		ind.Setup ();
		return ind;
	}


	public void Setup()
	{
		canvas = GameObject.Find ("UICanvasOverlay").GetComponent<Canvas>();
		offSprite = new GameObject ("offSprite").AddComponent<Image> ();
		offSprite.rectTransform.SetParent (canvas.transform, true);
		offSprite.rectTransform.SetAsFirstSibling ();

		centerRect.width = Screen.width / 2;
		centerRect.height = Screen.height / 2;
		centerRect.position = new Vector2(screenCenter.x - centerRect.width / 2, screenCenter.y - centerRect.height / 2);

		offSprite.rectTransform.DOSizeDelta (new Vector2 (200, 200), 2).SetLoops (-1, LoopType.Restart).SetUpdate(true);
		offSprite.DOFade (0, 2).SetLoops (-1, LoopType.Restart).SetUpdate(true);

		GameObject sceneUI = GameObject.Find ("_SceneUI");
		transform.parent = sceneUI.gameObject.transform;
		isReady = true;
	}

	void LateUpdate()
	{
		if (isReady)
			PlaceIndicators ();
	} 

	void PlaceIndicators()
	{
		Vector3 playerPos = Vector3.zero;

		playerPos =  unitGrp.centerOfGravity;
		
		// An empty group destroys both the marker and the indicator object.
		if (unitGrp.count==0) {
			Destroy (offSprite);
			Destroy (gameObject);
		}

		Vector3 screenpos = Camera.main.WorldToScreenPoint (playerPos);

		// A point counts as visible only when it is in front of the camera and strictly inside the
		// screen.
		if (screenpos.z > 0 && screenpos.x < Screen.width && screenpos.x > 0 && screenpos.y < Screen.height && screenpos.y > 0) {
			offSprite.rectTransform.position = offScreen;
			return;
		} else {
			if (displayOffscreen) {
				PlaceOffscreen (screenpos);
			}
		}
	}

	void PlaceOffscreen(Vector3 screenpos)
	{
		float yOffset = 50f;
		float xOffset = 100f;

		if (screenpos.z < 0.0f) {   
			screenpos =  screenpos * -1;
		}

		screenpos -= screenCenter;
		float angle = Mathf.Atan2 (screenpos.y, screenpos.x); 
		angle -= 90 * Mathf.Deg2Rad;
		float cos = Mathf.Cos (angle);
		float sin = -Mathf.Sin (angle);
		screenpos = screenCenter + new Vector3 (sin * 150, cos * 150, 0);
		// cos holds the direction's sine and sin its cosine, so m is its slope. On a 1920x1080
		// screen, a target up and to the right at 45° gives m = 1 and bounds (864, 486). The top
		// branch gives (486, 536), which is inside the side bound, so the marker lands at (1446,
		// 1076), rotated -45°.
		float m = cos / sin;
		Vector3 screenBounds = screenCenter * 0.9f;
		// The marker goes to the top or bottom edge first; an x past the side bound moves it to
		// the left or right edge instead.
		if (cos > 0) {
			screenpos = new Vector3 (screenBounds.y / m, screenBounds.y+yOffset, 0);
		} else { //down
			screenpos = new Vector3 (-screenBounds.y / m, -screenBounds.y-yOffset, 0);
		}
		if (screenpos.x > screenBounds.x) { //right
			screenpos = new Vector3 (screenBounds.x+xOffset, screenBounds.x * m, 0);
		} else if (screenpos.x < -screenBounds.x) { //left
			screenpos = new Vector3 (-screenBounds.x-yOffset, -screenBounds.x * m, 0);
		}
		screenpos += screenCenter;

		offSprite.rectTransform.position = screenpos;
		offSprite.rectTransform.rotation = Quaternion.Euler (0, 0, angle * Mathf.Rad2Deg);
	}
}
