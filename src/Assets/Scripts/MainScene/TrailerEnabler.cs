/*
 * Shows a looping trailer over a black backdrop once the mouse has been still for waitTime
 * seconds, and fades the music mixer out while it plays. Any mouse movement hides the trailer,
 * stops it, fades the music back in and restarts the idle timer. Start records when idling began
 * and turns the component off when the debug trailer flag is off. Update then checks the timeout
 * and the mouse on every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TrailerEnabler : MonoBehaviour {
    public UniversalMediaPlayer mp;
    public Image blackBG;
    public RawImage image;
    public TextMeshProUGUI text;

    private float startTime;
    private bool isPlaying;
    public float waitTime = 10;


    // Use this for initialization
    void Start() {
        if (!DebugManager.Instance.trailerEnabled) {
            this.enabled = false;
        }
        startTime = Time.time;
    }

    // Update is called once per frame
    void Update() {
        // isPlaying stops this block from running again on each frame after the timeout has
        // passed.
        if (Time.time > startTime + waitTime && !isPlaying) {
            AudioManager.instance.FadeOutMixer("MusicVolume");
            blackBG.gameObject.SetActive(true);
            image.enabled = true;
            text.gameObject.SetActive(true);
            mp.Loop = true;
            mp.Play();
            isPlaying = true;
        }

        if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0) {
            if (isPlaying) {
                blackBG.gameObject.SetActive(false);
                image.enabled = false;
                text.gameObject.SetActive(false);
                mp.Loop = false;
                mp.Stop();
                isPlaying = false;
                startTime = Time.time;
                AudioManager.instance.FadeInMixer("MusicVolume");

            } else {
                // Moving the mouse while nothing is playing also pushes the timeout back, so
                // waitTime counts only unbroken stillness.
                startTime = Time.time;
            }
        }



    }
}
