/*
 * Keeps an ambient AudioSource silent until a lander-landed event arrives, then sets its volume
 * each LateUpdate from camera height; a second event swaps between the wind and storage-room clips
 * and restarts playback.
 */
using UnityEngine;

public class AudioAmbientVolume : MonoBehaviour 
{
	public AudioSource ambientSource;
	public CameraNavigation navigation;

	public Transform cameraPos;

	public AudioClip windClip;
	public AudioClip storageRoomClip;

	bool isReady = false;

	private void OnEnable()
	{
		EventManager.instance.AddListener<LanderLandedEvent>(Ready);
		EventManager.instance.AddListener<ChangeAmbientClipEvent>(ChangeClip);
	}

	private void OnDisable()
	{
		EventManager.instance.RemoveListener<LanderLandedEvent>(Ready);
		EventManager.instance.RemoveListener<ChangeAmbientClipEvent>(ChangeClip);
	}

	private void Awake()
	{
		ambientSource.volume = 0f;
	}

	private void Ready(LanderLandedEvent _event)
	{
		isReady = true;
	}

	void LateUpdate () 
	{
		if(!isReady)
			return;
			
		// Normalises height between the zoom limits, halves it and subtracts 0.2: with minZoom 10
		// and maxZoom 30, height 30 gives 0.3 and height 10 gives -0.2, which the AudioSource
		// clamps to silence.
		float v = (cameraPos.localPosition.y - navigation.cameraSettings.minZoom) / (navigation.cameraSettings.maxZoom - navigation.cameraSettings.minZoom)/ 2f - 0.2f;
		ambientSource.volume = v;
	}

	private void ChangeClip(ChangeAmbientClipEvent _event)
	{
		try 
		{
			if(ambientSource == null)
				ambientSource = GetComponent<AudioSource>();

			switch(_event.clipType)
			{
				case ChangeAmbientClipEvent.Type.wind:
					ambientSource.clip = windClip;
					break;
				case ChangeAmbientClipEvent.Type.room:
					ambientSource.clip = storageRoomClip;
					break;
			}

			ambientSource.Play();
		} 
		catch 
		{
			
		}
	}
}
