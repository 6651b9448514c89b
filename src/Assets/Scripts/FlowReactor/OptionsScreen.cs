/*
 * Runs the options menu step of the main menu flow. On entry, DoNode reloads the stored options,
 * crossfades from the main screen to the options screen, and builds the resolution and language
 * button lists once from clones of template buttons. It then fills every control through
 * SetValues. SetValues copies OptionsManager.Instance.options into sliders, labels and toggles,
 * and also reruns whenever an UpdateOptionsEvent is raised while the component is enabled. OnEvent
 * handles only BACK, which returns through output 0.
 */
using calnelio.FlowReactor;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace calnelio.FlowReactor
{
	[NodeData("MainScene", "options screen of main scene", true, 1)]
	public class OptionsScreen : Node
	{
		public CanvasGroup logo;
		public RectTransform lineL;
		public RectTransform lineR;
		public CanvasGroup mainScreen;
		public CanvasGroup optionsScreen;

		[Header("Display Options")]
		public RectTransform resolutionSelectPanel;
		public GameObject resolutionBtn;
		public RectTransform resolutionParentPanel;
		public Slider brightnessSlider;

		public Text currentResolution;
		public Text txtBrightness;
		public Text txtCurrentQuality;
		public Text txtCurrentVSync;

		public UIBtnMainMenuOptionsToggle fullscreenToggle;
		public UIBtnMainMenuOptionsToggle antialiasingToggle;
		public UIBtnMainMenuOptionsToggle ambientOcclusionToggle;
		public UIBtnMainMenuOptionsToggle bloomToggle;
		public UIBtnMainMenuOptionsToggle shadowsToggle;
		public UIBtnMainMenuOptionsToggle volumetricLightsToggle;
		public UIBtnMainMenuOptionsToggle screendEdgePanToggle;
		public UIBtnMainMenuOptionsToggle invertRotationToggle;
		public UIBtnMainMenuOptionsToggle invertPanningToggle;
		public UIBtnMainMenuOptionsToggle infoboxesToggle;
		public UIBtnMainMenuOptionsSetControl cameraMouseRotateControlToggle;
		public UIBtnMainMenuOptionsSetControl cameraMousePanControlToggle;
		public UIBtnMainMenuOptionsToggle dofToggle;

		[Header("Audio Options")]
		public Slider masterSlider;
		public Slider musicSlider;
		public Slider soundFXSlider;
		public Slider voiceSlider;
		public Slider uiSlider;
		public Slider scrollSpeedSlider;

		public Text txtMasterVolume;
		public Text txtMusicVolume;
		public Text txtSoundVolume;
		public Text txtVoiceVolume;
		public Text txtUIVolume;
		public Text txtSendCrew;

		[Header("Language Options")]
		public Text currentLanguage;
		public GameObject languageBtn;
		public RectTransform languageParentPanel;
		/// <summary>
		/// True once the language buttons are built; DoNode skips the build while it is true.
		/// </summary>
		public bool languagesBuilded;

		[Header("Control Options")]
		public Text txtCameraRotation;
		public Text txtCameraPan;

		[Header("Twitch Options")]
		public GameObject twitchOption;
		public UIBtnMainMenuOptionsToggle twitchToggle;
		public InputField twitchChannel;
		public InputField twitchOAuth;


		public float blendSpeed = 0.2f;
		/// <summary>
		/// The same guard for the resolution buttons, so re-entering the options screen does not
		/// clone them a second time.
		/// </summary>
		bool resolutionsBuilded;

		private void OnEnable()
		{
			// The listener stays registered as long as the component is enabled, so options
			// changed elsewhere refresh the displayed values. OnDisable removes the same handler.
			EventManager.instance.AddListener<UpdateOptionsEvent>(UpdateValues);
		}

		private void OnDisable()
		{
			EventManager.instance.RemoveListener<UpdateOptionsEvent>(UpdateValues);
		}

		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(100, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "OptionsScreen", _editorSkin.GetStyle("Node"));
		}

		public void DoWindow(int _id)
		{
			GUILayout.FlexibleSpace();
			DefaultGUI(_id, windowRect, flowReactor);

			GUI.DragWindow();
		}

		public override void DoNode<T>(T param)
		{
			// Options load first, so the lists and SetValues below read the stored values.
			OptionsManager.Instance.LoadOptions();

			DG.Tweening.Sequence sequence = DOTween.Sequence();
			sequence.Append(lineL.DOSizeDelta(new Vector2(0, 1), 0.2f));
			sequence.Insert(0, lineR.DOSizeDelta(new Vector2(0, 1), 0.2f));
			// OnComplete here is chained on the sequence that Insert returns. Main screen clicks
			// are therefore blocked only once the whole sequence is done, options fade-in
			// included.
			sequence.Insert(0.2f, mainScreen.DOFade(0, blendSpeed)).OnComplete(() => { mainScreen.blocksRaycasts = false; });
			sequence.Insert(0.2f, logo.DOFade(0, 0.2f));
			sequence.AppendCallback(() => { optionsScreen.blocksRaycasts = true; });
			sequence.Append(optionsScreen.DOFade(1, blendSpeed));

			sequence.Play();


			if (!resolutionsBuilded)
			{
				// The loop runs from the last resolution down, so the buttons are parented in
				// reverse order. Each one still keeps its real array index for selection.
				for (int i = OptionsManager.Instance.resolutions.Length - 1; i >= 0; i--)
				{
					GameObject go = Instantiate(resolutionBtn, Vector3.zero, Quaternion.identity);
					go.transform.SetParent(resolutionParentPanel.transform, true);
					go.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
					UIBtnMainMenuOptionsSetResolution script = go.GetComponent<UIBtnMainMenuOptionsSetResolution>();
					script.index = i;

					script.txtCurrentResolution.text = OptionsManager.Instance.resolutions[i].width + " x " + OptionsManager.Instance.resolutions[i].height + " @ " + OptionsManager.Instance.resolutions[i].refreshRate;
				}
				// The template is hidden after cloning, so only the generated buttons show.
				resolutionBtn.SetActive(false);
				resolutionsBuilded = true;
			}

			if (!languagesBuilded)
			{
				var languages = LocalizationManager.GetAllLanguages(true);
				for (int i = 0; i < languages.Count; i++)
				{
					Debug.Log(languages[i]);
					GameObject go = Instantiate(languageBtn, Vector3.zero, Quaternion.identity);
					go.transform.SetParent(languageParentPanel.transform, true);
					go.GetComponent<RectTransform>().localScale = new Vector3(0.75f, 0.75f, 0.75f);
					UIBtnMainMenuOptionsSetLanguage script = go.GetComponent<UIBtnMainMenuOptionsSetLanguage>();
					script.language = languages[i];
					// Each label shows the translation of "Options/" plus the uppercased language
					// name. The Localize term is set to the same key, so the text follows later
					// language changes.
					script.txtCurrentLanguage.text = LocalizationManager.GetTranslation("Options/" + languages[i].ToUpper()).ToUpper();
					Localize localization = script.txtCurrentLanguage.GetComponent<Localize>();
					localization.SetTerm("Options/" + languages[i].ToUpper());
				}
				languageBtn.SetActive(false);
				languagesBuilded = true;
			}

			currentLanguage.text = LocalizationManager.GetTranslation("Options/" + LocalizationManager.CurrentLanguage.ToUpper()).ToUpper();

			// If the stored index is past the end of the resolution list, the label keeps its
			// previous text.
			if (OptionsManager.Instance.options.selectedResolution < OptionsManager.Instance.resolutions.Length)
			{
				currentResolution.text = OptionsManager.Instance.resolutions[OptionsManager.Instance.options.selectedResolution].width + " x " + OptionsManager.Instance.resolutions[OptionsManager.Instance.options.selectedResolution].height;
			}

			SetValues();
		}

		private void UpdateValues(UpdateOptionsEvent _event)
		{
			SetValues();
		}

		public void SetValues()
		{
			masterSlider.value = OptionsManager.Instance.options.masterVolume;
			musicSlider.value = OptionsManager.Instance.options.musicVolume;
			soundFXSlider.value = OptionsManager.Instance.options.soundFXVolume;
			voiceSlider.value = OptionsManager.Instance.options.voiceVolume;
			uiSlider.value = OptionsManager.Instance.options.uiVolume;
			brightnessSlider.value = OptionsManager.Instance.options.brightness;

			// Volume labels map the slider value to a percentage: a value of 0 shows 100% and
			// minVolumeDB shows 0%. For example, with a minVolumeDB of -80, a value of -20 gives
			// 100 - 25 = 75%. The escaped % in the format prints a literal sign without
			// multiplying by 100.
			txtMasterVolume.text = (100 - (masterSlider.value * 100f / AudioManager.Instance.minVolumeDB)).ToString("0.\\%");
			txtMusicVolume.text = (100 - (musicSlider.value * 100f / AudioManager.Instance.minVolumeDB)).ToString("0.\\%");
			txtSoundVolume.text = (100 - (soundFXSlider.value * 100f / AudioManager.Instance.minVolumeDB)).ToString("0.\\%");
			twitchChannel.text = OptionsManager.Instance.options.twitchChannelName;
			twitchOAuth.text = OptionsManager.Instance.options.twitchOAuth;

			float oldRangeMax = 10f;
			float oldRangeMin = AudioManager.Instance.minVolumeDB;
			float newRangeMax = 100f;
			float newRangeMin = 0f;

			// Voice volume uses a linear map from minVolumeDB..10 onto 0..100 instead. For
			// example, with a minVolumeDB of -80, a value of -35 gives 45 * 100 / 90 = 50%.
			txtVoiceVolume.text = ((((voiceSlider.value - oldRangeMin) * (newRangeMax - newRangeMin)) / (oldRangeMax - oldRangeMin)) + newRangeMin).ToString("0.\\%");
			txtUIVolume.text = (100 - (uiSlider.value * 100f / AudioManager.Instance.minVolumeDB)).ToString("0.\\%");
			// Brightness is shown as the raw stored number followed by a percent sign.
			txtBrightness.text = OptionsManager.Instance.options.brightness.ToString("0.\\%");

			fullscreenToggle.Reset();
			antialiasingToggle.Reset();
			ambientOcclusionToggle.Reset();
			bloomToggle.Reset();
			shadowsToggle.Reset();
			volumetricLightsToggle.Reset();
			screendEdgePanToggle.Reset();
			invertRotationToggle.Reset();
			invertPanningToggle.Reset();
			infoboxesToggle.Reset();
			cameraMouseRotateControlToggle.Reset();
			cameraMousePanControlToggle.Reset();
			dofToggle.Reset();
			twitchToggle.Reset();

			// The Twitch settings are hidden in the demo build and shown otherwise.
			twitchOption.gameObject.SetActive(!DebugManager.Instance.demoVersion);

			// A sendCrew value that matches no case leaves this label's old text, and the vsync
			// switch below behaves the same way.
			switch (OptionsManager.Instance.options.sendCrew)
			{
				case (int)SendCrewOptions.LEFTMOUSE:
					txtSendCrew.text = LocalizationManager.GetTranslation("Options/LEFTMOUSEKEY").ToUpper();
					break;
				case (int)SendCrewOptions.RIGHTMOUSE:
					txtSendCrew.text = LocalizationManager.GetTranslation("Options/RIGHTMOUSEKEY").ToUpper();
					break;
			}
			// A stored value of 1 shows the right mouse key; any other value shows the middle
			// mouse key.
			txtCameraRotation.text = LocalizationManager.GetTranslation(OptionsManager.Instance.options.cameraRotation == 1 ? "Options/RIGHTMOUSEKEY" : "Options/MIDDLEMOUSEKEY").ToUpper();
			txtCameraPan.text = LocalizationManager.GetTranslation(OptionsManager.Instance.options.cameraPan == 1 ? "Options/RIGHTMOUSEKEY" : "Options/MIDDLEMOUSEKEY").ToUpper();

			// The preset value indexes the quality level names, and the uppercased name forms the
			// translation key.
			txtCurrentQuality.text = LocalizationManager.GetTranslation("Options/" + QualitySettings.names[OptionsManager.Instance.options.preset].ToUpper()).ToUpper();

			switch (OptionsManager.Instance.options.vsync)
			{
				case (int)Vsync.DONTSYNC:
					txtCurrentVSync.text = LocalizationManager.GetTranslation("Options/VSYNC1").ToUpper();
					break;
				case (int)Vsync.FULLSYNC:
					txtCurrentVSync.text = LocalizationManager.GetTranslation("Options/VSYNC2").ToUpper();
					break;
				case (int)Vsync.HALFSYNC:
					txtCurrentVSync.text = LocalizationManager.GetTranslation("Options/VSYNC3").ToUpper();
					break;
			}

			// This event is raised last with "ALL", once every control above has been filled.
			EventManager.instance.Raise(new OnOptionsHotkeyUpdateEvent("ALL"));
		}

		public override void OnEvent(string _value)
		{
			switch (_value)
			{
				case "BACK":
					mainScreen.blocksRaycasts = true;
					// The fade runs on its own while DoNextNode is called right away. Raycast
					// blocking is switched off only when the fade finishes.
					optionsScreen.DOFade(0, blendSpeed).OnComplete(() => { optionsScreen.blocksRaycasts = false; });
					flowReactor.DoNextNode<string>("BACK", 0, this);
					break;
			}
		}
	}
}
