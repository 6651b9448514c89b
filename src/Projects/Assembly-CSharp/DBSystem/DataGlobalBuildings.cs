/*
 * Holds global building stats as serializable rows keyed by ID, plus their property names as
 * strings. It also offers a static helper that adjusts a looked-up value by active perks. Each
 * perk changes one key, either by a percentage cut or by a flat bonus. DataRow.Clone makes a
 * field-by-field copy.
 */
using System.Collections.Generic;
using UnityEngine;
using System;



public class DataGlobalBuildings : MonoBehaviour {

    /// <summary>
    /// NonSerialized keeps Unity from saving this array, so the names always come from this
    /// initializer.
    /// </summary>
    [NonSerialized]
    public string[] propertyIDs = new string[] {
                                                        "ID",

                                                        "_Name",
                                                        "_Type",
                                                        "_TechtreeAvailability",
                                                        "_GridSize",
                                                        "_ConstructionCosts",
                                                        "_UpgradeCosts",
                                                        "_Health",
                                                        "_Shield",
                                                        "_ShieldCosts",
                                                        "_Buildtime",
                                                        "_Researchtime",
                                                        "_ResearchPrice",
                                                        "_CrewRequired",
                                                        "_CrewMax",
                                                        "_EnergyProduction",
                                                        "_EnergyConsumption",
                                                        "_MassProduction",
                                                        "_ReinforcementIncome",
                                                        "_ReinforcementCountdown",
                                                        "_ReinforcementCosts",
                                                        "_MaxDrones",
                                                        "_BuildRadius",
                                                        "_HubRadius"
                                                         };

    public Data data = new Data ();
    private Data dataClone = new Data();

    public string[] GetPropertyIDs { get { return propertyIDs; }}




    #region PERK LOGIC

    /// <summary>
    /// All four perk values are fetched on every call. A perk counts as active only when its value
    /// is above -1. The key rules do not overlap, so at most one change applies to a value.
    /// </summary>
    public static float ModifyDataWithPerks(string ID, string _key, float _value) {
                
        float val1 = PerksManager.Instance.GetValue("CHEAPSUPPORT", "_ReinforcementCountdown");
        // StartsWith means any key that begins with _ReinforcementCountdown matches, and Contains
        // means any ID holding LANDER does.
        if (ID.Contains("LANDER") && _key.StartsWith("_ReinforcementCountdown") && val1 > -1) {
            // The percentage is truncated to int, but the arithmetic stays in float. For example,
            // 60 with a perk value of 25.7 gives 60 - 60*25/100 = 45.
            _value = _value - _value * (int)val1 / 100;
        }

        float val2 = PerksManager.Instance.GetValue("SUPERCHARGE", "_Energy");
        if (ID.Contains("HUB") && _key == "_EnergyProduction" && val2 > -1) {
            // A flat bonus rather than a percentage: a production of 10 with a perk value of 5
            // becomes 15.
            _value += (int)val2;
        }

        float val3 = PerksManager.Instance.GetValue("SUPERWEAPONSALE", "_ResearchPrice");
        // IDs are matched by substring, so any ID containing one of these four words gets the
        // research discount on either research key.
        if (ID.Contains("ATOMBOMB") || ID.Contains("ORBITLASER") || ID.Contains("FREEZERAY") || ID.Contains("SHIELD")) {
            if ((_key == "_ResearchPrice" || _key == "_ResearchCosts") && val3 > -1) {
                _value = _value - _value * (int)val3 / 100;
            }
        }

        float val4 = PerksManager.Instance.GetValue("POWERUP", "_UpgradeCosts");
        // This cut applies to every ID, because only the key is checked.
        if (_key == "_UpgradeCosts" && val4 > -1) {
            _value = _value - _value * (int)val4 / 100;
        }

        return _value;
    }

    #endregion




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
    
        //FOLLOW ORDER OF VALUES IN EXCEL FILE AND DON'T CHANGE ANYTHING NAMES

        public string ID;

        public string _Name;
        public string _Type;
        /// <summary>
        /// Defaults to true, unlike the other fields, which start at zero or empty.
        /// </summary>
        public bool _TechtreeAvailability;
        public Vector2 _GridSize;
        public int _ConstructionCosts;
        public int _UpgradeCosts;
        public float _Health;
        public float _Shield;
        public int _ShieldCosts;
        public int _Buildtime;
        public int _Researchtime;
        public int _ResearchPrice;
        public int _CrewRequired;
        public int _CrewMax;
        public int _EnergyProduction;
        public int _EnergyConsumption;
        public int _MassProduction;
        public int _ReinforcementIncome;
        public int _ReinforcementCountdown;
        public int _ReinforcementCosts;
        public int _MaxDrones;
        public float _BuildRadius;
        public float _HubRadius;

        public DataRow()
		{
			ID = string.Empty;

            _Name = string.Empty;
            _Type = string.Empty;
            _TechtreeAvailability = true;
            _GridSize = new Vector2 (0, 0);
            _ConstructionCosts = 0;
            _UpgradeCosts = 0;
            _Health = 0;
            _Shield = 0;
            _ShieldCosts = 0;
            _Buildtime = 0;
            _Researchtime = 0;
            _ResearchPrice = 0;
            _CrewRequired = 0;
            _CrewMax = 0;
            _EnergyProduction = 0;
            _EnergyConsumption = 0;
            _MassProduction = 0;
            _ReinforcementIncome = 0;
            _ReinforcementCountdown = 0;
            _ReinforcementCosts = 0;
            _MaxDrones = 0;
            _BuildRadius = 0;
            _HubRadius = 0;
        }

		/// <summary>
		/// Vector2 is a struct and strings are immutable, so this copy shares no mutable state with
		/// the source.
		/// </summary>
		public static DataRow Clone(DataRow _data)
		{
			DataRow data = new DataRow();
			data.ID = _data.ID;

            data._Name = _data._Name;
            data._Type = _data._Type;
            data._TechtreeAvailability = _data._TechtreeAvailability;
            data._GridSize = _data._GridSize;
            data._ConstructionCosts = _data._ConstructionCosts;
            data._UpgradeCosts = _data._UpgradeCosts;
            data._Health = _data._Health;
            data._Shield = _data._Shield;
            data._ShieldCosts = _data._ShieldCosts;
            data._Buildtime = _data._Buildtime;
            data._Researchtime = _data._Researchtime;
            data._ResearchPrice = _data._ResearchPrice;
            data._CrewRequired = _data._CrewRequired;
            data._CrewMax = _data._CrewMax;
            data._EnergyProduction = _data._EnergyProduction;
            data._EnergyConsumption = _data._EnergyConsumption;
            data._MassProduction = _data._MassProduction;
            data._ReinforcementIncome = _data._ReinforcementIncome;
            data._ReinforcementCountdown = _data._ReinforcementCountdown;
            data._ReinforcementCosts = _data._ReinforcementCosts;
            data._MaxDrones = _data._MaxDrones;
            data._BuildRadius = _data._BuildRadius;
            data._HubRadius = _data._HubRadius;

            return data;
		}
	}

}
