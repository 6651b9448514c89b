/*
 * Shows the player's credits as a bar with a total, plus a preview bar for a pending cost or
 * return. Activate runs on the lander-landed event: it caches ResourcesManager, reads the maximum
 * and current credits and tweens the preview bar in. Ready is called when that tween ends and lets
 * LateUpdate start. SubtractMass stores the cost and return from SubtractResourcesEvent, and
 * LateUpdate turns them into bar widths through CalculateWidth every 0.2 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class UIMassResourceLink : MonoBehaviour
{
	//references
	private ResourcesManager resManager;
	public Image progressBarActual;
	public Image progressBarModified;
	public GameObject subtractPanel;
	public Text txtSubtractValue;

	public Text txtTotal;

	//parameters
	public Color colPositive;
	public Color colNegative;
	public Color colZero;

	//state switches
	private float maxMass;
	private float currentMass;
	private float substractedMass;
	private float addedMass;
	private float amount;
	private bool warning;
	private bool gameReady;

	private float nextUpdate=0;
	private float updateInterval = 0.2f;
	
	#region setup

	private void OnEnable()
	{
		EventManager.instance.AddListener<LanderLandedEvent>(Activate);
		EventManager.instance.AddListener<SubtractResourcesEvent>(SubtractMass);
	}
	private void OnDisable()
	{
		EventManager.instance.RemoveListener<LanderLandedEvent>(Activate);
		EventManager.instance.RemoveListener<SubtractResourcesEvent>(SubtractMass);
	}

	#endregion

	// calculate the mass that has to be subtracted
	// the mass is different in case the user adds additional resources to a cost
	void SubtractMass(SubtractResourcesEvent _event)
	{
		substractedMass = _event.massCost;
		addedMass = _event.massReturn;
		// An all-zero event hides the panel; the label uses only the mass values, so an event with
		// only crew values shows the panel with its previous text.
		if (_event.crewAdd == 0 && _event.crewRemove == 0 && _event.massCost == 0 && _event.massReturn == 0) {
			subtractPanel.gameObject.SetActive (false);
		}
		else {
			subtractPanel.gameObject.SetActive (true);
			if (_event.massCost > 0) {
				txtSubtractValue.color = colNegative;
				txtSubtractValue.text = "-"+_event.massCost;
			} 
			// If both values are positive, the return is written last and wins the label.
			if (_event.massReturn > 0) {
				txtSubtractValue.color = colPositive;
				txtSubtractValue.text = "+"+_event.massReturn;
			}
		}
	}

	// setup the panel when the lander is landed
	void Activate(LanderLandedEvent _event)
	{
		resManager = ResourcesManager.Instance;

		maxMass = resManager.maxCreditLevel;
		currentMass = resManager.prop.credits;
		txtTotal.text = resManager.prop.credits.ToString();

		// The tween runs on unscaled time, so the bar appears and Ready fires even while the game
		// is paused.
		progressBarModified.rectTransform.DOSizeDelta (new Vector2 (100, 14), 0.5f, false).OnComplete (() => {
			Ready ();
		}).SetUpdate(true);

		amount = resManager.prop.creditsAmount;
	}
	void Ready() {
		gameReady = true;
	}

	// calculate the rectangles used to calcualte the size of the bars
	float CalculateWidth(float _value, bool _positive)
	{
		// Widths are a percentage of maxCreditLevel, so 100 is a full bar: 300 credits, a maximum
		// of 1000 and a value of 50 give 25 when reduced and 35 when increased. With no credits,
		// or a result at or below 0, the width is 1.
		if (resManager.prop.credits > 0) {
			float cw = 1;
			if (!_positive) {
				cw = 100f * (resManager.prop.credits-_value) / resManager.maxCreditLevel;
			} else {
				cw = 100f * (resManager.prop.credits+_value) / resManager.maxCreditLevel;
			}
			if (cw <= 0)
				return 1;
			return cw;
		}
		return 1;
	}

	void LateUpdate()
	{
		if (!gameReady)
			return;
		
		if (Time.time > nextUpdate)
		{
			nextUpdate = Time.time + updateInterval;

			//calculate the new bar widths
			Vector2 size = new Vector2(0, 0);
			Vector2 sizeM = new Vector2(0, 0);
			// The actual bar shows current credits; the modified bar adds a pending return or, if
			// there is none, subtracts the pending cost.
			if (addedMass > 0) {
				size =  new Vector2(CalculateWidth(0, false), 14);
				sizeM =  new Vector2(CalculateWidth(addedMass, true), 14f);
			} 
			else {
				size =  new Vector2(CalculateWidth(0, false), 14);
				sizeM =  new Vector2(CalculateWidth(substractedMass, false), 14);
			}

			// if there is less mass available than costs, show full bar
			if (resManager.prop.credits-substractedMass<0)
				size = new Vector2(127f, 14);

			progressBarModified.rectTransform.sizeDelta = sizeM;
			progressBarActual.rectTransform.sizeDelta = size;

			txtTotal.text = resManager.prop.credits.ToString();
			if (resManager.prop.credits <= 0)
				txtTotal.color = colZero;
			else
				txtTotal.color = colPositive;
		}
	}
}
