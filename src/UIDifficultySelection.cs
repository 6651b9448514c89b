/*
 * Fills the difficulty dropdown from DBSystemManager's data folders in the same order, so a
 * dropdown index maps straight to a folder index for SetAndLoadAllMainPaths. After a selection,
 * the mission select screen is refreshed if one is assigned. Hovering fades in a highlight unless
 * the dropdown is open.
 */
using System;
using System.Collections.Generic;
using calnelio.FlowReactor;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDifficultySelection : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler, UnityEngine.EventSystems.IEventSystemHandler
{
	private void Start()
	{
		List<string> list = new List<string>();
		for (int i = 0; i < DBSystemManager.Instance.dataFolders.Count; i++)
		{
			list.Add(DBSystemManager.Instance.dataFolders[i].ToUpper());
		}
		for (int i = 0; i < list.Count; i++)
		{
			string text = LocalizationManager.GetTranslation("Global/" + list[i], true, 0, true, false, null, null)?.ToUpper();
			// When no translation is found, the label is the folder name without its first three
			// characters, so "AB_NORMAL" becomes "NORMAL". Folder names need at least three
			// characters.
			if (text == string.Empty || text == null)
			{
				text = list[i].Substring(3, list[i].Length - 3);
			}
			list[i] = text;
		}
		this.dropdown.AddOptions(list);
	}

	public void SetDropdownValue(int _index)
	{
		DBSystemManager.Instance.SetAndLoadAllMainPaths(_index);
		if (this.missionSelectScreen != null)
		{
			this.missionSelectScreen.UpdateProgress();
		}
	}

	public void OnPointerEnter(PointerEventData _data)
	{
		if (!this.dropdown.isOpen)
		{
			this.mouseOver.DOFade(1f, 0.2f);
		}
	}

	public void OnPointerExit(PointerEventData _data)
	{
		this.mouseOver.DOFade(0f, 0.2f);
	}

	public MissionSelectScreen missionSelectScreen;

	public UIDifficultyDropdownExtension dropdown;

	public Image mouseOver;
}
