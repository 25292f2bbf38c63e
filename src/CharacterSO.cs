using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;

/// <summary>
/// A story character. Its actor in the scene carries the name it was asked for, so scripts, the
/// dialogue and the chef all reach the same actor by name.
/// </summary>
[CreateAssetMenu(fileName = "Character", menuName = "Character")]
public class CharacterSO : ScriptableObject
{
    [Serializable]
    public class State
    {
        public string name;
        public Sprite sprite;
    }

    public LocalizedString localizedName;
    public Sprite sprite;
    public List<State> states = new();

    /// <summary>
    /// Relative to the game balance's walk speed, like the speed of the SetSpeed command.
    /// </summary>
    public NumberModifier walkSpeed = new();

    public float WalkSpeed => SingletonSO<GameBalance>.I.GetWalkSpeed(walkSpeed);

    /// <summary>
    /// Finds the actor named actorName, inactive ones included, or spawns it from the actor
    /// prefab with this character's look and speed.
    /// </summary>
    public Actor GetOrSpawn(string actorName)
    {
        var actor = FindObjectsOfType<Actor>(true).FirstOrDefault(a => a.name == actorName);
        if (actor) return actor;

        actor = Instantiate(SingletonSO<GlobalRef>.I.ActorPrefab);
        actor.name = actorName;
        actor.Setup(WalkSpeed);
        actor.SetSprite(sprite);
        return actor;
    }

    public void SetState(Actor actor, string state)
    {
        actor.SetSprite(states.Find(s => s.name == state).sprite);
    }
}
