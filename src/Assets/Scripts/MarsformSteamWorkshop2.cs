/*
 * Links the map editor to Steam Workshop through events on the SteamWorkshopMain singleton; they
 * are subscribed in Start and removed in OnDestroy. The browse popup's play button loads an
 * installed item into the editor, and hiding the skirmish popup rebuilds the skirmish map list. On
 * install, the item's first .mform file is renamed to the item name, if that path stays inside the
 * item folder. UploadItem builds the update request and starts a progress poll that runs until
 * UploadSuccess or OnError clears isUploading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Marsform;
using DG.Tweening;
using I2.Loc;
using I2.Loc.SimpleJSON;
using TorsaNex.Steam.Data;
using TorsaNex.uMyGUI;
using TorsaNex.Steam;
using TorsaNex.Steam.UI;
using TMPro;

public class MarsformSteamWorkshop2 : MonoBehaviour
{
	public MarsformEditorUI marsformEditorUI;
	public MarsformSteamWorkshopUI marsformWorkshopUI;
	public SkirmishUI skirmishUI;

	/// <summary>
	/// Set by UploadItem and cleared by either result callback; it ends the progress loop.
	/// </summary>
	private bool isUploading;


	void Start()
	{
		SteamWorkshopMain.Instance.OnUploaded += UploadSuccess;
		SteamWorkshopMain.Instance.OnError += OnError;
		SteamWorkshopMain.Instance.OnInstalled += OnInstalled;
		SteamWorkshopMain.Instance.IsDebugLogEnabled = true;
	}
	void OnDestroy()
	{
		SteamWorkshopMain.Instance.OnUploaded -= UploadSuccess;
		SteamWorkshopMain.Instance.OnError -= OnError;
		SteamWorkshopMain.Instance.OnInstalled -= OnInstalled;
	}

	public void OpenWorkshop()
	{
		var _popup = (SteamWorkshopPopupBrowse)uMyGUI_PopupManager.Instance.ShowPopup("steam_ugc_browse_marz");
		// Items that are not installed are ignored when their play button is clicked.
		_popup.BrowseUI.OnPlayButtonClick += (p) =>
		{
			if (p.Item.IsInstalled)
			{
				LoadWorkshopMap(p.Item);
			}
		};
	}

	public void OpenWorkshopSkirmish()
	{
		var _popup = uMyGUI_PopupManager.Instance.ShowPopup("steam_ugc_browse_marz_skirmish");
		_popup.OnHide += Hide;

	}

	void OnInstalled(WorkshopItemEventArgs _item)
	{
		string _mapPath = _item.Item.InstalledLocalFolder;

		string[] _mformFiles = Directory.GetFiles(_mapPath, "*.mform");
		string _newFilepath = Path.Combine(_mapPath, _item.Item.Name + ".mform");
		// Adds exactly one trailing separator so the prefix test cannot match a sibling folder
		// sharing the same name start; e.g. a name of "..\other" resolves outside the folder and
		// the rename is skipped.
		string _baseFolder = Path.GetFullPath(_mapPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		if (!Path.GetFullPath(_newFilepath).StartsWith(_baseFolder, System.StringComparison.Ordinal))
		{
			Debug.LogWarning("map installed - name does not resolve inside " + _mapPath + ", keeping original file name");
			return;
		}
		Debug.Log("map installed - renaming " + _mapPath + " to: " + _item.Item.Name + ".mform");
		File.Move(_mformFiles[0], _newFilepath);
	}

	void Hide()
	{
		StartCoroutine(skirmishUI.BuildMapList());
	}


	public void LoadWorkshopMap(WorkshopItem _item)
	{
		string _mapPath = _item.InstalledLocalFolder;
		string[] _mformFiles = Directory.GetFiles(_mapPath, "*.mform");

		Debug.Log(_mapPath);

		marsformEditorUI.mapName = _item.Name;
		marsformEditorUI.workshopPath = _mapPath;
		// Stores the item's published file id so the editor can refer to the loaded workshop item.
		marsformEditorUI.workshopID = _item.SteamNative.m_nPublishedFileId.m_PublishedFileId;
		marsformEditorUI.LoadProject(_mapPath);

		uMyGUI_PopupManager.Instance.HidePopup("steam_ugc_browse_marz");
	}


	/// <summary>
	/// Uploads the folder _path/_mapName with its preview.png as icon, tagged "Official" in debug
	/// mode and "Maps" otherwise.
	/// </summary>
	public void UploadItem(string _title, string _description, string _mapName, string _path)
	{
		var _item = new WorkshopItemUpdate();
		_item.ContentPath = Path.Combine(_path, _mapName);
		_item.Name = _title;
		_item.Description = _description;
		List<string> _tags = new List<string>();

		if (DebugManager.isDebugModeEnabled)
			_tags.Add("Official");
		else
			_tags.Add("Maps");
			
		_item.Tags = _tags;
		_item.IconPath = Path.Combine(Path.Combine(_path, _mapName), "preview.png");


		// Set before the coroutine starts so its first loop check passes.
		isUploading = true;
		StartCoroutine(ShowUploadProgress(_item));
		SteamWorkshopMain.Instance.Upload(_item, null);


	}

	/// <summary>
	/// Polls every 0.4 seconds and forwards the progress value to the publish UI.
	/// </summary>
	IEnumerator ShowUploadProgress(WorkshopItemUpdate _item)
	{
		while (_item != null && isUploading)
		{
			float _progress = SteamWorkshopMain.Instance.GetUploadProgress(_item);
			Debug.Log("upload: " + _progress);
			marsformWorkshopUI.SetUploadProgress(_progress);
			yield return new WaitForSeconds(0.4f);
		}
	}

	void UploadSuccess(WorkshopItemUpdateEventArgs p_successArgs)
	{
		isUploading = false;

		marsformWorkshopUI.UploadSuccess();
	}

	/// <summary>
	/// Clears the upload flag, closes both publish windows and shows the Steam error text in a
	/// popup.
	/// </summary>
	void OnError(TorsaNex.Steam.ErrorEventArgs p_errorArgs)
	{
		isUploading = false;
		marsformWorkshopUI.ClosePublishAndUploadWindow();

		var _popupText = (uMyGUI_PopupText)uMyGUI_PopupManager.Instance.ShowPopup("text");
		_popupText.SetText("Steam Error", p_errorArgs.ErrorMessage)
			.ShowButton("ok");

	}





}
