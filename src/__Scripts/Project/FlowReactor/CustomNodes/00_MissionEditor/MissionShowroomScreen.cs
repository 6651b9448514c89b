/*
 * Flow node that shows a help book over the mission menu. On the first DoNode it instantiates the
 * help book prefab, optionally under the canvas, and caches its Helpbook component. OpenHelpbook
 * then collapses two lines, fades out the main screen and logo, activates the book and, 0.1 s
 * later, calls Goto with an empty string. A BACK event shows the main screen again, hides the book
 * and continues through output 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

namespace calnelio.FlowReactor
{
    [NodeData("MissionScene", "help screen", true, 1)]
    public class MissionShowroomScreen : Node {

        public CanvasGroup logo;

        public RectTransform lineL;
        public RectTransform lineR;

        public CanvasGroup mainScreen;
        public CanvasGroup helpBookScreen;

        public float blendSpeed = 0.2f;

        public GameObject helpBookPrefab;
        public Canvas canvas;
        public Helpbook helpbookScript;

        public GameObject helpbook;
        public bool parentToCanvas = false;
        bool isCreated = false;
        bool isOpen = false;

        public override void Init(FlowReactor _fr, int _nodeIndex) {
            windowSize = new Vector2(100, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin) {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Help screen", _editorSkin.GetStyle("Node"));
        }
        public void DoWindow(int _id) {

            GUILayout.FlexibleSpace();
            DefaultGUI(_id, windowRect, flowReactor);
            GUI.DragWindow();
        }

        public override void DoNode<T>(T param) {

            // StartCoroutine runs BuildIE up to its first yield at once, so helpbook and
            // helpbookScript are set before OpenHelpbook uses them. isCreated keeps a second run
            // from creating another copy.
            if (!isCreated)
                StartCoroutine(BuildIE());

            OpenHelpbook();
        }

        void OpenHelpbook() {
            
            DG.Tweening.Sequence s = DOTween.Sequence();

            // Both lines shrink over 0 to 0.2 s and the logo fades from 0. The main screen fade
            // starts at 0.2 s and lasts blendSpeed.
            s.Append(lineL.DOSizeDelta(new Vector2(0, 1), 0.2f));
            s.Insert(0, lineR.DOSizeDelta(new Vector2(0, 1), 0.2f));

            // Append returns the sequence, so this OnComplete belongs to the whole sequence: the
            // main screen is deactivated only after the last callback.
            s.Append(mainScreen.DOFade(0, blendSpeed)).OnComplete(() => {
                mainScreen.gameObject.SetActive(false);
            });

            s.Insert(0, logo.DOFade(0, blendSpeed));

            s.AppendCallback(() => {
                helpbook.gameObject.SetActive(true);
            });

            s.AppendInterval(0.1f);

            s.AppendCallback(() => {

                helpbookScript.Goto(string.Empty);

            });

            s.Play();
        }

        public override void OnEvent(string _value) {

            DG.Tweening.Sequence s = DOTween.Sequence();

            switch (_value) {

                case "BACK":
                    mainScreen.gameObject.SetActive(true);

                    // The book is hidden by a callback, and output 0 fires once the sequence
                    // completes.
                    s.AppendCallback(() => {
                        helpbook.gameObject.SetActive(false);
                    });

                    s.OnComplete(() => {
                        flowReactor.DoNextNode(_value, 0, this); 
                    });

                    break;

            }

            s.SetEase(Ease.InOutSine);

            s.Play();
        }

        IEnumerator BuildIE() {

            helpbook = Instantiate(helpBookPrefab);

            if (parentToCanvas) {
                helpbook.transform.SetParent(canvas.transform, false);
                helpbook.transform.SetAsLastSibling();
            }

            helpbookScript = helpbook.GetComponent<Helpbook>();

            isCreated = true;

            yield return null;

        }

    }
}
