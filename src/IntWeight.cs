using System;

/// <summary>
/// A whole number with its weight in a weighted random pick (a customer group's size).
/// </summary>
[Serializable]
public class IntWeight
{
    public int value;
    public float weight;
}
