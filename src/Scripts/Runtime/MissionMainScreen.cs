/*
 * Runs the mission level select main screen as a flow node: in the editor it draws a small node
 * window, and at runtime it plays the screen's entry and exit animations. DoNode resets a few
 * layout values, then builds one DOTween sequence that either moves the camera to its sky pose
 * while the logo fades in, or only fades the logo quickly, and then activates and fades in the
 * main screen. OnEvent turns UI event strings into the next node; "BACK" first plays the reverse
 * animation and only advances once it completes.
 */
using DG.Tweening;
using UnityEngine;

#region

using UnityEngine.UI;

#endregion

namespace calnelio.FlowReactor
{
    [NodeData("MissionScene", "mission level select screen", true, 6)]
    public class MissionMainScreen : Node
    {
        public CanvasGroup logo;
        public RectTransform btnRectAchievement;
        public RectTransform lines;
        public RectTransform lineL;
        public RectTransform lineR;
        public Text btnProfile;
        public RectTransform uiBar;

        public GameObject levelSelectPanel;
        public CanvasGroup mainScreen;

        /// <summary>
        /// The camera is moved between two poses: the sky pose when the screen is entered, and the
        /// Mars pose when leaving with BACK. cameraMovementTime is the duration for both.
        /// </summary>
        public GameObject cam;
        public float cameraMovementTime;
        public Vector3 rotationToSky;
        public Vector3 positionToSky;
        public Vector3 rotationToMars;
        public Vector3 positionToMars;

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            // Size of the node window in the flow editor.
            windowSize = new Vector2(100, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, // ID
                windowRect, // Window rect
                DoWindow, // Function that's called to draw window contents
                "Main screen", // Window title
                _editorSkin.GetStyle("Node")); // Window style
        }

        public void DoWindow(int _id)
        {
            // These labels are in the same order as the output indices used in OnEvent: BACK 0,
            // ACHIEVEMENTS 1, HELP 2, OPTIONS 3, MAINMENU 4, QUIT 5.
            GUILayout.Label("BACK", GUILayout.Height(20));
            GUILayout.Label("ACHIEVEMENTS", GUILayout.Height(20));
            GUILayout.Label("HELP", GUILayout.Height(20));
            GUILayout.Label("OPTIONS", GUILayout.Height(20));
            GUILayout.Label("MAINMENU", GUILayout.Height(20));
            GUILayout.Label("QUIT", GUILayout.Height(20));

            DefaultGUI(_id, windowRect, flowReactor);

            GUI.DragWindow();
        }

        public override void DoNode<T>(T param)
        {
            // Puts the decorative lines and the achievement button back to fixed values on every
            // entry.
            lines.anchoredPosition = new Vector3(-910f, -540f);
            lineL.sizeDelta = new Vector2(745, 1);
            lineR.sizeDelta = new Vector2(745, 1);

            btnRectAchievement.transform.localScale = new Vector3(1, 1, 1);

            var _seq = DOTween.Sequence();
            // Any parameter other than "BACK" gets the full camera flight. "BACK" only fades the
            // logo in over 0.2s and leaves the camera where it is.
            if (param.ToString() != "BACK")
            {
                _seq.Append(cam.gameObject.transform.DORotate(rotationToSky, cameraMovementTime));
                // Inserting at time 0 runs the move alongside the rotation, so both finish after
                // cameraMovementTime.
                _seq.Insert(0,
                    cam.gameObject.transform.DOMove(positionToSky, cameraMovementTime));
                _seq.Insert(0, logo.DOFade(1, cameraMovementTime));
            }
            else
            {
                _seq.Insert(0, logo.DOFade(1, 0.2f));
            }

            // The callback lands at the end of the timeline so far, after the camera tweens or the
            // 0.2s logo fade. The screen is activated there so the fade that follows is visible.
            _seq.AppendCallback(() => { mainScreen.gameObject.SetActive(true); });
            _seq.Append(mainScreen.DOFade(1f, 0.2f));
            // Easing set on the sequence applies to the whole timeline, not to each tween.
            _seq.SetEase(Ease.OutQuad);
            _seq.Play();

            if (DebugManager.Instance.demoVersion)
            {
                // In the demo build the profile button text is tinted to a dark grey.
                btnProfile.color = new Color(60 / 255f, 70 / 255f, 70 / 255f);
            }
        }


        public override void OnEvent(string _value)
        {
            var _seq = DOTween.Sequence();

            switch (_value)
            {
                case "BACK":
                    // The screen fades out over 0.5s and is deactivated at the 0.5s mark. The
                    // camera and logo tweens inserted at 0 run in parallel, so the sequence can
                    // last longer than 0.5s if cameraMovementTime is larger.
                    _seq.Append(mainScreen.DOFade(0, 0.5f));
                    _seq.AppendCallback(() =>
                    {
                        mainScreen.gameObject.SetActive(false);
                    });
                    _seq.Insert(0, cam.gameObject.transform.DORotate(rotationToMars, cameraMovementTime));
                    _seq.Insert(0, cam.gameObject.transform.DOMove(positionToMars, cameraMovementTime));
                    _seq.Insert(0, logo.DOFade(0, 0.2f));
                    // Fires after every tween, including the camera move, so the next node starts
                    // only once the camera reaches Mars.
                    _seq.OnComplete(() => { flowReactor.DoNextNode("BACK", 0, this); });
                    _seq.SetEase(Ease.OutQuad);
                    _seq.Play();
                    break;

                case "ACHIEVEMENTS":
                    // The remaining events advance at once, with no animation.
                    flowReactor.DoNextNode("ACHIEVEMENTS", 1, this);
                    break;
                case "HELP":
                    flowReactor.DoNextNode("HELP", 2, this);
                    break;
                case "OPTIONS":
                    flowReactor.DoNextNode("OPTIONS", 3, this);
                    break;
                case "MAINMENU":
                    flowReactor.DoNextNode("MAINMENU", 4, this);
                    break;
                case "QUIT":
                    flowReactor.DoNextNode("QUIT", 5, this);
                    break;
            }
        }
    }
}
