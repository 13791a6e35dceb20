/*
 * Gives CPlusHelperMethods fixed static names for text tests, searches, splits and replacements.
 * Each body passes its arguments unchanged to one ConversionHelperMethods method, so results and
 * edge cases on empty or out-of-range input are those of that method. The class holds no state, so
 * calls may come in any order.
 */
using System.Collections.Generic;

/// <summary>
/// The string helpers used by CPlusHelperMethods, under its own names. Most forward to the shared
/// helpers in ConversionHelperMethods.
/// </summary>
internal static class StringEx
{
    public static bool StartsWithAt(string text, int index, string find, bool ignoreWhitespace, bool caseSensitive) => ConversionHelperMethods.StartsWithAtIndex(text, index, find, ignoreWhitespace, caseSensitive);

    /// <summary>
    /// The char overload has no caseSensitive flag; it calls the char form of StartsWithAtIndex.
    /// </summary>
    public static bool StartsWithAt(string text, int index, char find, bool ignoreWhitespace) => ConversionHelperMethods.StartsWithAtIndex(text, index, find, ignoreWhitespace);

    public static bool EndsWithAt(string text, int index, string find, bool ignoreWhitespace, bool caseSensitive) => ConversionHelperMethods.EndsWithAtIndex(text, index, find, ignoreWhitespace, caseSensitive);

    public static int IndexOfCode(string text, char find, int startIndex) => ConversionHelperMethods.IndexOfOutsideLiterals(text, find, startIndex);

    public static int IndexOfCode(string text, string find, int startIndex, bool wholeWord) => ConversionHelperMethods.IndexOfOutsideLiterals(text, find, startIndex, wholeWord);

    /// <summary>
    /// Unlike IndexOfCode, this goes to IndexOfWordOutsideLiterals, which takes a case flag but no
    /// wholeWord flag.
    /// </summary>
    public static int IndexOfToken(string text, string token, int startIndex, bool caseSensitive) => ConversionHelperMethods.IndexOfWordOutsideLiterals(text, token, startIndex, caseSensitive);

    public static string LeadingWhitespace(string text) => ConversionHelperMethods.LeadingWhitespaceOf(text);

    public static char NextNonWhitespaceChar(string text, int index) => ConversionHelperMethods.NextNonWhitespaceCharacter(text, index);

    public static char PreviousNonWhitespaceChar(string text, int index) => ConversionHelperMethods.PreviousNonWhitespaceCharacter(text, index);

    /// <summary>
    /// The separator and trimParts flag go straight to SplitAtTopLevel.
    /// </summary>
    public static List<string> ParseArguments(string text, char separator, bool trimParts) => ConversionHelperMethods.SplitAtTopLevel(text, separator, trimParts);

    /// <summary>
    /// Replace and ReplaceWholeWord both call ReplaceInCode with the same arguments. Whole-word
    /// matching depends only on the wholeWord argument, not on which name is called.
    /// </summary>
    public static string Replace(string text, string find, string replacement, bool wholeWord, bool caseSensitive) => ConversionHelperMethods.ReplaceInCode(text, find, replacement, wholeWord, caseSensitive);

    public static string ReplaceWholeWord(string text, string word, string replacement, bool wholeWord, bool caseSensitive) => ConversionHelperMethods.ReplaceInCode(text, word, replacement, wholeWord, caseSensitive);

    public static bool IsStringLiteral(string text) => ConversionHelperMethods.IsSingleStringLiteral(text);
}
