/*
 * Load-game slot button for the profile at profileIndex. Slots share OnOptionsEnterLoadButton
 * through EventManager: the hovered slot grows to full size, raises the event with its rect, and
 * every other enabled slot shrinks to 0.7. Hovering also anchors the lines indicator to this slot
 * and points the delete screen at this profile; pressing loads the profile and raises
 * onClickEvent.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;
using calnelio.FlowReactor;

public class UIBtnMainMenuLoadGame : MonoBehaviour,IPointerDownHandler,IPointerEnterHandler {

	public DeleteProfileScreen deleteScreen;
	public UIMainMenuLoadGameLines lines;
	public RectTransform rect;
	public RectTransform scrollContent;
	public int profileIndex;

	public string onClickEvent;

	public void OnEnable()
	{
		// Listens only while enabled, so disabled slots don't react to other slots being hovered.
		EventManager.instance.AddListener<OnOptionsEnterLoadButton>(EnterLoadButton);
	}
	public void OnDisable()
	{
		EventManager.instance.RemoveListener<OnOptionsEnterLoadButton>(EnterLoadButton);
	}
	public void EnterLoadButton(OnOptionsEnterLoadButton _event)
	{
		// Example: with three slots, hovering slot 2 raises its rect; slots 1 and 3 shrink to 0.7,
		// while slot 2 skips its own event and keeps the 1.0 it just set.
		if (_event.rect != rect) {
			rect.DOScale (new Vector3 (0.7f, 0.7f, 0.7f), 0.2f);
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left) {
			MasterAudio.PlaySoundAndForget ("buttonPress02");
		}
		// Runs for any pointer button; only the press sound needs a left click.
		ProfileManager.Instance.LoadProfile (profileIndex, true);
		FlowReactorEvents.DoEvent (onClickEvent);
	}
	public void OnPointerEnter(PointerEventData eventData)
	{
		MasterAudio.PlaySoundAndForget("buttonOver02");

		lines.anchoredRect = rect;

		rect.DOScale(new Vector3(1.0f,1.0f,1.0f),0.2f);
		EventManager.instance.Raise (new OnOptionsEnterLoadButton (rect));

		// Hovering, not clicking, picks the profile the delete screen will act on.
		deleteScreen.profileIndex = profileIndex;
	}
}
