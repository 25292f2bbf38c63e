/*
 * Generator contract whose two flags default to false unless overridden.
 */
using WordMatch;

namespace Core.Words.Generator
{
	public interface ITextGenerator
	{
		public WordMatchBase Generate();

		public bool AlreadyPreprocessed => false;

		public bool AlwaysShowDisplay => false;
	}
}
