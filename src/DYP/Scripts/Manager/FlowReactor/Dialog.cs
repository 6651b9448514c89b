/*
 * Plays a sequence of voiced, localized dialog lines as a node in the flow graph, then hands
 * control to the next node when the sequence ends. A run starts from DoNode, or from OnEvent when
 * waitForEvent is set; both reset the counters and call SetupDialog, which prepares the dialog
 * canvas and starts the StartDialog coroutine for the first entry. The end of each line calls
 * DialogFinished, either through the sound's SoundFinished callback or after a three-second
 * fallback wait. DialogFinished then starts the next line, an outro report, or the hand-off. Game
 * events subscribed in OnEnable pause, hide, skip or stop the current line through the shared
 * _source and coroutine fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using DarkTonic.MasterAudio;
using DG.Tweening;

namespace calnelio.FlowReactor
{
    [NodeData("Dialog", "Start Dialog", true, 1)]
    public class Dialog : Node
    {
        /// <summary>
        /// One entry of the dialog sequence; entries play in list order.
        /// </summary>
        [System.Serializable]
        public class DialogKeys {
            /// <summary>
            /// Used twice: as the localization term under the playlist category ("playlist/key")
            /// and as the MasterAudio sound name.
            /// </summary>
            public string key;
            public Character character;
            /// <summary>
            /// When set, the camera focuses and follows focusTarget after focusDelay as the line
            /// starts, unless the node is an outro.
            /// </summary>
            public bool focusCamera;
            public float focusDelay;
            public GameObject focusTarget;
        }

        /// <summary>
        /// Selects the entry point: when true, only OnEvent starts the dialog; when false, only
        /// DoNode does.
        /// </summary>
        public bool waitForEvent = false;
        /// <summary>
        /// Outro dialogs raise ShowOutroDialogEvent instead of driving this node's canvas, and may
        /// be followed by a monolith report.
        /// </summary>
        public bool isOutro = false;
        /// <summary>
        /// A low-priority dialog does not start while either character panel is fully visible.
        /// </summary>
        public bool lowPriority = false;
        /// <summary>
        /// Localization category that prefixes every key in dialogKeys.
        /// </summary>
        public string playlist;
        public List<DialogKeys> dialogKeys = new List<DialogKeys>();
        /// <summary>
        /// Index of the entry now playing. DialogFinished advances it and compares it against
        /// totalDialogs.
        /// </summary>
        private int currentDialog = 0;
        private int totalDialogs = 0;
        public GameObject canvasDialogPrefab;

        public CanvasDialog canvasDialogScript;
        public bool skippable = false;

        GameObject canvasDialog;
        /// <summary>
        /// Cleared after the first report check, so each run of this node plays at most one report.
        /// </summary>
        bool checkForReport = true;
        private float pauseTime = 0f;
        private float audioStartTime = 0f;
        public enum Character
        {
            tobin,
            sasha
        }
        private float waitTime = 0f;

        /// <summary>
        /// Set on mission quit. After that DialogFinished ignores every call, so no further line or
        /// hand-off happens.
        /// </summary>
        private bool isKilled = false;
        /// <summary>
        /// Set by SkipDialog. It makes the final hand-off send "SKIP" instead of an empty string.
        /// </summary>
        private bool dialogSkipped = false;

         /// <summary>
         /// Subscriptions live only while the node is enabled. OnDisable removes the same seven
         /// handlers.
         /// </summary>
         private void OnEnable()
        {
            EventManager.instance.AddListener<OnGamePause>(GamePause);
            EventManager.instance.AddListener<OnGameResume>(GameResume);
            EventManager.instance.AddListener<OnGameRestartEvent>(GameRestart);
            EventManager.instance.AddListener<AbortDialogEvent>(Abort);
            EventManager.instance.AddListener<SkipDialogEvent>(SkipDialog);
            EventManager.instance.AddListener<GameOverEvent>(KillDialog);
            EventManager.instance.AddListener<QuitMissionEvent>(StopDialogOnQuit);
        }

        private void OnDisable()
        {
            EventManager.instance.RemoveListener<OnGamePause>(GamePause);
            EventManager.instance.RemoveListener<OnGameRestartEvent>(GameRestart);
            EventManager.instance.RemoveListener<AbortDialogEvent>(Abort);
            EventManager.instance.RemoveListener<OnGameResume>(GameResume);
            EventManager.instance.RemoveListener<SkipDialogEvent>(SkipDialog);
            EventManager.instance.RemoveListener<GameOverEvent>(KillDialog);
            EventManager.instance.RemoveListener<QuitMissionEvent>(StopDialogOnQuit);
        }

        /// <summary>
        /// Stops the running coroutine and the current voice line. isKilled blocks any later
        /// DialogFinished call from continuing the chain.
        /// </summary>
        void StopDialogOnQuit(QuitMissionEvent _event)
        {
            isKilled = true;
            if(coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            if(_source != null)
            {
                _source.ActingVariation.Stop(false, false);
            }
        }

        /// <summary>
        /// Guards KillDialog against repeated game-over events. It also makes SetupDialog refuse
        /// every non-outro dialog afterwards.
        /// </summary>
        bool isGameOver;
        void KillDialog(GameOverEvent _event)
        {
            if(isGameOver)
            {
                return;
            }
            isGameOver = true;
            if(_source != null)
            {
                // Pauses the whole VOICE bus rather than only this node's sound, and only when
                // this node has started a sound.
                MasterAudio.PauseBus("VOICE");
            }
            if(canvasDialogScript == null)
            {
                return;
            }
            if (canvasDialogScript.tobinDialog != null)
            {
                canvasDialogScript.tobinDialog.gameObject.SetActive(false);
            }
            if (canvasDialogScript.sashaDialog != null)
            {
                canvasDialogScript.sashaDialog.gameObject.SetActive(false);
            }
            if (canvasDialogScript.skipTxt != null)
            {
                canvasDialogScript.skipTxt.SetActive(false);
            }
        }

        /// <summary>
        /// Pauses the voice bus and hides both panels and the skip hint. GameResume reverses this.
        /// </summary>
        void GamePause(OnGamePause _event)
        {
            if(_source != null)
            {
                MasterAudio.PauseBus("VOICE");
            }

            if(canvasDialogScript == null)
            {
                return;
            }
            if (canvasDialogScript.tobinDialog != null)
            {
                canvasDialogScript.tobinDialog.gameObject.SetActive(false);
            }
            if (canvasDialogScript.sashaDialog != null)
            {
                canvasDialogScript.sashaDialog.gameObject.SetActive(false);
            }
            if(canvasDialogScript.skipTxt != null)
            {
                canvasDialogScript.skipTxt.SetActive(false);
            }
        }

        void GameResume(OnGameResume _event)
        {
            if(_source != null)
            {
                MasterAudio.UnpauseBus("VOICE");
            }

            if(canvasDialogScript == null)
            {
                return;
            }
            if (canvasDialogScript.tobinDialog != null)
            {
                canvasDialogScript.tobinDialog.gameObject.SetActive(true);
            }
            if (canvasDialogScript.sashaDialog != null)
            {
                canvasDialogScript.sashaDialog.gameObject.SetActive(true);
            }
            // On resume, the skip hint is only touched for skippable dialogs, and is set inactive
            // there.
            if(skippable)
            {
                if (canvasDialogScript.skipTxt != null)
                {
                    canvasDialogScript.skipTxt.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Unlike Abort, fades the voice out over 0.5 seconds instead of stopping it at once.
        /// </summary>
        void GameRestart(OnGameRestartEvent _event)
        {
            if(coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            if(_source != null)
            {
                _source.ActingVariation.FadeOutNow(0.5f);
            }
        }

        void Abort(AbortDialogEvent _event)
        {
            if(coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            if(_source != null)
            {
                _source.ActingVariation.Stop(false, false);
            }
        }

        /// <summary>
        /// Does nothing unless a sound has been started. Otherwise it marks the run as skipped,
        /// stops the voice and cancels any camera focus.
        /// </summary>
        void SkipDialog(SkipDialogEvent _event)
        {
            if(_source != null)
            {
                dialogSkipped = true;
                _source.ActingVariation.Stop(false, false);
                CameraNavigation.Instance.AbortFocusAndFollow();
            }
        }

        public override void Init(FlowReactor _flowReactor, int _nodeIndex)
        {
            base.Init(_flowReactor, _nodeIndex);
            // Fixed editor window size for this node.
            windowSize = new Vector2(200, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "DIALOG", _editorSkin.GetStyle("Node"));
        }
        private void DoWindow(int _id)
        {
            GUILayout.BeginHorizontal();
                GUILayout.Label("DIALOG", GUILayout.Width(100));
            GUILayout.EndHorizontal();
            isOutro = GUILayout.Toggle(isOutro, "is outro dialog:");
            waitForEvent = GUILayout.Toggle(waitForEvent, "wait for event:");
            DefaultGUI(_id, windowRect, flowReactor);
            GUI.DragWindow();
        }

        /// <summary>
        /// The event value is ignored. Any event delivered to this node starts the sequence from
        /// the first entry when waitForEvent is set.
        /// </summary>
        public override void OnEvent(string _value)
        {
            if(waitForEvent)
            {
                currentDialog = 0;
                totalDialogs = dialogKeys.Count;

                SetupDialog();
            }
        }

        /// <summary>
        /// Builds the dialog UI if needed and starts the coroutine for the current entry. Callers
        /// must set currentDialog and totalDialogs first.
        /// </summary>
        void SetupDialog()
        {
            // After game over, only outro dialogs may still play.
            if(isGameOver && isOutro == false)
            {
                return;
            }
            
            MasterAudio.PlaySoundAndForget("transmissionStart");
            UIManager.Instance.dialogActive = true;
            DataSetcardsManager.Instance.HideSetcardCrew();
            // The canvas is looked up by tag first, so several dialog nodes share one canvas
            // instance; the prefab is only instantiated when none exists. canvasDialogScript is
            // only fetched when the canvas object was not cached yet.
            if(canvasDialog == null)
            {
                canvasDialog = GameObject.FindGameObjectWithTag("canvasDialog");
                if(canvasDialog == null)
                {
                    canvasDialog = Instantiate(canvasDialogPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                }
                if(canvasDialogScript == null)
                {
                    canvasDialogScript = canvasDialog.GetComponent<CanvasDialog>();
                }
            }
            if(lowPriority)
            {
                // An alpha of exactly 1 means a previous dialog panel is still fully shown, so
                // this low-priority dialog is dropped without starting.
                if(canvasDialogScript.tobinDialog.alpha == 1 || canvasDialogScript.sashaDialog.alpha == 1)
                {
                    return;
                }
            }
            // The coroutine is kept in a field so that Abort, GameRestart and StopDialogOnQuit can
            // stop it.
            coroutine = StartDialog(false, -1, string.Empty);
            StartCoroutine(coroutine);
        }
        PlaySoundResult _source;
        private IEnumerator coroutine;
        /// <summary>
        /// Shows one line: it fetches the text, plays the voice, animates the matching panel and
        /// scrolls long text. In report mode (_playReport true), _reportKey supplies both the
        /// translation term under "REPORTS/" and the sound name, and _mCount is only logged.
        /// </summary>
        IEnumerator StartDialog(bool _playReport, int _mCount, string _reportKey)
        {
            var language = LocalizationManager.CurrentLanguage;
            string translated = string.Empty;
            if(_playReport)
            {
                Debug.Log("PLAY REPORT " + _reportKey + " monolith count " + _mCount);
                translated = I2.Loc.LocalizationManager.GetTranslation(string.Format("REPORTS/{0}", _reportKey));
                _source = MasterAudio.PlaySound(_reportKey);
            }
            else
            {
                translated = I2.Loc.LocalizationManager.GetTranslation(string.Format("{0}/{1}", playlist, dialogKeys[currentDialog].key));
                
                _source = MasterAudio.PlaySound(dialogKeys[currentDialog].key);                                
            }
            
            // SoundFinished advances the sequence when the voice ends. It is only hooked when
            // MasterAudio reports the sound as played; otherwise the three-second fallback at the
            // end of this method does the advancing.
            if(_source != null)
            {
                if(_source.SoundPlayed)
                {
                    _source.ActingVariation.SoundFinished += this.DialogFinished;
                }
            }

            // Outro lines are handed to whatever listens for ShowOutroDialogEvent. Reports in an
            // outro are always shown as sasha.
            if(isOutro)
            {
                if(!_playReport)
                {
                    EventManager.instance.Raise(new ShowOutroDialogEvent(dialogKeys[currentDialog].key, dialogKeys[currentDialog].character));
                }
                else
                {
                    EventManager.instance.Raise(new ShowOutroDialogEvent(_reportKey, Character.sasha));
                }
            }
            else if(_source != null)
            {
                switch(dialogKeys[currentDialog].character)
                {
                    case Character.tobin:
                        // Before the crossfade, the holo image is set partly visible and the
                        // portrait fully transparent.
                        if(canvasDialogScript.imgTobin != null && canvasDialogScript.imgTobinHolo != null)
                        {
                            canvasDialogScript.imgTobinHolo.color = new Color(1, 1, 1, 0.7843137f);
                            canvasDialogScript.imgTobin.color = new Color(1, 1, 1, 0);
                        }
                        
                        // Timeline: the other character's panel fades out while this one fades in
                        // during 0 to 0.2 s; from 0.2 to 0.4 s the holo fades out and the portrait
                        // fades in. SetUpdate(true) runs the sequence independently of
                        // Time.timeScale, so it also plays while the game is time-scaled.
                        DG.Tweening.Sequence seqA = DOTween.Sequence();
                        seqA.Append(canvasDialogScript.sashaDialog.DOFade(0, 0.2f));
                        seqA.Insert(0, canvasDialogScript.tobinDialog.DOFade(1, 0.2f));
                        if(canvasDialogScript.imgTobin != null && canvasDialogScript.imgTobinHolo != null)
                        {
                            seqA.Insert(0.2f, canvasDialogScript.imgTobinHolo.DOFade(0, 0.2f));
                            seqA.Insert(0.2f, canvasDialogScript.imgTobin.DOFade(1, 0.2f));
                        }
                        seqA.SetUpdate(true);
                        seqA.Play();
                        canvasDialogScript.tobinText.text = translated;
                        if(canvasDialogScript.skipTxt != null)
                        {
                            canvasDialogScript.skipTxt.SetActive(skippable);
                        }
                        break;
                    case Character.sasha:
                        if(canvasDialogScript.imgSasha != null && canvasDialogScript.imgSashaHolo != null)
                        {
                            canvasDialogScript.imgSashaHolo.color = new Color(1, 1, 1, 0.7843137f);
                            canvasDialogScript.imgSasha.color = new Color(1, 1, 1, 0);
                        }                        
                        // Mirror of the tobin case, with the roles of the two panels swapped.
                        DG.Tweening.Sequence seqB = DOTween.Sequence();
                        seqB.Append(canvasDialogScript.sashaDialog.DOFade(1, 0.2f));
                        seqB.Insert(0, canvasDialogScript.tobinDialog.DOFade(0, 0.2f));
                        if(canvasDialogScript.imgSasha != null && canvasDialogScript.imgSashaHolo != null)
                        {
                            seqB.Insert(0.2f, canvasDialogScript.imgSashaHolo.DOFade(0, 0.2f));
                            seqB.Insert(0.2f, canvasDialogScript.imgSasha.DOFade(1, 0.2f));
                        }
                        seqB.SetUpdate(true);
                        seqB.Play();
                        canvasDialogScript.sashaText.text = translated;
                        if(canvasDialogScript.skipTxt != null)
                        {
                            canvasDialogScript.skipTxt.SetActive(skippable);
                        }
                        break;
                }

                if(dialogKeys[currentDialog].focusCamera)
                {
                    CameraNavigation.Instance.FocusObjectAndFollow(dialogKeys[currentDialog].focusTarget, dialogKeys[currentDialog].focusDelay);
                }
            }

            // If Split throws, for example on a null translation, the 25-slot default array is
            // kept and waitTime becomes 5 seconds.
            string[] words = new string[25];
            try
            {
                words = translated.Split(' ');
            }
            catch
            {
            }
            // Scroll duration is 0.2 seconds per space-separated word; for example, a 12-word line
            // gives 2.4 seconds.
            waitTime = (float)words.Length * 0.2f;
            yield return null;

            // Both text boxes are reset to the top before any scroll. This waits one frame after
            // the text was assigned.
            if(!isOutro && _source != null)
            {
                canvasDialogScript.tobinText.rectTransform.anchoredPosition = new Vector2(0, 0);
                canvasDialogScript.sashaText.rectTransform.anchoredPosition = new Vector2(0, 0);
            }            
            yield return null;

            if(isOutro == false)
            {
                // Text taller than 190 units scrolls linearly upward over waitTime; for example, a
                // height of 290 moves the anchored Y from 0 to 100. This tween uses
                // SetUpdate(false), so unlike the fades it follows Time.timeScale.
                if(currentDialog < dialogKeys.Count)
                {
                    switch(dialogKeys[currentDialog].character)
                    {
                        case Character.tobin:
                            Vector2 fromSize = canvasDialogScript.tobinText.rectTransform.sizeDelta;
                            if(fromSize.y > 190)
                            {
                                float from = canvasDialogScript.tobinText.rectTransform.sizeDelta.y;
                                canvasDialogScript.tobinText.rectTransform.DOAnchorPosY(from - 190, waitTime).SetUpdate(false).SetEase(Ease.Linear);
                            }
                            break;
                        case Character.sasha:
                            Vector2 fromSize2 = canvasDialogScript.sashaText.rectTransform.sizeDelta;
                            if(fromSize2.y > 190)
                            {
                                float from = canvasDialogScript.sashaText.rectTransform.sizeDelta.y;
                                canvasDialogScript.sashaText.rectTransform.DOAnchorPosY(from - 190, waitTime).SetUpdate(false).SetEase(Ease.Linear);
                            }
                            break;
                    }
                }
            }
            // Fallback when no sound played: show the line for a fixed three seconds, then advance
            // as if the sound had ended.
            if(_source == null || !_source.SoundPlayed)
            {
                yield return new WaitForSeconds(3f);
                DialogFinished();
            }
        }

        /// <summary>
        /// Advances the sequence after each line. It either starts the next entry, checks once for
        /// an outro report, or closes the dialog and continues the flow graph.
        /// </summary>
        void DialogFinished()
        {
            if(isKilled)
            {
                return;
            }
            // The skip hint belongs to the line that just ended.
            if(canvasDialogScript.skipTxt != null)
            {
                canvasDialogScript.skipTxt.SetActive(false);
            }
            currentDialog++;
            if(currentDialog < totalDialogs)
            {
                StartCoroutine(StartDialog(false, -1, string.Empty));
            }
            else if(isOutro == true && checkForReport)
            {
                Profile.Data currentProfile = ProfileManager.Instance.GetCurrentProfile();
                checkForReport = false;
                int monolithCount = 0;
                for(int i=0; i<currentProfile.levelProgress.Count; i++)
                {
                    if(currentProfile.levelProgress[i].monolithOK)
                    {
                        monolithCount++;
                    }
                }
                if(LevelManager.Instance.monolithOK)
                {
                    monolithCount++;
                }
                // Only the first matching branch runs, so the order decides which report plays. A
                // count of exactly 4, 8, 12 or 16 plays that report the first time and sets its
                // flag. Once a flag is set, the report replays only on the matching level index
                // (3, 7, 11, 15). For example, 8 monoliths with report1 set, report2 unset and
                // levelIndex 7 skips both REPORT1 branches and plays REPORT2.
                if(monolithCount == 4 && ProfileManager.Instance.GetCurrentProfile().global.report1 == false)
                {
                    ProfileManager.Instance.GetCurrentProfile().global.report1 = true;
                    StartCoroutine(StartDialog(true, monolithCount, "REPORT1"));
                }
                else if(monolithCount >= 4 && ProfileManager.Instance.GetCurrentProfile().global.report1 && LevelName.Instance.levelIndex == 3)
                {
                    StartCoroutine(StartDialog(true, monolithCount, "REPORT1"));
                }
                else if(monolithCount == 8 && ProfileManager.Instance.GetCurrentProfile().global.report2 == false)
                {
                    ProfileManager.Instance.GetCurrentProfile().global.report2 = true;
                    StartCoroutine(StartDialog(true, monolithCount, "REPORT2"));
                }
                else if(monolithCount >= 8 && ProfileManager.Instance.GetCurrentProfile().global.report2 && LevelName.Instance.levelIndex == 7)
                {
                    StartCoroutine(StartDialog(true, monolithCount, "REPORT2"));
                }
                else if(monolithCount == 12 && ProfileManager.Instance.GetCurrentProfile().global.report3 == false)
                {
                    ProfileManager.Instance.GetCurrentProfile().global.report3 = true;
                    StartCoroutine(StartDialog(true, monolithCount, "REPORT3"));
                }
                else if(monolithCount >= 12 && ProfileManager.Instance.GetCurrentProfile().global.report3 && LevelName.Instance.levelIndex == 11)
                {
                    StartCoroutine(StartDialog(true, monolithCount, "REPORT3"));
                }
                else if(monolithCount == 16 && ProfileManager.Instance.GetCurrentProfile().global.report4 == false)
                {
                    ProfileManager.Instance.GetCurrentProfile().global.report4 = true;
                    StartCoroutine(StartDialog(true, monolithCount, "REPORT4"));
                }
                else if(monolithCount >= 16 && ProfileManager.Instance.GetCurrentProfile().global.report4 && LevelName.Instance.levelIndex == 15)
                {
                    StartCoroutine(StartDialog(true, monolithCount, "REPORT4"));
                }
                else
                {
                    EventManager.instance.Raise(new SkipOutroEvent());
                    UIManager.Instance.dialogActive = false;
                    flowReactor.DoNextNode<string>(string.Empty, 0, this);
                }                
            }
            else
            {
                if(!isOutro)
                {
                    canvasDialogScript.sashaDialog.DOFade(0, 0.2f).SetUpdate(true);
                    canvasDialogScript.tobinDialog.DOFade(0, 0.2f).SetUpdate(true);
                }
                else
                {
                    EventManager.instance.Raise(new SkipOutroEvent());
                }
                UIManager.Instance.dialogActive = false;
                // The output value lets the next node tell a skipped dialog ("SKIP") from one that
                // played out.
                if(!dialogSkipped)                
                    flowReactor.DoNextNode<string>(string.Empty, 0, this);
                else
                    flowReactor.DoNextNode<string>("SKIP", 0, this);
            }            
        }

        /// <summary>
        /// Flow-graph entry. It is ignored when waitForEvent is set, in which case OnEvent starts
        /// the dialog instead.
        /// </summary>
        public override void DoNode<T>(T param)
        {
            if(!waitForEvent)
            {
                currentDialog = 0;
                totalDialogs = dialogKeys.Count;

                SetupDialog();
            }
        }
    }
}
