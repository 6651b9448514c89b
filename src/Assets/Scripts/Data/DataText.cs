/*
 * Asset that maps each text ID to a list of language-code and text pairs. DataTextManager reads
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable] public class DataText : ScriptableObject
{
	public List<Data> data = new List<Data>();
    [System.Serializable]
    public class Data
    {
        public string ID;
        public List<Language> txtData = new List<Language>();

        [System.Serializable]
        public class Language
        {
            public string langID;
            public string txt;
            public Language(string _langID, string _txt)
            {
                langID = _langID;
                txt = _txt;
            }
        }
        public Data(string _id, List<Language> _txtData)
        {
            ID = _id;
            txtData = _txtData;
        }
    }
}
