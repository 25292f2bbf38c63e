/*
 * Produces a word match from a fresh random string that matches the regex, generated by Fare's
 * Xeger on each call.
 */
using Fare;

using UnityEngine;

using WordMatch;

namespace Core.Words.Generator
{
    public class XegerTextGenerator : ITextGenerator
    {
        public string regex;
        public WordMatch.WordMatchBase Generate()
        {
            Xeger gen = new Xeger(regex);
            return WordMatchUtil.ToWordMatchSimple(gen.Generate());
        }
    }
}
