/*
 * Runs the quit-confirmation step. In the demo build it shows nothing and forwards straight to
 * output 1 with DEMO. Otherwise it crossfades from the main screen to the quit screen. OnEvent
 * returns to output 0 on BACK, or ends the application on QUITAPPLICATION.
 */
using calnelio.FlowReactor;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace calnelio.FlowReactor
{
	[NodeData("MainScene", "credits screen of main scene", true, 2)]
	public class QuitScreen : Node
	{
		public CanvasGroup logo;
		public RectTransform lineL;
		public RectTransform lineR;
		public CanvasGroup mainScreen;
		public CanvasGroup quitScreen;
		public float blendSpeed = 0.2f;

		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(100, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "QuitScreen", _editorSkin.GetStyle("Node"));
		}

		public void DoWindow(int _id)
		{
			GUILayout.FlexibleSpace();
			DefaultGUI(_id, windowRect, flowReactor);

			GUI.DragWindow();
		}

		public override void DoNode<T>(T param)
		{
			if (DebugManager.Instance.demoVersion)
			{
				flowReactor.DoNextNode<string>("DEMO", 1, this);
				return;
			}



			
			DG.Tweening.Sequence sequence = DOTween.Sequence();
			sequence.Append(lineL.DOSizeDelta(new Vector2(0, 1), 0.2f));
			sequence.Insert(0, lineR.DOSizeDelta(new Vector2(0, 1), 0.2f));
			// OnComplete is on the sequence, so main screen clicks stop only after the quit screen
			// has faded in. The logo fade is inserted at time 0, alongside the line shrink.
			sequence.Append(mainScreen.DOFade(0, blendSpeed)).OnComplete(() => { mainScreen.blocksRaycasts = false; });
			sequence.Insert(0, logo.DOFade(0, blendSpeed));
			sequence.AppendCallback(() => { quitScreen.blocksRaycasts = true; });
			sequence.Append(quitScreen.DOFade(1, blendSpeed));

			sequence.Play();
		}

		public override void OnEvent(string _value)
		{
			switch (_value)
			{
				case "BACK":
					mainScreen.blocksRaycasts = true;
					DG.Tweening.Sequence sequence = DOTween.Sequence();
					sequence.Append(quitScreen.DOFade(0, blendSpeed))
						.OnComplete(()
						=>
					{
						quitScreen.blocksRaycasts = false;
					});

					sequence.Play();
					// DoNextNode is called without waiting for the fade-out, which keeps running
					// on its own.
					flowReactor.DoNextNode<string>("BACK", 0, this);
					break;


				case "QUITAPPLICATION":
					Application.Quit();
					break;
			}
		}
	}
}
