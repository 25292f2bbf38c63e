/*
 * True when the global reference's current progression equals the chosen LevelProgression.
 */
using Core.LevelManagement;
using UnityEngine;

namespace Core.Words.Generator
{
    public class ProgressionTextCondition : ITextCondition
    {
        public LevelProgression isProgression;

        public bool Evaluate()
        {
            return SingletonSO<GlobalRef>.I.CurrentProgression == isProgression;
        }
    }
}
