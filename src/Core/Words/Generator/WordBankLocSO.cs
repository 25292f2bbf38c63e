/*
 * Word bank filled from the first localization source. Each term in the configured category is
 * read in the current language, or in the fallback language when that translation is empty, and
 * parsed from slashed notation. Words and per-difficulty counts are cached lazily and rebuilt when
 * the current language changes.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using Sirenix.OdinInspector;
using WordMatch;
using I2.Loc;

namespace Core.Words.Generator
{
	[CreateAssetMenu]
	public class WordBankLocSO : WordBankBaseSO
	{
		public string category = "";
		public string fallbackLanguage;

		[System.NonSerialized]
		private string _cachedLang;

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
			// Each word's weight is 1 over the count at its difficulty, so each level's words
			// together weigh 1: three words at difficulty 4 get 1/3 each.
			return cachedWords.GetWeightedRandomLogistic(w => checkDifficulty.CheckDifficulty(w), w => 1f / wordCounts[checkDifficulty.CheckDifficulty(w)], minDifficulty, maxDifficulty);
		}

		private void CacheWordCounts()
		{
			if (_wordCounts != null)
			{
				return;
			}

			// Counts are indexed by difficulty, so the list has the largest difficulty plus one
			// slots: difficulties 2 and 5 give six. The bank must be non-empty and difficulties
			// non-negative.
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
			// The rebuild is skipped while words exist for the current language; a language switch
			// or a forced call rebuilds.
			if (!force && _cachedWords != null && _cachedLang == LocalizationManager.CurrentLanguage)
			{
				return;
			}

			// Counts are cleared so they are recounted from the new words.
			_wordCounts = null;
			LocalizationManager.InitializeIfNeeded();
			var source = LocalizationManager.Sources[0];
			int languageIndex = source.GetLanguageIndex(LocalizationManager.CurrentLanguage);
			// An empty or null fallbackLanguage means English.
			int fallbackLanguageIndex = source.GetLanguageIndex(string.IsNullOrEmpty(fallbackLanguage) ? "English" : fallbackLanguage);

			_cachedLang = LocalizationManager.CurrentLanguage;
			_cachedWords = new List<WordMatchBase>();
			// The source's lookup is refreshed when its size differs from the term count.
			if (source.mDictionary.Count != source.mTerms.Count)
			{
				source.UpdateDictionary();
			}

			for (int i = 0; i < source.mTerms.Count; i++)
			{
				var entry = source.mTerms[i];
				if (LanguageSourceData.GetCategoryFromFullTerm(entry.Term) == category)
				{
					string word = entry.GetTranslation(languageIndex);
					if (string.IsNullOrEmpty(word))
					{
						word = entry.GetTranslation(fallbackLanguageIndex);
					}

					var wordMatch = WordMatchUtil.FromSlashedToWordMatch(word);
					_cachedWords.Add(wordMatch);
				}
			}
		}
	}
}
