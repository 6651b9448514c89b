/*
 * Carries a shake duration, an amount, an optional Transform and an ease mode; the constructor
 * leaves the Transform null and the ease at linearEase unless they are passed.
 */
using UnityEngine;
using Events;

public class CameraShakeEvent : GameEvent
{
	public enum EaseShake { linearEase, inOutEase, OutEase }

	public float duration;
	public float amount;
	public Transform audioPosition;
	public EaseShake ease;

	public CameraShakeEvent(float _duration, float _amount, Transform _audioPosition = null, EaseShake _ease = EaseShake.linearEase)
	{
		this.duration = _duration;
		this.amount = _amount;
		this.audioPosition = _audioPosition;
		this.ease = _ease;
	}
}
