/*
 * Holds a string-keyed table of typed values as a ScriptableObject asset and reads them back by
 * type. Each key maps to a DataContainer, which has one field per supported type. GetValue chooses
 * which of those fields to read from the requested type T. It reads from whatever dictionary the
 * caller passes in, not from the `data` field of this asset.
 */
using UnityEngine;

public class DB : ScriptableObject
{
    public DataContainerDictionary data = new DataContainerDictionary();

    /// <summary>
    /// Compares T against each supported type in turn and boxes the matching field of the entry
    /// under `key`. If T matches none of them, `temp` stays a boxed empty string, so the final cast
    /// returns "" only when T is string or object and throws InvalidCastException for any other T.
    /// </summary>
    public T GetValue<T> (string key, DataContainerDictionary dic)
    {
        object temp = string.Empty;
        if(typeof(T)== typeof(int))
        {
            temp = dic [key].intData;
        }
        else if (typeof(T) == typeof(float))
        {
            temp = dic [key].floatData;
        }
        else if (typeof(T) == typeof(string))
        {
            temp = dic [key].stringData;
        }
        else if (typeof(T) == typeof(bool))
        {
            temp = dic [key].boolData;
        }
        else if (typeof(T) == typeof(Vector2))
        {
            temp = dic [key].vector2Data;
        }
        else if (typeof(T) == typeof(Vector3))
        {
            temp = dic [key].vector3Data;
        }
        else if (typeof(T) == typeof(GameObject))
        {
            temp = dic [key].gameObject;
        }
        else if (typeof(T) == typeof(LayerMask))
        {
            temp = dic [key].layerData;
        }

        // Unboxes to T. For example, GetValue<int>("k", dic) boxes dic["k"].intData as an int here
        // and unboxes it back to int.
        return (T)temp;
    }

  
    /// <summary>
    /// Has one slot per type that GetValue supports. Each typed constructor sets `Type` and exactly
    /// one slot, and the other slots keep their defaults. GetValue never reads `Type`, so it does
    /// not check that the slot it reads was the one that was set.
    /// </summary>
    [System.Serializable]
    public class DataContainer
    {
        public string Type = string.Empty;
        public int intData;
        public string stringData;
        public float floatData;
        public bool boolData;
        public Vector2 vector2Data;
        public Vector3 vector3Data;
        public GameObject gameObject;
        public LayerMask layerData;
        public DataContainer()
        {
        }
        public DataContainer(string _type, int _intData)
        {
            Type = _type;
            intData = _intData;
        }
        public DataContainer(string _type, string _stringData)
        {
            Type = _type;
            stringData = _stringData;
        }
        public DataContainer(string _type, float _floatData)
        {
            Type = _type;
            floatData = _floatData;
        }
        public DataContainer(string _type, bool _boolData)
        {
            Type = _type;
            boolData = _boolData;
        }
        public DataContainer(string _type, Vector2 _vector2Data)
        {
            Type = _type;
            vector2Data = _vector2Data;
        }
        public DataContainer(string _type, Vector3 _vector3Data)
        {
            Type = _type;
            vector3Data = _vector3Data;
        }
        public DataContainer(string _type, GameObject _gameObject)
        {
            Type = _type;
            gameObject = _gameObject;
        }
        public DataContainer(string _type, LayerMask _layer)
        {
            Type = _type;
            layerData = _layer;
        }
    }
    /// <summary>
    /// Closes the generic dictionary over string and DataContainer and marks it Serializable so it
    /// can be the type of the `data` field.
    /// </summary>
    [System.Serializable]
    public class DataContainerDictionary : SerializableDictionary<string,DataContainer> { }
}
