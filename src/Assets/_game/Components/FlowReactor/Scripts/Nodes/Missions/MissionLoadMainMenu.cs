/*
 * Flow node that returns from the mission scene to the main menu scene. It plays a DOTween
 * transition from the main screen to the loading screen, then loads "01_main" asynchronously with
 * activation held back. While loading, it updates a percentage label and a progress bar. At
 * progress 0.9 it shows 100%, fades out the logo, fades in a black overlay, starts the main theme
 * clip and activates the scene 2.2 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;

namespace calnelio.FlowReactor
{
	[NodeData("MissionScene", "Go back to main menu", false, 1)]
	public class MissionLoadMainMenu : Node {
		public CanvasGroup logo;
		public RectTransform lineL;
		public RectTransform lineR;

		public CanvasGroup mainScreen;
		public CanvasGroup loadingScreen;

		public Image blackOverlay;

		public Text txtProgress;
		public RectTransform progressBar;

		public float blendSpeed = 0.2f;

		public override void Init (FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(100, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "LoadMainMenu", _editorSkin.GetStyle("Node"), new GUILayoutOption[0]);
		}

		public void DoWindow(int _id) 
		{
			GUILayout.FlexibleSpace();
			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}
	
		public override void DoNode<T>(T param)
		{
			string _sceneToLoad = "01_main";
			// Resets the label to 0% before the loading screen fades in.
			txtProgress.text = LocalizationManager.GetTranslation("Global/LOADING").ToUpper() + " <size=36>0%</size>";

			DG.Tweening.Sequence _seq = DOTween.Sequence();
			_seq.Append(lineL.DOSizeDelta(new Vector2(0, 1), 0.2f));
			_seq.Insert(0, lineR.DOSizeDelta(new Vector2(0, 1), 0.2f));
			_seq.Insert(0.2f, mainScreen.DOFade(0, blendSpeed));
			_seq.AppendCallback(()=>{
				loadingScreen.gameObject.SetActive(true);
			});
			_seq.Append(loadingScreen.DOFade(1, blendSpeed));
			_seq.OnComplete(()=>{
				LoadScene(_sceneToLoad);
			});
			_seq.Play();
		}

		void LoadScene (string _sceneToLoad)
		{
			mainScreen.gameObject.SetActive(false);
			StartCoroutine(LoadSceneIE(_sceneToLoad));
		}

		IEnumerator LoadSceneIE(string _scene)
		{
			yield return null;

			AsyncOperation _aop = Application.LoadLevelAsync(_scene);
			_aop.allowSceneActivation = false;

			float _p;
			// With allowSceneActivation false, Unity holds async loading at progress 0.9, so the
			// loop ends there.
			while (_aop.progress < 0.9f)
			{
				_p = 100 * _aop.progress;
				txtProgress.text = LocalizationManager.GetTranslation("Global/LOADING").ToUpper() + " <size=36>" + _p.ToString("N0") + "%</size>";
				// Width grows linearly from 184 at progress 0 to 1840 at 0.9 (1840 × 0.9 + 184 =
				// 1840). For example, 0.5 gives 1104, and the top end matches the 1840 set after
				// the loop.
				progressBar.sizeDelta = new Vector2(1840 * _aop.progress + 184, 70);
				yield return null;
			}

			yield return new WaitForSeconds(1f);
			txtProgress.text = LocalizationManager.GetTranslation("Global/LOADING").ToUpper() + " <size=36>100%</size>";
			progressBar.sizeDelta = new Vector2(1840, 70);

			DG.Tweening.Sequence _seq = DOTween.Sequence();
			_seq.Append(logo.DOFade(0, 0.2f));
			_seq.Append(blackOverlay.DOFade(1, 2f));
			_seq.Play();

			DarkTonic.MasterAudio.MasterAudio.TriggerPlaylistClip("MainTheme");
			// 2.2 s equals the 0.2 s logo fade plus the 2 s overlay fade, so the scene activates
			// once the overlay is fully black.
			yield return new WaitForSeconds(2.2f);
			_aop.allowSceneActivation = true;
		}

		public override void OnEvent(string _value)
		{
		}
	}
}
