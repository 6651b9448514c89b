using System.Collections.Generic;

// A dictionary that a ScriptableObject can keep as a field (DB's data): in Unity its pairs are stored by the editor's
// serializer; here assets are not serialized, so it is the dictionary itself.
[System.Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
