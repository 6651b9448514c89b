/*
 * Runs the load-game screen, which lists saved profiles as buttons, previews the selected
 * profile's last level, and lets a profile be loaded or deleted. DoNode fades the screen in and
 * starts BuildList as a coroutine, which rebuilds the buttons from ProfileManager only when the
 * profile count has changed. Each button's toggle calls LoadProfilePreview, which records
 * profileIndex for LoadGame, and its click trigger opens an inline delete panel. ConfirmDeletion
 * removes the profile directory made current by DeleteProfile's LoadProfile call, then rebuilds
 * the list. OnEvent leaves through output 0 for BACK, 1 for LOADPROFILE and 2 for DELETE.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using MovementEffects;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace calnelio.FlowReactor
{
	[NodeData("MainScene", "Load screen node of the main scene", true, 3)]
	public class LoadScreen : Node
	{
		public RectTransform lineL;
		public RectTransform lineR;
		public float blendSpeed = 0.2f;
		public CanvasGroup mainScreen;
		public CanvasGroup loadScreen;
		public CanvasGroup deleteGroup;
		public CanvasGroup listGroup;

		public RawImage previewImage;

		public RectTransform menuParent;
		public GameObject profileBtn;
		public GameObject btnUp;
		public GameObject btnDown;

		/// <summary>
		/// Button clones currently in the list; they are destroyed and replaced on each rebuild.
		/// </summary>
		private List<GameObject> btns = new List<GameObject>();
		
		private int scrollrectSize = 0;

		/// <summary>
		/// Profile count at the last build. A rebuild happens only when the fetched count differs,
		/// so a first call with zero profiles builds nothing.
		/// </summary>
		private int loadedProfiles = 0;

		private List<ProfileManager.ProfileInformation> profiles = new List<ProfileManager.ProfileInformation>();
		
		private Texture2D previewTex;
		
		public Text txtDeleteProfile;

		public Image fillLoadButton;

		private bool isOpen = false;
		
		/// <summary>
		/// Index of the last previewed profile, used by LoadGame and sent on by DELETE. It stays 0
		/// until a toggle changes.
		/// </summary>
		private int profileIndex = 0;
		
		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(100, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "LoadScreen", _editorSkin.GetStyle("Node"));
		}

		public void DoWindow(int _id)
		{
			GUILayout.Label("Back to main", GUILayout.Height(20));
			GUILayout.Label("Load Game", GUILayout.Height(20));
			GUILayout.Label("Delete Profile", GUILayout.Height(20));
			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();
		}

		public override void DoNode<T>(T param)
		{
			DG.Tweening.Sequence seq = DOTween.Sequence();

			seq.Append(lineL.DOSizeDelta(new Vector2(0, 1), 0.2f));
			seq.Insert(0, lineR.DOSizeDelta(new Vector2(0, 1), 0.2f));
			
			seq.AppendCallback(delegate()				
			{
				loadScreen.blocksRaycasts = true;
			});
			
			seq.Append(loadScreen.DOFade(1, blendSpeed));
			
			seq.Play();
			
			Timing.RunCoroutine(BuildList());

			isOpen = true;
		}

		IEnumerator<float> BuildList()
		{
			profiles = ProfileManager.Instance.GetAllProfiles();

			int _pCount = profiles.Count;
			
			if (loadedProfiles != _pCount)
			{
				if (btns.Count > 0)
				{
					for (int i = 0; i < btns.Count; i++)
					{
						Destroy(btns[i]);
					}
				}
				
				btns = new List<GameObject>();

				// The template is switched on so its clones come out active, then switched off
				// after the loop so only the clones show.
				profileBtn.SetActive(true);

				for (int i = 0; i < _pCount; i++)
				{
					// A fresh copy per iteration, so each listener captures its own slot rather
					// than the loop variable's final value.
					int _profileSlotIndex = i;

					GameObject _btnTmp = (GameObject) Instantiate(profileBtn, Vector3.zero, Quaternion.identity);
					_btnTmp.transform.SetParent(menuParent.transform, true);
					_btnTmp.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
					_btnTmp.SetActive(true);
					btns.Add(_btnTmp);

					Text[] _childTexts = _btnTmp.GetComponentsInChildren<Text>();

					// Only the first Text child is filled. It gets the name, then in smaller grey
					// text the localized title of the last level plus weekday and date, all
					// upper-cased.
					for (int j = 0; j < _childTexts.Length; j++)
					{
						switch (j)
						{
							case 0:
								_childTexts[j].text = profiles[i].name + "<color=#3C4646FF><size=18> " + (LocalizationManager.GetTranslation(profiles[i].lastLevelName.ToUpper() + "/TITLE") + " - " + profiles[i].date.DayOfWeek.ToString().Substring(0, 3) + " " + profiles[i].date.ToString("dd/MM/yyyy")).ToUpper() + "</size></color>";
								break;
						}
					}

					Toggle _btn = _btnTmp.GetComponentInChildren<Toggle>();
					
					// Fires on any value change, including a toggle switching off.
					_btn.onValueChanged.AddListener(delegate
					{
						LoadProfilePreview(_profileSlotIndex);
					});
					
					EventTrigger _trigger = _btnTmp.GetComponentInChildren<EventTrigger>();
					EventTrigger.Entry _entry = new EventTrigger.Entry();
					
					_entry.eventID = EventTriggerType.PointerClick;
					_entry.callback.AddListener(delegate(BaseEventData eventData) 
					{
						DeleteProfile(_profileSlotIndex);
					});

					_trigger.triggers.Add(_entry);
				}

				profileBtn.SetActive(false);
				// Height is 70 per button; for example, 4 profiles give a height of 280.
				menuParent.sizeDelta = new Vector2(0, 70 * btns.Count);

				// Waits one frame; the coroutine yields only when it has rebuilt the list.
				yield return 0;
			}

			loadedProfiles = _pCount;
		}
		
		public void LoadProfilePreview(int _index)
		{
			profileIndex = _index;
			
			string path = string.Empty;
			// The preview image path is streamingAssets/DLC/Campaign/Images/<lastLevelName>.png.
			path = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath, "DLC"), "Campaign"), "Images"), profiles[_index].lastLevelName + ".png");
			
			// When no file exists, previewTex keeps the texture from the previous preview, or
			// stays null if none was loaded yet.
			if (File.Exists(path))
			{
				byte[] bytes = File.ReadAllBytes(path);
				// The 2x2 size is only a starting point, since LoadImage resizes the texture to
				// the decoded image.
				previewTex = new Texture2D(2, 2);
				previewTex.LoadImage(bytes);
			}
			
			previewImage.texture = previewTex;
			
			fillLoadButton.DOFade(1, 0.2f);
		}
		
		public void DeleteProfile(int _index)
		{
			// Makes this profile current so that ConfirmDeletion can read its directory from
			// ProfileManager.
			ProfileManager.Instance.LoadProfile(_index, false);
			deleteGroup.DOFade(1, 0.2f).OnComplete(delegate ()
			{
				deleteGroup.blocksRaycasts = true;
			});
			listGroup.DOFade(0, 0.2f).OnComplete(delegate ()
			{
				listGroup.blocksRaycasts = false;
			});
			
			// Unlike the list entry, this line shows the level name raw instead of translating it.
			txtDeleteProfile.text = profiles[_index].name + "<color=#3C4646FF><size=18> " + (profiles[_index].lastLevelName + " - " + profiles[_index].date.DayOfWeek.ToString().Substring(0, 3) + " " + profiles[_index].date.ToString("dd/MM/yyyy")).ToUpper() + "</size></color>";					
		}

		public void ConfirmDeletion()
		{
			string filePath = Path.Combine(ProfileManager.Instance.profilePath, ProfileManager.Instance.loadedProfileDirectory.ToString());
			// Deletes the directory with its contents. The profile count then drops, so BuildList
			// recreates the buttons.
			Directory.Delete(filePath, true);
			HideDeleteProfile();
			Timing.RunCoroutine(BuildList());
		}

		public void HideDeleteProfile()
		{
			deleteGroup.DOFade(0, 0.2f).OnComplete(delegate ()
			{
				deleteGroup.blocksRaycasts = false;
			});
			listGroup.DOFade(1, 0.2f).OnComplete(delegate ()
			{
				listGroup.blocksRaycasts = true;
			});
		}
		
		public void LoadGame()
		{
			// Uses profileIndex from the last preview, passing true where DeleteProfile passes
			// false.
			ProfileManager.Instance.LoadProfile(profileIndex, true);
			FlowReactorEvents.DoEvent("LOADPROFILE");
		}

		public override void OnEvent(string _value)
		{
			switch (_value)
			{
				case "BACK":
					isOpen = false;
					loadScreen.DOFade(0, blendSpeed).OnComplete(delegate ()
					{
						loadScreen.blocksRaycasts = false;
					});
					flowReactor.DoNextNode<int>(0, 0, this);
					break;
				
				case "LOADPROFILE":
					isOpen = false;
					loadScreen.DOFade(0, blendSpeed).OnComplete(delegate ()
					{
						loadScreen.blocksRaycasts = false;
					});
					flowReactor.DoNextNode<string>("LOADGAME", 1, this);
					break;
				
				case "DELETE":
					isOpen = false;
					// Sends profileIndex as an int on output 2.
					flowReactor.DoNextNode<int>(profileIndex, 2, this);
					break;
			}
		}
	}
}
