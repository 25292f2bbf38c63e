using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Execute returns false when the arguments are not valid input.
/// </summary>
public interface IGameCommand
{
    public string CommandString
    {
        get;
    }

    string ShortString
    {
        get;
    }

    /// <summary>
    /// Execute the command
    /// </summary>
    /// <returns>True if the valid input is used. Otherwise false.</returns>
    public bool Execute(string username, List<string> arguments, RestaurantManager rm = null);
}
