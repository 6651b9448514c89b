/*
 * The bar stays hidden until Activate supplies the collider and crew member. LateUpdate then
 * repositions and resizes it every frame.
 */
using UnityEngine;

// Health bar over a crew member: follows the member's collider on screen and sizes its bar by _Health / _MaxHealth.
public class UICrewHealthbar : MonoBehaviour {
	public CrewHit crewHit;
	public CrewMember crew;
	public Collider coll;
	public RectTransform rectTransform;
	public RectTransform rtHealthBar;
	public RectTransform healthbarGroup;
	public GameObject values;

	private bool isEnabled;
	private float barWidth = 21.0f;
	private float barHeight = 4.0f;

	public void Activate(Collider _col, CrewHit _crewHit, CrewMember _crew) {
		coll = _col;
		crewHit = _crewHit;
		crew = _crew;
		gameObject.SetActive(true);
		isEnabled = true;
	}

	private void LateUpdate() {
		// Unity's bool test on coll is also false once the collider is destroyed.
		if (!isEnabled || !coll) return;

		if (!crew.gameObject.activeSelf) {
			gameObject.SetActive(false);
		}
		// Anchoring both corners at the viewport point of the collider's top-centre pins the bar
		// there; the Vector2 drops the depth.
		Vector2 viewportPosition = Camera.main.WorldToViewportPoint(new Vector3(coll.bounds.center.x, coll.bounds.max.y, coll.bounds.center.z));
		rectTransform.anchorMax = viewportPosition;
		rectTransform.anchorMin = viewportPosition;

		// Example: health 30 of 60 gives 21 × 0.5 = 10.5 units wide; the clamp keeps overheal or
		// negative health within the bar.
		float width = barWidth * Mathf.Clamp01(crew.GetFloat("_Health") / crew.GetFloat("_MaxHealth"));
		rtHealthBar.sizeDelta = new Vector2(width, barHeight);
	}
}
