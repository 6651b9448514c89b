/*
 * Runs Start as a coroutine: it assigns the main clip, prepares it and waits one frame at a time
 * until the player reports it is prepared. Only then does it give the player's texture to the
 * RawImage and start playback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoPlayerMainScene : MonoBehaviour {
    public VideoPlayer videoPlayer;
    public VideoClip mainVideoClip;
    public RawImage image;

    IEnumerator Start() {
        videoPlayer.playOnAwake = false;
        videoPlayer.clip = mainVideoClip;
        videoPlayer.Prepare();

        while (!videoPlayer.isPrepared) {
            yield return null;
        }

        image.texture = videoPlayer.texture;
        videoPlayer.Play();
    }
}
