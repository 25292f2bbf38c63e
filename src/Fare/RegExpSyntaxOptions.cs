using System;

namespace Fare
{
    /// <summary>
    ///   Options for compiling a regular expression.
    /// </summary>
    [Flags]
    public enum RegExpSyntaxOptions
    {
        /// <summary>
        ///   "Intersection" operator, written &amp;.
        /// </summary>
        Intersection = 1,
        /// <summary>
        ///   "Complement" operator, written ~.
        /// </summary>
        Complement = 2,
        /// <summary>
        ///   "Empty language" character &lt;#&gt; empty string character &lt;&gt;.
        /// </summary>
        Empty = 4,
        /// <summary>
        ///   "Any string" character &lt;@&gt;.
        /// </summary>
        Anystring = 8,
        /// <summary>
        ///   Named automata &lt;name&gt;.
        /// </summary>
        Automaton = 16,
        /// <summary>
        ///   Numerical intervals &lt;n-m&gt;.
        /// </summary>
        Interval = 32,
        /// <summary>
        ///   All standard operators and extensions.
        /// </summary>
        All = 65535,
    }
}
