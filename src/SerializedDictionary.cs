using System;
using System.Collections.Generic;

/// <summary>
/// A dictionary that serialized fields can hold, subclassed per key and value type.
/// </summary>
[Serializable]
public class SerializedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
