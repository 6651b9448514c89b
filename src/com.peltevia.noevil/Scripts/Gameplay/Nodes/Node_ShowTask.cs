/*
 * Shows a task through the TaskManager object found by name and can also enable target indicators
 * and raise a ring-menu lock event. It then plays "newtask" and chains into the clip named by
 * taskTitleID. With waitForEvent set, DoNode does nothing and OnEvent starts the task. The flow
 * continues on output 0 either at once or, when waitForAudioToComplete is set, after the audio
 * ends.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

namespace calnelio.FlowReactor
{
    [NodeData("TaskManager", "", true, 1)]
    public class ShowTask : Node
    {
        public string taskTitleID;
        public string helpbookID;
        public string followBuildingID;
        public Vector3 followBuildingNearPos;
        public bool followWorldPosition;
        public Vector3 worldPosition;
        public bool use2D;
        public bool waitForAudioToComplete;
        public bool waitForEvent;
        public bool activateTargetIndicators;
        /// <summary>
        /// Used only when activateTargetIndicators is set, together with the scale and grid
        /// override fields.
        /// </summary>
        public List<Vector3> targetIndicatorPos = new List<Vector3>();
        public Vector3 targetIndicatorScale = new Vector3(3, 2, 3);
        public bool gridOverride;
        public string gridOverrideID = string.Empty;
        public bool lockRingMenuButtons;
        public string lockRingMenuException = string.Empty;


        public override void Init(FlowReactor _flowReactor, int _nodeIndex)
        {
            base.Init(_flowReactor, _nodeIndex);

            windowSize = new Vector2(200, 70);
        }

        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            windowRect = GUILayout.Window(_id, windowRect, (int id) => DoWindow(id), "ShowTask", _editorSkin.GetStyle("Node"));
        }

        private void DoWindow(int _id)
        {
            
            DefaultGUI(_id, windowRect, this.flowReactor);
           
            GUILayout.FlexibleSpace();

            GUI.DragWindow();
        }

        public override void OnEvent(string _value)
        {
            Task();
        }

        public override void DoNode<T>(T param)
        {
            // With waitForEvent set, the task waits for OnEvent instead of starting here.
            if (!waitForEvent)
            {
                Task();
            }
        }   

        private void Task()
        {           
            // Looks up a GameObject named exactly "TaskManager" on every call.
            TaskManager taskManager = GameObject.Find("TaskManager").GetComponent<TaskManager>();

            taskManager.ShowNewTask(taskTitleID, helpbookID, followBuildingID, followBuildingNearPos, use2D, followWorldPosition, worldPosition);


            if (activateTargetIndicators)
            {
                taskManager.EnableTargetIndicators(targetIndicatorPos, targetIndicatorScale, gridOverride, gridOverrideID);

            }            

            if (lockRingMenuButtons)
            {
                EventManager.instance.Raise(new LockRingMenuButtonsEvent(lockRingMenuException, true));
            }

            PlaySoundResult sr = MasterAudio.PlaySound("newtask");
            
            // If "newtask" played, its end triggers PlayTaskAudio. Otherwise, when waiting for
            // audio, the flow continues immediately, because no sound-finished event will come.
            if (sr != null && sr.SoundPlayed)
                sr.ActingVariation.SoundFinished += new SoundGroupVariation.SoundFinishedEventHandler(PlayTaskAudio);
            else if (waitForAudioToComplete)
                Finished();

            // Without waitForAudioToComplete, the flow advances here while the audio keeps
            // playing; PlayTaskAudio then only plays the title clip and does not advance again.
            if (!waitForAudioToComplete)
            {
                flowReactor.DoNextNode<string>("", 0, this);
            }
        }

        void PlayTaskAudio()
        {
            // taskTitleID doubles as the sound group name, so the spoken clip matches the task
            // title.
            PlaySoundResult sr = MasterAudio.PlaySound(taskTitleID);
           
            if(waitForAudioToComplete)
            {
                // Advances when the title clip ends, or at once if it did not play, so the flow
                // does not stall.
                if (sr != null && sr.SoundPlayed)
                    sr.ActingVariation.SoundFinished += new SoundGroupVariation.SoundFinishedEventHandler(Finished);
                else
                    Finished();
            } 
        }

        void Finished()
        {
            flowReactor.DoNextNode<string>("", 0, this);
        }
    }
}
