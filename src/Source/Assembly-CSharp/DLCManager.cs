/*
 * Scans StreamingAssets for DLC folders and their level folders, marks the folder named "Campaign"
 * as the main and current DLC, and loads a chosen level. Loading writes the level's ids into
 * LevelName and then opens a loading scene. currentDLC and currentLevel are indexes into dlcs and
 * that DLC's levels; they are set by LoadMainDlc or by an external picker, and LoadLevel needs
 * both to be valid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class DLCManager : MonoBehaviour
{
    public string dlcFolder = "dlc";
    public List<DLC> dlcs = new List<DLC>();
    public int currentDLC = -1;
    public int currentLevel = -1;
    public int mainDLCIndex = -1;

    [System.Serializable]
    public class DLC
    {
        public string id;
        public string path;
        public List<DLCLevelInfo> levels = new List<DLCLevelInfo>();

        public DLC(string _id, string _path)
        {
            id = _id;
            path = _path;
        }

        [System.Serializable]
        public class DLCLevelInfo
        {
            public string id;
            public string path;

            public DLCLevelInfo(string _id, string _path)
            {
                id = _id;
                path = _path;
            }
        }
    }

    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.1f);
        GetAllDLCs();
        LoadMainDlc();
        // Campaign textures are registered under "DBCampaign" from the Campaign DLC folder.
        DBSystemManager.Instance.LoadTexturesToDB("DBCampaign", Path.Combine(Path.Combine(Application.streamingAssetsPath, "DLC"), "Campaign"));
    }

    public void GetAllDLCs()
    {
        dlcs = new List<DLC>();
        string path = Path.Combine(Application.streamingAssetsPath, dlcFolder);
        // Each subfolder becomes one DLC whose id is its folder name; each one must contain a
        // Levels folder, or GetDirectories throws.
        string[] dir = Directory.GetDirectories(path);
        for (int i = 0; i<dir.Length; i++)
        {
            dlcs.Add(new DLC(Path.GetFileName(dir[i]), dir[i]));
        }

        for (int i = 0; i < dlcs.Count; i++)
        {
            var levelPaths = Directory.GetDirectories(Path.Combine(dlcs[i].path, "Levels"));
            // Sorting makes level indexes follow folder-name string order; for example, "Level10"
            // comes before "Level2".
            System.Array.Sort(levelPaths);
            for (int j = 0; j < levelPaths.Length; j++)
            {
               dlcs[i].levels.Add(new DLC.DLCLevelInfo(Path.GetFileName(levelPaths[j]), levelPaths[j]));
            }
        }
    }

    public void LoadMainDlc()
    {
        for(int i = 0; i<dlcs.Count; i++)
        {
            if(dlcs[i].id == "Campaign")
            {
                // If no folder is named Campaign, both indexes stay at -1; if several were, the
                // last one found would win.
                currentDLC = i;
                mainDLCIndex = i;
                LevelName.Instance.dlcName = "Campaign";
            }
        }
    }

    public void LoadLevel()
    {
        // The level folder name is used for both level and levelID.
        LevelName.Instance.level = dlcs[currentDLC].levels[currentLevel].id;
        LevelName.Instance.levelID = dlcs[currentDLC].levels[currentLevel].id;
        LevelName.Instance.dlcName = dlcs[currentDLC].id;
        LevelName.Instance.levelIndex = currentLevel;
        StartCoroutine(LoadSceneIE());
    }

    IEnumerator LoadSceneIE()
    {
        yield return null;

        //Begin to load the Scene you specify
        AsyncOperation _aop = Application.LoadLevelAsync("XX_loadingScene");
        // With activation allowed, the loading scene switches in as soon as it finishes loading;
        // the loop only waits until progress reaches 0.9.
        _aop.allowSceneActivation = true;
        while (_aop.progress < 0.9f)
        {
            yield return null;
        }
        _aop.allowSceneActivation = true;
    }
}
