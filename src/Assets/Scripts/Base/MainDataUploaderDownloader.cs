/*
 * Provides an in-game developer window that moves the main game data between the local
 * StreamingAssets folder and a remote server through HTTP form posts. Start disables the component
 * outside dev mode. OnGUI draws a toggle button only after a DebugModeEvent has enabled the editor
 * and DebugManager allows data uploading. UPLOAD runs Compress, which zips the data subfolders,
 * base64-encodes the archive and hands it to UploadZIP. DOWNLOAD runs DownloadZIP, which passes
 * the returned text to Decompress; that extracts it over Main/data and reloads the DB systems.
 * Every request appends its outcome to status or errorStatus, which the window shows in green and
 * red.
 */
using System.Collections;
using System.IO;
using Ionic.Zip;
using UnityEngine;

public class MainDataUploaderDownloader:MonoBehaviour
{
	public string serverUploadURL = "http://gamedata-server.example/gamedata/insertgdb.php";
	public string serverDownloadUrl = "http://gamedata-server.example/gamedata/getgdb.php";
	public string dbName = "gamedata";
	public DLCManager dlcManager;
	public string wavePath;
	public string settingsPath;
	public string cameraPath;
	/// <summary>
	/// Chooses the files the per-column coroutines handle: 0 means all five, and 1 to 5 pick one
	/// each, in the same order as options.
	/// </summary>
	int selectedDataType;
	
	string dataGlobalFilename = "DBGlobal.json";
	string dataDefenceFilename = "DBDefence.json";
	string dataUnitsFilename = "DBUnits.json";
	string dataPerksFilename = "DBPerks.json";
	string dataLevelsFilename = "DBCampaign.json";
	/// <summary>
	/// Sent as the "id" field with every request, and editable in the window, so all uploads and
	/// downloads go to whichever id is typed at that moment.
	/// </summary>
	public string id = "1";
	
	bool isEditorEnabled;
	bool isEnabled;
	
	string mainPath = string.Empty;
	
	string[] options = {"all","global","defence","units","perks","campaign"};

	/// <summary>
	/// GUILayout.Window returns the moved rectangle and OnGUI stores it back here, so a dragged
	/// window keeps its new position between frames.
	/// </summary>
	Rect window = new Rect(Screen.width / 2-200, 25, 400, 500);

	/// <summary>
	/// These accumulate one line per request. Only the per-column checks and the campaign button
	/// clear them, so ZIP results append to any earlier lines.
	/// </summary>
	string status = string.Empty;
	string errorStatus = string.Empty;

	void OnEnable()
	{
		// Paired with the removal in OnDisable, so the event stops reaching this component once it
		// is disabled.
		EventManager.instance.AddListener<DebugModeEvent>(EnableDebugEditor);
	}
	
	void OnDisable()
	{
		EventManager.instance.RemoveListener<DebugModeEvent>(EnableDebugEditor);

	}

	void EnableDebugEditor(DebugModeEvent _event)
	{
		isEditorEnabled = _event.enabled;
	}
	
	void Awake()
	{
		// Computed once here; ReplaceFile builds every per-column target path from it.
		mainPath = Path.Combine(Path.Combine(Application.streamingAssetsPath, "Main"), "data");
	}

	void Start()
	{
		// Disabling the component stops OnGUI from running, so outside dev mode the window can
		// never open.
		if(!CommandLineReader.DevMode)
		{
			enabled = false;
		}
	}
	
	void OnGUI()
	{
		if(!isEditorEnabled) return;

		if(!DebugManager.Instance.enableDataUploading)return;

		if (GUI.Button(new Rect(500, Screen.height-50, 100, 50), "Data U/D"))
		{
			isEnabled = !isEnabled;
		}

		if (isEnabled)
		{
			// 459 is this window's GUI id and must not be shared with another GUILayout window
			// drawn in the same frame.
			window = GUILayout.Window(459, window, UploadDownloadWindow, "Main Data Upload / Download");
		}
	}
	
	void UploadDownloadWindow(int _id)
	{
		GUILayout.Label("WARNING! USE THIS WITH CAUTION!\nDownload or Upload current data files\nfiles that will be transferred and replaced!:\nDBGlobal.json\nDBDefence.json\nDBUnits.json\nDBPerks.json\nDBCampaign.json");

		GUILayout.BeginHorizontal();
		GUILayout.Label("id:");
		id = GUILayout.TextField(id);
		GUILayout.EndHorizontal();

		if (GUILayout.Button("UPLOAD"))
		{
			// Compress builds and reads the zip synchronously inside the GUI callback, then starts
			// the upload coroutine.
			Compress();
		}
		if (GUILayout.Button("DOWNLOAD"))
		{
			StartCoroutine(DownloadZIP());
		}
		
		GUILayout.Space(20);
		
		GUILayout.Box("Download all level settings for complete campaign (wave, redfield, levelsettings, cameranavigation)");
		GUI.color = Color.yellow;
		if (GUILayout.Button("DOWNLOAD ALL CAMPAIGN LEVEL SETTINGS (only easy)", GUILayout.Height(50)))
		{
			errorStatus = string.Empty;
			status = string.Empty;
			StartCoroutine(DownloadAllCampaignLevelSettings());
		}
		GUI.color = Color.white;
		
		if (GUILayout.Button("Cancel", GUILayout.Height(50)))
		{
			isEnabled = false;
		}
		
		if(errorStatus != string.Empty)
		{
			GUI.color = Color.red;
			GUILayout.Label(errorStatus, "Box");
			GUI.color = Color.white;
		}
		if(status != string.Empty)
		{
			GUI.color = Color.green;
			GUILayout.Label(status, "Box");
			GUI.color = Color.white;
		}

		// Called last, so the buttons and text field above receive clicks before the rest of the
		// window acts as a drag handle.
		GUI.DragWindow();
	}
	
	/// <summary>
	/// Reads each selected file in full and uploads it under its column name. Waiting on each
	/// nested coroutine sends the requests one after another, so status lines keep file order. For
	/// example, selectedDataType 3 sends only DBUnits.json as "dataunits".
	/// </summary>
	IEnumerator UploadCheck()
	{
		status = string.Empty;
		errorStatus = string.Empty;
		string _path = string.Empty;
		string _content = string.Empty;
 		string _column = string.Empty;
		if(selectedDataType == 1 || selectedDataType == 0)
		{
			_path = Path.Combine(mainPath, dataGlobalFilename);
			StreamReader _sr = new StreamReader(_path);
			_content = _sr.ReadToEnd();
			_sr.Close();
			_column = "dataglobal";
			yield return StartCoroutine(Upload(_column, _content));
		}

		if(selectedDataType == 2 || selectedDataType == 0)
		{
			_path = Path.Combine(mainPath, dataDefenceFilename);
			StreamReader _sr = new StreamReader(_path);
			_content = _sr.ReadToEnd();
			_sr.Close();
			_column = "datadefence";
			yield return StartCoroutine(Upload(_column, _content));
		}

		if(selectedDataType == 3 || selectedDataType == 0)
		{
			_path = Path.Combine(mainPath, dataUnitsFilename);
			StreamReader _sr = new StreamReader(_path);
			_content = _sr.ReadToEnd();
			_sr.Close();
			_column = "dataunits";
			yield return StartCoroutine(Upload(_column, _content));
		}

		if(selectedDataType == 4 || selectedDataType == 0)
		{
			_path = Path.Combine(mainPath, dataPerksFilename);
			StreamReader _sr = new StreamReader(_path);
			_content = _sr.ReadToEnd();
			_sr.Close();
			_column = "dataperks";
			yield return StartCoroutine(Upload(_column, _content));
		}
		if(selectedDataType == 5 || selectedDataType == 0)
		{
			_path = Path.Combine(mainPath, dataLevelsFilename);
			StreamReader _sr = new StreamReader(_path);
			_content = _sr.ReadToEnd();
			_sr.Close();
			_column = "datalevels";
			yield return StartCoroutine(Upload(_column, _content));
		}
	}
	
	/// <summary>
	/// Posts one file's text with its column, id and dbName. The yield resumes when the WWW request
	/// finishes, and a non-null error is logged and appended instead of the success line.
	/// </summary>
	IEnumerator Upload(string _column, string _data)
	{
		WWWForm _form = new WWWForm();
		_form.AddField("username", "YOUR_USERNAME");
		_form.AddField("password", "YOUR_PASSWORD");
		_form.AddField("data", _data);
		_form.AddField("datacolumn", _column);
		_form.AddField("id", id);
		_form.AddField("db", dbName);
		
		WWW _upload = new WWW(serverUploadURL, _form);

		yield return _upload;

		
		if(_upload.error != null)
		{
			Debug.Log(_upload.error);
			errorStatus += _upload.error + "\n";
		}
		else
		{
			status += "upload "+_column+" successful\n";
		}
	}

	/// <summary>
	/// Mirrors UploadCheck for downloads, passing level -1 because the non-campaign branch of
	/// Download never reads the level.
	/// </summary>
	IEnumerator DownloadCheck()
	{
		status = string.Empty;
		errorStatus = string.Empty;
		if(selectedDataType == 1 || selectedDataType == 0)
		{
			yield return StartCoroutine(Download("dataglobal", false, -1));
		}
		
		if(selectedDataType == 2 || selectedDataType == 0)
		{
			yield return StartCoroutine(Download("datadefence", false, -1));
		}
		
		if(selectedDataType == 3 || selectedDataType == 0)
		{
			yield return StartCoroutine(Download("dataunits", false, -1));
		}
		
		if(selectedDataType == 4 || selectedDataType == 0)
		{
			yield return StartCoroutine(Download("dataperks", false, -1));
		}
		if(selectedDataType == 5 || selectedDataType == 0)
		{
			yield return StartCoroutine(Download("datalevels", false, -1));
		}
	}
	
	/// <summary>
	/// Walks the main DLC's level list, logging each level id and yielding one frame per level.
	/// </summary>
	IEnumerator DownloadAllCampaignLevelSettings()
	{
		for (int i = 0; i < dlcManager.dlcs[dlcManager.mainDLCIndex].levels.Count; i++)
		{
			Debug.Log("download level: "+dlcManager.dlcs[dlcManager.mainDLCIndex].levels[i].id);
			Debug.Log("nothing here");

			yield return null;
		}
	}
	
	/// <summary>
	/// Campaign downloads switch dbName to "lvl_" plus the level id, and other downloads reset it
	/// to "gamedata". Because dbName is a field, later ZIP requests use whichever value was set
	/// last. An empty response counts as an error and names the level, which is -1 for non-campaign
	/// calls.
	/// </summary>
	IEnumerator Download(string _column, bool _isCampaign, int _level)
	{
		if(_isCampaign)
		{
			Debug.Log("dbName lvl_" + dlcManager.dlcs[dlcManager.mainDLCIndex].levels[_level].id);
			dbName = "lvl_" + dlcManager.dlcs[dlcManager.mainDLCIndex].levels[_level].id;
		}
		else
		{
			dbName = "gamedata";
		}
		
		WWWForm _form = new WWWForm();
		_form.AddField("username", "YOUR_USERNAME");
		_form.AddField("password", "YOUR_PASSWORD");
		_form.AddField("data", _column);
		_form.AddField("db", dbName);
		_form.AddField("id", id);
		
		WWW _download = new WWW(serverDownloadUrl, _form);

		yield return _download;

		if(_download.error != null)
		{
			Debug.Log(_download.error);
			errorStatus += _download.error + "\n";
		}
		else if(_download.text == string.Empty)
		{
			errorStatus += _column + " empty, check id level: " +_level + "\n";
		}
		else
		{ 
			status += "download "+_column+" successful\n";
			if(!_isCampaign)
			{
				ReplaceFile(_column, _download.text);
			}
			else
			{
				ReplaceCampaignFiles(_level, _column, _download.text);
			}
		}
	}

	/// <summary>
	/// Maps the column name back to its JSON file and overwrites that file. Only DBCampaign.json
	/// triggers an immediate reload of all DB systems.
	/// </summary>
	void ReplaceFile(string _column, string _data)
	{
		string _file = string.Empty;
		switch (_column)
		{
			case "dataglobal":
				_file = dataGlobalFilename;
				break;
			case "datadefence":
				_file = dataDefenceFilename;
				break;
			case "dataunits":
				_file = dataUnitsFilename;
				break;
			case "dataperks":
				_file = dataPerksFilename;
				break;
			case "datalevels":
				_file = dataLevelsFilename;
				break;
		}
		
		string _path = Path.Combine(mainPath, _file);
		File.WriteAllText(_path, _data);
		if(_file == dataLevelsFilename)
		{
			DBSystemManager.Instance.LoadAllDBSystems();
		}
	}

	/// <summary>
	/// SetPaths runs first so the paths point at this level. The column is matched by substring in
	/// the order shown, and the first match wins, so a column containing both "settings" and
	/// "camera" is written to levelsettings.json.
	/// </summary>
	void ReplaceCampaignFiles(int _level, string _column, string _data)
	{
		SetPaths(_level);
		string _file = string.Empty;
		if(_column.Contains("wave"))
		{
			_file = Path.Combine(wavePath, "main.json");
		}
		else if(_column.Contains("settings"))
		{
			_file = Path.Combine(settingsPath, "levelsettings.json");
		}
		else if(_column.Contains("resfield"))
		{
			_file = Path.Combine(settingsPath, "resfieldmap.json");
		}
		else if(_column.Contains("camera"))
		{
			_file = Path.Combine(cameraPath, "cameranavigation.json");
		}
		else if(_column.Contains("colorcorrection"))
		{
			_file = Path.Combine(cameraPath, "colorcorrection.json");
		}
		File.WriteAllText(_file, _data);
	}
	
	void SetPaths(int _level)
	{
		// All three paths sit under StreamingAssets/DLC/Campaign/Levels/<level id>, and
		// settingsPath and cameraPath resolve to the same settings folder.
		wavePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath ,"DLC"), "Campaign"), "Levels"), dlcManager.dlcs[dlcManager.mainDLCIndex].levels[_level].id), "waves");
		settingsPath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath ,"DLC"), "Campaign"), "Levels"), dlcManager.dlcs[dlcManager.mainDLCIndex].levels[_level].id), "settings");
		cameraPath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath ,"DLC"), "Campaign"), "Levels"), dlcManager.dlcs[dlcManager.mainDLCIndex].levels[_level].id), "settings");
		Debug.Log("pathes: "+wavePath + "\n " + settingsPath + "\n " + cameraPath);
	}

	/// <summary>
	/// Only subdirectories of Main/data are added, each under its own folder name, so files lying
	/// directly in Main/data are not part of the archive. The zip is saved into Main/data and then
	/// read back from disk.
	/// </summary>
	void Compress()
	{
		string _filename = "data.zip";
		string _path = Path.Combine(Path.Combine(Application.streamingAssetsPath, "Main"), "data");

		string[] _directories = Directory.GetDirectories(_path);

		

		using (ZipFile _zip = new ZipFile())
		{
			foreach (var t in _directories)
			{
				Debug.Log(t);
				_zip.AddDirectory(t, new DirectoryInfo(t).Name);	
			}
			_zip.Save(Path.Combine(_path,_filename));
		}



		byte[] _zippedData = File.ReadAllBytes(Path.Combine( _path, _filename));
		// Base64 turns the binary zip into text that can travel as an ordinary form field.
		string _value = System.Convert.ToBase64String(_zippedData);

		StartCoroutine(UploadZIP(_value));
	}

	/// <summary>
	/// Reverses Compress: it decodes the base64 text and overwrites data.zip (FileMode.Create
	/// truncates any old one). It then extracts every entry over _location, replacing existing
	/// files without prompting, and reloads all DB systems so the new data takes effect.
	/// </summary>
	void Decompress(string _location, string _data)
	{
		string _filename = "data.zip";
		string _path = Path.Combine(Path.Combine(Application.streamingAssetsPath, "Main"), "data");
		byte[] _decompressed = System.Convert.FromBase64String(_data );
		using (FileStream _stream = new FileStream(Path.Combine( _path, _filename), FileMode.Create, FileAccess.Write))
		{
			_stream.Write(_decompressed, 0, _decompressed.Length);
		}

		// The write stream is closed by the preceding using block before ZipFile.Read opens the
		// same file.
		using (ZipFile _zip = ZipFile.Read(Path.Combine( _path, _filename)))
		{
			_zip.ExtractAll(_location, ExtractExistingFileAction.OverwriteSilently);
		}
		DBSystemManager.Instance.LoadAllDBSystems();
	}
	
	 /// <summary>
	 /// Requests the "databinary" column for the current dbName and id. Only a non-empty,
	 /// error-free response reaches Decompress.
	 /// </summary>
	 IEnumerator DownloadZIP()
	{
		WWWForm _form = new WWWForm();
		_form.AddField("username", "YOUR_USERNAME");
		_form.AddField("password", "YOUR_PASSWORD");
		_form.AddField("data", "databinary");
		_form.AddField("db", dbName);
		_form.AddField("id", id);
		
		WWW _download = new WWW(serverDownloadUrl, _form);

		yield return _download;

		if(_download.error != null)
		{
			Debug.Log(_download.error);
			errorStatus += _download.error + "\n";
		}
		else if(_download.text == string.Empty)
		{
			errorStatus += "databinary empty\n";
		}
		else
		{ 
			status += "download databinary successful\n";
			Decompress(Path.Combine(Path.Combine(Application.streamingAssetsPath, "Main"), "data"), _download.text);
		}
	}

	IEnumerator UploadZIP(string _data)
	{
		WWWForm _form = new WWWForm();
		_form.AddField("username", "YOUR_USERNAME");
		_form.AddField("password", "YOUR_PASSWORD");
		_form.AddField("data", _data);
		_form.AddField("datacolumn", "databinary");
		_form.AddField("id", id);
		_form.AddField("db", dbName);
		
		WWW _upload = new WWW(serverUploadURL, _form);

		yield return _upload;

		
		if(_upload.error != null)
		{
			Debug.Log(_upload.error);
			errorStatus += _upload.error + "\n";
		}
		else
		{
			status += "upload databinary successful\n";
		}
	}
}
