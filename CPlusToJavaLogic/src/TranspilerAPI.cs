using System.Collections.Generic;

/// <summary>
/// Java-style names (charAt, startsWith, tokenize) for the string helpers of
/// ConversionHelperMethods.
/// </summary>
internal static class TranspilerAPI
{
    /// <summary>
    /// The character at index, or '\0' when index is outside the text.
    /// </summary>
    public static char charAt(string text, int index) => index >= 0 && index < text.Length ? text[index] : '\0';

    public static bool startsWith(string text, int index, char find, bool ignoreWhitespace) => ConversionHelperMethods.StartsWithAtIndex(text, index, find, ignoreWhitespace);

    public static bool startsWith(string text, int index, string find, bool ignoreWhitespace, bool caseSensitive) => ConversionHelperMethods.StartsWithAtIndex(text, index, find, ignoreWhitespace, caseSensitive);

    public static List<string> tokenize(string text, char separator, bool trimParts) => ConversionHelperMethods.SplitAtTopLevel(text, separator, trimParts);
}
