/*
 * Shows a confirmation screen for deleting one profile and acts on the answer. DoNode takes the
 * profile index as an int, cross-fades from the load screen to the delete screen, loads that
 * profile and fills in a title and a summary line. OnEvent then either removes the profile's
 * directory on disk and moves on with "REBUILD", or fades out and moves on with "LOADGAME". Both
 * events leave through output 0.
 */
using System.IO;
using DG.Tweening;
using MovementEffects;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace calnelio.FlowReactor
{
	[NodeData("MainScene", "Delete profile", true, 1)]
	public class DeleteProfileScreen : Node
	{
		public CanvasGroup loadScreen;
		public CanvasGroup deleteScreen;

		public Text txtProfileTitle;
		public Text txtProfileDate;

		public int profileIndex = 0;
		
		private Profile.Data profile;
		
		public override void Init(FlowReactor _fr, int _nodeIndex)
		{
			windowSize = new Vector2(100, 70);
		}

		public override void DoGUI(int _id, GUISkin _editorSkin)
		{
			windowRect = GUILayout.Window(_id, windowRect, DoWindow, "DeleteScreen", _editorSkin.GetStyle("Node"));
			
		}

		public void DoWindow(int _id)
		{
			GUILayout.FlexibleSpace();
			DefaultGUI(_id, windowRect, flowReactor);
			GUI.DragWindow();			
		}

		public override void DoNode<T>(T param)			
		{
			// param must box an int, because any other type throws an InvalidCastException here.
			profileIndex = (int)(object)param;
			DG.Tweening.Sequence seq = DOTween.Sequence();
			
			// OnComplete is chained on the sequence that Append returns. The load screen therefore
			// stops blocking raycasts only after the whole sequence has ended, including the
			// delete screen's fade-in.
			seq.Append(loadScreen.DOFade(0, 0.2f)).OnComplete(delegate()
			{
				loadScreen.blocksRaycasts = false;
			});
			seq.AppendCallback(delegate()
			{
				deleteScreen.blocksRaycasts = true;
			});
			seq.Append(deleteScreen.DOFade(1, 0.2f));
			
			ProfileManager.Instance.LoadProfile(profileIndex, false);
			profile = ProfileManager.Instance.GetCurrentProfile();
			
			string _lastLevel = string.Empty;
			int _lastLevelIndex = 0;			
			// Walks the levels in order and stops at the first locked one, so the summary names
			// the last level of the leading unlocked run. If the first level is locked, it shows
			// number 1 with an empty ID.
			for (int i = 0; i < profile.levelProgress.Count; i++)
			{
				if (profile.levelProgress[i].unlocked)
				{
					_lastLevelIndex = i;
					_lastLevel = profile.levelProgress[i].ID;
				}
				else
				{
					break;
				}
			}
			
			txtProfileTitle.text = profile.global.name;
			// Example: with levels 0 to 2 unlocked, the line starts "3 - " and continues with
			// level 2's ID, a three-letter weekday and the day/month/year date.
			txtProfileDate.text = (_lastLevelIndex+1) + " - " + _lastLevel + " - " + profile.global.date.DayOfWeek.ToString().Substring(0, 3) + " " + profile.global.date.ToString("dd/MM/yyyy");
			
			txtProfileDate.text = txtProfileDate.text.ToUpper();
		}

		public override void OnEvent(string _value)
		{
			switch (_value)
			{
				case "YES":
					// Relies on loadedProfileDirectory, which the LoadProfile call in DoNode sets.
					// The directory is removed together with all of its contents.
					string filePath = Path.Combine(ProfileManager.Instance.profilePath, ProfileManager.Instance.loadedProfileDirectory.ToString());
					Directory.Delete(filePath, true);
					deleteScreen.DOFade(0, 0.2f).OnComplete(delegate()
					{
						deleteScreen.blocksRaycasts = false;
					});
					flowReactor.DoNextNode<string>("REBUILD", 0, this);
					break;
				
				case "NO":
					deleteScreen.DOFade(0, 0.2f).OnComplete(delegate()
					{
						deleteScreen.blocksRaycasts = false;
					});
					flowReactor.DoNextNode<string>("LOADGAME", 0, this);
					break;
			}
		}
	}
}
