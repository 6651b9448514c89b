/*
 * Drives the new-game menu step. DoNode clears and resets the form, plays a shrink-and-crossfade
 * away from the main screen, then focuses the name field. OnEvent either fades back to the main
 * screen through output 0, or fades out and hands a NewGame carrying the typed profile name to
 * output 1.
 */
using calnelio.FlowReactor;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace calnelio.FlowReactor
{
	[NodeData("MainScene", "new game screen of main scene", true, 2)]
	public class NewGameScreen : Node
	{
		public RectTransform lineIndicator;
		public RectTransform btnStartGame;
		public Text btnTxtStartGame;
		public RectTransform lineL;
		public RectTransform lineR;
		public CanvasGroup mainScreen;
		public CanvasGroup newGameScreen;
		public InputField inputField;
		public float blendSpeed = 0.2f;

		bool keyInputLoop;
		public NewGame newGame;

		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(100, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "NewGame Screen", _editorSkin.GetStyle("Node"));
		}

		public void DoWindow(int _id)
		{
			GUILayout.FlexibleSpace();

			DefaultGUI(_id, windowRect, flowReactor);

			GUI.DragWindow();
		}

		public override void DoNode<T>(T param)
		{
			inputField.text = string.Empty;
			lineIndicator.anchoredPosition = new Vector2(-910, -540);
			btnStartGame.localScale = new Vector3(0.75f, 0.75f, 0.75f);
			btnTxtStartGame.color = Color.black;

			// The steps run in order. Both lines shrink together over 0.2s, the main screen fades
			// out, raycast blocking moves to the new screen, and the new screen fades in. The
			// input field gets focus only after all of that.
			DG.Tweening.Sequence sequence = DOTween.Sequence();
			sequence.Append(lineL.DOSizeDelta(new Vector2(0, 1), 0.2f));
			sequence.Insert(0, lineR.DOSizeDelta(new Vector2(0, 1), 0.2f));
			sequence.Append(mainScreen.DOFade(0, blendSpeed));
			sequence.AppendCallback(() => { mainScreen.blocksRaycasts = false; });
			sequence.AppendCallback(() => { newGameScreen.blocksRaycasts = true; });
			sequence.Append(newGameScreen.DOFade(1, blendSpeed));
			sequence.OnComplete(() => { ActivateInputField(); });
			sequence.Play();
		}

		private void ActivateInputField()
		{
			inputField.Select();
			inputField.ActivateInputField();
		}

		public override void OnEvent(string _value)
		{
			DG.Tweening.Sequence sequence = DOTween.Sequence();

			switch (_value)
			{
				case "BACK":
					// The main screen accepts clicks at once, before the fade ends. The OnComplete
					// below is chained on the sequence, so it runs after the whole sequence,
					// including the DoNextNode callback.
					mainScreen.blocksRaycasts = true;
					sequence.Append(newGameScreen.DOFade(0, blendSpeed)).OnComplete(() => { newGameScreen.blocksRaycasts = false; });
					sequence.AppendCallback(() => { flowReactor.DoNextNode<int>(0, 0, this); });
					break;

				case "STARTGAME":
					// The field text is passed through unchanged, so an empty name reaches the
					// next node as an empty string.
					newGame = new NewGame("NEWGAME", inputField.text);
					Debug.Log("new game and new profile " + inputField.text);
					sequence.Append(newGameScreen.DOFade(0, blendSpeed).OnComplete(() => { newGameScreen.blocksRaycasts = false; }));
					sequence.AppendCallback(() => { flowReactor.DoNextNode<NewGame>(newGame, 1, this); });
					break;
			}

			sequence.Play();
		}

		/// <summary>
		/// Payload sent to output 1, so the next node receives both the event id and the chosen
		/// profile name.
		/// </summary>
		public class NewGame
		{
			public string eventID;
			public string profileName;

			public NewGame(string _eventID, string _profileName)
			{
				eventID = _eventID;
				profileName = _profileName;
			}
		}
	}

}
