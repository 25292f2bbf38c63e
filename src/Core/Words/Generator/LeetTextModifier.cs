/*
 * Rewrites the secondary text one character at a time. A character with a configured replacement
 * becomes one randomly chosen replacement string; any other character gets a random case.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using WordMatch;

namespace Core.Words.Generator
{
	public class LeetTextModifier : ITextModifier
	{
		public List<Replacement> replacements = new List<Replacement>();

		public WordMatchBase Modify(WordMatchBase text)
		{
			// The lookup is rebuilt on each call, and ToDictionary throws if two replacements
			// share the same from value.
			var replacementDict = replacements.ToDictionary(rep => rep.from);

			// Input is lowercased first, so only lowercase single-character from keys can match.
			string inputText = text.secondaryText.ToLowerInvariant();
			string result = "";

			foreach (char c in inputText)
			{
				var character = c.ToString();

				var replacement = replacementDict.GetValueOrDefault(character);
				if (replacement != null)
				{
					result += replacement.to.GetRandom();
				}
				else
				{
					result += Random.value < 0.5 ? character.ToLowerInvariant() : character.ToUpperInvariant();
				}
			}

			return result.ToWordMatchSimple();
		}

		[System.Serializable]
		public class Replacement
		{
			public string from;
			public List<string> to = new List<string>();
		}
	}
}
