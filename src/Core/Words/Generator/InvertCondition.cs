/*
 * Condition that is true exactly when the wrapped toInvert condition evaluates to false.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Core.Words.Generator
{
    public class InvertCondition : ITextCondition
    {
        [SerializeReference]
        public ITextCondition toInvert;

        public bool Evaluate()
        {
            return !toInvert.Evaluate();
        }
    }
}
