/*
 * Drives the main menu step of a flow graph. In the editor it shows one label per menu entry and
 * lets new entries be added, each paired with a new output node. At runtime DoNode sets up the
 * menu screen, and OnEvent sends a clicked entry's value to the output at that entry's index.
 * Because of this, menuItems and nextNode must stay in step.
 */
using calnelio.FlowReactor;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.PostProcessing;
using Colorful;

namespace calnelio.FlowReactor
{
	[NodeData("MainScene", "Start Node of the main scene flow", true, 0)]
	public class MainScreen : Node
	{
		public CanvasScaler scaler;
		public GameObject mainCam;
		public GaussianBlur cameraBlur;
		public CanvasGroup logo;
		public RectTransform lines;
		public RectTransform lineL;
		public RectTransform lineR;
		public Text skirmishButtonText;
		public Text marsformButtonText;
		public CanvasGroup demoCodeWindow;
		public GameObject pressInfo;
		public CanvasGroup mainScreen;
		public float blendSpeed = 0.2f;

		private string itemTxt = string.Empty;
		private bool firstTime = true;
		public List<string> menuItems = new List<string>();

		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(100, 70);
			// Init replaces the list with an empty one, dropping any entries it held.
			menuItems = new List<string>();
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "MainScreen", _editorSkin.GetStyle("Node"));
		}

		public void DoWindow(int _id)
		{
			for (int i = 0; i < menuItems.Count; i++)
				GUILayout.Label(menuItems[i], GUILayout.Height(20));

			GUILayout.BeginHorizontal();
			itemTxt = GUILayout.TextField(itemTxt);
			if (GUILayout.Button("Add"))
			{
				// Adding the node and the label together keeps menuItems[i] matched to output i,
				// which OnEvent uses.
				nextNode.Add(new Node());
				menuItems.Add(itemTxt);
			}
			GUILayout.EndHorizontal();

			DefaultGUI(_id, windowRect, flowReactor);

			GUI.DragWindow();
		}

		public override void DoNode<T>(T param)
		{
			// PRESS VERSION STUFF
			if (DebugManager.Instance.pressVersion)
			{
				var profiles = ProfileManager.Instance.GetAllProfiles();
				var found = false;
				for (int i = 0; i < profiles.Count; i++)
				{

					// Every profile is checked, and any match marks the press profile as present.
					// The profile is created only when none matches.
					if (profiles[i].name == "PRESS UNLOCKED")
					{
						found = true;
						ProfileManager.Instance.pressProfileExists = true;
					}
				}

				if (!found)
				{
					ProfileManager.Instance.CreateNewProfile("PRESS UNLOCKED");
					ProfileManager.Instance.pressProfileExists = true;
				}

				pressInfo.SetActive(true);
			}

			if (DebugManager.Instance.demoVersion)
			{
				skirmishButtonText.color = Color.black;
				marsformButtonText.color = Color.black;
			}

			// The line height is the reference height divided by the screen height. For example,
			// 1080 / 2160 gives 0.5.
			float ratio = scaler.referenceResolution.y / Screen.height;
			lines.anchoredPosition = new Vector3(-910, -540, 0);
			lineL.sizeDelta = new Vector2(745, ratio);
			lineR.sizeDelta = new Vector2(745, ratio);

			DG.Tweening.Sequence sequence = DOTween.Sequence();

			sequence.Append(mainScreen.DOFade(1, blendSpeed));
			// The logo fade and the blur removal are inserted at time 0, so they run alongside the
			// main screen fade rather than after it.
			sequence.Insert(0, logo.DOFade(1, 0.2f));
			sequence.Insert(0, DOTween.To(() => { return cameraBlur.Amount; }, x => { cameraBlur.Amount = x; }, 0, 0.2f));

			sequence.Play();

			PostProcessingProfile postProfile = mainCam.GetComponent<PostProcessingBehaviour>().profile;

			var userLut = postProfile.userLut;

			// The LUT settings are edited in a local variable and then assigned back through
			// userLut.settings, so the zero contribution is stored in the profile.
			UserLutModel.Settings lut = userLut.settings;

			var dof = postProfile.depthOfField;
			dof.enabled = false;

			// Turn off LUT
			lut.contribution = 0;
			userLut.settings = lut;
		}

		public override void OnEvent(string _value)
		{
			for (int i = 0; i < menuItems.Count; i++)
			{
				if (menuItems[i] == _value)
				{
					// Entering skirmish or options blurs the camera back to full before control
					// passes to output i. If several entries share a label, DoNextNode is called
					// once for each matching index.
					switch (_value)
					{
						case "SKIRMISH":
						case "OPTIONS":
							DOTween.To(() => { return cameraBlur.Amount; }, x => { cameraBlur.Amount = x; }, 1, 0.2f);
							break;
					}


					flowReactor.DoNextNode<string>(_value, i, this);
				}
			}
		}
	}
}
