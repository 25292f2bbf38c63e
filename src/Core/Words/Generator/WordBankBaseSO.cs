using JetBrains.Annotations;
using UnityEngine;
using WordMatch;

namespace Core.Words.Generator
{
	/// <summary>
	/// Word source that can pick words with or without regard to difficulty.
	/// </summary>
	public abstract class WordBankBaseSO : ScriptableObject
	{
		/// <summary>
		/// Word difficulty is found by this checker, which can be swapped per asset.
		/// </summary>
		[SerializeReference]
		public IWordCheckDifficulty checkDifficulty = new DefaultCheckDifficulty();

		public abstract WordMatchBase GetRandom();

		/// <returns>Random word of that difficulty</returns>
		public virtual WordMatchBase GetRandom(float difficulty)
		{
			return GetRandom(difficulty, difficulty);
		}

		/// <returns>Random word of inclusive range of given difficulties</returns>
		public abstract WordMatchBase GetRandom(float minDifficulty, float maxDifficulty);
	}
}
