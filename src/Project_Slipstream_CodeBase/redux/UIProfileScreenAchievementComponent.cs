/*
 * Data holder for one achievement entry: an ID plus its icon, title, progress text, fill image and
 * background object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIProfileScreenAchievementComponent : MonoBehaviour {

	public string ID;

	public RawImage icon;
	public Text title;
	public Text txtProgress;
	public Image progress;

	public GameObject progressBG;
	
}
