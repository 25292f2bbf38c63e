/*
 * Returns a choice of two strings: the primary text and the secondary text, each reversed char by
 * char.
 */
using System.Linq;
using JetBrains.Annotations;
using WordMatch;

namespace Core.Words.Generator
{
	public class ReverseTextModifier : ITextModifier
	{
		public WordMatchBase Modify(WordMatchBase text)
		{
			return new WordMatchChoice(new string[] {
				new string(text.primaryText.Reverse().ToArray()),
				new string(text.secondaryText.Reverse().ToArray()),
			});
		}
	}
}
