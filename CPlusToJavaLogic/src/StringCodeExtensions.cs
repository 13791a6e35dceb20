using System;
using System.Collections.Generic;

/// <summary>
/// Extension methods that FunctionConverter, TypeConversion, Symbol and SymbolRelated call on
/// strings. They forward to ConversionHelperMethods, StringSplicer and Identifiers;
/// the flag pairs mean (ignoreWhitespace, caseSensitive) for the region tests and
/// (wholeWord, caseSensitive) for the replacements, as in ConversionHelperMethods.
/// </summary>
internal static class StringCodeExtensions
{
    /// <summary>The whitespace before the first non-whitespace character.</summary>
    public static string BeforeFirstCharIgnoringWhitespace(this string text) => ConversionHelperMethods.LeadingWhitespaceOf(text);

    public static string GetIndentation(this string text) => ConversionHelperMethods.LeadingWhitespaceOf(text);

    public static char CharAtIgnoringWhitespace(this string text, int index) => ConversionHelperMethods.NextNonWhitespaceCharacter(text, index);

    public static char PrecedingCharIgnoringWhitespace(this string text, int index) => ConversionHelperMethods.PreviousNonWhitespaceCharacter(text, index);

    /// <summary>The character at index, or '\0' outside the text.</summary>
    public static char GetCharAt(this string text, int index) => index >= 0 && index < text.Length ? text[index] : '\0';

    /// <summary>The character compared at index: the first non-whitespace character at or after it.</summary>
    public static char GetCharAtCompare(this string text, int index) => ConversionHelperMethods.NextNonWhitespaceCharacter(text, index);

    /// <summary>The first lastIndex + 1 characters: the text up to and including lastIndex.</summary>
    public static string Left(this string text, int lastIndex) => text.Substring(0, Math.Clamp(lastIndex + 1, 0, text.Length));

    public static bool RegionEquals(this string text, int index, string find, bool ignoreWhitespace, bool caseSensitive = true) => ConversionHelperMethods.StartsWithAtIndex(text, index, find, ignoreWhitespace, caseSensitive);

    public static bool RegionEquals(this string text, int index, char find, bool ignoreWhitespace) => ConversionHelperMethods.StartsWithAtIndex(text, index, find, ignoreWhitespace);

    public static bool EndRegionEquals(this string text, int index, string find, bool ignoreWhitespace, bool caseSensitive = true) => ConversionHelperMethods.EndsWithAtIndex(text, index, find, ignoreWhitespace, caseSensitive);

    public static bool EndRegionEquals(this string text, int index, char find, bool ignoreWhitespace) => ConversionHelperMethods.EndsWithAtIndex(text, index, find, ignoreWhitespace);

    public static bool HasWordAt(this string text, int index, string word, bool ignoreWhitespace, bool caseSensitive) => ConversionHelperMethods.StartsWithAtIndex(text, index, word, ignoreWhitespace, caseSensitive);

    public static bool ContainsWord(this string text, int start, string word, bool wholeWord, bool caseSensitive) => ConversionHelperMethods.Find(text, word, start, wholeWord, caseSensitive, true) > -1;

    public static int IndexOfWord(this string text, string word, int start, bool caseSensitive) => ConversionHelperMethods.IndexOfWordOutsideLiterals(text, word, start, caseSensitive);

    public static int IndexOfCode(this string text, char c, int start) => ConversionHelperMethods.IndexOfOutsideLiterals(text, c, start);

    public static int IndexOfCode(this string text, string find, int start, bool wholeWord = false) => ConversionHelperMethods.IndexOfOutsideLiterals(text, find, start, wholeWord);

    /// <summary>
    /// Index of find at or after start outside comments ("//" to the end of the line and
    /// "/* */") and outside string and character literals; a match at the start of a literal
    /// (such as R" itself) is found.
    /// </summary>
    public static int IndexOfIgnoringComments(this string text, string find, int start, bool caseSensitive)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(find))
            return -1;
        StringComparison comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        for (int i = 0; i <= text.Length - find.Length; i++)
        {
            if (i >= start && string.Compare(text, i, find, 0, find.Length, comparison) == 0)
                return i;
            if (text[i] == '/' && i + 1 < text.Length && text[i + 1] == '/')
            {
                int lineEnd = text.IndexOf('\n', i + 2);
                if (lineEnd == -1)
                    return -1;
                i = lineEnd;
            }
            else if (text[i] == '/' && i + 1 < text.Length && text[i + 1] == '*')
            {
                int commentEnd = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
                if (commentEnd == -1)
                    return -1;
                i = commentEnd + 1;
            }
            else
            {
                int end = ConversionHelperMethods.LiteralEnd(text, i);
                if (end > i)
                    i = end;
            }
        }
        return -1;
    }

    /// <summary>True when the text at index follows ".", "::" or "->"; precedingIndex is that operator's start.</summary>
    public static bool IsPreceded(this string text, int index, out int precedingIndex) => Identifiers.IsPrecededByMemberAccess(text, index, out precedingIndex);

    public static bool IsSimpleCsVariable(this string text) => text.Length > 0 && Identifiers.GetIdentifierAtStart(text) == text;

    /// <summary>The identifier characters starting exactly at index ("" when none).</summary>
    public static string TakeIdentifierChars(this string text, int index)
    {
        int end = Math.Max(0, index);
        while (end < text.Length && ConversionHelperMethods.IsIdentifierChar(text[end]))
            end++;
        return index < end ? text.Substring(index, end - index) : "";
    }

    /// <summary>The identifier at index after any blanks ("" when none).</summary>
    public static string NextIdentifier(this string text, int index) => Identifiers.GetIdentifierAtStart(text, index);

    public static string ReplaceOutsideStrings(this string text, string find, string replacement, bool wholeWord, bool caseSensitive) => ConversionHelperMethods.ReplaceOutsideLiterals(text, find, replacement, wholeWord, caseSensitive);

    public static string ReplaceWord(this string text, string word, string replacement, bool wholeWord, bool caseSensitive) => ConversionHelperMethods.ReplaceInCode(text, word, replacement, wholeWord, caseSensitive);

    public static string ReplaceText(this string text, string find, string replacement, bool wholeWord, bool caseSensitive) => ConversionHelperMethods.ReplaceEverywhere(text, find, replacement, wholeWord, caseSensitive);

    public static List<string> SplitTopLevel(this string text, char separator, bool trimParts = false) => ConversionHelperMethods.SplitAtTopLevel(text, separator, trimParts);
}
