/*
 * Formatter signature building a string from a prefix, a format string and a string-to-string
 * dictionary.
 */
using System.Collections.Generic;

namespace Jackpot.Extensions {
    public delegate string NamedFormatDelegate(string prefix, string formatString, Dictionary<string, string> source);
}
