using Core.Words;
using UnityEngine;

/// <summary>
/// WordObject subscriber interface
/// </summary>
public interface IWordObject
{
    /// <summary>
    /// Get word object linked to this object.
    /// </summary>
    public WordObject GetWordObject();
}
