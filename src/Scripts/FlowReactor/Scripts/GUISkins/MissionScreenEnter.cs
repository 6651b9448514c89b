/*
 * Runs as a FlowReactor node that enters the mission scene. It restores normal time, starts the
 * playlist, turns reverb off and sets the camera's user LUT contribution to 0.5. Next, it tweens
 * the camera to a set rotation and position while a black plane fades out. After that, it raises
 * UnlockMissionsEvent, checks existing achievements and continues to output 0. Init, DoGUI and
 * DoWindow only size and draw the node's editor window.
 */
using Events;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace calnelio.FlowReactor
{
    [NodeData("MissionScene", "Entry mission screen of mission scene", true, 1)]
    public class MissionScreenEnter : Node
    {

        public Image blackPlane;
        public GameObject cam;
        public AmplifyColorBase amplifyColor;

        public float cameraMovementTime;
        public Vector3 rotationToMars;
        public Vector3 positionToMars;

        public MissionSelectScreen manager;

        public override void Init(FlowReactor _fr, int _nodeIndex)
        {
            
            windowSize = new Vector2(100, 70);
        }

        // This show how to draw the pop up window of this node for GUI edditing purposes
        public override void DoGUI(int _id, GUISkin _editorSkin)
        {
            // Define the pop up window layout 
            windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Mission screen enter", _editorSkin.GetStyle("Node"));
        }

        public void DoWindow(int _id)
        {
            GUILayout.FlexibleSpace();
            DefaultGUI(_id, windowRect, flowReactor);
            GUI.DragWindow();
        }

        // This function gets called first when starting the FlowReactor Interaction
        public override void DoNode<T>(T param)
        {

            // DOTween tweens run on scaled time by default, so a timeScale left at 0 would stall
            // the camera sequence.
            Time.timeScale = 1;

            // Brings the playlist volume up to 1 over 3 seconds.
            DarkTonic.MasterAudio.MasterAudio.FadePlaylistToVolume(1, 3);
            DarkTonic.MasterAudio.MasterAudio.TriggerPlaylistClip("IndustrialSuspense");
            AudioManager.Instance.SetReverb(false);

            // The settings value is read as a copy, changed, and then assigned back, because
            // changing the copy alone would not update the profile.
            UnityEngine.PostProcessing.PostProcessingProfile profile = cam.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().profile;
            UnityEngine.PostProcessing.UserLutModel.Settings userSettings = profile.userLut.settings;
            userSettings.contribution = 0.5f;
            profile.userLut.settings = userSettings;

            // The rotation and the move run together for cameraMovementTime, and the black plane
            // fades over 1 s from the start. The callbacks fire once the longer of these has
            // finished.
            DG.Tweening.Sequence s = DOTween.Sequence();
            s.Append(cam.transform.DORotate(rotationToMars, cameraMovementTime));
            s.Insert(0, cam.transform.DOMove(positionToMars, cameraMovementTime));
            s.Insert(0, blackPlane.DOFade(0f, 1f));
            s.AppendCallback(()=> {
                EventManager.instance.Raise(new UnlockMissionsEvent());
            });
            s.AppendCallback(() => {
                AchievementManager.Instance.CheckForExistingAchievements();
            });
            s.OnComplete(()=>{
                flowReactor.DoNextNode(0, 0, this);
            });

            // The ease is set on the sequence and applies to its whole timeline.
            s.SetEase(Ease.InOutSine);
            s.Play();
        }

        void PreloadLoadingScene()
        {
            
        }

        public override void OnEvent(string _value)
        {
        }
    }
}
