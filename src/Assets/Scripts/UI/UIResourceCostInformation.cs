/*
 * Shows the mass and crew change that a hovered action would cause, listening to
 * SubtractResourcesEvent while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResourceCostInformation : MonoBehaviour {

	public Image panel;
	public Text txtMass;
	public Text txtEnergy;
	public Text txtCrew;
	public Image iconMass;
	public Image iconEnergy;
	public Image iconCrew;
	public Sprite spriteMassBlue, spriteMassRed, spriteEnergyBlue, spriteEnergyRed, spriteCrewBlue, spriteCrewRed;
	public Color colBlue = new Color (160f/255f, 1f, 235f/255f, 190f/255f);
	public Color colRed = new Color (160f/255f, 60f/255f, 50f/255f);


	public void OnEnable()
	{
		EventManager.instance.AddListener<SubtractResourcesEvent>(ShowPanel);
	}
	public void OnDisable()
	{
		EventManager.instance.RemoveListener<SubtractResourcesEvent>(ShowPanel);
	}
	void ShowPanel(SubtractResourcesEvent _event)
	{
		//show the panel only if some data is available, also set the correct icons and texts based on that
		if (_event.crewAdd == 0 && _event.crewRemove == 0 && _event.massCost == 0 && _event.massReturn == 0) {
			// An event that carries nothing hides the whole panel.
			panel.gameObject.SetActive (false);
		}
		else {
			panel.gameObject.SetActive (true);
			// A nonzero cost takes precedence over a return. A cost of 40 shows a red "- 40" with
			// the red icon; no cost and a return of 15 shows a blue "+ 15"; both at zero shows "+
			// 0" with the icon hidden.
			if (_event.massCost==0) {
				txtMass.text = "+ " + _event.massReturn.ToString ();
				txtMass.color = colBlue;
				iconMass.sprite = spriteMassBlue;
				if (_event.massReturn == 0) {
					iconMass.gameObject.SetActive (false);
				} else {
					iconMass.gameObject.SetActive (true);
				}
			} else {
				txtMass.text = "- " + _event.massCost.ToString ();
				txtMass.color = colRed;
				iconMass.sprite = spriteMassRed;
				iconMass.gameObject.SetActive (true);
			}

			// Crew follows the same rule, with crewRemove as the cost and crewAdd as the gain.
			if (_event.crewRemove == 0) {
				txtCrew.text = "+ " + _event.crewAdd.ToString ();
				txtCrew.color = colBlue;
				iconCrew.sprite = spriteCrewBlue;
				if (_event.crewAdd == 0) {
					iconCrew.gameObject.SetActive (false);
				} else {
					iconCrew.gameObject.SetActive (true);
				}
			} else {
				txtCrew.text = "- " + _event.crewRemove.ToString ();
				txtCrew.color = colRed;
				iconCrew.sprite = spriteCrewRed;
				iconCrew.gameObject.SetActive (true);
			}
		}
	}
}
