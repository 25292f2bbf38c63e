/*
 * Passes generation straight to the wrapped generator. The change type, source and target
 * languages and show setting are public configuration; Generate reads only the wrapped generator.
 */
using JetBrains.Annotations;
using UnityEngine;
using WordMatch;

namespace Core.Words.Generator
{
	public class DisplayTextGenerator : ITextGenerator
	{
		[SerializeReference]
		public ITextGenerator generator;

		public ChangeType changeType = ChangeType.Normal;
		public LanguageSO sourceLang;
		public LanguageSO targetLang;
		public ShowType showDisplayWord;

		public WordMatchBase Generate()
		{
			return generator.Generate();
		}

		public enum ChangeType
		{
			Normal,
			TranslatedToDisplay,
			DisplayToTranslated,
			TranslatedToLang
		}

		public enum ShowType
		{
			Normal,
			Show,
			Hide
		}
	}
}
