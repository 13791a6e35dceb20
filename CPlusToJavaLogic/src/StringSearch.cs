/*
 * Searches and edits C++ source text as plain strings; nothing is shared between calls. Most
 * members pass straight through to the shared helpers. The rest build on them: CountRun counts a
 * run of one character, IndexOfEndingAt and IndexOfStartingAt turn a yes/no boundary test into a
 * position, LastIndexOfOutsideQuotes scans forward for the last match outside literals, and
 * KeepCharacters filters text down to a chosen set of characters.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The string helpers used by CPlusCodeAnalysis and Symbol, under their own names. Most forward
/// to ConversionHelperMethods and StringSplicer.
/// </summary>
internal static class StringSearch
{
    public static int CountOf(string text, char c) => ConversionHelperMethods.CountCharacter(text, c);

    /// <summary>Number of c characters in the run starting at index; blanks inside the run ("* *") are skipped.</summary>
    public static int CountRun(string text, char c, int index)
    {
        int count = 0;
        // A negative index is clamped to 0, and an index past the end gives 0. For example, "**
        // *x" from 0 counts 3 and stops at 'x'.
        for (int i = Math.Max(0, index); i < text.Length; i++)
        {
            if (text[i] == c)
                count++;
            else if (!char.IsWhiteSpace(text[i]))
                break;
        }
        return count;
    }

    public static bool StartsWithAt(string text, int index, string find, bool ignoreWhitespace, bool caseSensitive) => ConversionHelperMethods.StartsWithAtIndex(text, index, find, ignoreWhitespace, caseSensitive);

    public static bool StartsWithAt(string text, int index, char find, bool ignoreWhitespace) => ConversionHelperMethods.StartsWithAtIndex(text, index, find, ignoreWhitespace);

    public static bool EndsWithAt(string text, int index, string find, bool ignoreWhitespace, bool caseSensitive) => ConversionHelperMethods.EndsWithAtIndex(text, index, find, ignoreWhitespace, caseSensitive);

    public static bool EndsWithAt(string text, int index, char find, bool ignoreWhitespace) => ConversionHelperMethods.EndsWithAtIndex(text, index, find, ignoreWhitespace);

    public static bool StartsWithText(string text, string prefix) => StringSplicer.OrdinalStartsWith(text, prefix);

    public static string GetIndentation(string text) => ConversionHelperMethods.LeadingWhitespaceOf(text);

    /// <summary>
    /// Start index of find when it ends at endIndex (whitespace at endIndex skipped backwards), or
    /// -1.
    /// </summary>
    public static int IndexOfEndingAt(string text, string find, int endIndex)
    {
        // The position is worked out only after the shared test confirms that find ends there.
        // Otherwise the backward whitespace skip could point at unrelated text.
        if (!ConversionHelperMethods.EndsWithAtIndex(text, endIndex, find, true, true))
            return -1;
        // The start is clamped to the last character. For "a += b  " with find "b" and endIndex 7,
        // end steps back from 7 to 5, which gives 5 - 1 + 1 = 5.
        int end = Math.Min(endIndex, text.Length - 1);
        while (end >= 0 && char.IsWhiteSpace(text[end]))
            end--;
        return end - find.Length + 1;
    }

    /// <summary>Index where find starts at startIndex (whitespace at startIndex skipped), or -1.</summary>
    public static int IndexOfStartingAt(string text, string find, int startIndex)
    {
        if (!ConversionHelperMethods.StartsWithAtIndex(text, startIndex, find, true, true))
            return -1;
        // A negative startIndex is clamped to 0, then leading blanks are skipped so the result is
        // where find itself begins.
        int start = Math.Max(0, startIndex);
        while (start < text.Length && char.IsWhiteSpace(text[start]))
            start++;
        return start;
    }

    public static int IndexOfKeyword(string text, string keyword, int start, bool caseSensitive) => ConversionHelperMethods.IndexOfWordOutsideLiterals(text, keyword, start, caseSensitive);

    public static int IndexOfOutsideQuotes(string text, char c, int start) => ConversionHelperMethods.IndexOfOutsideLiterals(text, c, start);

    public static int IndexOfOutsideQuotes(string text, string find, int start, bool wholeWord = false) => ConversionHelperMethods.IndexOfOutsideLiterals(text, find, start, wholeWord);

    /// <summary>
    /// Last index of find outside string and character literals that lies at or before start
    /// (start -1: anywhere), or -1.
    /// </summary>
    public static int LastIndexOfOutsideQuotes(string text, string find, int start, bool wholeWord)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(find))
            return -1;
        // limit is the highest start index whose match still lies wholly at or before start. Any
        // negative start, not only -1, means anywhere. For example, start 5 with find "ab" gives
        // limit 4, so a match covering 4 and 5 counts.
        int limit = start < 0 ? text.Length - find.Length : start - find.Length + 1;
        int last = -1;
        // Matches come back in increasing order, so the loop stops at the first one past limit.
        // Restarting at i + 1 lets overlapping matches count.
        for (int i = ConversionHelperMethods.IndexOfOutsideLiterals(text, find, 0, wholeWord); i > -1 && i <= limit; i = ConversionHelperMethods.IndexOfOutsideLiterals(text, find, i + 1, wholeWord))
            last = i;
        return last;
    }

    /// <summary>Keeps only the characters listed in keep: "[n][m]" with "[]," gives "[][]".</summary>
    public static string KeepCharacters(string text, string keep)
    {
        var sb = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            // Kept characters stay in their original order. An empty keep gives "".
            if (keep.IndexOf(c) > -1)
                sb.Append(c);
        }
        return sb.ToString();
    }

    public static char NextNonSpaceChar(string text, int index) => ConversionHelperMethods.NextNonWhitespaceCharacter(text, index);

    public static char PreviousNonSpaceChar(string text, int index) => ConversionHelperMethods.PreviousNonWhitespaceCharacter(text, index);

    public static string Repeat(int count, string text) => ConversionHelperMethods.RepeatText(count, text);

    public static string ReplaceOutsideQuotes(string text, string find, string replacement, bool wholeWord, bool caseSensitive) => ConversionHelperMethods.ReplaceOutsideLiterals(text, find, replacement, wholeWord, caseSensitive);

    public static string ReplaceWord(string text, string word, string replacement, bool wholeWord, bool caseSensitive) => ConversionHelperMethods.ReplaceInCode(text, word, replacement, wholeWord, caseSensitive);

    public static string ReplaceRange(string text, int start, int length, string replacement) => StringSplicer.SpliceRange(text, start, length, replacement);

    public static List<string> SplitOutsideBrackets(string text, char separator, bool trimParts) => ConversionHelperMethods.SplitAtTopLevel(text, separator, trimParts);
}
