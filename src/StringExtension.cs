using System;
using UnityEngine;

public static class StringExtension
{
    /// <summary>
    /// OrIfEmpty - returns an alternative value if this is NOT a String, or IS an empty string.
    /// useful for printing "(No Value)" instead of nothing when something is empty.
    /// </summary>
    public static string OrIfEmpty(this string s, string defaultValue)
    {
        // Both null and "" fall back to the default. A whitespace-only string is returned as is.
        if (string.IsNullOrEmpty(s))
            return defaultValue;
        return s;
    }

    /// <summary>
    /// endIndex is exclusive: ("abcdef", 1, 4) gives "bcd". It throws if endIndex &lt; startIndex
    /// or past the end.
    /// </summary>
    public static string SubstringTo(this string s, int startIndex, int endIndex)
    {
        // *** Understand that this is different to the built-in String.Substring() method!
        return s.Substring(startIndex, endIndex - startIndex);
    }
}
