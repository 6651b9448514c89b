/*
 * Groups one profile-screen mission entry's references, including title, flag images, a monolith
 * image and lists of icons, difficulty texts and health, skull and building progress icons.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIProfileScreenMissionComponent : MonoBehaviour {

	public Text missionTitle;
	public Image flagBack;
	public Image flag;
	public Image monolith;
	public List<Image> icons;
	public List<Text> difficultyTxt;
	public List<Image> progressHealthIcons;
	public List<Image> progressSkullIcons;
	public List<Image> progressBuildingsIcons;
	
}
