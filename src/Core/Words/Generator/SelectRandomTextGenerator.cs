/*
 * Picks one entry at random by weight and returns that entry's generated text. The flags look at
 * every entry rather than the one that will be picked: the result counts as preprocessed only if
 * all entries are, and as always shown if any entry is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using WordMatch;

namespace Core.Words.Generator
{
	[Serializable]
	public class WeightedITextGenerator
	{
		[SerializeReference]
		public ITextGenerator textGenerator;
		public float weight = 1;
	}

	public class SelectRandomTextGenerator : ITextGenerator
	{
		public List<WeightedITextGenerator> textGenerators = new List<WeightedITextGenerator>();

		public WordMatchBase Generate()
		{
			return textGenerators.GetWeightedRandom(item => item.weight).textGenerator.Generate();
		}

		public bool AlreadyPreprocessed => textGenerators.All(gen => gen.textGenerator.AlreadyPreprocessed);

		public bool AlwaysShowDisplay => textGenerators.Any(gen => gen.textGenerator.AlwaysShowDisplay);
	}
}
