/*
 * Generates each child in list order and joins the results into one sequence, with the separator
 * text placed between neighbouring results.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using WordMatch;

namespace Core.Words.Generator
{
	public class JoinTextGenerator : ITextGenerator
	{
		public string separator = "";

		[SerializeReference]
		public List<ITextGenerator> textGenerators = new();

		public WordMatchBase Generate()
		{
			var generatedTexts = textGenerators.Select(gen => gen.Generate());
			var seperatorText = separator.ToWordMatchSimple();
			return new WordMatchSequence(generatedTexts.InsertInBetween(seperatorText));
		}

		/// <summary>
		/// Preprocessed only if every child is; All is true and Any false for an empty list.
		/// </summary>
		public bool AlreadyPreprocessed => textGenerators.All(gen => gen.AlreadyPreprocessed);

		public bool AlwaysShowDisplay => textGenerators.Any(gen => gen.AlwaysShowDisplay);
	}
}
