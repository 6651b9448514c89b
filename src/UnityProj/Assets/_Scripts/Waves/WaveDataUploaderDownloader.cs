/*
 * Provides a developer-only in-game window that uploads one level's data files from
 * StreamingAssets to a server and downloads them back, overwriting the local copies. Awake builds
 * the level's folder paths from the LevelName singleton. Start switches the component off unless
 * CommandLineReader.DevMode is set, so OnGUI never draws outside dev mode. UPLOAD reads every file
 * up front and posts them all in one form. DOWNLOAD requests five columns one after another and
 * ReplaceFile writes each response over the matching file. The shared status and errorStatus
 * strings collect results that the window shows in green and red.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class WaveDataUploaderDownloader : MonoBehaviour {

    /// <summary>
    /// Endpoint that receives the single form built by Upload, carrying all five column/content
    /// pairs.
    /// </summary>
    public string serverUploadURL = "http://leveldata.example/gamedata/insertlvldb.php";
    /// <summary>
    /// Endpoint queried once per column by Download; its response text becomes the new file
    /// content.
    /// </summary>
    public string serverDownloadUrl = "http://leveldata.example/gamedata/getlvldb.php";

    /// <summary>
    /// Overwritten on every GUI frame with "lvl_" plus the current level, so any inspector value is
    /// lost once the window draws; for a level of 3 it becomes "lvl_3".
    /// </summary>
    public string dbName = string.Empty;
    /// <summary>
    /// Sent as the "id" field with every upload and download, and editable in the window's text
    /// field.
    /// </summary>
    public string id = "1";
    /// <summary>
    /// The five file names are joined to the folders from SetPaths: the wave file to wavePath, the
    /// settings and resfield files to settingsPath, and the camera and color-correction files to
    /// cameraPath.
    /// </summary>
    public string dataWaveFilename = "main.json";
    public string dataLevelSettingsFilename = "levelsettings.json";
    public string dataCameraFilename = "cameranavigation.json";
    public string dataResfieldFilename = "resfieldmap.map";
    public string dataColorCorrectionFilename = "colorcorrection.json";

    /// <summary>
    /// Recomputed by SetPaths in Awake, before each upload and before each file replacement, so
    /// they follow level changes.
    /// </summary>
    public string wavePath;
    public string settingsPath;
    public string cameraPath;

    private int selectedDifficulty = 0;

    /// <summary>
    /// The window is drawn only while this is true; the Cancel button clears it.
    /// </summary>
    public bool isEnabled = false;

    private string[] difficulty = new string[]{"easy", "normal", "hard"};

    /// <summary>
    /// Starts the 400-wide window centered horizontally; with a 1920-pixel screen x is 960 - 200 =
    /// 760.
    /// </summary>
    private Rect window = new Rect(Screen.width / 2 - 200, 25.0f, 400.0f, 300.0f);

    private Vector2 scrollView = Vector2.zero;

    /// <summary>
    /// Green success text and red error text; both are cleared when an upload or download starts,
    /// and each request appends to them.
    /// </summary>
    private string status = string.Empty;
    private string errorStatus = string.Empty;

    void Awake () {
        SetPaths();
    }

    void Start()
    {
        // Disabling the component stops Unity from calling OnGUI, so the window cannot be opened
        // outside dev mode.
        if (!CommandLineReader.DevMode)
        {
            this.enabled = false;
            return;
        }
    }
	
	void OnGUI () {

        if (!isEnabled)
        {
            return;
        }

        // The returned rect is stored back so a dragged window keeps its position on the next
        // frame; 683 is the fixed window id.
        window = GUILayout.Window(683, window, LevelFileUploadDownloadGUI, string.Empty);
    }

    void LevelFileUploadDownloadGUI(int _id)
    {
        GUILayout.Label("All level files will be replaced! Use with caution!");

        GUILayout.BeginVertical("Box");
        GUILayout.BeginHorizontal();
        GUILayout.Label("Level:");
        // Refreshed every frame so the db name sent by the next request matches the level
        // currently loaded.
        dbName = "lvl_" + LevelName.Instance.level;
        GUILayout.Label(dbName + " " + LevelName.Instance.levelID);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("id:");
        id = GUILayout.TextField(id);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("difficulty");
        GUILayout.Label(LevelName.Instance.levelDifficultyID);
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();


        // UploadCheck reads the files synchronously on this frame, then hands the contents to the
        // Upload coroutine.
        if (GUILayout.Button("UPLOAD"))
        {
            UploadCheck();
        }

        if (GUILayout.Button("DOWNLOAD"))
        {
            // Messages are cleared first so the window shows only the results of this download
            // run.
            status = string.Empty;
            errorStatus = string.Empty;
            StartCoroutine(DownloadLoop());
        }

        if (GUILayout.Button("Cancel", GUILayout.Height(50)))
        {
            isEnabled = false;
        }

        if (errorStatus != string.Empty)
        {
            GUI.color = Color.red;
            GUILayout.Label(errorStatus, "Box");
            GUI.color = Color.white;
        }

        if (status != string.Empty)
        {
            GUI.color = Color.green;
            GUILayout.Label(status, "Box");
            GUI.color = Color.white;
        }

        // Called last so the buttons and text field get their input before the rest of the window
        // acts as the drag area.
        GUI.DragWindow();
    }

    private void UploadCheck()
    {
        // Paths are rebuilt first so the files read belong to the current level.
        SetPaths();

        status = string.Empty;
        errorStatus = string.Empty;

        //WAVE
        string _path = string.Empty;
        string settingsFilePath = string.Empty;
        string resfieldFilePath = string.Empty;
        string cameraFilePath = string.Empty;
        string colorCorrectionFilePath = string.Empty;

        string contentWave = string.Empty;
        // Each column name travels next to its file content so the server knows where to store it;
        // only the "easy" columns are used for the wave, settings and resfield files.
        string columnWave = "waveeasy";

        _path = Path.Combine(wavePath, dataWaveFilename);

        // StreamReader throws if the file is missing, so a missing wave, settings, resfield or
        // camera file ends the method before any upload starts.
        StreamReader sr = new StreamReader(_path);
        contentWave = sr.ReadToEnd();
        sr.Close();

        //SETTINGS
        string contentSettings = string.Empty;
        string columnSettings = "settingseasy";

        settingsFilePath = Path.Combine(settingsPath, dataLevelSettingsFilename);

        sr = new StreamReader(settingsFilePath);
        contentSettings = sr.ReadToEnd();
        sr.Close();

        //RESFIELD
        string contentResfield = string.Empty;
        string columnResfield = "resfieldeasy";

        resfieldFilePath = Path.Combine(settingsPath, dataResfieldFilename);

        sr = new StreamReader(resfieldFilePath);
        contentResfield = sr.ReadToEnd();
        sr.Close();

        //CAMERA
        string contentCamera = string.Empty;
        string columnCamera = "camera";

        cameraFilePath = Path.Combine(cameraPath, dataCameraFilename);

        sr = new StreamReader(cameraFilePath);
        contentCamera = sr.ReadToEnd();
        sr.Close();

        //COLOR CORRECTION
        string contentColorCorrection = string.Empty;
        string columnColorCorrection = "colorcorrection";

        colorCorrectionFilePath = Path.Combine(cameraPath, dataColorCorrectionFilename);
        // Color correction is optional: when the file is absent its content stays an empty string
        // and is still sent with the form.
        if (File.Exists(colorCorrectionFilePath))
        {
            sr = new StreamReader(colorCorrectionFilePath);
            contentColorCorrection = sr.ReadToEnd();
            sr.Close();
        }

        // All five pairs go in one request, so the upload either succeeds or fails as a whole.
        StartCoroutine(Upload(columnWave, contentWave,
            columnSettings, contentSettings,
            columnResfield, contentResfield,
            columnCamera, contentCamera,
            columnColorCorrection, contentColorCorrection));
    }

    IEnumerator Upload(string _columnWave, string _contentWave, string _columnSettings, string _contentSettings
        ,string _columnResfield, string _contentResfield
        ,string _columnCamera, string _contentCamera
        , string _columnColorCorrection, string _contentColorCorrection)
    {
        // The form pairs each column name with its content and adds the level id and db name from
        // the window.
        WWWForm form = new WWWForm();
        form.AddField("username","leveleditor");
        form.AddField("password","<PASSWORD>");
        form.AddField("columnwave", _columnWave);
        form.AddField("columnsettings", _columnSettings);
        form.AddField("columnresfield", _columnResfield);
        form.AddField("columncamera", _columnCamera);
        form.AddField("columncolorcorrection", _columnColorCorrection);
        form.AddField("contentwave", _contentWave);
        form.AddField("contentsettings", _contentSettings);
        form.AddField("contentresfield", _contentResfield);
        form.AddField("contentcamera", _contentCamera);
        form.AddField("contentcolorcorrection", _contentColorCorrection);
        form.AddField("id", id);
        form.AddField("db", dbName);
        WWW upload = new WWW(serverUploadURL, form);

        // Yielding the WWW suspends the coroutine until the request finishes.
        yield return upload;
        // On a non-null error the message is logged and appended to errorStatus, and the success
        // message is skipped.
        if(upload.error != null)
        {
            Debug.Log(upload.error);
            errorStatus += upload.error + "\n";
            yield break;
        }
        status += "upload " + LevelName.Instance.levelID + " successful";
    }

    IEnumerator DownloadLoop()
    {
        // Each column is awaited through yield return StartCoroutine, so requests run strictly in
        // this order. A failed request ends only its own Download, and the loop goes on with the
        // next column.
        for (int i = 0; i < 5; i++)
        {
            switch (i)
            {
                case 0:
                    yield return StartCoroutine(Download("waveeasy"));
                    break;
                case 1:
                    yield return StartCoroutine(Download("settingseasy"));
                    break;
                case 2:
                    yield return StartCoroutine(Download("resfieldeasy"));
                    break;
                case 3:
                    yield return StartCoroutine(Download("camera"));
                    break;
                case 4:
                    yield return StartCoroutine(Download("colorcorrection"));
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Posts the column name as "data" together with db and id, then passes the response text to
    /// ReplaceFile.
    /// </summary>
    IEnumerator Download(string _column)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", "leveleditor");
        form.AddField("password", "<PASSWORD>");

        form.AddField("data", _column);
        form.AddField("db", dbName);
        form.AddField("id", id);
        WWW download = new WWW(serverDownloadUrl, form);

        yield return download;
        if(download.error != null)
        {
            Debug.Log(download.error);
            errorStatus += download.error + "\n";
            yield break;
        }

        // An empty response still counts as success: a warning is appended with no newline, and
        // ReplaceFile still writes the empty text over the local file.
        if (download.text == string.Empty)
        {
            errorStatus += "no data found in: " + _column + " download still successful";
        }

        status += "download " + LevelName.Instance.levelID + " " + _column + " successful\n";
        ReplaceFile(_column, download.text);
    }

    /// <summary>
    /// Maps a column name to a file by checking substrings in this order. "waveeasy" contains
    /// "wave" and goes to main.json in wavePath, while "colorcorrection" matches none of the
    /// earlier words and reaches the last branch. A name that matches nothing leaves tmpPath empty,
    /// and File.Exists then returns false, so nothing is written.
    /// </summary>
    private void ReplaceFile(string _column, string _data)
    {
        SetPaths();
        string tmpPath = string.Empty;

        if (_column.Contains("wave"))
        {
            tmpPath = Path.Combine(wavePath, dataWaveFilename);
        }
        else if (_column.Contains("settings"))
        {
            tmpPath = Path.Combine(settingsPath, dataLevelSettingsFilename);
        }
        else if (_column.Contains("resfield"))
        {
            tmpPath = Path.Combine(settingsPath, dataResfieldFilename);
        }
        else if (_column.Contains("camera"))
        {
            tmpPath = Path.Combine(cameraPath, dataCameraFilename);
        }
        else if (_column.Contains("colorcorrection"))
        {
            tmpPath = Path.Combine(cameraPath, dataColorCorrectionFilename);
        }


        // Only files that already exist are overwritten; data for a file that is absent locally is
        // discarded.
        if (File.Exists(tmpPath))
        {
            File.WriteAllText(tmpPath, _data);
        }        
    }

    /// <summary>
    /// Builds StreamingAssets/DLC/&lt;dlcName&gt;/Levels/&lt;level&gt;/ and appends "waves" or
    /// "settings". For dlcName "base" and level "l01", wavePath ends in DLC/base/Levels/l01/waves.
    /// </summary>
    private void SetPaths()
    {
        wavePath = Path.Combine(
            Path.Combine(
            Path.Combine(
            Path.Combine(
            Path.Combine(Application.streamingAssetsPath, "DLC")
                , LevelName.Instance.dlcName)
                , "Levels")
                , LevelName.Instance.level)
                , "waves");

        settingsPath = Path.Combine(
            Path.Combine(
            Path.Combine(
            Path.Combine(
            Path.Combine(Application.streamingAssetsPath, "DLC")
                , LevelName.Instance.dlcName)
                , "Levels")
                , LevelName.Instance.level)
                , "settings");

        // Resolves to the same folder as settingsPath, so the camera and color-correction files
        // sit beside the level settings files.
        cameraPath = Path.Combine(
            Path.Combine(
            Path.Combine(
            Path.Combine(
            Path.Combine(Application.streamingAssetsPath, "DLC")
                , LevelName.Instance.dlcName)
                , "Levels")
                , LevelName.Instance.level)
                , "settings");
    }
}
