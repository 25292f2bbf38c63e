/*
 * Declares IEvent payload structs for typed words, prepared dishes, score bar setup, game state
 * changes, shift endings with a rat kill count, and endless mode ticks.
 */
using System.Collections.Generic;
using RS.Util;
using UnityEngine;

/// <summary>
/// Events for wordtyping
/// </summary>
public struct WordTypedEvent : IEvent
{
    public Core.Words.WordObject Word;
}

public struct DishPreparedEvent : IEvent
{
    public FinalNode Dish;
}

/// <summary>
/// Events for level
/// </summary>


public struct ScorebarInitiated : IEvent
{
    /// <summary>
    /// A List is a reference type, so copies of this struct share one Goals list.
    /// </summary>
    public List<int> Goals;
    public int MaxGoal;
}

public struct GameStateChangedEvent : IEvent
{
    public GlobalRestaurantManager.GameState GameState;
}

public struct ShiftEndedEvent: IEvent
{
    public Core.LevelManagement.Level Level;
    public int RatKilled;
}

public struct EndlessTickEvent : IEvent
{
    public int Tick;
}
