using System.Collections.Generic;
using Newtonsoft.Json;

namespace WordMatch
{
    /// <summary>
    /// Named match patterns read from JSON; "#key" entries refer to other entries of the same
    /// database.
    /// </summary>
    [JsonConverter(typeof(WordMatchDatabaseJsonConverter))]
    public class WordMatchDatabase
    {
        public Dictionary<string, WordMatchBase> dict = new();

        public bool HasWordMatch(string key)
        {
            return dict.ContainsKey(key);
        }

        /// <summary>
        /// Null for a missing key.
        /// </summary>
        public WordMatchBase GetWordMatch(string key)
        {
            return dict.GetValueOrDefault(key);
        }
    }
}
