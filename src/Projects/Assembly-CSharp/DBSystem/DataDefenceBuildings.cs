/*
 * Stores a table of defence-building stats on a Unity component: a Data object holds a list of
 * DataRow entries with one ID and eight numeric fields each. The propertyIDs array names those
 * same fields in declaration order, and Clone copies a row field by field.
 */
using System.Collections.Generic;
using UnityEngine;
using System;



public class DataDefenceBuildings : MonoBehaviour {

    /// <summary>
    /// Marked NonSerialized, so Unity neither saves nor overrides this array and it always comes
    /// from the initializer below.
    /// </summary>
    [NonSerialized]
    public string[] propertyIDs = new string[] {
                                                        "ID",

                                                        "_FireStrength",
                                                        "_FireRate",
                                                        "_MinRange",
                                                        "_MaxRange",
                                                        "_Ammunition",
                                                        "_LoadTime",
                                                        "_ActiveTime",
                                                        "_Slowdown"
                                                         };

	/// <summary>
	/// Unity serializes this because Data and DataRow are Serializable.
	/// </summary>
	public Data data = new Data ();

    public string[] GetPropertyIDs { get { return propertyIDs; }}




	[Serializable]
	public class Data {

		public List<DataRow> dataRows = new List<DataRow>();

		public Data()
		{
			dataRows = new List<DataRow>();
		}
	}


    [Serializable]
    public class DataRow {
    
        public string ID;

        public float _FireStrength;
        public float _FireRate;
        public float _MinRange;
        public float _MaxRange;
        public int _Ammunition;
        public float _LoadTime;
        public float _ActiveTime;
        public float _Slowdown;


        /// <summary>
        /// _FireStrength is not assigned here and keeps the default 0; _Slowdown starts at 1,
        /// unlike the other numbers.
        /// </summary>
        public DataRow()
		{
			ID = string.Empty;

            _FireRate = 0;
            _MinRange = 0;
            _MaxRange = 0;
            _Ammunition = 0;
            _LoadTime = 0;
            _ActiveTime = 0;
            _Slowdown = 1;
        }

		/// <summary>
		/// Builds a new row and copies all nine fields, so later edits to the copy leave _data
		/// unchanged; a null _data throws when its ID is read.
		/// </summary>
		public static DataRow Clone(DataRow _data)
		{
			DataRow data = new DataRow();
			data.ID = _data.ID;

            data._FireStrength = _data._FireStrength;
            data._FireRate = _data._FireRate;
            data._MinRange = _data._MinRange;
            data._MaxRange = _data._MaxRange;
            data._Ammunition = _data._Ammunition;
            data._LoadTime = _data._LoadTime;
            data._ActiveTime = _data._ActiveTime;
            data._Slowdown = _data._Slowdown;

            return data;
		}
	}

}
