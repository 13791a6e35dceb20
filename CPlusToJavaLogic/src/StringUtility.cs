/*
 * Splits C++ text into lines and top-level parts, tests prefixes and suffixes at an index,
 * searches and replaces outside literals, and tidies spacing, mostly by passing through to the
 * shared helpers. Only EndsWith and CollapseBrackets carry their own logic. EndsWith tries several
 * suffixes in turn, and CollapseBrackets turns a run of C++ array dimensions into a single bracket
 * group. No state is kept between calls.
 */
using System.Collections.Generic;

/// <summary>
/// The string helpers used by CPlusToCSharpTwo, under its own names. Each forwards to the shared
/// helpers in ConversionHelperMethods.
/// </summary>
internal static class StringUtility
{
    public static List<string> SplitIntoLines(string text) => ConversionHelperMethods.BreakIntoLines(text);

    public static bool StartsWith(string text, int index, string find, bool ignoreWhitespace, bool caseSensitive) => ConversionHelperMethods.StartsWithAtIndex(text, index, find, ignoreWhitespace, caseSensitive);

    /// <summary>True when the text ending at index ends with any of the given strings.</summary>
    public static bool EndsWith(string text, int index, IEnumerable<string> candidates, bool ignoreWhitespace, bool caseSensitive)
    {
        // Candidates are tried in enumeration order and the first hit returns true. An empty
        // sequence gives false.
        foreach (string candidate in candidates)
        {
            if (ConversionHelperMethods.EndsWithAtIndex(text, index, candidate, ignoreWhitespace, caseSensitive))
                return true;
        }
        return false;
    }

    public static string Replace(string text, string find, string replacement, bool wholeWord, bool caseSensitive) => ConversionHelperMethods.ReplaceInCode(text, find, replacement, wholeWord, caseSensitive);

    public static string ReplaceAll(string text, string find, string replacement, bool wholeWord, bool caseSensitive) => ConversionHelperMethods.ReplaceEverywhere(text, find, replacement, wholeWord, caseSensitive);

    public static string ReplaceSymbols(string text, string find, string replacement, bool wholeWord, bool caseSensitive) => ConversionHelperMethods.ReplaceOutsideLiterals(text, find, replacement, wholeWord, caseSensitive);

    public static int IndexOf(string text, string find, int startIndex, bool wholeWord) => ConversionHelperMethods.IndexOfOutsideLiterals(text, find, startIndex, wholeWord);

    public static int IndexOf(string text, char find, int startIndex) => ConversionHelperMethods.IndexOfOutsideLiterals(text, find, startIndex);

    public static int IndexOfWord(string text, string word, int startIndex, bool caseSensitive) => ConversionHelperMethods.IndexOfWordOutsideLiterals(text, word, startIndex, caseSensitive);

    public static string GetPrecedingWhiteSpace(string text) => ConversionHelperMethods.LeadingWhitespaceOf(text);

    public static List<string> GetParts(string text, char separator, bool trimParts) => ConversionHelperMethods.SplitAtTopLevel(text, separator, trimParts);

    public static char NextNonSpaceCharacter(string text, int index) => ConversionHelperMethods.NextNonWhitespaceCharacter(text, index);

    public static char PreviousNonSpaceCharacter(string text, int index) => ConversionHelperMethods.PreviousNonWhitespaceCharacter(text, index);

    public static void RemoveDoubleSpaces(ref string text) => StringHelper.NormalizeSpacing(ref text);

    /// <summary>
    /// Collapses a run of bracket groups into one group written with the given open, separator and
    /// close characters, one separator per extra group: "[3][4]" with "[,]" gives "[,]", "[3]"
    /// gives "[]".
    /// </summary>
    public static string CollapseBrackets(string dimensions, string form)
    {
        // Only groups opened at depth 0 are counted, so a nested index such as "[a[1]]" is one
        // group. The depth > 0 guard stops a stray ']' from driving depth negative.
        int groups = 0;
        int depth = 0;
        foreach (char c in dimensions)
        {
            if (c == '[')
            {
                if (depth == 0)
                    groups++;
                depth++;
            }
            else if (c == ']' && depth > 0)
                depth--;
        }
        // form is read as open, separator and close characters, so it needs at least three. For
        // example, "[3][4][5]" with "[,]" has 3 groups and gives "[,,]". Text with no groups still
        // gives "[]" because the separator count is clamped at 0.
        return form[0] + new string(form[1], System.Math.Max(0, groups - 1)) + form[2];
    }
}
