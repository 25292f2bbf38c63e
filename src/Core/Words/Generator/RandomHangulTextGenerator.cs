/*
 * Builds a random Hangul string, treating the rounded difficulty as a jamo budget of at least 1.
 * Open syllables use two jamo and closed ones three. The last steps are fixed so the budget is met
 * exactly, except that a budget of 1 gets one open syllable.
 */
using JetBrains.Annotations;
using WordMatch;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Core.Words.Generator
{
	public class RandomHangulTextGenerator : DifficultyTextGenerator
	{
		public override WordMatchBase GenerateWithDifficulty(float difficulty)
		{
			var length = Mathf.RoundToInt(difficulty);

			if (length < 1)
			{
				length = 1;
			}

			var result = "";

			while (length > 0)
			{
				var type = 0;
				// E.g. 5: a random closed syllable leaves 2 for an open one, and a random open
				// syllable leaves 3 for a closed one.
				if (length <= 2)
				{
					type = 2;
				}
				else if (length == 3)
				{
					type = 3;
				}
				else if (length == 4)
				{
					type = 2;
				}
				else
				{
					// The integer Random.Range excludes its upper bound: an open (2) or closed (3) syllable.
					type = Random.Range(2, 4);
				}

				if (type == 2)
				{
					result += TextUtil.fromJamo(TextUtil.SimpleConsonantJamo.GetRandom(), TextUtil.SimpleVowelJamo.GetRandom(), '\0');
				}
				else if (type == 3)
				{
					result += TextUtil.fromJamo(TextUtil.SimpleConsonantJamo.GetRandom(), TextUtil.SimpleVowelJamo.GetRandom(), TextUtil.SimpleConsonantJamo.GetRandom());
				}

				length -= type;
			}

			return result.ToWordMatchSimple();
		}
	}
}
