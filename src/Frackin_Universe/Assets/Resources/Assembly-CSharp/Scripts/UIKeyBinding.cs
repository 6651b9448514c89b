/*
 * Invokes OnKeyPress and plays a click sound when the KeyInput for id reports CheckKeyUp in
 * LateUpdate. The KeyInput is built in Start and rebuilt on each hotkey update event received
 * while the component is enabled.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Events;

public class UIKeyBinding : MonoBehaviour
{
	public string id;

	public UnityEvent OnKeyPress;

	private KeyInput keyInput;

	private void OnEnable()
	{
		EventManager.instance.AddListener<OnOptionsHotkeyUpdateEvent>(UpdateHotkeys);
	}

	private void OnDisable()
	{
		EventManager.instance.RemoveListener<OnOptionsHotkeyUpdateEvent>(UpdateHotkeys);
	}

	private void UpdateHotkeys(OnOptionsHotkeyUpdateEvent _event)
	{
		keyInput = new KeyInput(id);
	}

	private void Start()
	{
		keyInput = new KeyInput(id);
	}

	private void LateUpdate()
	{
		if (keyInput.CheckKeyUp())
		{
			MasterAudio.PlaySoundAndForget("buttonPress02");
			OnKeyPress.Invoke();
		}
	}
}
