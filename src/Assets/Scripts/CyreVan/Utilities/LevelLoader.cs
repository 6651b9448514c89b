/*
 * Shows a loading screen that loads the next scene in the background, then covers the switch with
 * a fade of a black image. Start picks the scene from LevelName: in "mission" mode it holds the
 * loaded scene back until the fade to black ends; otherwise it activates "Init" at once, shows a
 * briefing text, and waits for OnGameIsReady and a mouse release. Both paths run DoFadeToBlack,
 * then FadeToBlackDone, then FadeToTransparent, which raises OnStartGameEvent and finally destroys
 * levelLoadScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelLoader : MonoBehaviour
{

    public GameObject levelLoadScene;
    public GameObject uiBlackScreen;
    public GameObject environment;
    public GameObject audioListener;

    public RawImage movieBG;
    public Image imageBlack;
    public CanvasGroup briefingPanel;
    public Text txtContinue;
    public Text txtBriefing;

    public List<string> scenes = new List<string>();

    private AsyncOperation[] asyncOps;

    public void OnEnable()
    {
        // Listeners are added on enable and removed on disable in matching pairs, so a disabled
        // loader stops getting these events.
        EventManager.instance.AddListener<OnGameIsReady>(WaitForFade);
        EventManager.instance.AddListener<FadeToTransparentEvent>(FadeToTransparent);
    }


    public void OnDisable()
    {
        EventManager.instance.RemoveListener<OnGameIsReady>(WaitForFade);
        EventManager.instance.RemoveListener<FadeToTransparentEvent>(FadeToTransparent);
    }

    private IEnumerator Start()
    {
        Time.timeScale = 1f;

        if (LevelName.Instance.level == "mission")
        {
            briefingPanel.alpha = 0f;
            scenes.Add("02_missionScene");

            // Names are appended to scenes, so any names already in the list are loaded too, one
            // operation each.
            asyncOps = new AsyncOperation[scenes.Count];
            for (int s = 0; s < scenes.Count; s++)
            {
                asyncOps[s] = Application.LoadLevelAsync(scenes[s]);
                // With activation off, Unity halts progress at 0.9, so the loop waits for 0.9
                // rather than isDone.
                asyncOps[s].allowSceneActivation = false;
                while (asyncOps[s].progress < 0.9f)
                {
                    yield return null;
                }
            }
            yield return null;
            DoFadeToBlack();
        }
        else
        {
            scenes.Add("Init");
            asyncOps = new AsyncOperation[scenes.Count];
            for (int s = 0; s < scenes.Count; s++)
            {
                asyncOps[s] = Application.LoadLevelAsync(scenes[s]);
                asyncOps[s].allowSceneActivation = false;
                while (asyncOps[s].progress < 0.9f)
                {
                    yield return null;
                }
            }
            yield return null;

            // In this mode Init activates right away, while the briefing panel fades in.
            foreach(AsyncOperation op in asyncOps)
            {
                op.allowSceneActivation = true;
            }

            briefingPanel.DOFade(1f, 1f);
            txtBriefing.text = DataTextManager.Instance.GetText(LevelName.Instance.level, "[Intro]");
        }
    }

    void WaitForFade(OnGameIsReady _event)
    {
        StartCoroutine(WaitForClick());
        // The loop count -1 with Yoyo makes the continue text pulse forever.
        txtContinue.DOFade(1f, .5f).SetLoops(-1, LoopType.Yoyo);

    }

    IEnumerator WaitForClick()
    {
        // Checks once per frame until the left mouse button is released.
        while (true)
        {
            if (Input.GetMouseButtonUp(0))
            {
                break;
            }
            yield return null;
        }
        DoFadeToBlack();
        string randomNum = Random.Range(0, 11).ToString();

        briefingPanel.DOFade(0, 2f);

        yield break;
    }

    void DoFadeToBlack()
    {
        Debug.Log("fade to black");
        imageBlack.DOFade(1, 2).OnComplete(FadeToBlackDone);
    }


    void FadeToBlackDone()
    {
        Debug.Log("fade to black done");
        movieBG.gameObject.SetActive(false);

        // Only mission mode held activation back; the other mode already allowed it in Start.
        if (LevelName.Instance.level == "mission")
        {
            for (int s = 0; s < scenes.Count; s++)
            {
                asyncOps[s].allowSceneActivation = true;
            }
        }

        FadeToTransparent(new FadeToTransparentEvent());

        environment.SetActive(false);
    }

    void FadeToTransparent(FadeToTransparentEvent _event)
    {
        Debug.Log("Fade transparent");
        EventManager.instance.Raise(new OnStartGameEvent());
        // OnStartGameEvent is raised first, then the screen stays black for one second before a
        // two-second fade out.
        imageBlack.DOFade(0, 2).OnComplete(FadeToTransparentDone).SetDelay(1);
    }

    void FadeToTransparentDone()
    {
        Destroy(levelLoadScene.gameObject);
    }

}
