/*
 * Drives the workshop browse and publish windows. ShowWorkshopPublish fills the title from the
 * editor map name and loads preview.png from the map folder. It then runs MapCheck, whose cached
 * result decides what MapCheckContinue does. UploadMap hands the form to
 * MarsformSteamWorkshop2.UploadItem, which reports back through SetUploadProgress, UploadSuccess
 * or ClosePublishAndUploadWindow. Browsing keeps a 1-based currentPage and resets it to 1 on open,
 * search, cancel and filter.
 */
using UnityEngine;
using System;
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

using UnityEngine.UI;
using TMPro;

public class MarsformSteamWorkshopUI : MonoBehaviour
{


	public MarsformSteamWorkshop steamWorkshop;
	public MarsformSteamWorkshop2 steamWorkshop2;
	public MarsformEditorUI marsformEditorUI;
	public SkirmishUI skirmishUI;


	[Header("UI Workshop")]
	public CanvasGroup workshopBrowse;
	public CanvasGroup downloadWindow;
	public RectTransform downloadProgressBar;

	public InputField searchField;

	public GameObject fetchingMapsWindow;

	public GameObject btnBrowseNext;
	public GameObject btnBrowsePrevious;
	public Text pageTxt;

	public GameObject mapItem;
	public RectTransform mapContainer;

	public GameObject pageToggle;
	public GameObject pageNavigationContent;
	public ToggleGroup pageToggleGroup;

	public GameObject btnNextCycle;
	public GameObject btnPreviousCycle;

	[Header("Settings")]
	public int itemsPerPage = 6;
	public int currentPage = 1;

	public Dropdown dropdownSorting;
	List<GameObject> mapItemsUI = new List<GameObject>();
	List<GameObject> pageToggles = new List<GameObject>();


	[Header("UI Publish")]
	public CanvasGroup workshopPublish;
	public GameObject uploadWindow;
	public RectTransform uploadProgressBar;
	public RawImage publishPreviewImage;
	public InputField publishTitle;
	public InputField publishDescription;
	public Text uploadProgressStatusTxt;

	[Header("UI Map check")]
	public GameObject crystalOK;
	public GameObject crystalNotOK;
	public GameObject spawnersOK;
	public GameObject spawnersNotOK;
	public GameObject terrainOK;
	public GameObject terrainNotOK;
	public GameObject mapOK;
	public GameObject mapNotOK;
	public GameObject uploadCheckWindow;

	public bool showOpenItemButton;
	/// <summary>
	/// Cached by MapCheck and read by MapCheckContinue, so MapCheck must run first.
	/// </summary>
	MarsformEditorUI.MapResult mapCheckResult;


	public void ShowWorkshopBrowse()
	{
		workshopBrowse.gameObject.SetActive(true);


		//get sorting options
		dropdownSorting.ClearOptions();
		List<string> _sortOptions = new List<string>();
		// Builds three sort labels from the localisation keys SORT1 to SORT3.
		for (int i = 0; i < 3; i++)
		{
			_sortOptions.Add(LocalizationManager.GetTranslation("Marsform/SORT" + (i + 1)));
		}
		dropdownSorting.AddOptions(_sortOptions);

		//reset page
		currentPage = 1;
		// Page 1 has no previous page, so that button is hidden.
		btnBrowsePrevious.SetActive(false);

		QueryItems();

	}

	public void CloseWorkshopBrowse()
	{
		// skirmishUI is optional; the map list is rebuilt only when it is assigned.
		if (skirmishUI != null)
			StartCoroutine(skirmishUI.BuildMapList());

		workshopBrowse.gameObject.SetActive(false);

	}

	public void ShowWorkshopPublish()
	{
		publishTitle.text = marsformEditorUI.mapName;

		// The preview is expected at mapPath/mapName/preview.png, the same path UploadItem uses as
		// the icon.
		string path = Path.Combine(Path.Combine(marsformEditorUI.mapPath, marsformEditorUI.mapName), "preview.png");
		if (File.Exists(path))
		{
			byte[] FileData = File.ReadAllBytes(path);
			// The 2x2 size is a placeholder, since LoadImage resizes the texture to the image;
			// with no file, the previous preview stays.
			Texture2D tex = new Texture2D(2, 2);
			tex.LoadImage(FileData);
			publishPreviewImage.texture = tex;
		}

		workshopPublish.gameObject.SetActive(true);



		MapCheck();

	}

	public void CloseWorkshopPublish()
	{

		workshopPublish.gameObject.SetActive(false);

	}

	public void EditPreviewImage()
	{
		// Opens the map folder in the operating system's handler for file URLs.
		Application.OpenURL("file://" + Path.Combine(marsformEditorUI.mapPath, marsformEditorUI.mapName));
	}
	public void ReloadPreviewImage()
	{
		string path = Path.Combine(Path.Combine(marsformEditorUI.mapPath, marsformEditorUI.mapName), "preview.png");
		if (File.Exists(path))
		{
			byte[] FileData = File.ReadAllBytes(path);
			Texture2D tex = new Texture2D(2, 2);
			tex.LoadImage(FileData);
			publishPreviewImage.texture = tex;
		}
	}

	void QueryItems()
	{
	}

	public void QueryItemsSearchButton()
	{
		currentPage = 1;
	}
	public void QueryCancelSearch()
	{
		// Clears the search text, returns sorting to the first option and goes back to page 1.
		searchField.text = string.Empty;
		dropdownSorting.value = 0;
		currentPage = 1;
	}

	public void QueryItemsSearch(string _searchText)
	{
	}
	public void QueryItemsFilter(int _filter)
	{
		currentPage = 1;
	}




	public void NextBrowsePage()
	{
	}
	public void PreviousBrowsePage()
	{
		// Stays on page 1 and only logs when already there.
		if (currentPage - 1 > 0)
		{
			currentPage--;
			QueryItems();

			return;
		}
		Debug.Log("min");
	}

	public void GotoPage(int _page)
	{
	}

	public void GotoNextCycle()
	{
	}
	/// <summary>
	/// Gives GotoPage the first page of the previous group of itemsPerPage pages; e.g. itemsPerPage
	/// 6 and currentPage 13 give 2.067, then group 2, then 1, so page 7; currentPage 7 goes to page
	/// 1.
	/// </summary>
	public void GotoPreviousCycle()
	{

		float _goto = (float)currentPage / (float)itemsPerPage;
		float _test = _goto - 0.1f;
		int _result = 0;
		// A fractional string such as "2.066667" fails to parse and yields 0, so the floor path
		// below is taken.
		Int32.TryParse(_test.ToString(), out _result);
		if (_result == 0)
		{
			//failed to parse - set to next rounded number
			_result = (int)Mathf.FloorToInt(_test);
		}
		int _page = _result;

		// Group 0 stays at 0, so the lowest target is page 1.
		if (_page - 1 >= 0)
			_page--;

		GotoPage(_page * itemsPerPage + 1);
	}




	public void Download(ulong _id)
	{
		//show download window
		downloadWindow.DOFade(1, 0.2f);
		// The window takes input at once, while it is still fading in.
		downloadWindow.interactable = true;
		downloadWindow.blocksRaycasts = true;

		StartCoroutine(DownloadIE(_id));
	}

	IEnumerator DownloadIE(ulong _id)
	{
		yield return null;
	}





	/// <summary>
	/// Each OK/NotOK pair is set opposite, so exactly one marker of each pair shows.
	/// </summary>
	public void MapCheck()
	{
		mapCheckResult = marsformEditorUI.MapCheck();

		uploadCheckWindow.SetActive(true);
		crystalOK.SetActive(mapCheckResult.crystalOK);
		crystalNotOK.SetActive(!mapCheckResult.crystalOK);
		spawnersOK.SetActive(mapCheckResult.spawnerOK);
		spawnersNotOK.SetActive(!mapCheckResult.spawnerOK);
		terrainOK.SetActive(mapCheckResult.terrainOK);
		terrainNotOK.SetActive(!mapCheckResult.terrainOK);
		mapOK.SetActive(mapCheckResult.mapOK);
		mapNotOK.SetActive(!mapCheckResult.mapOK);
	}

	/// <summary>
	/// A passing check hides only the check window and keeps the publish form; a failing one closes
	/// the publish form.
	/// </summary>
	public void MapCheckContinue()
	{
		if (mapCheckResult.mapOK)
		{
			uploadCheckWindow.SetActive(false);
		}
		else
		{
			CloseWorkshopPublish();
		}
	}


	public void UploadMap()
	{
		steamWorkshop2.UploadItem(publishTitle.text, publishDescription.text, marsformEditorUI.mapName, marsformEditorUI.mapPath);

		ShowUploadProgress();
	}
	void ShowUploadProgress()
	{

		uploadProgressStatusTxt.text = string.Empty;

		uploadWindow.gameObject.SetActive(true);
	}
	public void SetUploadProgress(float _progress)
	{
		// Progress 0..1 scales a 356-pixel-wide, 5-pixel-tall bar; e.g. 0.5 gives 178.
		float _width = _progress * 356f;
		uploadProgressBar.sizeDelta = new Vector2(_width, 5f);
	}

	public void UploadSuccess()
	{
		Debug.Log("Upload Success");
		StartCoroutine(UploadSuccessIE());
	}
	/// <summary>
	/// Fills the bar, shows the success text and waits two seconds of Time.time before closing both
	/// windows.
	/// </summary>
	IEnumerator UploadSuccessIE()
	{
		uploadProgressBar.sizeDelta = new Vector2(356f, 5f);
		uploadProgressStatusTxt.text = LocalizationManager.GetTranslation("Marsform/UPLOADSUCCESSFUL");

		float _startTime = Time.time;
		while (Time.time < _startTime + 2f)
		{
			yield return null;
		}
		uploadWindow.gameObject.SetActive(false);

		//close both windows
		workshopPublish.gameObject.SetActive(false);
	}

	/// <summary>
	/// Called from the upload error path to close both publish windows.
	/// </summary>
	public void ClosePublishAndUploadWindow()
	{
		uploadWindow.gameObject.SetActive(false);
		workshopPublish.gameObject.SetActive(false);
	}

	public void UpdateMap()
	{

	}


	// unsubscribe from item
	public void Unsubscribe(ulong _id, MapItemUI _script)
	{
	}


	public void LoadWorkshopMap(ulong _id)
	{
		CloseWorkshopBrowse();
	}
}
