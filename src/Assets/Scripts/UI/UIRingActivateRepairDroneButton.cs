/*
 * A ring-menu button that buys a repair drone for the selected building and previews its mass cost
 * on hover. The cost is read from the DBDefence REPAIRDRONE _BuildCosts value each time it is
 * needed and truncated to int. Hovering raises a SubtractResourcesEvent with that cost for the
 * mass bar and cost panel listeners. Leaving the button or buying raises an all-zero event that
 * clears the preview.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Commands;
using BuildingFunctionality;
using Lander;

public class UIRingActivateRepairDroneButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	public RingCardManager ringCardManager;
	public RectTransform ringMenuRect;
	public UIButton button;
	public RingMenu ringMenu;

	/// <summary>
	/// Lets code trigger the button; a null eventData skips the left-button check.
	/// </summary>
	public void Click()
	{
		OnPointerClick (null);
	}

	public void OnPointerClick (PointerEventData eventData)
	{
		if ((eventData != null) && (eventData.button != PointerEventData.InputButton.Left))
		{
			return;
		}

		// A purchase needs the Normal state and credits at least equal to the cost; otherwise
		// nothing happens in this branch.
		if (button.buttonState == UIButton.ButtonStates.Normal) {
			int buildCosts = (int)DBSystemManager.Instance.ReturnFloatValue ("DBDefence", "REPAIRDRONE", "_BuildCosts");
			if (ResourcesManager.Instance.prop.credits >= buildCosts) {
				Command.CommandParams param = new Command.CommandParams (UIManager.Instance.selectedScript);
				CommandManager.Instance.Execute (CommandManager.Instance.cmdActivateRepairDrone, param);
				EventManager.instance.Raise (new SubtractResourcesEvent (0, 0, 0, 0));
				UIManager.Instance.CloseRingMenu ();
				button.SetFreezed ();
			}
		}
		// A Deactive button gives only an audio cue, and only when credits are short.
		if (button.buttonState == UIButton.ButtonStates.Deactive) {
			int buildCosts = (int)DBSystemManager.Instance.ReturnFloatValue ("DBDefence", "REPAIRDRONE", "_BuildCosts");
			if (ResourcesManager.Instance.prop.credits < buildCosts) {
				MasterAudio.PlaySoundAndForget ("notenoughmass");
			}
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// Locked shows the cost info and card but raises no preview event; Freezed shows only the
		// card, through the overload with an extra flag.
		if (button.buttonState == UIButton.ButtonStates.Locked) {
			int buildCosts = (int)DBSystemManager.Instance.ReturnFloatValue ("DBDefence", "REPAIRDRONE", "_BuildCosts");
			ringMenu.ShowValueInfo (buildCosts, true);
			ringCardManager.ShowCard ("REPAIRDRONE", "DBDefence", false, false, ringMenuRect);
		} else if (button.buttonState != UIButton.ButtonStates.Freezed) {
			int buildCosts = (int)DBSystemManager.Instance.ReturnFloatValue ("DBDefence", "REPAIRDRONE", "_BuildCosts");
			EventManager.instance.Raise (new SubtractResourcesEvent (buildCosts, 0, 0, 0));
			if (button.buttonState == UIButton.ButtonStates.Normal) {
				ringMenu.ShowValueInfo (buildCosts, false);
				ringCardManager.ShowCard ("REPAIRDRONE", "DBDefence", true, false, ringMenuRect);
			}
			if (button.buttonState == UIButton.ButtonStates.Deactive) {
				ringMenu.ShowValueInfo (buildCosts, false);
				ringCardManager.ShowCard ("REPAIRDRONE", "DBDefence", false, false, ringMenuRect);
			}
		} else if (button.buttonState == UIButton.ButtonStates.Freezed) {
			ringCardManager.ShowCard ("REPAIRDRONE", "DBDefence", true, false, true, ringMenuRect);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		ringMenu.HideInfo ();
		ringCardManager.HideCard ();
		EventManager.instance.Raise (new SubtractResourcesEvent (0, 0, 0, 0));
	}
}
