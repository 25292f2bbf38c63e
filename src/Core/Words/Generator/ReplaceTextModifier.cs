/*
 * Returns a choice of two strings: the primary and the secondary text, each with every occurrence
 * of FromText replaced by ToText. An empty ToText deletes each match.
 */
using System;
using JetBrains.Annotations;
using Random = UnityEngine.Random;
using WordMatch;
using UnityEngine;

namespace Core.Words.Generator
{
	[UsedImplicitly]
	public class ReplaceTextModifier : ITextModifier
	{
		public string FromText = "";
		public string ToText = "";

		public WordMatchBase Modify(WordMatchBase text)
		{
			return new WordMatchChoice(new string[] {
					text.primaryText.Replace(FromText, ToText),
					text.secondaryText.Replace(FromText, ToText),
				}
			);
		}
	}
}
