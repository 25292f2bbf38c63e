/*
 * Hands back the given text unchanged, as the very same instance.
 */
using JetBrains.Annotations;
using UnityEngine;
using WordMatch;

namespace Core.Words.Generator
{
	public class SwapTextModifier : ITextModifier
	{
		public WordMatchBase Modify(WordMatchBase text)
		{
			return text;
		}
	}
}
