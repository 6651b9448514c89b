/*
 * Holds per-level rows with three perk names and a locked flag, plus the property names as strings
 * and a list of textures. Clone copies a row field by field.
 */
using System.Collections.Generic;
using UnityEngine;
using System;



public class DataLevels : MonoBehaviour {

    /// <summary>
    /// NonSerialized keeps Unity from saving this array, so the initializer always supplies the
    /// property names.
    /// </summary>
    [NonSerialized]
    public string[] propertyIDs = new string[] {
                                                        "ID",

                                                        "_PerkLevel1",
                                                        "_PerkLevel2",
                                                        "_PerkLevel3",
                                                        "_Locked"
                                                         };

    public Data data = new Data ();
    private Data dataClone = new Data();
    public List<Texture2D> dataImage = new List<Texture2D>();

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
    
        //FOLLOW ORDER OF VALUES IN EXCEL FILE!!! Dont change anything of these names here!!!

        public string ID;

        public string _PerkLevel1;
        public string _PerkLevel2;
        public string _PerkLevel3;
        public bool _Locked;


        /// <summary>
        /// Only ID is set here, so the perk strings start null and _Locked starts false.
        /// </summary>
        public DataRow()
		{
			ID = string.Empty;
        }

		/// <summary>
		/// Copies the perk strings and the flag into a new row; the new row shares no list or
		/// object with the source.
		/// </summary>
		public static DataRow Clone(DataRow _data)
		{
			DataRow data = new DataRow();
			data.ID = _data.ID;

            data._PerkLevel1 = _data._PerkLevel1;
            data._PerkLevel2 = _data._PerkLevel2;
            data._PerkLevel3 = _data._PerkLevel3;
            data._Locked = _data._Locked;

            return data;
		}
	}

}
