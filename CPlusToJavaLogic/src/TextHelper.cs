/*
 * Gives the conversion passes short names for string tests, searches, splits and replacements,
 * each forwarding to ConversionHelperMethods or StringSplicer. IndexOfFirstOtherThan is the only
 * method that does its own work. Several pairs are aliases that reach the same target: StartsWith
 * and EndsWith call the same methods as the prefix and suffix tests, endsWith duplicates EndsWith,
 * and find duplicates IndexOf. The class keeps no state, so the methods can be called in any
 * order.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The string helpers used by CPlusToCSharpTwo, the cast/array/allocation converters and
/// LambdaUtilities, under their own names. They forward to ConversionHelperMethods and
/// StringSplicer.
/// </summary>
internal static class TextHelper
{
    public static int CountChar(string text, char c) => ConversionHelperMethods.CountCharacter(text, c);

    public static int CountSubstring(string text, string find) => ConversionHelperMethods.CountOccurrences(text, find);

    public static bool StartsWith(string text, string prefix) => StringSplicer.OrdinalStartsWith(text, prefix);

    public static bool EndsWith(string text, string suffix) => StringSplicer.OrdinalEndsWith(text, suffix);

    /// <summary>
    /// Lower-case alias of EndsWith with an identical call, kept so callers spelled either way
    /// resolve to the same test.
    /// </summary>
    public static bool endsWith(string text, string suffix) => StringSplicer.OrdinalEndsWith(text, suffix);

    public static bool StartsWithAt(string text, int index, string find, bool ignoreWhitespace, bool caseSensitive) => ConversionHelperMethods.StartsWithAtIndex(text, index, find, ignoreWhitespace, caseSensitive);

    /// <summary>
    /// The char overload takes no case flag, unlike the string overload above it.
    /// </summary>
    public static bool StartsWithAt(string text, int index, char find, bool ignoreWhitespace) => ConversionHelperMethods.StartsWithAtIndex(text, index, find, ignoreWhitespace);

    /// <summary>
    /// Forwards to EndsWithAtIndex, so the check looks at the text ending at index rather than the
    /// text starting there.
    /// </summary>
    public static bool IsPrecededBy(string text, int index, string find, bool ignoreWhitespace, bool caseSensitive) => ConversionHelperMethods.EndsWithAtIndex(text, index, find, ignoreWhitespace, caseSensitive);

    public static int IndexOf(string text, string find, int start = 0) => StringSplicer.OrdinalIndexOf(text, find, start);

    /// <summary>
    /// Lower-case alias of IndexOf; the start defaults to 0 just as it does there.
    /// </summary>
    public static int find(string text, string find, int start = 0) => StringSplicer.OrdinalIndexOf(text, find, start);

    public static int LastIndexOf(string text, string find, int start) => StringSplicer.OrdinalLastIndexOf(text, find, start);

    /// <summary>
    /// Goes to IndexOfAnywhere, while the IndexOfInCode overloads below go to
    /// IndexOfOutsideLiterals.
    /// </summary>
    public static int IndexOfText(string text, string find, int start, bool caseSensitive) => ConversionHelperMethods.IndexOfAnywhere(text, find, start, caseSensitive);

    public static int IndexOfInCode(string text, char c, int start) => ConversionHelperMethods.IndexOfOutsideLiterals(text, c, start);

    public static int IndexOfInCode(string text, string find, int start, bool wholeWord = false) => ConversionHelperMethods.IndexOfOutsideLiterals(text, find, start, wholeWord);

    public static int IndexOfWordInCode(string text, string word, int start, bool caseSensitive) => ConversionHelperMethods.IndexOfWordOutsideLiterals(text, word, start, caseSensitive);

    /// <summary>Index of the first character at or after start that is not c, or -1.</summary>
    public static int IndexOfFirstOtherThan(string text, char c, int start)
    {
        // Math.Max turns a negative start into 0, and a start at or past the end skips the loop.
        // For example, "   x" with c ' ' and start 0 gives 3.
        for (int i = Math.Max(0, start); i < text.Length; i++)
        {
            if (text[i] != c)
                return i;
        }
        // Reached when every character from start on equals c, or when there is nothing to scan.
        return -1;
    }

    public static bool IsIdentifier(string text) => Identifiers.IsIdentifier(text);

    public static char NonSpaceCharAfter(string text, int index) => ConversionHelperMethods.NextNonWhitespaceCharacter(text, index);

    public static char NonSpaceCharBefore(string text, int index) => ConversionHelperMethods.PreviousNonWhitespaceCharacter(text, index);

    public static string RemoveWhiteSpace(string text) => StringSplicer.RemoveAllWhitespace(text);

    public static string Repeat(int count, string text) => ConversionHelperMethods.RepeatText(count, text);

    public static string ReplaceAll(string text, string find, string replacement, bool wholeWord, bool caseSensitive) => ConversionHelperMethods.ReplaceEverywhere(text, find, replacement, wholeWord, caseSensitive);

    public static string ReplaceAt(string text, int start, int length, string replacement) => StringSplicer.SpliceRange(text, start, length, replacement);

    public static List<string> SplitOutsideBrackets(string text, char separator, bool trimParts) => ConversionHelperMethods.SplitAtTopLevel(text, separator, trimParts);

    /// <summary>
    /// The result is assigned back through ref, so the caller's variable is replaced by the trimmed
    /// string.
    /// </summary>
    public static void TrimTrailingWhitespace(ref string text) => text = ConversionHelperMethods.WithoutTrailingWhitespace(text);
}
