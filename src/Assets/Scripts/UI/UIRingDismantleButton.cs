/*
 * A ring-menu button that issues the select-building command for the selected hub's next level,
 * and shows dismantle info on hover.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Commands;
using BuildingFunctionality;

public class UIRingDismantleButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	public RingMenu ringMenu;
	public UIButton button;

	public void Click()
	{
		OnPointerClick (null);
	}

	public void OnPointerClick (PointerEventData eventData)
	{
		if (button.buttonState == UIButton.ButtonStates.Normal)
		{
			if (!UIManager.Instance.gamePause)
			{
				// This runs only in the Normal state and outside pause. The id is "HUB_" plus the
				// next level, so level 2 gives "HUB_3", paired with the selected hub building's
				// instance id.
				Command.CommandParams par = new Command.CommandParams(UIManager.Instance.selectedScript, "HUB_" + (UIManager.Instance.selectedScript.currentLevel + 1).ToString(), UIManager.Instance.selectedHubBuildingScript.instanceIDINT, false);
				CommandManager.Instance.Execute (CommandManager.Instance.cmdSelectBuilding, par);
			}
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		ringMenu.ShowDismantleInfo ();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		ringMenu.HideInfo ();
	}
}
