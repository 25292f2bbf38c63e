/*
 * Base for generators that roll a random difficulty and hand it to GenerateWithDifficulty. Outside
 * endless mode both bounds go through the game balance with the span modifier. In endless mode the
 * word-length setting scales the span before it is applied to each bound.
 */
using JetBrains.Annotations;
using WordMatch;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Core.Words.Generator
{
	public abstract class DifficultyTextGenerator : ITextGenerator
	{
		public float minDifficulty = 4;
		public float maxDifficulty = 6;
		public NumberModifier difficultySpan = new NumberModifier(1.4f, 0f);

		public WordMatchBase Generate()
		{
			float minDiff = 0;
			float maxDiff = 0;

			if (!SingletonSO<GlobalRef>.I.isEndless.Value)
			{
				minDiff = SingletonSO<GameBalance>.I.GetDifficulty(minDifficulty, difficultySpan);
				maxDiff = SingletonSO<GameBalance>.I.GetDifficulty(maxDifficulty, difficultySpan);
			}
			else
			{
				// Mathf.Lerp clamps its input, so t stays within -1..1, and a setting of 0.5 gives
				// t = 0.
				float t = Mathf.Lerp(-1f, 1f, SingletonSO<EndlessSettings>.I.wordLength.Value);
				minDiff = difficultySpan.Scale(t).Apply(minDifficulty);
				maxDiff = difficultySpan.Scale(t).Apply(maxDifficulty);
			}

			return GenerateWithDifficulty(Random.Range(minDiff, maxDiff));
		}

		public abstract WordMatchBase GenerateWithDifficulty(float difficulty);
	}
}
