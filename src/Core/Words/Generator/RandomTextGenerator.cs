/*
 * Rounds the difficulty to a count and draws that many random entries from the character group,
 * then combines them with MaybeSequence.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;
using WordMatch;

namespace Core.Words.Generator
{
	public class RandomTextGenerator : DifficultyTextGenerator
	{
		public CharGroupSO charGroup;

		public override WordMatchBase GenerateWithDifficulty(float difficulty)
		{
			var length = Mathf.RoundToInt(difficulty);
			var randoms = new List<WordMatchBase>();
			// A count of zero or less leaves the list empty.
			for (int i = 0; i < length; i++)
			{
				randoms.Add(charGroup.GetRandom());
			}
			return randoms.MaybeSequence();
		}
	}
}
