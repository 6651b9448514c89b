/*
 * Stores upgrade rows as a component, covering costs, health, range, firepower, production,
 * energy, research and reinforcement values. `propertyIDs` lists the same names as the DataRow
 * fields, in the same order.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataUpgrades : MonoBehaviour {

	/// <summary>
	/// Because it is NonSerialized, this array always comes from the initializer and is not stored
	/// with the component.
	/// </summary>
	[System.NonSerialized]
	public string[] propertyIDs = new string[]{"ID","_Type","_ConstructionCosts","_UpgradeCosts","_Health","_ResearchPrice","_Range","_FireStrength","_MassProduction","_EnergyProduction","_EnergyConsumption","_ResearchTime","_ReinforcementCountdown", "_ReinforcementCosts"};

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
        public float _ConstructionCosts;
        public float _UpgradeCosts;
        public float _Health;
        public float _ResearchPrice;
        public float _Range;
        public float _FireStrength;
        public float _MassProduction;
        public float _EnergyProduction;
        public float _EnergyConsumption;
        public float _ResearchTime;
        public float _ReinforcementCountdown;
        public float _ReinforcementCosts;

        /// <summary>
        /// Copy constructor that does what DataUnits.DataRow.Clone does. All fields are floats or
        /// strings, so the new row is independent of `_data`. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public DataRow(DataRow _data)
        {
            this.ID = _data.ID;
            this._Type = _data._Type;
            this._ConstructionCosts = _data._ConstructionCosts;
            this._UpgradeCosts = _data._UpgradeCosts;
            this._Health = _data._Health;
            this._ResearchPrice = _data._ResearchPrice;
            this._Range = _data._Range;
            this._FireStrength = _data._FireStrength;
            this._MassProduction = _data._MassProduction;
            this._EnergyProduction = _data._EnergyProduction;
            this._EnergyConsumption = _data._EnergyConsumption;
            this._ResearchTime = _data._ResearchTime;
            this._ReinforcementCountdown = _data._ReinforcementCountdown;
            this._ReinforcementCosts = _data._ReinforcementCosts;
        }
        /// <summary>
        /// Parameterless constructor that sets strings to empty and every number to zero. It is the
        /// starting state for new rows.
        /// </summary>
        public DataRow()
        {
            ID = string.Empty;
            _Type = string.Empty;
            _ConstructionCosts = 0;
            _UpgradeCosts = 0;
            _Health = 0;
            _ResearchPrice = 0;
            _Range = 0;
            _FireStrength = 0;
            _MassProduction = 0;
            _EnergyProduction = 0;
            _EnergyConsumption = 0;
            _ResearchTime = 0;
            _ReinforcementCountdown = 0;
            _ReinforcementCosts = 0;
        }
    }
}
