using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The string helpers used by VariableTypeInfo, ContainerConversion, CppToJavaConverter, the class
/// member converters and the program's project and find code, under their own names. Most forward to
/// ConversionHelperMethods and StringSplicer.
/// </summary>
internal static class StringHelper
{
    public static int CountChar(string text, char c) => ConversionHelperMethods.CountCharacter(text, c);

    public static bool StartsWithAt(string text, int index, string find, bool ignoreWhitespace, bool caseSensitive) => ConversionHelperMethods.StartsWithAtIndex(text, index, find, ignoreWhitespace, caseSensitive);

    public static bool IsAtToken(string text, int index, string token, bool ignoreWhitespace, bool caseSensitive) => ConversionHelperMethods.StartsWithAtIndex(text, index, token, ignoreWhitespace, caseSensitive);

    public static bool EndsWithAt(string text, int index, string find, bool ignoreWhitespace, bool caseSensitive) => ConversionHelperMethods.EndsWithAtIndex(text, index, find, ignoreWhitespace, caseSensitive);

    public static string GetLeadingWhitespace(string text) => ConversionHelperMethods.LeadingWhitespaceOf(text);

    public static string LeadingWhitespace(string text) => ConversionHelperMethods.LeadingWhitespaceOf(text);

    public static int IndexOfWord(string text, string word, int start, bool caseSensitive) => ConversionHelperMethods.IndexOfWordOutsideLiterals(text, word, start, caseSensitive);

    public static int IndexOfWholeWord(string text, string word, int start, bool caseSensitive) => ConversionHelperMethods.IndexOfWordOutsideLiterals(text, word, start, caseSensitive);

    public static int IndexOfIdentifier(string text, string identifier, int start, bool caseSensitive) => ConversionHelperMethods.IndexOfWordOutsideLiterals(text, identifier, start, caseSensitive);

    public static int IndexOfName(string text, string name, int start) => ConversionHelperMethods.IndexOfWordOutsideLiterals(text, name, start, true);

    public static int IndexOfToken(string text, string token) => ConversionHelperMethods.IndexOfWordOutsideLiterals(text, token, 0, true);

    /// <summary>
    /// Whole-word search as the find dialog uses it; with codeOnly, matches inside string and
    /// character literals are skipped.
    /// </summary>
    public static int WholeWordIndexOf(string text, string word, int start, bool codeOnly, bool caseSensitive) => ConversionHelperMethods.Find(text, word, start, true, caseSensitive, codeOnly);

    public static char NextNonSpaceChar(string text, int index) => ConversionHelperMethods.NextNonWhitespaceCharacter(text, index);

    public static char NextNonWhiteSpaceChar(string text, int index) => ConversionHelperMethods.NextNonWhitespaceCharacter(text, index);

    public static char NextNonWhitespaceChar(string text, int index) => ConversionHelperMethods.NextNonWhitespaceCharacter(text, index);

    public static char PreviousNonWhitespaceChar(string text, int index) => ConversionHelperMethods.PreviousNonWhitespaceCharacter(text, index);

    public static string Replace(string text, string find, string replacement, bool wholeWord, bool caseSensitive) => ConversionHelperMethods.ReplaceInCode(text, find, replacement, wholeWord, caseSensitive);

    public static string ReplaceAll(string text, string find, string replacement, bool wholeWord, bool caseSensitive) => ConversionHelperMethods.ReplaceEverywhere(text, find, replacement, wholeWord, caseSensitive);

    public static string ReplaceWord(string text, string word, string replacement, bool wholeWord = true, bool caseSensitive = true) => ConversionHelperMethods.ReplaceInCode(text, word, replacement, wholeWord, caseSensitive);

    public static string ReplaceToken(string text, string token, string replacement, bool wholeWord = true) => ConversionHelperMethods.ReplaceInCode(text, token, replacement, wholeWord, true);

    public static string ReplaceRange(string text, int start, int length, string replacement) => StringSplicer.SpliceRange(text, start, length, replacement);

    public static List<string> SplitLines(string text) => ConversionHelperMethods.BreakIntoLines(text);

    public static List<string> SplitOutsideBrackets(string text, char separator, bool trimParts) => ConversionHelperMethods.SplitAtTopLevel(text, separator, trimParts);

    public static List<string> SplitTopLevel(string text, char separator) => ConversionHelperMethods.SplitAtTopLevel(text, separator);

    /// <summary>True when the token starts at index (after whitespace) and is not the start of a longer word.</summary>
    public static bool StartsWithToken(string text, int index, string token)
    {
        if (!ConversionHelperMethods.StartsWithAtIndex(text, index, token, true, true))
            return false;
        int start = Math.Max(0, index);
        while (start < text.Length && char.IsWhiteSpace(text[start]))
            start++;
        return ConversionHelperMethods.IsWholeWordMatch(text, start, token.Length);
    }

    /// <summary>
    /// Collapses each run of spaces and tabs outside string and character literals to one space;
    /// the indentation at the start is kept and trailing blanks are removed.
    /// </summary>
    public static void NormalizeSpacing(ref string text)
    {
        if (string.IsNullOrEmpty(text))
            return;
        string indent = ConversionHelperMethods.LeadingWhitespaceOf(text);
        var sb = new StringBuilder(text.Length);
        sb.Append(indent);
        for (int i = indent.Length; i < text.Length; i++)
        {
            char c = text[i];
            if (c == ' ' || c == '\t')
            {
                int next = i;
                while (next + 1 < text.Length && (text[next + 1] == ' ' || text[next + 1] == '\t'))
                    next++;
                if (next + 1 < text.Length)
                    sb.Append(' ');
                i = next;
                continue;
            }
            int end = ConversionHelperMethods.LiteralEnd(text, i);
            if (end > i)
            {
                sb.Append(text, i, end - i + 1);
                i = end;
                continue;
            }
            sb.Append(c);
        }
        text = sb.ToString();
    }

    /// <summary>
    /// True when a class name and a type name written in code denote the same class: equal, or one
    /// is the other with leading qualifiers ("::" and "." count alike).
    /// </summary>
    public static bool NameMatches(string qualifiedName, string typeName)
    {
        if (string.IsNullOrEmpty(qualifiedName) || string.IsNullOrEmpty(typeName))
            return false;
        string a = qualifiedName.Replace("::", ".");
        string b = typeName.Replace("::", ".");
        return a == b || a.EndsWith("." + b, StringComparison.Ordinal) || b.EndsWith("." + a, StringComparison.Ordinal);
    }
}
