/*
 * Serializable pairing of a name string with a UnityAtoms IntVariable reference.
 */
using System;

[Serializable]
public struct Stat_t
{
	public string pchName;
	public UnityAtoms.BaseAtoms.IntVariable variable;
}
