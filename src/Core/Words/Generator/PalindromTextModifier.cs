/*
 * Returns a choice of two strings, the primary and the secondary text each followed by its own
 * reverse, e.g. "ab" gives "abba".
 */
using System.Linq;
using JetBrains.Annotations;
using WordMatch;

namespace Core.Words.Generator
{
	public class PalindromTextModifier : ITextModifier
	{
		public WordMatchBase Modify(WordMatchBase text)
		{
			return new WordMatchChoice(new string[] {
				text.primaryText + new string(text.primaryText.Reverse().ToArray()),
				text.secondaryText + new string(text.secondaryText.Reverse().ToArray()),
			});
		}
	}
}
