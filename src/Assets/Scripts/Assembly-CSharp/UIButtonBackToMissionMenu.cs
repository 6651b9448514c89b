/*
 * Leaves the end screen when this button is pressed or Space is released. It plays a click, stops
 * the MUSIC bus, sets the scene name to load and starts the loading coroutine. It goes back to the
 * mission scene in a campaign and to the main menu in skirmish.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButtonBackToMissionMenu : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IEventSystemHandler
{
	public RectTransform rect;

	public UIEndscreen2 endscreen;

	public void LateUpdate()
	{
		// GetKeyUp is true only on the frame the key is released, so one press starts one load.
		if (Input.GetKeyUp(KeyCode.Space))
		{
			MasterAudio.PlaySoundAndForget("buttonPress02");
			MasterAudio.StopBus("MUSIC");
			if (!LevelName.Instance.skirmishMode)
			{
				LevelName.Instance.sceneToLoad = "02_missionScene";
				StartCoroutine(LevelManager.Instance.LoadGenericLoadingScene());
			}
			else
			{
				LevelName.Instance.sceneToLoad = "01_main";
				StartCoroutine(LevelManager.Instance.LoadGenericLoadingScene());
			}
		}
	}

	/// <summary>
	/// Hover grows the button to 1.2 over 0.2 s, and OnPointerExit shrinks it back.
	/// </summary>
	public void OnPointerEnter(PointerEventData eventData)
	{
		MasterAudio.PlaySoundAndForget("buttonOver02");
		rect.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.2f);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		rect.DOScale(new Vector3(1f, 1f, 1f), 0.2f);
	}

	/// <summary>
	/// Any mouse button triggers the exit; only the left one plays the press-down scale, which
	/// OnPointerUp returns to 1.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left)
		{
			rect.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.1f);
		}
		MasterAudio.PlaySoundAndForget("buttonPress02");
		MasterAudio.StopBus("MUSIC");
		endscreen.EndPlayVictorySound();
		if (!LevelName.Instance.skirmishMode)
		{
			LevelName.Instance.sceneToLoad = "02_missionScene";
			StartCoroutine(LevelManager.Instance.LoadGenericLoadingScene());
		}
		else
		{
			LevelName.Instance.sceneToLoad = "01_main";
			StartCoroutine(LevelManager.Instance.LoadGenericLoadingScene());
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		rect.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
	}
}
