/*
 * Defines a set of words as an asset and can draw one of them at random. The set is built from
 * this asset's own characters or lines, merged with other groups, minus excluded groups and
 * excluded entries. With byLine off, each character becomes a one-letter word, and with it on,
 * each line is parsed by WordMatchUtil.FromSlashedToWordMatch. GetCombinedCharGroup recurses
 * through the included and excluded groups so the sets compose, and each asset builds its own word
 * queries lazily on first access and then keeps them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WordMatch;

namespace Core.Words.Generator
{
    [CreateAssetMenu()]
    public class CharGroupSO : ScriptableObject
    {
        [TextArea(1, 10)]
        public string includeChars = "";
        public List<CharGroupSO> includeCharGroups = new List<CharGroupSO>();
        public List<CharGroupSO> excludeCharGroups = new List<CharGroupSO>();
        [TextArea(1, 10)]
        public string excludeChars = "";

        public bool byLine = false;
        public IEnumerable<WordMatchBase> includeWords
        {
            get
            {
                // The query is created only once and then reused on later reads of this property.
                if (_cachedIncludeWords == null)
                {
                    if (byLine)
                    {
                        _cachedIncludeWords = includeChars.Split("\n").Select(slashedWord => WordMatchUtil.FromSlashedToWordMatch(slashedWord));
                    }
                    else
                    {
                        _cachedIncludeWords = includeChars.Select(ch => new WordMatchSimple(ch.ToString()));
                    }
                }
                return _cachedIncludeWords;
            }
        }

        public IEnumerable<WordMatchBase> excludeWords
        {
            get
            {
                if (_cachedExcludeWords == null)
                {
                    string separator = byLine ? "\n" : "";

                    // Without byLine every character is its own word, as in includeWords.
                    _cachedExcludeWords = byLine ? excludeChars.Split(separator).Select(slashedWord => WordMatchUtil.FromSlashedToWordMatch(slashedWord))
                        : excludeChars.Select(ch => new WordMatchSimple(ch.ToString()));
                }
                return _cachedExcludeWords;
            }
        }

        private IEnumerable<WordMatchBase> _cachedIncludeWords;
        private IEnumerable<WordMatchBase> _cachedExcludeWords;

        /// <summary>
        /// Example with byLine off, includeChars "abc", excludeChars "b" and no groups: the result
        /// is the words a and c.
        /// </summary>
        public IEnumerable<WordMatchBase> GetCombinedCharGroup()
        {
            var includedCharGroup = includeWords;
            foreach (var ig in includeCharGroups)
            {
                // Union drops duplicates by the words' equality, so a word supplied by several
                // included groups appears once.
                includedCharGroup = includedCharGroup.Union(ig.GetCombinedCharGroup());
            }

            // Exclusions are applied after every inclusion, so an excluded group removes its words
            // even if an included group supplied them.
            foreach (var eg in excludeCharGroups)
            {
                includedCharGroup = includedCharGroup.Except(eg.GetCombinedCharGroup());
            }

            includedCharGroup = includedCharGroup.Except(excludeWords);

            return includedCharGroup;
        }

        public WordMatchBase GetRandom()
        {
            // The combined sequence is rebuilt through the full group recursion on each call
            // before one element is picked.
            return GetCombinedCharGroup().GetRandom();
        }
    }
}
