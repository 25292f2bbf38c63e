/*
 * Condition that holds when the assigned bool variable's value equals isTrue, and a missing
 * variable counts as false.
 */
using Sirenix.OdinInspector;
using UnityAtoms.BaseAtoms;
using UnityEngine;

namespace Core.Words.Generator
{
    public class BoolVariableTextCondition : ITextCondition
    {
        public BoolVariable boolVariable;
        public bool isTrue = true;

        public bool Evaluate()
        {
            return (boolVariable?.Value ?? false) == isTrue;
        }
    }
}
