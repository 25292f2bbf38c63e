/*
 * Wraps the text in a sequence, with the prefix before it and the suffix after it, each parsed
 * from slashed notation. Empty or null affixes are left out.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using WordMatch;

namespace Core.Words.Generator
{
	public class SuffixPrefixTextModifier : ITextModifier
	{
		public string Prefix = "";

		public string Suffix = "";

		public WordMatchBase Modify(WordMatchBase text)
		{
			var sequenceParts = new List<WordMatchBase>();
			if (!string.IsNullOrEmpty(Prefix))
			{
				sequenceParts.Add(WordMatchUtil.FromSlashedToWordMatch(Prefix));
			}

			// A sequence input is flattened into the new sequence so that affixes don't nest:
			// parts [a, b] with prefix p give [p, a, b].
			if (text is WordMatchSequence textSeq)
			{
				sequenceParts.AddRange(textSeq.parts);
			}
			else
			{
				sequenceParts.Add(text);
			}

			if (!string.IsNullOrEmpty(Suffix))
			{
				sequenceParts.Add(WordMatchUtil.FromSlashedToWordMatch(Suffix));
			}

			return new WordMatchSequence(sequenceParts);
		}
	}
}
