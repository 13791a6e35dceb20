using System;
using System.Collections.Generic;

/// <summary>
/// The string helpers used by CPlusToCSharpTwo, the cast/array/allocation converters and
/// LambdaUtilities, under their own names. They forward to ConversionHelperMethods (_g1707) and
/// StringSplicer (StringSplicer).
/// </summary>
internal static class TextHelper
{
    public static int CountChar(string text, char c) => ConversionHelperMethods._g1760(text, c);

    public static int CountSubstring(string text, string find) => ConversionHelperMethods._g1759(text, find);

    public static bool StartsWith(string text, string prefix) => StringSplicer.OrdinalStartsWith(text, prefix);

    public static bool EndsWith(string text, string suffix) => StringSplicer.OrdinalEndsWith(text, suffix);

    public static bool endsWith(string text, string suffix) => StringSplicer.OrdinalEndsWith(text, suffix);

    public static bool StartsWithAt(string text, int index, string find, bool ignoreWhitespace, bool caseSensitive) => ConversionHelperMethods._g1723(text, index, find, ignoreWhitespace, caseSensitive);

    public static bool StartsWithAt(string text, int index, char find, bool ignoreWhitespace) => ConversionHelperMethods._g1723(text, index, find, ignoreWhitespace);

    public static bool IsPrecededBy(string text, int index, string find, bool ignoreWhitespace, bool caseSensitive) => ConversionHelperMethods._g1724(text, index, find, ignoreWhitespace, caseSensitive);

    public static int IndexOf(string text, string find, int start = 0) => StringSplicer.OrdinalIndexOf(text, find, start);

    public static int find(string text, string find, int start = 0) => StringSplicer.OrdinalIndexOf(text, find, start);

    public static int LastIndexOf(string text, string find, int start) => StringSplicer.OrdinalLastIndexOf(text, find, start);

    public static int IndexOfText(string text, string find, int start, bool caseSensitive) => ConversionHelperMethods._g1748(text, find, start, caseSensitive);

    public static int IndexOfInCode(string text, char c, int start) => ConversionHelperMethods._g1746(text, c, start);

    public static int IndexOfInCode(string text, string find, int start, bool wholeWord = false) => ConversionHelperMethods._g1746(text, find, start, wholeWord);

    public static int IndexOfWordInCode(string text, string word, int start, bool caseSensitive) => ConversionHelperMethods._g1749(text, word, start, caseSensitive);

    /// <summary>Index of the first character at or after start that is not c, or -1.</summary>
    public static int IndexOfFirstOtherThan(string text, char c, int start)
    {
        for (int i = Math.Max(0, start); i < text.Length; i++)
        {
            if (text[i] != c)
                return i;
        }
        return -1;
    }

    public static bool IsIdentifier(string text) => Identifiers.IsIdentifier(text);

    public static char NonSpaceCharAfter(string text, int index) => ConversionHelperMethods._g1762(text, index);

    public static char NonSpaceCharBefore(string text, int index) => ConversionHelperMethods._g1764(text, index);

    public static string RemoveWhiteSpace(string text) => StringSplicer.RemoveAllWhitespace(text);

    public static string Repeat(int count, string text) => ConversionHelperMethods._g1768(count, text);

    public static string ReplaceAll(string text, string find, string replacement, bool wholeWord, bool caseSensitive) => ConversionHelperMethods._g1741(text, find, replacement, wholeWord, caseSensitive);

    public static string ReplaceAt(string text, int start, int length, string replacement) => StringSplicer.SpliceRange(text, start, length, replacement);

    public static List<string> SplitOutsideBrackets(string text, char separator, bool trimParts) => ConversionHelperMethods._g1743(text, separator, trimParts);

    public static void TrimTrailingWhitespace(ref string text) => text = ConversionHelperMethods._g1771(text);
}
