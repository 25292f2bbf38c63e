/// <summary>
/// Util class for WordMatch
/// </summary>
namespace WordMatch
{
    /// <summary>
    /// Context for matching
    /// </summary>
    public struct MatchResult
    {
        /// <summary>
        /// The text fields below split primary and secondary text into the matched and unmatched
        /// parts that produced this status.
        /// </summary>
        public MatchResultStatus status;

        //Used for detecting unnecessary word used.

        /// <summary>
        /// Matched part of primary text.
        /// </summary>
        public string matchedPrimaryText;

        /// <summary>
        /// Unmatched part of primary text.
        /// </summary>
        public string unmatchedPrimaryText;

        /// <summary>
        /// Matched part of secondary text.
        /// </summary>
        public string matchedSecondaryText;

        /// <summary>
        /// Unmatched part of secondary text.
        /// </summary>
        public string unmatchedSecondaryText;
    }

    /// <summary>
    /// Matching status.
    /// </summary>
    public enum MatchResultStatus
    {
        /// <summary>
        /// Non-match.
        /// </summary>
        Nope,
        /// <summary>
        /// (Primary text) is partially matched
        /// </summary>
        Partial,
        /// <summary>
        /// Exact match. 
        /// </summary>
        Exact,
        /// <summary>
        /// Match, but word contains unnecessary length.
        /// </summary>
        Excess,
    }
}
