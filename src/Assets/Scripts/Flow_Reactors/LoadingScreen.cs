/*
 * Shows a loading screen and then switches scenes. DoNode reads an event ID from either a NewGame
 * object or the parameter's string form, picks the scene, and for CONTINUE and NEWGAME prepares
 * the profile through ProfileManager. After the screen fades in, it calls LoadScene, which hides
 * the main screen and runs LoadSceneIE. That coroutine loads the scene asynchronously with
 * activation held back, updates a percentage and a bar, then fades to black and activates the
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using calnelio.Scene;
using I2.Loc;
using DarkTonic.MasterAudio;
using DG.Tweening;
using MovementEffects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace calnelio.FlowReactor
{
	[NodeData("MainScene", "credits screen of main scene", false, 1)]
	public class LoadingScreen : Node
	{
		public RectTransform lineL;
		public RectTransform lineR;
		public float blendSpeed = 0.2f;
		public CanvasGroup mainScreen;
		public CanvasGroup loadingScreen;
		public Image blackOverlay;

		public Text txtProgress;
		public RectTransform progressBar;

		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(100, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "LoadingScreen", _editorSkin.GetStyle("Node"));
		}

		public void DoWindow(int _id)
		{
			GUILayout.FlexibleSpace();
			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}

		public override void DoNode<T>(T param)
		{
			NewGameScreen.NewGame _newGame = null;
			string _eventID = string.Empty;
			// Checks for an exact type match; any other parameter, such as a string, is used
			// through ToString.
			if (param.GetType() == typeof(NewGameScreen.NewGame))
			{
				_newGame = (NewGameScreen.NewGame)(object)param;
				_eventID = _newGame.eventID;
			}
			else
			{
				_eventID = param.ToString();
			}
			
			string _sceneToLoad = string.Empty;

			txtProgress.text = LocalizationManager.GetTranslation("Global/LOADING").ToUpper() + " <size=36>0%</size>";
			
			switch (_eventID)
			{
				case "CONTINUE":
					_sceneToLoad = "02_missionScene";
					ProfileManager.Instance.LoadProfileByNewest();
					break;
				
				case "NEWGAME":
					_sceneToLoad = "03_intro";
					// NEWGAME needs a NewGame parameter, because the profile name is read from it.
					ProfileManager.Instance.CreateNewProfile(_newGame.profileName);
					break;
				
				case "LOADGAME":
					_sceneToLoad = "02_missionScene";
					break;
				
				case "MARSFORM":
					_sceneToLoad = "MARSFORM";
					
					MasterAudio.FadePlaylistToVolume(0f, 1);
					
					break;
			}
			
			DG.Tweening.Sequence seq = DOTween.Sequence();

			seq.Append(lineL.DOSizeDelta(new Vector2(0, 1), 0.2f));
			seq.Insert(0, lineR.DOSizeDelta(new Vector2(0, 1), 0.2f));
			seq.Insert(0.2f, mainScreen.DOFade(0, blendSpeed));

			seq.Append(loadingScreen.DOFade(1, blendSpeed));
			
			seq.AppendCallback(delegate()				
			{
				loadingScreen.gameObject.SetActive(true);
			});

			// Scene loading starts only after the whole fade sequence has finished.
			seq.OnComplete(delegate()				
			{
				LoadScene(_sceneToLoad);
			});

			seq.Play();

			LevelName.Instance.skirmishMode = false;
		}

		void LoadScene(string _scene)
		{
			mainScreen.gameObject.SetActive(false);
			StartCoroutine(LoadSceneIE(_scene));
		}

		IEnumerator LoadSceneIE(string _scene)
		{
			yield return new WaitForSeconds(1f);
			
			AsyncOperation _aop = SceneManager.LoadSceneAsync(_scene);
			// With activation off, progress stops at 0.9 until activation is allowed, which is why
			// the loop ends there.
			_aop.allowSceneActivation = false;

			while (_aop.progress < 0.9f)
			{
				float _p = 100f * _aop.progress;
				txtProgress.text = LocalizationManager.GetTranslation("Global/LOADING").ToUpper() + " <size=36>" + _p.ToString("N0") + "%</size>";
				// Bar width is 1780 × progress + 184; for example, progress 0.5 gives a width of
				// 1074 and the text "50%".
				progressBar.sizeDelta = new Vector2(1780f * _aop.progress + 184f, 70);
				yield return null;
			}
			
			// Once loading is done, waits a second, shows 100%, fades the overlay to black over 2
			// s and waits for that fade before activating the scene.
			yield return new WaitForSeconds(1f);
			
			txtProgress.text = LocalizationManager.GetTranslation("Global/LOADING").ToUpper() + " <size=36>100%</size>";
			progressBar.sizeDelta = new Vector2(1780f, 70);
			
			blackOverlay.DOFade(1, 2);
			
			yield return new WaitForSeconds(2f);

			_aop.allowSceneActivation = true;
		}
	}
}
