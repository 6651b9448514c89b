/*
 * Sets the assigned MovieTexture to loop when the component starts, then starts playback one frame
 * later from a coroutine.
 */
using System.Collections;
using CodeControl;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoPlayerManager : MonoBehaviour
{
    public RawImage rawImage;
    public MovieTexture video;
    public VideoPlayer videoPlayer;
    public AudioSource audioSource;

    private void Start()
    {
        StartCoroutine(PlayVideo());
    }

    IEnumerator PlayVideo()
    {
        video.loop = true;
        yield return null;
        video.Play();
    }
}
