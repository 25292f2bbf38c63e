/*
 * Matches typed text against expected words and reports how far the text got. Each matcher's match
 * returns a MatchResult whose status and matched and unmatched pieces describe the comparison, and
 * isMatch and isPartialMatch reduce that status to a bool. WordMatchSimple compares against one
 * fixed string, and WordMatchEmpty and WordMatchNever give fixed outcomes. WordMatchRef forwards
 * every call to whatever its resolver returns for its key, and ExpandRef follows that forwarding
 * down to a matcher that is not a reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WordMatch
{
    public abstract class WordMatchBase
    {
        public abstract string primaryText { get; }
        public abstract string secondaryText { get; }
        public abstract MatchResult match(string text, bool caseSensitive = true);
        public abstract IEnumerable<string> GetAllPermutations();

        /// <summary>
        /// Exact always counts. Excess, where the text runs past the word, counts only when
        /// onlyExactMatch is false, so with value "cat" the text "cats" passes by default but not
        /// with onlyExactMatch set.
        /// </summary>
        public bool isMatch(string text, bool onlyExactMatch = false, bool caseSensitive = true)
        {
            MatchResultStatus status = this.match(text, caseSensitive).status;

            return
                status == MatchResultStatus.Exact ||
                (!onlyExactMatch && status == MatchResultStatus.Excess);
        }

        /// <summary>
        /// Any status other than Nope counts, so a prefix such as "ca" for "cat" is accepted along
        /// with exact and overlong input.
        /// </summary>
        public bool isPartialMatch(string text, bool caseSensitive = true)
        {
            return this.match(text, caseSensitive).status != MatchResultStatus.Nope;
        }

        /// <summary>
        /// Non-reference matchers are already expanded, so they return themselves.
        /// </summary>
        public virtual WordMatchBase ExpandRef()
        {
            return this;
        }
    }

    public class WordMatchEmpty : WordMatchBase
    {
        public override string primaryText => "";
        public override string secondaryText => "";


        public override MatchResult match(string text, bool caseSensitive = true)
        {
            var matchResult = default(MatchResult);
            // Null or empty text is Exact; anything else is Excess, with the whole text reported
            // as the unmatched part.
            matchResult.status = string.IsNullOrEmpty(text) ? MatchResultStatus.Exact : MatchResultStatus.Excess;

            matchResult.matchedPrimaryText = "";
            matchResult.unmatchedPrimaryText = text;
            matchResult.matchedSecondaryText = "";
            matchResult.unmatchedSecondaryText = text;

            return matchResult;
        }

        public override IEnumerable<string> GetAllPermutations()
        {
            yield return "";
        }

        public static readonly WordMatchEmpty Default = new();
    }

    public class WordMatchSimple : WordMatchBase
    {
        public override string primaryText => value;
        public override string secondaryText => value;

        public string value = "";

        public WordMatchSimple()
        {
        }

        public WordMatchSimple(string value)
        {
            this.value = value;
        }


        public override MatchResult match(string text, bool caseSensitive = true)
        {
            var matchResult = default(MatchResult);

            var comparisonType = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

            // Equality is tested before the prefix checks because equal strings would also pass
            // both StartsWith tests. Empty text with a non-empty value passes the second test and
            // yields Partial.
            if (this.value.Equals(text, comparisonType))
            {
                matchResult.status = MatchResultStatus.Exact;

                matchResult.matchedPrimaryText = this.value;
                matchResult.unmatchedPrimaryText = "";
            }
            else if (this.value.StartsWith(text, comparisonType))
            {
                // The text is a prefix of the value: for value "cat", text "ca" gives matched "ca"
                // and unmatched "t".
                matchResult.status = MatchResultStatus.Partial;

                matchResult.matchedPrimaryText = text;
                matchResult.unmatchedPrimaryText = this.value.Substring(text.Length);
            }
            else if (text.StartsWith(this.value, comparisonType))
            {
                // The value is a prefix of the text: for value "cat", text "cats" gives matched
                // "cat" and unmatched "s", the surplus input.
                matchResult.status = MatchResultStatus.Excess;

                matchResult.matchedPrimaryText = this.value;
                matchResult.unmatchedPrimaryText = text.Substring(value.Length);
            }
            else
            {
                matchResult.status = MatchResultStatus.Nope;

                matchResult.matchedPrimaryText = "";
                matchResult.unmatchedPrimaryText = this.value;
            }

            // A simple word has one form, so the secondary pieces mirror the primary ones.
            matchResult.matchedSecondaryText = matchResult.matchedPrimaryText;
            matchResult.unmatchedSecondaryText = matchResult.unmatchedPrimaryText;

            return matchResult;
        }

        public override IEnumerable<string> GetAllPermutations()
        {
            yield return this.value;
        }



        public static readonly WordMatchSimple Space = " ".ToWordMatchSimple();

        // Same text, same word: CharGroupSO's Union and Except compare words by value.
        public override bool Equals(object obj) => obj is WordMatchSimple other && other.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }

    public class WordMatchNever : WordMatchBase
    {
        public override string primaryText => this.primaryTextDisplay;
        public override string secondaryText => this.secondaryTextDisplay;

        public string primaryTextDisplay = "";
        public string secondaryTextDisplay = "";

        public WordMatchNever()
        {

        }

        public WordMatchNever(string textDisplay)
        {
            this.primaryTextDisplay = textDisplay;
            this.secondaryTextDisplay = textDisplay;
        }

        public WordMatchNever(string primaryTextDisplay, string secondaryTextDisplay)
        {
            this.primaryTextDisplay = primaryTextDisplay;
            this.secondaryTextDisplay = secondaryTextDisplay;
        }

        public override MatchResult match(string text, bool caseSensitive = true)
        {
            // Only status is set; the text pieces keep their default values.
            return new MatchResult
            {
                status = MatchResultStatus.Nope
            };
        }

        public override IEnumerable<string> GetAllPermutations()
        {
            // Yields nothing, since no input can match.
            yield break;
        }

        public static readonly WordMatchNever Default = new();
    }

    public class WordMatchRef : WordMatchBase
    {
        public string key;

        [HideInInspector]
        public Func<string, WordMatchBase> refResolver;

        /// <summary>
        /// Resolved anew on every access, so the target follows the resolver. A missing resolver or
        /// a null result falls back to WordMatchEmpty.Default, which gives Exact only for empty
        /// text.
        /// </summary>
        public WordMatchBase reference => this.refResolver?.Invoke(key) ?? WordMatchEmpty.Default;
        public override string primaryText => this.reference.primaryText;
        public override string secondaryText => this.reference.secondaryText;

        public WordMatchRef()
        {
        }

        public WordMatchRef(string key, Func<string, WordMatchBase> refResolver)
        {
            this.key = key;
            this.refResolver = refResolver;
        }

        public override MatchResult match(string text, bool caseSensitive = true)
        {
            return this.reference.match(text, caseSensitive);
        }

        public override WordMatchBase ExpandRef()
        {
            // Recurses through the resolved target, so a chain of references ends at the first
            // matcher whose ExpandRef returns itself.
            return this.reference.ExpandRef();
        }

        public override IEnumerable<string> GetAllPermutations()
        {
            return this.reference.GetAllPermutations();
        }
    }
}
