/*
 * Resolves localized text from named DataText pools for the selected language. It keeps one
 * instance through a lazily found static reference.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataTextManager : MonoBehaviour
{ 
    private static DataTextManager instance;
    public enum Language {EN,DE}
    public Language language;
    public List<DataTextPool> dataTextPool = new List<DataTextPool>(); 
    public static DataTextManager Instance
	{
		get
		{
            if (instance == null)
			{
                instance = FindObjectOfType(typeof(DataTextManager)) as DataTextManager;
			}
            return instance;
		}
	}
	/// <summary>
	/// A second instance destroys its whole GameObject, so the one that registered first stays.
	/// </summary>
	private void Awake()
	{
        if (instance && instance != this)
        {
            DestroyImmediate(this.gameObject);
        }
        else
        {
            instance = this;
        }
	}
    /// <summary>
    /// Searches pools by ID, then entries by ID, then languages whose `langID` equals the enum name
    /// ("EN" or "DE"). It returns the first hit and keeps scanning pools that share the same ID.
    /// Returns an empty string if no level matches.
    /// </summary>
    public string GetText(string _TextDBID, string _id)
    {
        for (int i = 0; i < dataTextPool.Count; i++)
        {
            if (dataTextPool[i].ID == _TextDBID)
            {
                for (int j = 0; j < dataTextPool[i].data.data.Count; j++)
                {
                    if (dataTextPool[i].data.data[j].ID == _id)
                    {
                        for (int k = 0; k < dataTextPool[i].data.data[j].txtData.Count; k++)
                        {
                            if (dataTextPool[i].data.data[j].txtData[k].langID == language.ToString())
                            {
                                return dataTextPool[i].data.data[j].txtData[k].txt;
                            }
                        }
                    }
                }
            }
        }
        return string.Empty;
    }
    [System.Serializable]
    public class DataTextPool
    {
        public string ID;
        public DataText data;
    }
}
