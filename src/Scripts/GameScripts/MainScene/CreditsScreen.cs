/*
 * Credits node. On entry it switches to the Credits playlist, collapses the divider lines, fades
 * the main screen out and the credits in, then scrolls the localized credits text upward over 120
 * seconds. A BACK event restores the Music playlist, hands input back to the main screen, fades
 * the credits out and continues through output 0. The sequence is tagged tweenCredits, so
 * reopening the credits kills the previous scroll before a new one starts.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using TMPro;
using UnityEngine;
using calnelio.FlowReactor;

namespace calnelio.FlowReactor
{
    [NodeData("MainScene", "credits screen of main scene", true, 1)]
    public class CreditsScreen : Node
    {
        public RectTransform lineL, lineR;
        public CanvasGroup mainScreen;
        public CanvasGroup creditsScreen;
        public TextMeshProUGUI txtCredits;
        public float blendSpeed = 0.2f;

        public CreditsScreen()
        {
        }

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            windowSize = new Vector2(100, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "CreditsScreen", _editorSkin.GetStyle("Node"));
        }

        public void DoWindow(int _id)
        {
            GUILayout.FlexibleSpace();
            DefaultGUI(_id, windowRect, flowReactor);
            GUI.DragWindow();
        }

        void Start()
        {
            // Start fills the text when the scene starts, and DoNode repeats the lookup on every
            // opening, so the translation for the current language is shown.
            txtCredits.text = I2.Loc.LocalizationManager.GetTranslation("Credits/CREDITSCONTENT");
        }
        public override void DoNode<T>(T param)
        {
            MasterAudio.StartPlaylist("Credits");
            DOTween.Kill("tweenCredits");
            txtCredits.text = I2.Loc.LocalizationManager.GetTranslation("Credits/CREDITSCONTENT");
            // The text is reset to y = -650 each time, so the scroll always begins from the same
            // place.
            txtCredits.rectTransform.anchoredPosition = new Vector2(0, -650f);

            DG.Tweening.Sequence sequence = DOTween.Sequence();
            sequence.Append(lineL.DOSizeDelta(new Vector2(0, 1), 0.2f));
            sequence.Insert(0, lineR.DOSizeDelta(new Vector2(0, 1), 0.2f));
            // The main screen starts fading only after the 0.2 s line collapse, and the credits
            // fade in after that.
            sequence.Insert(0.2f, mainScreen.DOFade(0, blendSpeed));
            sequence.AppendCallback(() =>
            {
                creditsScreen.blocksRaycasts = true;
            });
            sequence.AppendCallback(() =>
            {
                mainScreen.blocksRaycasts = false;
            });
            sequence.Append(creditsScreen.DOFade(1, blendSpeed));

            // The scroll target is the text's local y plus its height plus 100. For example, a
            // local y of -650 and a height of 3000 give 2450, reached after a 0.2 s pause. SetEase
            // is applied to the returned sequence, so Ease.Linear governs the whole sequence.
            sequence.AppendInterval(0.2f).SetId("tweenCredits").Append(
                 txtCredits.rectTransform.DOAnchorPosY((txtCredits.rectTransform.localPosition.y +
                                                        txtCredits.rectTransform.sizeDelta.y + 100), 120f)).SetEase(Ease.Linear);
            sequence.Play();
        }
        public override void OnEvent(string _value)
        {
            if (_value == "BACK")
            {
                MasterAudio.StartPlaylist("Music");
                mainScreen.blocksRaycasts = true;
                // The credits stop blocking raycasts only after the fade-out completes, while the
                // main screen takes input at once.
                creditsScreen.DOFade(0, blendSpeed).OnComplete(() =>
                {
                    creditsScreen.blocksRaycasts = false;
                });
                flowReactor.DoNextNode<int>(0, 0, this);
            }
        }
    }
}
