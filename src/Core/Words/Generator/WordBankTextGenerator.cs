/*
 * Draws from the bank at the rolled difficulty when useMinMax is set; otherwise it draws any word
 * regardless of difficulty.
 */
using JetBrains.Annotations;
using UnityEngine;
using WordMatch;

namespace Core.Words.Generator
{
	public class WordBankTextGenerator : DifficultyTextGenerator
	{
		public WordBankBaseSO WordBank;
		public bool useMinMax = true;

		public override WordMatchBase GenerateWithDifficulty(float difficulty)
		{
			if (useMinMax)
			{
				return WordBank.GetRandom(difficulty);
			}
			else
			{
				return WordBank.GetRandom();
			}
		}
	}
}
