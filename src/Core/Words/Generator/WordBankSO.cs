/*
 * Word bank built from the serialized Words list, with each entry parsed from slashed notation.
 * Parsed words and per-difficulty counts are cached on first access and kept until
 * ForceUpdateCache. Later edits to Words are not seen before that.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using WordMatch;

namespace Core.Words.Generator
{
	public class WordBankSO : WordBankBaseSO
	{
		public List<string> Words;

		[System.NonSerialized]
		private List<WordMatchBase> _cachedWords;

		[System.NonSerialized]
		private List<int> _wordCounts;

		public List<WordMatchBase> cachedWords
		{
			get
			{
				UpdateCache();
				return _cachedWords;
			}
		}

		public List<int> wordCounts
		{
			get
			{
				CacheWordCounts();
				return _wordCounts;
			}
		}

		public override WordMatchBase GetRandom()
		{
			return cachedWords.GetRandom();
		}

		public override WordMatchBase GetRandom(float minDifficulty, float maxDifficulty)
		{
			// Weighted like the localized bank: 1 over the number of words sharing a difficulty,
			// so every level weighs the same in total.
			return cachedWords.GetWeightedRandomLogistic(w => checkDifficulty.CheckDifficulty(w), w => 1f / wordCounts[checkDifficulty.CheckDifficulty(w)], minDifficulty, maxDifficulty);
		}

		private void CacheWordCounts()
		{
			if (_wordCounts != null)
			{
				return;
			}

			// Slots run from 0 to the largest difficulty; the list must be non-empty.
			int maxDifficulty = cachedWords.Max(w => checkDifficulty.CheckDifficulty(w)) + 1;
			_wordCounts = new List<int>(new int[maxDifficulty]);
			foreach (var word in cachedWords)
			{
				_wordCounts[checkDifficulty.CheckDifficulty(word)]++;
			}
		}

		public void ForceUpdateCache()
		{
			UpdateCache(true);
		}

		public void UpdateCache(bool force = false)
		{
			if (!force && _cachedWords != null)
			{
				return;
			}

			// Clearing the counts makes the next access recount them from the new words.
			_wordCounts = null;
			_cachedWords = new List<WordMatchBase>();
			foreach (string word in Words)
			{
				var wordMatch = WordMatchUtil.FromSlashedToWordMatch(word);
				_cachedWords.Add(wordMatch);
			}
		}
	}
}
