/*
 * Chooses a generator by condition: the first case in list order whose condition evaluates true
 * supplies it, otherwise the default. Generate and both flag properties each redo this choice, so
 * conditions are evaluated again on every access and may pick different generators between reads.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using WordMatch;

namespace Core.Words.Generator
{
	public class ConditionalTextGenerator : ITextGenerator
	{
		[SerializeReference]
		public List<ConditionalCase> cases = new();

		[SerializeReference]
		public ITextGenerator defaultGenerator;

		public ITextGenerator GetGenerator()
		{
			foreach (ConditionalCase conditionalCase in cases)
			{
				if (conditionalCase.condition.Evaluate())
				{
					return conditionalCase.generator;
				}
			}

			return defaultGenerator;
		}

		public WordMatchBase Generate()
		{
			return GetGenerator().Generate();
		}

		[Serializable]
		public class ConditionalCase
		{
			[SerializeReference]
			public ITextCondition condition;

			[SerializeReference]
			public ITextGenerator generator;
		}

		public bool AlreadyPreprocessed => GetGenerator().AlreadyPreprocessed;

		public bool AlwaysShowDisplay => GetGenerator().AlwaysShowDisplay;
	}
}
