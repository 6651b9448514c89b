/*
 * Stores unit stat rows as a component. `propertyIDs` names the same fields as DataRow, in a
 * different order after "_Type". Clone gives callers a separate copy of a row.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataUnits : MonoBehaviour {

	/// <summary>
	/// Because it is NonSerialized, Unity neither saves nor loads this array, so it always holds
	/// the initializer values and edits made in the inspector are lost.
	/// </summary>
	[System.NonSerialized]
	public string[] propertyIDs = new string[]{"ID","_Type","_Name","_Level","_Health","_AttackRange","_StopRange","_TargetSearchRange","_FireStrength","_FireRate","_MoveSpeed","_MassGift"};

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
        /// <summary>
        /// Assigns the list again, with the same result as the field initializer.
        /// </summary>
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
        public string _Name;
        public int _Level;
        public float _Health;
        public float _AttackRange;
        public float _StopRange;
        public float _TargetSearchRange;
        public float _FireStrength;
        public float _FireRate;
        public float _MoveSpeed;
        public int _MassGift;

        /// <summary>
        /// Sets strings to empty rather than null and every number to zero.
        /// </summary>
        public DataRow()
        {
            this.ID = string.Empty;
            this._Name = string.Empty;
            this._Level = 0;
            this._Type = string.Empty;
            this._Health = 0;
            this._AttackRange = 0;
            this._StopRange = 0;
            this._TargetSearchRange = 0;
            this._FireStrength = 0;
            this._FireRate = 0;
            this._MoveSpeed = 0;
            this._MassGift = 0;
        }
        /// <summary>
        /// Copies field by field. Every field is a value type or an immutable string, so changing
        /// the clone never affects `_data`. A null `_data` throws NullReferenceException.
        /// </summary>
        public static DataRow Clone(DataRow _data)
        {
            DataRow newData = new DataRow();
            newData.ID = _data.ID;
            newData._Name = _data._Name;
            newData._Level = _data._Level;
            newData._Type = _data._Type;
            newData._Health = _data._Health;
            newData._AttackRange = _data._AttackRange;
            newData._StopRange = _data._StopRange;
            newData._TargetSearchRange = _data._TargetSearchRange;
            newData._FireStrength = _data._FireStrength;
            newData._FireRate = _data._FireRate;
            newData._MoveSpeed = _data._MoveSpeed;
            newData._MassGift = _data._MassGift;
            return newData;
        }
    }
}
