/*
 * Flow node that holds the Mission 20 flow until the platform is clear. Reaching the node starts a
 * coroutine that checks the mission manager's enemyOnPlatform list once per frame. When the list
 * is empty, it stops polling, clears the manager's enemyPlatformCheck flag, continues through
 * output 0 and sets the level manager's monolithOK flag.
 */
using System.Collections;
using UnityEngine;

namespace calnelio.FlowReactor
{
    [NodeData("Mission20", "check if there're enemies on platform", false, 1)]
    public class M20CheckEnemiesOnPlatform : Node
    {
        public Mission20Debug missionManager;
        /// <summary>
        /// True while the polling coroutine should keep running. DoNode sets it, and it is cleared
        /// once the platform is empty.
        /// </summary>
        bool isEnabled;
        GUISkin skin;

        public override void Init(FlowReactor _flowReactor, int _nodeIndex)
        {
            base.Init(_flowReactor, _nodeIndex);
            windowSize = new Vector2(200, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            base.DoGUI(_id, _editorSkin);
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Check for enemies on platform", _editorSkin.GetStyle("Node"), new GUILayoutOption[0]);
        }

        void DoWindow(int _id)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("In");
            GUILayout.FlexibleSpace();
            GUILayout.Label("Out");
            GUILayout.EndHorizontal();

            DefaultGUI(_id, windowRect, flowReactor);
            GUI.DragWindow();
        }

        IEnumerator Wait()
        {
            // Polls once per frame. The achievement event is raised on every pass, not only when
            // the platform is clear.
            while (isEnabled)
            {
                // raise all monoliths installed achievement event while checking
                EventManager.instance.Raise(new AchievementEvent("ACH_ALLMONOLITHSINSTALLED"));

                // wait until all enemies on platform are dead
                if (missionManager.enemyOnPlatform.Count == 0)
                {
                    // Clearing isEnabled ends the loop after this frame's yield, so the flow
                    // advances once per DoNode call.
                    isEnabled = false;
                    missionManager.enemyPlatformCheck = false;
                    flowReactor.DoNextNode(-1, 0, this);

                    LevelManager.Instance.monolithOK = true;
                }
                yield return null;
            }
        }

        public override void DoNode<T>(T param)
        {
            base.DoNode<T>(param);
            isEnabled = true;
            StartCoroutine(Wait());
        }
    }
}
