using System;

/// <summary>
/// A customer type with its weight in a weighted random pick.
/// </summary>
[Serializable]
public class CustomerTypeWeight
{
    public CustomerTypeSO value;
    public float weight;
}
