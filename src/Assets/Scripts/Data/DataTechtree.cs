/*
 * Stores tech tree rows as a component. Each row has an ID, a type, an unlocked flag and a
 * dependence string. `propertyIDs` lists the same names as the DataRow fields. GetRow looks up a
 * row by ID.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataTechtree : MonoBehaviour {

	public string[] propertyIDs = new string[]{"ID","_Type","_Unlocked","_Dependence"};

    public string[] GetPropertyIDs
    {
        get
        {
            return propertyIDs;
        }
    }

    public Data data = new Data();
    [System.Serializable]
    public class Data
    {
        public List<DataRow> dataRows = new List<DataRow>();
        public Data()
        {
            dataRows = new List<DataRow>();
        }
    }

    [System.Serializable]
    public class DataRow
    {
        public string ID;
        public string _Type;
        public bool _Unlocked;
        public string _Dependence;

        public DataRow()
        {
            this.ID = string.Empty;
            this._Type = string.Empty;
            this._Unlocked = false;
            this._Dependence = string.Empty;
        }
    }
    /// <summary>
    /// Returns the first row whose ID matches, or null. ModifyDataWithUpgrades hands back the same
    /// stored instance, so changes the caller makes to the row write into `data`.
    /// </summary>
    public DataRow GetRow(string _id)
    {
        for (int i = 0; i < data.dataRows.Count; i++)
        {
            if (data.dataRows[i].ID == _id)
            {
                return ModifyDataWithUpgrades (data.dataRows [i]);
            }
        }
        return null;
    }
	private DataRow ModifyDataWithUpgrades(DataRow _data)
    {
        return _data;
    }
}
