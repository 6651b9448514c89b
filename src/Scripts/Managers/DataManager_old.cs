/*
 * Keeps the game's data sets in memory and moves them to and from JSON and PNG files on disk.
 * Global buildings, defence buildings and units are read and written together, either from
 * mainPath or from one entry of dataMods. Levels are written under the streaming assets DLC folder
 * and read from a given DLC folder by a coroutine that also loads that folder's images. Procedural
 * terrain textures are read as triples of PNGs per subfolder. Every image goes through LoadImage,
 * which hands back a texture or null through a callback. The data holder fields must already be
 * assigned, because only their data members are replaced.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DataManager_old : MonoBehaviour {

    /// <summary>
    /// Cached instance behind Instance.
    /// </summary>
    static DataManager_old instance;

    /// <summary>
    /// Bare file names, each joined to mainPath or a mod's folder when a file is read or written.
    /// </summary>
    public string dataGlobalFilename = "DataGlobal.json";
    public string dataDefenceFilename = "DataDefence.json";
    public string dataUnitsFilename = "DataUnits.json";
    public string dataLevelsFilename = "DataLevels.json";

    public DataGlobalBuildings dataGlobalBuildings;
    public DataDefenceBuildings dataDefenceBuildings;
    public DataUnits dataUnits;
    public DataUpgrades dataUpgrades;
    public DataLevels dataLevels;
    public DataGameObjects dataGameObjects;
    public DataProceduralTerrain dataProceduralTerrain;

    /// <summary>
    /// Filled by GetAvailableMods; the _modIndex passed to LoadModData and SaveModData indexes this
    /// list.
    /// </summary>
    public List<DataMods> dataMods = new List<DataMods>();

    public string mainPath;
    public string dataModsPath;
    public bool modifyDataWithUnlockedProfileUpgrades;

    public static DataManager_old Instance {

        get {

            // Lookup order: the cached field first, then any DataManager_old in the scene, and
            // only then a new GameObject named "_DataManager" carrying a fresh component.
            if (instance == null) {

                instance = FindObjectOfType(typeof(DataManager_old)) as DataManager_old;

                if (instance == null) {

                    instance = new GameObject("_DataManager").AddComponent<DataManager_old>();

                }

            }

            return instance;

        }

    }

    /// <summary>
    /// The object found by name is destroyed at once only when its instance ID is greater than this
    /// object's; when it is this object, the IDs are equal and nothing is destroyed.
    /// </summary>
    void CheckForDuplicate(OnGameInitSetupReady _event) {
        GameObject instance = GameObject.Find("_DataManager");
        if (instance.gameObject.GetInstanceID() > this.gameObject.GetInstanceID()) {
            DestroyImmediate(instance.gameObject);
        }
    }

    /// <summary>
    /// Levels are not part of this set and are loaded separately through LoadDataLevels.
    /// </summary>
    public void LoadData() {
        LoadDataGlobal(false, -1);
        LoadDataDefence(false, -1);
        LoadDataUnits(false, -1);
    }
    /// <summary>
    /// _modIndex must be a valid index into dataMods, or the list indexer throws before any file is
    /// read.
    /// </summary>
    public void LoadModData(int _modIndex) {
        LoadDataGlobal(true, _modIndex);
        LoadDataDefence(true, _modIndex);
        LoadDataUnits(true, _modIndex);
    }

    /// <summary>
    /// Unlike SaveModData, this also writes the level data.
    /// </summary>
    public void SaveData() {
        // Save ingame modifications to data files, so they will appear in the editors next time we load them
        SaveDataGlobal(false, -1);
        SaveDataDefence(false, -1);
        SaveDataUnits(false, -1);
        SaveDataLevels();
    }
    public void SaveModData(int _modIndex) {
        // Save ingame modifications to data files, so they will appear in the editors next time we load them
        SaveDataGlobal(true, _modIndex);
        SaveDataDefence(true, _modIndex);
        SaveDataUnits(true, _modIndex);
    }
    void SaveDataGlobal(bool _loadMod, int _modIndex) {
        string content;
        DataGlobalBuildings.Data contentData = dataGlobalBuildings.data;
        // The JSON is indented. ReferenceLoopHandling.Ignore skips any property that would point
        // back to an object already being serialized, instead of throwing. File.WriteAllText then
        // creates or overwrites the file.
        content = JsonConvert.SerializeObject(contentData, Formatting.Indented, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        string path = string.Empty;
        if (_loadMod) {
            path = Path.Combine(dataMods[_modIndex].path, dataGlobalFilename);
        } else {
            path = Path.Combine(mainPath, dataGlobalFilename);
        }
        File.WriteAllText(path, content);
    }
    void SaveDataDefence(bool _loadMod, int _modIndex) {
        string content;
        DataDefenceBuildings.Data contentData = dataDefenceBuildings.data;
        content = JsonConvert.SerializeObject(contentData, Formatting.Indented, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        string path = string.Empty;
        if (_loadMod) {
            path = Path.Combine(dataMods[_modIndex].path, dataDefenceFilename);
        } else {
            path = Path.Combine(mainPath, dataDefenceFilename);
        }
        File.WriteAllText(path, content);
    }
    void SaveDataUnits(bool _loadMod, int _modIndex) {
        string content;
        DataUnits.Data contentData = dataUnits.data;
        content = JsonConvert.SerializeObject(contentData, Formatting.Indented, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        string path = string.Empty;
        if (_loadMod) {
            path = Path.Combine(dataMods[_modIndex].path, dataUnitsFilename);
        } else {
            path = Path.Combine(mainPath, dataUnitsFilename);
        }
        File.WriteAllText(path, content);
    }
    void SaveDataLevels() {
        string content;
        DataLevels.Data contentData = dataLevels.data;
        content = JsonConvert.SerializeObject(contentData, Formatting.Indented, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        string path = string.Empty;
        // For a dlcName of "X", the path becomes streamingAssetsPath/DLC/X/DataLevels.json.
        path = Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath, "DLC"), LevelName.Instance.dlcName), dataLevelsFilename);
        File.WriteAllText(path, content);
    }

    void LoadDataGlobal(bool _loadMod, int _modIndex) {
        string path = string.Empty;
        if (_loadMod) {
            path = Path.Combine(dataMods[_modIndex].path, dataGlobalFilename);
        }
        else {
            path = Path.Combine(mainPath, dataGlobalFilename);
        }
        
        // No existence check here, so a missing file makes the StreamReader constructor throw, and
        // the current data stays in place.
        StreamReader reader = new StreamReader(path);
        string data = reader.ReadToEnd();
        reader.Close();

        // The whole data object is replaced, so nothing from the previous load is kept.
        dataGlobalBuildings.data = JsonConvert.DeserializeObject<DataGlobalBuildings.Data>(data);
    }
    void LoadDataDefence(bool _loadMod, int _modIndex) {
        string path = string.Empty;
        if (_loadMod) {
            path = Path.Combine(dataMods[_modIndex].path, dataDefenceFilename);
        }
        else {
            path = Path.Combine(mainPath, dataDefenceFilename);
        }
        
        StreamReader reader = new StreamReader(path);
        string data = reader.ReadToEnd();
        reader.Close();

        dataDefenceBuildings.data = JsonConvert.DeserializeObject<DataDefenceBuildings.Data>(data);
    }
    void LoadDataUnits(bool _loadMod, int _modIndex) {
        string path = string.Empty;
        if (_loadMod) {
            path = Path.Combine(dataMods[_modIndex].path, dataUnitsFilename);
        }
        else {
            path = Path.Combine(mainPath, dataUnitsFilename);
        }

        StreamReader reader = new StreamReader(path);
        string data = reader.ReadToEnd();
        reader.Close();

        dataUnits.data = JsonConvert.DeserializeObject<DataUnits.Data>(data);
    }
    /// <summary>
    /// Returns at once; levels and images arrive over later frames, so callers can't read them on
    /// the same frame.
    /// </summary>
    public void LoadDataLevels(string _dlcPath) {
        StartCoroutine(LoadDataLevelsIE(_dlcPath));
    }
    IEnumerator LoadDataLevelsIE(string _dlcPath) {
        string _path = Path.Combine(_dlcPath, dataLevelsFilename);
        // If the JSON is missing, the previously loaded level data stays as it was.
        if (File.Exists(_path)) {
            StreamReader reader = new StreamReader(_path);
            string data = reader.ReadToEnd();
            reader.Close();
            dataLevels.data = JsonConvert.DeserializeObject<DataLevels.Data>(data);
        }

        string _imgDir = Path.Combine(_dlcPath, "Images");
        if (Directory.Exists(_imgDir)) {
            DirectoryInfo _info = new DirectoryInfo(_imgDir);
            // Images are added in the order GetFiles returns them, which the file system decides.
            FileInfo[] _fileInfo = _info.GetFiles("*.png");

            // The list is replaced only when an Images folder exists. A failed load adds null, so
            // list positions still match file positions.
            dataLevels.dataImage = new List<Texture2D>();
            for (int i = 0; i < _fileInfo.Length; i++) {
                Texture2D texture = null;
                // Yielding on the nested coroutine waits for the load to finish. Images therefore
                // load one at a time, and texture is already set before Add runs.
                yield return StartCoroutine(LoadImage(_fileInfo[i].FullName, value => {
                    texture = value;
                }));
                dataLevels.dataImage.Add(texture);
            }
        }
    }

    public void LoadProceduralTextures() {
        StartCoroutine(LoadDataProceduralTerrainIE());
    }
    /// <summary>
    /// Each subfolder of DLC/Procedural/Textures gets one entry. Its PNGs are taken in threes as
    /// mask, spawn point and _fowTexture. For example, seven PNGs give two groups, and the seventh
    /// file is read but never grouped.
    /// </summary>
    IEnumerator LoadDataProceduralTerrainIE() {
        // The list is cleared before the folder check, so a missing folder leaves it empty.
        dataProceduralTerrain.proceduralTerrainTextures = new List<DataProceduralTerrain.ProceduralTerrainTextures>();
        string _path = Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath, "DLC"), "Procedural"), "Textures");
        if (Directory.Exists(_path)) {
            string[] _subDir = Directory.GetDirectories(_path);
            Texture2D _maskTexture = null;
            Texture2D _spawnPointTexture = null;
            Texture2D _fowTexture = null;
            for (int s = 0; s < _subDir.Length; s++) {
                dataProceduralTerrain.proceduralTerrainTextures.Add(new DataProceduralTerrain.ProceduralTerrainTextures());
                DirectoryInfo _info = new DirectoryInfo(_subDir[s]);
                FileInfo[] _fileInfo = _info.GetFiles("*.png");
                // Position within the current triple, restarting at 0 for each folder so groups
                // never span folders.
                int _f = 0;
                for (int t = 0; t < _fileInfo.Length; t++) {
                    switch (_f) {
                        case 0:
                            yield return StartCoroutine(LoadImage(_fileInfo[t].FullName, value => {
                                _maskTexture = value;
                            }));
                            _f++;
                            break;
                        case 1:
                            yield return StartCoroutine(LoadImage(_fileInfo[t].FullName, value => {
                                _spawnPointTexture = value;
                            }));
                            _f++;
                            break;
                        case 2:
                            yield return StartCoroutine(LoadImage(_fileInfo[t].FullName, value => {
                                _fowTexture = value;
                            }));
                            // A group is built only once the third image of a triple has loaded.
                            dataProceduralTerrain.proceduralTerrainTextures[dataProceduralTerrain.proceduralTerrainTextures.Count - 1].textures.Add(new DataProceduralTerrain.ProceduralTerrainTextures.TextureGroup(_maskTexture, _spawnPointTexture, _fowTexture));
                            // pathCount becomes the 1-based folder number, for example 3 for the
                            // third subfolder. A folder with fewer than three PNGs never sets it.
                            dataProceduralTerrain.proceduralTerrainTextures[dataProceduralTerrain.proceduralTerrainTextures.Count - 1].pathCount = s + 1;
                            _f = 0;
                            break;
                    }
                }
            }
        }
    }

    IEnumerator LoadImage(string path, System.Action<Texture2D> result) {
        // The path is turned into a file URL, and the loop polls once per frame until the request
        // completes.
        WWW www = new WWW("file://" + path);
        while (!www.isDone) {
            yield return null;
        }
        if (string.IsNullOrEmpty(www.error)) {
            // The 2x2 size is only a starting value; LoadImageIntoTexture resizes the texture to
            // the decoded image.
            Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false, false);
            www.LoadImageIntoTexture(tex);
            result(tex);
        }
        else {
            Debug.Log(www.error);
            // The callback runs exactly once either way, so callers always get a value, null on
            // error.
            result(null);
        }
    }


    /// <summary>
    /// Each subdirectory becomes one mod, with its folder name as id. Entries are appended without
    /// clearing, so calling this twice lists each mod twice.
    /// </summary>
    void GetAvailableMods() {
        if (!Directory.Exists(dataModsPath)) {
            return;
        }
        string[] dirs = Directory.GetDirectories(dataModsPath);
        for (int d = 0; d < dirs.Length; d++) {
            dataMods.Add(new DataMods(Path.GetFileName(dirs[d]), dirs[d]));
        }
    }

    /// <summary>
    /// A mod entry: id is the folder name and path is the full directory that mod files are read
    /// from and written to.
    /// </summary>
    public class DataMods {
        public string id;
        public string path;

        public DataMods(string _id, string _path) {
            id = _id;
            path = _path;
        }
    }
}
