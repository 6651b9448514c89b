/*
 * Flow node that opens the achievement screen. The first time it is reached, it instantiates one
 * button per achievements entry under achievementContent, one per frame. A DOTween sequence then
 * collapses the lines, fades out the logo and main screen, and fades in the achievement screen. A
 * "BACK" event fades the achievement screen out, hides it and continues through output 0 with
 * "BACK".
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
	[NodeData("MissionScene", "mission level select screen", true, 1)]
	public class MissionAchievementScreen : Node {
		[System.Serializable]
		public class Achievements {
			public string ID;
			public Sprite icon;
		}

		public Image logo;
		public RectTransform lineL;
		public RectTransform lineR;

		public CanvasGroup mainScreen;
		public CanvasGroup achievementScreen;

		public GameObject achievementButton;
		public GameObject achievementContent;

		/// <summary>
		/// Set at the start of building, so a later visit reuses the existing buttons instead of
		/// adding duplicates.
		/// </summary>
		bool buttonsInstantiated;

		public float blendSpeed = 0.2f;

		public List<Achievements> achievements = new List<Achievements>();

		public override void Init (FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(100, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Achievement screen", _editorSkin.GetStyle("Node"), new GUILayoutOption[0]);
		}

		public void DoWindow(int _id) 
		{
			GUILayout.FlexibleSpace();
			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}
	
		public override void DoNode<T>(T param)
		{
			StartCoroutine(OpenAchievementScreen());
		}

		IEnumerator OpenAchievementScreen()
		{
			if (!buttonsInstantiated)
			{
				yield return StartCoroutine(BuildAchievementButtons());
			}

			DG.Tweening.Sequence _seq = DOTween.Sequence();
			_seq.Append(lineL.DOSizeDelta(new Vector2(0, 1), 0.2f));
			_seq.Insert(0, lineR.DOSizeDelta(new Vector2(0, 1), 0.2f));
			// Append returns the sequence, so this OnComplete belongs to the whole sequence and
			// deactivates the main screen after the achievement screen has faded in. With
			// blendSpeed 0.2, lines and logo run 0–0.2 s, the main fade 0.2–0.4 s, and the
			// achievement screen appears at 0.4 s and is faded in by 0.6 s.
			_seq.Append(mainScreen.DOFade(0, blendSpeed)).OnComplete(()=>{
				mainScreen.gameObject.SetActive(false);
			});
			_seq.Insert(0, logo.DOFade(0, blendSpeed));
			_seq.AppendCallback(()=>{
				achievementScreen.gameObject.SetActive(true);
			});
			_seq.Append(achievementScreen.DOFade(1, blendSpeed));
			_seq.Play();
		}

		IEnumerator BuildAchievementButtons()
		{
			buttonsInstantiated = true;

			int i;
			for (i = 0; i < achievements.Count; i++)
			{
				GameObject _button = Instantiate(achievementButton);
				Text[] _txt = _button.GetComponentsInChildren<Text>();

				// Passing false keeps the prefab's local position, rotation and scale under the
				// new parent.
				_button.transform.SetParent(achievementContent.transform, false);

				UIButton _uibutton = _button.GetComponent<UIButton>();

				_uibutton.setNormalSprite = achievements[i].icon;
				_uibutton.setOverSprite = achievements[i].icon;
				// Yields one frame per button, so the open tween starts only after all buttons
				// exist.
				yield return null;
			}
		}

		public override void OnEvent(string _value)
		{
			DG.Tweening.Sequence _seq = DOTween.Sequence();

			switch (_value)
			{
				case "BACK":
					mainScreen.gameObject.SetActive(false);
					_seq.Append(achievementScreen.DOFade(0, blendSpeed));
					_seq.AppendCallback(()=>{
						achievementScreen.gameObject.SetActive(false);
					});
					_seq.OnComplete(()=>{
						flowReactor.DoNextNode("BACK", 0, this);
					});
				break;
			}

			// Any other event value still builds and plays an empty sequence.
			_seq.SetEase(Ease.InOutSine);
			_seq.Play();
		}
	}
}
