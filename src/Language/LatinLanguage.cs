/*
 * Turns Latin-script text into a WordMatch tree, using a database that is deserialized once from a
 * JSON text asset. Each character that has a database entry becomes that entry, and the characters
 * in between are kept as plain text.
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using WordMatch;

namespace Language
{
    public class LatinLanguage : SingletonSO<LatinLanguage>
    {
        public TextAsset jsonDatabase;

        private WordMatchDatabase _database;

        public WordMatchDatabase database
        {
            get
            {
                if (_database != null) return _database;
                else return _database = JsonConvert.DeserializeObject<WordMatchDatabase>(jsonDatabase?.text);
            }
        }

        public WordMatchBase LatinToWordMatch(string sentenceLatin)
        {
            int i = 0;
            List<WordMatchBase> result = new();
            StringBuilder clump = new StringBuilder();
            while (i < sentenceLatin.Length)
            {
                string one = sentenceLatin[i].ToString();
                WordMatchBase matched = null;
                // Only single-character keys are looked up, so each entry can only replace one
                // character, such as an accented letter.
                if (database.HasWordMatch(one))
                {
                    matched = database.GetWordMatch(one).ExpandRef();
                    i += 1;
                }
                else
                {
                    clump.Append(one);
                    i += 1;
                }

                if (matched != null)
                {
                    // Pending unmatched characters are flushed as one simple part before the
                    // match, which keeps the original order.
                    if (clump.Length > 0)
                    {
                        result.Add(new WordMatchSimple(clump.ToString()));
                    }
                    clump.Clear();
                    result.Add(matched);
                }
            }
            if (clump.Length > 0)
            {
                result.Add(new WordMatchSimple(clump.ToString()));
            }
            clump.Clear();

            // The result collapses to a single part when only one is produced, and to
            // WordMatchEmpty.Default when nothing is produced.
            if (result.Count > 1)
            {
                return new WordMatchSequence(result);
            }
            else if (result.Count == 1)
            {
                return result[0];
            }
            else
            {
                return WordMatchEmpty.Default;
            }
        }
    }
}
