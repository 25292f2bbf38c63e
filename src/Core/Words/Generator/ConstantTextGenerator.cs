/*
 * Returns the configured Text as a simple word match on every call.
 */
using JetBrains.Annotations;
using UnityEngine;
using WordMatch;

namespace Core.Words.Generator
{
	public class ConstantTextGenerator : ITextGenerator
	{
		public string Text;

		public WordMatchBase Generate()
		{
			return Text.ToWordMatchSimple();
		}
	}
}
