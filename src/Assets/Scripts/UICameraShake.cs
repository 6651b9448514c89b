/*
 * Shakes a root object's position and rotation on camera-shake events, scaled by a damper curve
 * chosen from the event's ease. Shake picks the curve, undoes any running shake, and starts
 * ShakeComplete, which jitters the root each frame and then puts it back. Pause and resume toggle
 * a shared stopShaking flag that blocks new shakes and ends a running one early. An optional
 * rumble sound plays at a given transform and fades after the duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class UICameraShake : MonoBehaviour
{
    public GameObject root;
    public float duration;
    /// <summary>
    /// Set by pause and cleared by resume; read by Shake and by the shake loop every frame.
    /// </summary>
    bool stopShaking;
    bool shaking;
    Coroutine shakeRoutine;
    /// <summary>
    /// Pose captured when a shake starts, so an interrupted shake can be undone.
    /// </summary>
    Vector3 shakeRestPos;
    Vector3 shakeRestRotation;

    public AnimationCurve damperCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));

    string durationLabel = string.Empty;
    string amountLabel = string.Empty;
    string valueLabel = string.Empty;

    public void OnEnable()
    {
        EventManager.instance.AddListener<CameraShakeEvent>(Shake);
        EventManager.instance.AddListener<OnGamePause>(StopShake);
        EventManager.instance.AddListener<OnGameResume>(ResumeShake);
    }

    public void OnDisable()
    {
        EventManager.instance.RemoveListener<CameraShakeEvent>(Shake);
        EventManager.instance.RemoveListener<OnGamePause>(StopShake);
        EventManager.instance.RemoveListener<OnGameResume>(ResumeShake);
    }

    public void StopShake(OnGamePause _event)
    {
        stopShaking = true;
    }

    public void ResumeShake(OnGameResume _event)
    {
        stopShaking = false;
    }

    public void Shake(CameraShakeEvent _event)
    {
        // While paused the event is dropped, not queued.
        if (stopShaking)
            return;

        duration = _event.duration;


        // An ease outside these three cases keeps the previous shake's curve.
        switch (_event.ease)
        {
            case CameraShakeEvent.EaseShake.linearEase:
                damperCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
                break;
            case CameraShakeEvent.EaseShake.inOutEase:
                damperCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
                break;
            case CameraShakeEvent.EaseShake.OutEase:
                damperCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 0.5f), new Keyframe(1f, 0f));
                break;
        }

        // The new coroutine captures the current pose as its origin, so without restoring the rest
        // pose here a shifted pose would become the new resting point.
        if (shaking)
        {
            StopCoroutine(shakeRoutine);
            root.transform.position = shakeRestPos;
            root.transform.localRotation = Quaternion.Euler(shakeRestRotation);
            shaking = false;
        }

        shakeRoutine = StartCoroutine(ShakeComplete(_event.duration, _event.amount));

        if (_event.audioPosition != null)
        {
            StartCoroutine(PlayAudio(_event.audioPosition));
        }
        
    }

    IEnumerator ShakeComplete(float _duration, float _magnitude)
    {
        float _elapsed = 0.0f;

        Vector3 originalPos = root.transform.position;
        Vector3 originalRotation = root.transform.localRotation.eulerAngles;
        shakeRestPos = originalPos;
        shakeRestRotation = originalRotation;
        shaking = true;

        while (_elapsed < _duration)
        {
            _elapsed += Time.deltaTime;

            float percentComplete = _elapsed / _duration;
            // Example with magnitude 0.5 and the in-out curve: at half the duration the damper is
            // 1, so each offset lies within ±0.5; near either end it approaches 0.
            float _damper = damperCurve == null ? _magnitude : damperCurve.Evaluate(percentComplete);

            float x = Random.value * 2.0f - 1.0f;
            float y = Random.value * 2.0f - 1.0f;
            float z = Random.value * 2.0f - 1.0f;
            x *= _magnitude * _damper;
            y *= _magnitude * _damper;
            z *= _magnitude * _damper;
            
            // The vertical offset is left out of the position, while all three offsets are added
            // to the rotation as degrees.
            root.transform.position = new Vector3(originalPos.x + x, originalPos.y, originalPos.z + z);
            root.transform.localRotation = Quaternion.Euler(new Vector3(originalRotation.x + x, originalRotation.y + y, originalRotation.z + z));

            // Pushing elapsed past duration ends the loop after this frame's yield, and the
            // captured pose is then restored.
            if(stopShaking)
            {
                _duration = 0;
                _elapsed = 100;
            }

            yield return null;

        }

        root.transform.position = originalPos;
        root.transform.localRotation = Quaternion.Euler(originalRotation);
        shaking = false;
    }

    IEnumerator PlayAudio(Transform _audioPosition)
    {
        MasterAudio.PlaySound3DAtTransformAndForget("Rumble", _audioPosition);
        // Uses the shared duration field, so a later shake can change this wait.
        yield return new WaitForSeconds(duration+2);
        MasterAudio.FadeSoundGroupToVolume("Rumble", 0f, 0.1f);
    }
}
