/*
 * Holds an ID, an icon and a description text for one perk entry on the profile screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIProfileScreenPerkComponent : MonoBehaviour {

	public string ID;
	public Image icon;

	public Text txtDescription;



}
