/*
 * Runs the wrapped generator and passes its result through the language preprocessor for lang, so
 * it reports itself as already preprocessed. The display flag follows showDisplayWord: Normal
 * defers to the wrapped generator, Show forces true and Hide forces false.
 */
using JetBrains.Annotations;
using UnityEngine;
using Language;
using WordMatch;

namespace Core.Words.Generator
{
	public class PreProcessTextGenerator : ITextGenerator
	{
		public LanguageSO lang;
        public ShowType showDisplayWord = ShowType.Normal;

		[SerializeReference]
		public ITextGenerator generator;

		public WordMatchBase Generate()
		{
			return WordMatchLanguagePreProcessor.PreProcessWordMatch(generator.Generate(), lang);
		}
		public bool AlreadyPreprocessed => true;

		public bool AlwaysShowDisplay => showDisplayWord switch
		{
			ShowType.Normal => generator.AlwaysShowDisplay,
			ShowType.Show => true,
			ShowType.Hide => false,
			_ => generator.AlwaysShowDisplay
		};

        public enum ShowType
        {
            Normal,
            Show,
            Hide
        }
    }
}
