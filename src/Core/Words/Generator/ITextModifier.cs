namespace Core.Words.Generator
{
    /// <summary>
    /// Base for text modifier on the generation
    /// </summary>
    public interface ITextModifier
    {
        /// <summary>
        /// Modify text
        /// </summary>
        /// <param name="text">Modification target text</param>
        /// <returns>A modified version of the original text</returns>
        public WordMatch.WordMatchBase Modify(WordMatch.WordMatchBase text);
    }
}
