/*
 * Decides whether to show the camera tutorial when the node is entered. If the first level
 * progress entry is marked first time at its first difficulty, or the level properties set
 * alwaysShowCameraTutorial, it shows the tutorial object, fades its canvas group in over 0.5 s and
 * takes output 0. Otherwise it takes output 1.
 */
using UnityEngine;

using DG.Tweening;

namespace calnelio.FlowReactor
{
    [NodeData("Action", "StartCameraTutorial", false, 3)]
    public class StartCameraTutorial : Node
    {
        public GameObject cameraTutorialPrefab;
        public CanvasGroup cameraTutorialCanvasGroup;
        public override void Init(FlowReactor _flowReactor, int _nodeIndex)
        {
            base.Init(_flowReactor, _nodeIndex);

            windowSize = new Vector2(200, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "StartCameraTutorial", _editorSkin.GetStyle("Node"));
        }

        private void DoWindow(int _id)
        {
            GUILayout.FlexibleSpace();

            // Labels for the node's outputs, listed in index order; DoNode uses outputs 0 and 1.
            GUILayout.Label("easy and first time");
            GUILayout.Label("easy but not first time");
            GUILayout.Label("skip tutorial");
            DefaultGUI(_id, windowRect, flowReactor);

            GUI.DragWindow();
        }

        public override void DoNode<T>(T param)
        {
            base.DoNode(param);

            var profile = ProfileManager.instance.usrProfile.data;
            if(profile.levelProgress[0].difficulties[0].firstTime || LevelManager.Instance.levelProperties.alwaysShowCameraTutorial)
            {
                cameraTutorialPrefab.SetActive(true);
                // DOFade tweens the alpha to 1, and the flow advances at once without waiting for
                // the fade to finish.
                cameraTutorialCanvasGroup.DOFade(1, 0.5f);
                flowReactor.DoNextNode(string.Empty, 0, this); // easy first time
            }
            else
            {
                flowReactor.DoNextNode(string.Empty, 1, this); // easy not first time
            }
        }
    }
}
