/*
 * Flow node that moves the main menu over to the skirmish UI. Reaching the node plays a short
 * DOTween sequence that collapses two lines, fades out the main screen and logo, turns off
 * main-screen raycasts and calls the skirmish UI's Setup. A "BACK" event turns the raycasts back
 * on, hides the skirmish UI and continues the flow through output 0.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;

namespace calnelio.FlowReactor
{
	[NodeData("MainScene", "skirmish screen of main scene", true, 1)]
	public class SkirmishScreen : Node
	{
		public SkirmishUI skirmishUI;

		public CanvasGroup logo;
		public RectTransform lineL;
		public RectTransform lineR;
		public CanvasGroup mainScreen;

		public float blendSpeed = 0.2f;

		public override void Init (FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(100, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "Skirmish", _editorSkin.GetStyle("Node"), new GUILayoutOption[0]);
		}

		public void DoWindow(int _id) 
		{
			GUILayout.FlexibleSpace();
			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}
	
		public override void DoNode<T>(T param)
		{
			Debug.Log("Show skirmish screen");
			// Kills any tweens with the id "tweenCredits" before this transition builds its own
			// sequence.
			DOTween.Kill("tweenCredits");

			DG.Tweening.Sequence _seq = DOTween.Sequence();
			_seq.Append(lineL.DOSizeDelta(new Vector2(0, 1), 0.2f));
			_seq.Insert(0, lineR.DOSizeDelta(new Vector2(0, 1), 0.2f));
			// The fades start at 0.2 s, once both lines have shrunk. With blendSpeed 0.2, the
			// appended callbacks run at 0.4 s, followed by a further 0.2 s interval.
			_seq.Insert(0.2f, mainScreen.DOFade(0, blendSpeed));
			_seq.Insert(0.2f, logo.DOFade(0, 0.2f));
			_seq.AppendCallback(()=>{
				mainScreen.blocksRaycasts = false;
			});
			_seq.AppendCallback(()=>{
				skirmishUI.Setup();
			});
			_seq.AppendInterval(0.2f);
			_seq.Play();
		}

		public override void OnEvent(string _value)
		{
			if (_value == "BACK")
			{
				mainScreen.blocksRaycasts = true;
				skirmishUI.Hide();
				flowReactor.DoNextNode(0, 0, this);
			}
		}
	}
}
