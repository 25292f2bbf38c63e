using UnityEngine;

/// <summary>
/// Can be called from anywhere without using "FindObjectOfType", however, it only exist inside that scene.
/// </summary>
public class SingletonSceneMB<T> : SingletonMB<T> where T : MonoBehaviour
{
    /// <summary>
    /// Returns false so the instance is not kept beyond its own scene.
    /// </summary>
    public override bool IsPersistent => false;
}
