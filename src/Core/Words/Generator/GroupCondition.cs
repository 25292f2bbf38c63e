/*
 * Combines child conditions: All needs every child to be true, Any needs at least one, and any
 * other operator value yields false. With an empty list, All gives true and Any gives false.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using System.Linq;

namespace Core.Words.Generator
{
    public class GroupCondition : ITextCondition
    {
        [SerializeReference]
        public List<ITextCondition> conditions = new List<ITextCondition>();
        public Operator op;

        public bool Evaluate()
        {
            return op switch
            {
                Operator.All => conditions.All(cond => cond.Evaluate()),
                Operator.Any => conditions.Any(cond => cond.Evaluate()),
                _ => false
            };
        }
    }
}
