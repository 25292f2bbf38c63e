/*
 * Holds a lookup from token strings to word matchers, which starts out empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WordMatch
{
    public class WordMatchConfig
    {
        public Dictionary<string, WordMatchBase> tokenToWordMatch = new();

        public WordMatchConfig()
        {
        }

        public WordMatchConfig(Dictionary<string, object> dict)
        {
        }
    }
}
