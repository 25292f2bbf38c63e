namespace Core.Words.Generator
{
    /// <summary>
    /// Base for text condition checker
    /// </summary>
    public interface ITextCondition
    {
        /// <summary>
        /// Evaluate condition
        /// </summary>
        public bool Evaluate();
    }
}
