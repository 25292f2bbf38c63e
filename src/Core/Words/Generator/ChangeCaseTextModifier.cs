/*
 * Changes the letter case of a word match tree, rebuilding each level as it recurses through
 * choices, sequences and references. Upper and lower case convert every simple text. Random case
 * flips each character on its own, except that a choice of equal-length simple strings shares one
 * pattern. Unrecognised node kinds come back unchanged.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;
using WordMatch;

namespace Core.Words.Generator
{
	public class ChangeCaseTextModifier : ITextModifier
	{
		public ChangeCaseType CaseType = ChangeCaseType.UpperCase;

		public WordMatchBase Modify(WordMatchBase text)
		{
			// Each arm calls the overload for the matched type; any other node type is returned as
			// is.
			return text switch
			{
				WordMatchSimple simpleText => Modify(simpleText),
				WordMatchChoice choiceText => Modify(choiceText),
				WordMatchSequence sequenceText => Modify(sequenceText),
				WordMatchRef refText => Modify(refText),
				_ => text
			};
		}

		public WordMatchSimple Modify(WordMatchSimple text)
		{
			switch (CaseType)
			{
				case ChangeCaseType.LowerCase:
					return text.value.ToLowerCustom().ToWordMatchSimple();
				case ChangeCaseType.UpperCase:
					return text.value.ToUpperCustom().ToWordMatchSimple();
				case ChangeCaseType.RandomCase:
					// Each character gets its own coin flip, so "ab" can become "aB".
					string random = "";
					foreach (var character in text.value)
					{
						if (Random.value < 0.5f)
						{
							random += character.ToString().ToUpperCustom();
						}
						else
						{
							random += character.ToString().ToLowerCustom();
						}
					}

					return random.ToWordMatchSimple();
			}

			return text;
		}

		public WordMatchChoice Modify(WordMatchChoice text)
		{
			switch (CaseType)
			{
				case ChangeCaseType.LowerCase:
				case ChangeCaseType.UpperCase:
					// Each choice goes back through the general dispatch, so nested nodes are
					// converted too.
					return new WordMatchChoice(text.choices.Select(wordMatch => Modify(wordMatch)));
				case ChangeCaseType.RandomCase: break;
				default: return text;
			}

			if (text.choices.Count == 0)
			{
				return text;
			}

			if (text.choices[0] is not WordMatchSimple firstChoice)
			{
				return text;
			}

			// Random case applies only when every choice is simple text as long as the first;
			// mixed or nested choices are returned unchanged.
			if (!text.choices.All(wordMatch => wordMatch is WordMatchSimple simpleChoice && simpleChoice.value.Length == firstChoice.value.Length))
			{
				return text;
			}

			var choicesList = text.choices.Cast<WordMatchSimple>().ToList();
			var choices = choicesList.Select(_ => "").ToList();

			// One flip per character position is shared by all choices so they stay aligned:
			// choices "ab" and "cd" with flips upper then lower give "Ab" and "Cd".
			for (int wordCharIdx = 0; wordCharIdx < firstChoice.value.Length; wordCharIdx++)
			{
				bool isUpper = Random.value < 0.5f;
				for (int wordIdx = 0; wordIdx < choicesList.Count; wordIdx++)
				{
					if (isUpper)
					{
						choices[wordIdx] += (choicesList[wordIdx].value[wordCharIdx]).ToString().ToUpperCustom();
					}
					else
					{
						choices[wordIdx] += (choicesList[wordIdx].value[wordCharIdx]).ToString().ToLowerCustom();
					}
				}
			}

			return new WordMatchChoice(choices);
		}

		public WordMatchSequence Modify(WordMatchSequence text)
		{
			// Parts are converted separately; under random case each part rolls its own pattern.
			return new WordMatchSequence(text.parts.Select(wordMatch => Modify(wordMatch)));
		}

		public WordMatchBase Modify(WordMatchRef text)
		{
			// The reference is resolved, so the result is the converted target, not a reference.
			return Modify(text.reference);
		}

		public enum ChangeCaseType
		{
			LowerCase,
			UpperCase,
			RandomCase
		}
	}
}
