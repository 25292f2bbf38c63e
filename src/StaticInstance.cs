/*
 * Exposes the most recently awakened component of type T as Instance.
 */
using UnityEngine;

public abstract class StaticInstance<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T Instance {
		get;
		private set;
	}

	protected virtual void Awake() {
		// Each Awake overwrites Instance. `as` gives null when the subclass isn't T.
		Instance = this as T;
	}
}
