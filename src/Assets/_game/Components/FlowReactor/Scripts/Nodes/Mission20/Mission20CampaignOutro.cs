/*
 * Flow node that ends the campaign. It restores normal time, flags a new perk and monolithOK,
 * unlocks the current level, then raises completion achievements in a coroutine. Once the
 * achievement manager is idle, it fades in a black image over 4 s, fades the SFX mixer and
 * advances the flow. When the fade ends, ShowOutro blacks out the scene and plays the localized
 * outro video, and OutroEndReached loads the mission scene through the generic loading scene.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace calnelio.FlowReactor
{
	[NodeData("Mission20", "enables campaign outro", false,1)]
	public class M20ShowCampaignOutro : Node {
		public RawImage rawImage;
		public Image blackImage;

		public UniversalMediaPlayer ump;

		public GameObject btnSkip;
		public CutsceneLocalisation cutscene;
		public List<GameObject> disableObjects;
		GUISkin skin;
		public override void Init(FlowReactor _flowReactor, int _nodeIndex)
		{
			base.Init(_flowReactor, _nodeIndex);
			windowSize = new Vector2 (200, 70);
		}

		public override void DoGUI (int _id, GUISkin _editorSkin)
		{
			base.DoGUI(_id, _editorSkin);
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "enables campaign outro", _editorSkin.GetStyle("Node"), new GUILayoutOption[0]);
		}

		void DoWindow (int _id)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label("In");
			GUILayout.FlexibleSpace();
			GUILayout.Label("Out");	
			GUILayout.EndHorizontal();

			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}

		public override void DoNode<T> (T param)
		{
			base.DoNode(param);
            // The coroutine's WaitForSeconds runs on scaled time, so a time scale of 0 would stall
            // it.
            Time.timeScale = 1;
			LevelName.Instance.newPerkAvailable = true;
			LevelManager.Instance.monolithOK = true;
			ProfileManager.instance.SetLevelUnlock(LevelName.Instance.levelID);
			StartCoroutine(CheckForAchievements());
		}

		IEnumerator CheckForAchievements()
		{
			yield return new WaitForSeconds(0.2f);
			EventManager.instance.Raise(new AchievementEvent("ACH_COMPLETECAMPAIGN"));
			EventManager.instance.Raise(new AchievementEvent("ACH_ALLPERKS"));

            Profile.Data _usrProfile = ProfileManager.instance.GetCurrentProfile();
            // Starts true and is cleared by any level whose second difficulty entry is still
            // locked. With no levels at all, the challenge achievement is raised.
            bool _challengeModeComplete = true;
            for (int i = 0; i < _usrProfile.levelProgress.Count; i++)
            {
                if (_usrProfile.levelProgress[i].difficulties[1].unlocked == false)
                {
                    _challengeModeComplete = false;
                }
            }
            if(_challengeModeComplete)
            {
                EventManager.instance.Raise(new AchievementEvent("ACH_COMPLETECAMPAIGNCHALLENGE"));
            }

            // Holds the outro until every queued achievement has been processed.
            while (AchievementManager.Instance.IsBusy || AchievementManager.Instance.achievementStack.Count > 0)
			{
				yield return null;
			}

			blackImage.DOFade(1, 4f).OnComplete(() => {
				ShowOutro();
			});
            
		    AudioManager.instance.FadeOutMixer("SFXVolume");
			// Runs right after the fade starts, so the flow moves on while the 4 s fade and the
			// outro are still pending.
			flowReactor.DoNextNode(-1, 0, this);
		}

		private void ShowOutro()
		{
			int i;
			for (i = 0; i < disableObjects.Count; i++) {
				disableObjects[i].SetActive(false);
			}

			CameraNavigation camNav = FindObjectOfType<CameraNavigation>();
			camNav.locked = true;
            // Locks the camera and moves it 2000 units down. With a black clear colour and black
            // fog of density 1, the camera renders black.
            camNav.gameObject.transform.position = new Vector3(0, -2000, 0);
			Camera cam = camNav.GetComponentInChildren<Camera>();
			cam.clearFlags = CameraClearFlags.SolidColor;
			cam.backgroundColor = Color.black;
			RenderSettings.fogColor = Color.black;
			RenderSettings.fogDensity = 1f;

			rawImage.gameObject.SetActive(true);
			blackImage.gameObject.SetActive(false);

			string _outroFilename = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(Application.streamingAssetsPath, "Video"), "Outro"), "outro_" + LocalizationManager.CurrentLanguage + ".m");
			// Uses the current language's outro if that file exists under
			// StreamingAssets/Video/Outro, and the English one otherwise.
			if(System.IO.File.Exists(_outroFilename))
			{
				_outroFilename = "file:///Video/Outro/outro_" + LocalizationManager.CurrentLanguage + ".m";
			}
			else
			{
				_outroFilename = "file:///Video/Outro/outro_English.m";
			}
			ump.Path = _outroFilename;
			ump.Play();
			cutscene.StartCutscene();
			btnSkip.SetActive(true);
		}

		public void OutroEndReached ()
		{
			LevelName.Instance.sceneToLoad = "02_missionScene";
			StartCoroutine(LevelManager.Instance.LoadGenericLoadingScene());
		}
	}
}
