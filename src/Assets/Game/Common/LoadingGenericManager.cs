/*
 * This loads the scene named in LevelName.Instance.sceneToLoad in the background and holds it back
 * until loading is ready. It then activates the scene, fades the black overlay out and removes the
 * loading container. Returning to "01_main" also moves the skirmish flag into
 * returnFromSkirmishMode and starts the "Music" playlist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class LoadingGenericManager : MonoBehaviour
{
    public GameObject sceneContainer;
    public Image imageBlack;

    private AsyncOperation aop;

    IEnumerator Start()
    {
        Time.timeScale = 1.0f;
        aop = new AsyncOperation();
        string _sceneToLoad = LevelName.Instance.sceneToLoad;
        aop = Application.LoadLevelAsync(_sceneToLoad);

        aop.allowSceneActivation = false;

        // While activation is disallowed, Unity stops progress at 0.9, so the loop waits for that
        // value rather than for isDone.
        while (aop.progress < 0.9f)
        {
            yield return null;
        }

        if (_sceneToLoad == "01_main")
        {
            LevelName.Instance.returnFromSkirmishMode = LevelName.Instance.skirmishMode;
            LevelName.Instance.skirmishMode = false;
            MasterAudio.StartPlaylist("Music");
            MasterAudio.FadeAllPlaylistsToVolume(1, 0.2f);
        }
        yield return null;

        LoadingDone();
    }

    void LoadingDone()
    {
        aop.allowSceneActivation = true;
        // The fade waits 1 s, then runs for 2 s, and the container is destroyed only when it
        // completes.
        imageBlack.DOFade(0, 2f).OnComplete(FadeToTransparentDone).SetDelay(1f);
    }

    void FadeToTransparentDone()
    {
        Destroy(sceneContainer.gameObject);
    }

}
