/*
 * Runs one stage of a camera-control tutorial, chosen by tutorialStep. DoNode stops any coroutines
 * left from an earlier run and then calls AssignTutorialSettings. That method sets up the UI,
 * starts a Space-key skip watcher and starts a step-specific input coroutine. Each input coroutine
 * raises the shared progress value and mirrors it in imgRing until it reaches 1, then continues
 * the flow on output 0. A skip leaves on output 1. The welcome step advances when its voice clip
 * ends, and tutorialExit fades the canvas out before advancing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using RTS_Cam;



namespace calnelio.FlowReactor
{
    [NodeData("Tutorial", "CameraNavigation", false, 2)]
    public class CameraNavigationTutorial : Node
    {

        public enum TutorialSteps
        {
            welcome,
            cameraPan,
            edgePan,
            cameraRotate,
            cameraZoom,
            cameraReset,
            tutorialExit
        }

        /// <summary>
        /// Wait between iterations of CheckEdgePan and CheckProgress. With 0.2 and CheckProgress's
        /// step of 0.15, the ring fills on the seventh tick, about 1.2 s after the button is
        /// pressed.
        /// </summary>
        public float timeSteps = 0.2f;
        public CanvasGroup canvasGroup;

        public Image imgMouse;
        public Image imgVKey;

        public Sprite spMouseE;
        public Sprite spMouseM;
        public Sprite spMouseR;


        public GameObject edgePanGroup;
        public Image topArrow;
        public Image leftArrow;
        public Image rightArrow;


        public Image imgRing;
        public Image imgRingAnimated;
        public Image imgBG;
        public Text txtHelp;
        public Text txtSkip;

        /// <summary>
        /// Last voice clip started by a step; it is stopped when a step begins and when the
        /// tutorial is skipped.
        /// </summary>
        PlaySoundResult sound;
        public TutorialSteps tutorialStep = TutorialSteps.welcome;

        /// <summary>
        /// The two flags tell CheckKeys which mouse button (right or middle) drives progress; every
        /// step except welcome clears both before setting its own.
        /// </summary>
        bool waitForMouseRight;
        bool waitForMouseMiddle;
        /// <summary>
        /// Fill fraction shared by all coroutines; it is reset to 0 for every step except welcome.
        /// </summary>
        float progress = 0;


        /// <summary>
        /// Handles kept so StopAllCoroutinesA can stop them; coroutines started without a stored
        /// handle, such as SkipTutorialDelayed, are not stopped by it.
        /// </summary>
        IEnumerator checkProgressCoroutine;
        IEnumerator checkKeysCoroutine;
        IEnumerator checkZoomCoroutine;
        IEnumerator checkEdgePanCoroutine;
        IEnumerator checkCameraReset;
        IEnumerator checkSkipTutorial;


        /// <summary>
        /// Stops CheckKeys from starting a second CheckProgress while a button is still held.
        /// </summary>
        bool isRunning = false;
        /// <summary>
        /// Nothing sets this back to true, so after one Space skip every later SkipTutorialCheck on
        /// this instance exits at once.
        /// </summary>
        bool skipTutorialCheck = true;

        public override void Init(FlowReactor _flowReactor, int _nodeIndex)
        {
            base.Init(_flowReactor, _nodeIndex);

            windowSize = new Vector2(100, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            // GUILayout.Window returns the possibly dragged rectangle, which is stored back so the
            // position persists.
            windowRect = GUILayout.Window(_id, windowRect, (int id) => DoWindow(id), "Camera Tutorial", _editorSkin.GetStyle("Node"));
        }

        private void DoWindow(int _id)
        {
            GUILayout.Label("skip");

            DefaultGUI(_id, windowRect, this.flowReactor);

            GUI.DragWindow();
        }

        public override void DoNode<T>(T param)
        {
            base.DoNode(param);

            // Stopping first keeps coroutines from an earlier run of this node from running
            // alongside the new ones.
            StopAllCoroutinesA();
            AssignTutorialSettings();
        }


        void AssignTutorialSettings()
        {
            // The skip watcher runs for every step; at tutorialExit it ends after a single frame.
            checkSkipTutorial = SkipTutorialCheck();
            StartCoroutine(checkSkipTutorial);

            // Steps other than welcome show the background, ring and mouse image and start the
            // ring empty; welcome hides them and clears the help text before the switch fills it
            // in.
            if (tutorialStep != TutorialSteps.welcome)
            {
                imgBG.gameObject.SetActive(true);
                imgRingAnimated.gameObject.SetActive(true);
                imgMouse.gameObject.SetActive(true);
                imgVKey.gameObject.SetActive(false);

                waitForMouseRight = false;
                waitForMouseMiddle = false;

                imgRing.fillAmount = 0;
                progress = 0;
            }
            else
            {
                imgBG.gameObject.SetActive(false);
                imgRingAnimated.gameObject.SetActive(false);
                imgMouse.gameObject.SetActive(false);
                imgVKey.gameObject.SetActive(false);
                txtHelp.text = string.Empty;
            }

            if (sound != null)
                sound.ActingVariation.Stop();

            switch (tutorialStep)
            {
                case TutorialSteps.welcome:
                    // Welcome advances only through SoundFinished. If the clip does not play, only
                    // a Space skip leaves this step.
                    txtHelp.text = I2.Loc.LocalizationManager.GetTranslation("Helpbook/TUTORIALCAMERAWELCOME").ToUpper();
                    txtSkip.gameObject.SetActive(false);
                    PlaySoundResult sr = MasterAudio.PlaySound("camerawelcome");
                    if (sr != null)
                        if (sr.SoundPlayed)
                            sr.ActingVariation.SoundFinished += new SoundGroupVariation.SoundFinishedEventHandler(SoundFinished);


                    break;
                case TutorialSteps.cameraPan:
                    txtSkip.gameObject.SetActive(true);
                    imgMouse.sprite = spMouseR;
                    txtHelp.text = I2.Loc.LocalizationManager.GetTranslation("Helpbook/TUTORIALCAMERAPAN").ToUpper();
                    waitForMouseRight = true;
                    checkKeysCoroutine = CheckKeys();
                    StartCoroutine(checkKeysCoroutine);
                    sound = MasterAudio.PlaySound("camerapan");

                    break;
                case TutorialSteps.edgePan:
                    txtSkip.gameObject.SetActive(true);
                    imgMouse.sprite = spMouseE;
                    txtHelp.text = I2.Loc.LocalizationManager.GetTranslation("Helpbook/TUTORIALEDGEPAN").ToUpper();

                    // When screen-edge panning is turned off in the options, this step passes
                    // straight to output 0.
                    if (OptionsManager.instance.options.screenEdgePan)
                    {
                        checkEdgePanCoroutine = CheckEdgePan();
                        StartCoroutine(checkEdgePanCoroutine);
                    }
                    else
                    {
                        flowReactor.DoNextNode<string>("", 0, this);
                    }
                    break;
                case TutorialSteps.cameraRotate:
                    txtSkip.gameObject.SetActive(true);
                    imgMouse.sprite = spMouseM;
                    txtHelp.text = I2.Loc.LocalizationManager.GetTranslation("Helpbook/TUTORIALCAMERAROTATE").ToUpper();
                    waitForMouseMiddle = true;                                     
                    checkKeysCoroutine = CheckKeys();
                    StartCoroutine(checkKeysCoroutine);
                    sound = MasterAudio.PlaySound("camerarotate");
                    break;
                case TutorialSteps.cameraZoom:
                    txtSkip.gameObject.SetActive(true);
                    imgMouse.sprite = spMouseM;
                    txtHelp.text = I2.Loc.LocalizationManager.GetTranslation("Helpbook/TUTORIALCAMERAZOOM").ToUpper();
                    checkZoomCoroutine = CheckZoom();
                    StartCoroutine(checkZoomCoroutine);
                    sound = MasterAudio.PlaySound("camerazoom");
                    break;
                case TutorialSteps.cameraReset:
                    txtSkip.gameObject.SetActive(true);
                    // The reset step swaps the mouse image for the V-key image, matching the
                    // KeyCode.V check in CheckReset.
                    imgMouse.gameObject.SetActive(false);
                    imgVKey.gameObject.SetActive(true);
                    txtHelp.text = I2.Loc.LocalizationManager.GetTranslation("Helpbook/TUTORIALCAMERARESET").ToUpper();
                    checkCameraReset = CheckReset();
                    StartCoroutine(checkCameraReset);
                    sound = MasterAudio.PlaySound("camerareset");
                    break;
                case TutorialSteps.tutorialExit:
                    EndTutorial();
                    break;
            }
        }

        /// <summary>
        /// Scales the animated ring to 2 and fades it to alpha 0 in parallel over 0.2 s, because
        /// Insert at 0 overlaps the fade with the scale; ResetRingFX then restores it for the next
        /// step.
        /// </summary>
        void AnimatedRingFX()
        {          
            DG.Tweening.Sequence seq = DOTween.Sequence();

            seq.Append(imgRingAnimated.rectTransform.DOScale(new Vector3(2f, 2f, 2f), 0.2f));
            seq.Insert(0f, imgRingAnimated.DOFade(0, 0.2f));
            seq.OnComplete(delegate () { ResetRingFX(); });
            seq.Play();

            MasterAudio.PlaySoundAndForget("notification");
        }

        void ResetRingFX()
        {
            imgRingAnimated.rectTransform.localScale = new Vector3(1, 1, 1);
            // Puts back the scale and full alpha that the tween changed.
            imgRingAnimated.color = new Color(0.627451f, 1, 0.92156863f, 1);     
        }


        /// <summary>
        /// Runs every frame; each frame with any scroll input adds 0.1, so about ten scrolling
        /// frames complete the step.
        /// </summary>
        IEnumerator CheckZoom()
        {
            while (true)
            {
                if (Input.GetAxis("Mouse ScrollWheel") < 0 || Input.GetAxis("Mouse ScrollWheel") > 0)
                {
                    progress += 0.1f;
                }    

                imgRing.fillAmount = progress;
                if (progress >= 1)
                {
                    StopAllCoroutinesA();
                    flowReactor.DoNextNode<string>("", 0, this);

                    AnimatedRingFX();
                }

                yield return null;
            }
        }

        /// <summary>
        /// Samples the mouse every timeSteps. Each screen edge within 3 pixels adds 0.1, so a
        /// corner, which touches two edges, adds 0.2 per sample. Holding at a single edge takes
        /// about ten samples, roughly 1.8 s at 0.2.
        /// </summary>
        IEnumerator CheckEdgePan()
        {
            edgePanGroup.SetActive(true);

            topArrow.rectTransform.DOAnchorPosY(-90, 0.5f).SetLoops(-1, LoopType.Yoyo);
            leftArrow.rectTransform.DOAnchorPosX(90, 0.5f).SetLoops(-1, LoopType.Yoyo);
            rightArrow.rectTransform.DOAnchorPosX(-90, 0.5f).SetLoops(-1, LoopType.Yoyo);

            while (true)
            {
                if (Input.mousePosition.x > Screen.width - 3)
                {
                    progress += 0.1f;
                }

                if (Input.mousePosition.x < 3)
                {
                    progress += 0.1f;
                }

                if (Input.mousePosition.y < 3)
                {
                    progress += 0.1f;
                }

                if (Input.mousePosition.y > Screen.height - 3)
                {
                    progress += 0.1f;
                }

                imgRing.fillAmount = progress;
                if (progress >= 1)
                {
                    edgePanGroup.SetActive(false);

                    AnimatedRingFX();
                    StopAllCoroutinesA();                   
                    flowReactor.DoNextNode<string>("", 0, this);
                }

                yield return new WaitForSeconds(timeSteps);
            }
        }

        /// <summary>
        /// Polls every frame. When V is released, progress is set to 1 and a tween fills the ring
        /// over 0.5 s and then scales the animated ring for 0.2 s, with the fade running from the
        /// start. The step advances only when the tween completes, and a second V release before
        /// then starts another tween.
        /// </summary>
        IEnumerator CheckReset()
        {
            while (true)
            {
                if (Input.GetKeyUp(KeyCode.V))
                {
                    progress = 1;

                    DG.Tweening.Sequence seq = DOTween.Sequence();

                    seq.Append(imgRing.DOFillAmount(1, 0.5f));
                    seq.Append(imgRingAnimated.rectTransform.DOScale(new Vector3(2f, 2f, 2f), 0.2f));
                    seq.Insert(0f, imgRingAnimated.DOFade(0, 0.2f));        
                    seq.OnComplete(delegate () { CheckResetComplete(); });
                    seq.Play();

                    MasterAudio.PlaySoundAndForget("notification");
                }

                yield return null;
            }
        }

        /// <summary>
        /// Resets the ring effect, stops the tracked coroutines and continues on output 0.
        /// </summary>
        void CheckResetComplete()
        {
            imgRingAnimated.rectTransform.localScale = new Vector3(1, 1, 1);
            imgRingAnimated.color = new Color(0.627451f, 1, 0.92156863f, 1);         
           
            StopAllCoroutinesA();
            flowReactor.DoNextNode<string>("", 0, this);
        }

    

        /// <summary>
        /// Adds 0.15 per timeSteps while a button is held; it is started and stopped by CheckKeys.
        /// </summary>
        IEnumerator CheckProgress()
        {
            while (true)
            {
                progress += 0.15f;

                imgRing.fillAmount = progress;
                if (progress >= 1)
                {
                    StopAllCoroutinesA();
                    flowReactor.DoNextNode<string>("", 0, this);

                    AnimatedRingFX();
                }

                yield return new WaitForSeconds(timeSteps);
            }
        }

        /// <summary>
        /// Pressing the awaited button starts CheckProgress and releasing it stops that coroutine.
        /// Progress is not reset on release, so several shorter holds add up to a full ring.
        /// </summary>
        IEnumerator CheckKeys()
        {
            while (true)
            {
                if (Input.GetMouseButtonDown(1) && waitForMouseRight && !isRunning)
                {
                    isRunning = true;
                    checkProgressCoroutine = CheckProgress();
                    StartCoroutine(checkProgressCoroutine);
                }
                else if (Input.GetMouseButtonUp(1) && waitForMouseRight)
                {
                    isRunning = false;

                    if (checkProgressCoroutine != null)
                        StopCoroutine(checkProgressCoroutine);
                }


                if (Input.GetMouseButtonDown(2) && waitForMouseMiddle && !isRunning)
                {
                    isRunning = true;
                    checkProgressCoroutine = CheckProgress();
                    StartCoroutine(checkProgressCoroutine);
                }
                else if (Input.GetMouseButtonUp(2) && waitForMouseMiddle)
                {
                    isRunning = false;

                    if (checkProgressCoroutine != null)
                        StopCoroutine(checkProgressCoroutine);

                }

                yield return null;
            }
        }


     

        /// <summary>
        /// Polls Space each frame until it is pressed, then hands over to SkipTutorialDelayed,
        /// which leaves on output slot 1 instead of 0.
        /// </summary>
        IEnumerator SkipTutorialCheck()
        {
            if (tutorialStep != TutorialSteps.tutorialExit)
            {
                while (skipTutorialCheck)
                {
                    if (Input.GetKeyUp(KeyCode.Space) && skipTutorialCheck)
                    {
                        skipTutorialCheck = false;
                        StartCoroutine(SkipTutorialDelayed());
                    }
                    yield return null;
                }
            }
            else
            {
                yield return null;
            }
        }

        /// <summary>
        /// Started without a stored handle, so the StopAllCoroutinesA call inside it does not stop
        /// it; after 0.2 s it continues the flow on output 1.
        /// </summary>
        IEnumerator SkipTutorialDelayed()
        {
            if (sound != null)
                sound.ActingVariation.Stop();

            StopAllCoroutinesA();
            yield return new WaitForSeconds(0.2f);
            flowReactor.DoNextNode<string>("", 1, this);
        }

        /// <summary>
        /// Stops only the coroutines whose handles are stored; each null check covers a coroutine
        /// that was never started.
        /// </summary>
        void StopAllCoroutinesA()
        {
            if (checkCameraReset != null)
                StopCoroutine(checkCameraReset);

            if (checkZoomCoroutine != null)
                StopCoroutine(checkZoomCoroutine);

            if (checkKeysCoroutine != null)
                StopCoroutine(checkKeysCoroutine);

            if (checkEdgePanCoroutine != null)
                StopCoroutine(checkEdgePanCoroutine);

            if (checkProgressCoroutine != null)
                StopCoroutine(checkProgressCoroutine);

            if (checkSkipTutorial != null)
                StopCoroutine(checkSkipTutorial);
        }

        void EndTutorial()
        {

            // The flow continues only after the 0.5 s canvas fade finishes.
            canvasGroup.DOFade(0, 0.5f).OnComplete(delegate () { NextNode(); });


        }

        void NextNode()
        {

            // Clears the manager's active flag and hides the parent GameObject before continuing
            // on output 0.
            CameraTutorialManager cameraTutorialManager = FindObjectOfType<CameraTutorialManager>();
            cameraTutorialManager.isActive = false;
            transform.parent.gameObject.SetActive(false);
            flowReactor.DoNextNode<string>("", 0, this);

        }


        /// <summary>
        /// Attached to the welcome clip's SoundFinished event; it continues the flow on output 0.
        /// </summary>
        void SoundFinished()
        {
            flowReactor.DoNextNode<string>("", 0, this);
        }
    }
}
