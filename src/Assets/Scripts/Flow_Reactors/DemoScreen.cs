/*
 * Plays the end-of-demo screen. On entry it stops the music playlist, fills three localized texts,
 * shrinks two decorative lines, fades the main screen out and the demo screen in, and starts a
 * media player whose volume rises to 100 over two seconds. A BACK event reverses this, restarts
 * the "Music" playlist and leaves through output 0. The other public methods serve UI buttons:
 * opening external pages, quitting, and the back button's hover scaling and click.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace calnelio.FlowReactor
{
	[NodeData("MainScene", "demo screen", true, 1)]
	public class DemoScreen : Node
	{
		public RectTransform lineL;
		public RectTransform lineR;
		public float blendSpeed = 0.2f;
		public CanvasGroup mainScreen;
		public CanvasGroup demoScreen;

		public TextMeshProUGUI demoText1;
		public TextMeshProUGUI demoText2;
		public TextMeshProUGUI demoText3;

		public UniversalMediaPlayer ump;

		public Text btnBackText;

		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(100, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "DemoScreen", _editorSkin.GetStyle("Node"));

		}

		public void DoWindow(int _id)
		{
			GUILayout.FlexibleSpace();
			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}

		public override void DoNode<T>(T param)
		{

			MasterAudio.StopPlaylist();

			demoText1.text = LocalizationManager.GetTranslation("Credits/DEMOENDTEXT4");
			demoText2.text = LocalizationManager.GetTranslation("Credits/DEMOENDTEXT2");
			demoText3.text = LocalizationManager.GetTranslation("Credits/DEMOENDTEXT3");
			
			DG.Tweening.Sequence seq = DOTween.Sequence();

			seq.Append(lineL.DOSizeDelta(new Vector2(0, 1), 0.2f));
			// Inserted at time 0, so both lines shrink together. The main screen's fade is
			// inserted at 0.2 s, right after them.
			seq.Insert(0, lineR.DOSizeDelta(new Vector2(0, 1), 0.2f));
			seq.Insert(0.2f, mainScreen.DOFade(0, blendSpeed));
			
			// Appended after the main fade, so the demo screen takes raycasts and the main screen
			// releases them before the demo fade-in begins.
			seq.AppendCallback(delegate ()
			{
				demoScreen.blocksRaycasts = true;
			});
			
			seq.AppendCallback(delegate()				
			{
				mainScreen.blocksRaycasts = false;
			});

			seq.Append(demoScreen.DOFade(1, blendSpeed));
			seq.AppendInterval(0.2f);
			seq.Play();

			ump.Play();

			// Tweens from the player's current volume to 100 over 2 s through getter and setter
			// delegates.
			DOTween.To(delegate()
			{
				return ump.Volume;
			}, delegate(float x)
			{
				ump.Volume = x;
			}, 100, 2);
		}

		public override void OnEvent(string _value)
		{
			switch (_value)
			{
				case "BACK":
					ump.Stop();
					MasterAudio.StartPlaylist("Music");

					// The main screen takes input back at once, while the demo screen keeps
					// blocking raycasts until its fade-out ends.
					mainScreen.blocksRaycasts = true;
					demoScreen.DOFade(0, blendSpeed).OnComplete(delegate ()
					{
						demoScreen.blocksRaycasts = false;
					});
					flowReactor.DoNextNode<string>("BACK", 0, this);
					break;
			}
		}

		public void SteamLink()
		{
			Application.OpenURL("https://store.steampowered.com/app/000000/");
		}

		public void DiscordLink()
		{
			Application.OpenURL("https://discord.gg/EXAMPLEINVITE");
		}

		public void FacebookLink()
		{
			Application.OpenURL("https://www.facebook.com/examplegame");
		}

		public void TwitterLink()
		{
			Application.OpenURL("https://twitter.com/examplestudio");
		}

		public void YoutubeLink()
		{
			Application.OpenURL("https://www.youtube.com/user/examplestudio/");
		}

		public void Exit()
		{
			Application.Quit();
		}

		public void BackBtnEnter()
		{
			// Grows the back label by 20% on hover; BackBtnExit tweens it back to scale 1.
			btnBackText.rectTransform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.2f);
		}

		public void BackBtnExit()
		{
			btnBackText.rectTransform.DOScale(new Vector3(1f, 1f, 1f), 0.2f);
		}

		public void BackBtnClick()
		{
			// Sends "BACK", the same value that OnEvent switches on.
			FlowReactorEvents.DoEvent("BACK");
		}
	}
}
