/*
 * True when the restaurant manager's current level has the selected level type.
 */
using Core.LevelManagement;
using UnityEngine;

namespace Core.Words.Generator
{
    public class LevelTypeTextCondition : ITextCondition
    {
        public LevelType levelType;

        public bool Evaluate()
        {
            return SingletonMB<RestaurantManager>.I.currentLevel.levelType == levelType;
        }
    }
}
