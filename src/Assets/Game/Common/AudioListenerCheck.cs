/*
 * Twice a second, this switches off its own GameObject whenever the scene holds more than one
 * AudioListener.
 */
using UnityEngine;

public class AudioListenerCheck : MonoBehaviour
{
    float nextTime;
    const float interval = .5f;

    private void LateUpdate()
    {
        if (Time.time > nextTime)
        {
            nextTime = Time.time + interval;
            var b = FindObjectsOfType(typeof(AudioListener)) as AudioListener[];
            if (b.Length > 1)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
