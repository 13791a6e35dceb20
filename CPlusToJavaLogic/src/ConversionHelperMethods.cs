using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The shared string helpers of the conversion passes.
/// Conventions used by the members:
/// - "whole word": an identifier-boundary match. The boundary is tested only on a side where the
///   searched text itself starts or ends with an identifier character (letter, digit or '_'), so
///   "L'" must not follow an identifier and "new " must not follow one either.
/// - "outside literals": string literals ("...", R"d(...)d") and character literals ('x') are
///   skipped; a match that starts inside one is not reported. Comments are not skipped.
/// - the starts/ends-with helpers take the flag pair (ignoreWhitespace, caseSensitive), and the
///   replace helpers the pair (wholeWord, caseSensitive).
/// </summary>
internal static class ConversionHelperMethods
{
    /// <summary>Leading whitespace of the line last registered by the source pass.</summary>
    public static string LastLineIndentation = "";

    #region character classes and literal scanning

    internal static bool IsIdentifierChar(char c) => Identifiers.IsIdentifierChar(c);

    /// <summary>True when the match of the given length at index has identifier boundaries.</summary>
    internal static bool IsWholeWordMatch(string text, int index, int length)
    {
        if (length <= 0 || index < 0 || index + length > text.Length)
            return false;
        if (index > 0 && IsIdentifierChar(text[index]) && IsIdentifierChar(text[index - 1]))
            return false;
        // A qualified name does not match inside a longer one: "string::npos" in "std::string::npos".
        if (index > 1 && text[index - 1] == ':' && text[index - 2] == ':' && text.IndexOf("::", index, length, StringComparison.Ordinal) > -1)
            return false;
        int after = index + length;
        if (after < text.Length && IsIdentifierChar(text[after - 1]) && IsIdentifierChar(text[after]))
            return false;
        return true;
    }

    /// <summary>
    /// When a string or character literal starts at index, returns the index of its closing quote;
    /// otherwise -1. Unterminated literals and digit separators (1'000) are not literals.
    /// </summary>
    internal static int LiteralEnd(string text, int index)
    {
        if (index < 0 || index >= text.Length)
            return -1;
        if (text[index] == '"')
            return StringLiteralEnd(text, index);
        if (text[index] == '\'')
            return CharacterLiteralEnd(text, index);
        return -1;
    }

    private static bool IsRawStringStart(string text, int quoteIndex)
    {
        if (quoteIndex < 1 || text[quoteIndex - 1] != 'R')
            return false;
        // R must be the whole prefix or follow one of the encoding prefixes L, u, U, u8.
        int prefixStart = quoteIndex - 1;
        while (prefixStart > 0 && IsIdentifierChar(text[prefixStart - 1]))
            prefixStart--;
        string prefix = text.Substring(prefixStart, quoteIndex - prefixStart);
        return prefix == "R" || prefix == "LR" || prefix == "uR" || prefix == "UR" || prefix == "u8R";
    }

    private static int RawStringEnd(string text, int quoteIndex)
    {
        int openParen = text.IndexOf('(', quoteIndex + 1);
        if (openParen == -1 || openParen - quoteIndex - 1 > 16)
            return -1;
        string delimiter = text.Substring(quoteIndex + 1, openParen - quoteIndex - 1);
        if (delimiter.IndexOfAny(new[] { ' ', ')', '\\', '\t', '\n', '"' }) > -1)
            return -1;
        int close = text.IndexOf(")" + delimiter + "\"", openParen + 1, StringComparison.Ordinal);
        return close == -1 ? -1 : close + delimiter.Length + 1;
    }

    #endregion

    #region searching

    /// <summary>Core search used by the IndexOf helpers.</summary>
    internal static int Find(string text, string find, int start, bool wholeWord, bool caseSensitive, bool outsideLiterals)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(find))
            return -1;
        if (start < 0)
            start = 0;
        if (start > text.Length - find.Length)
            return -1;
        StringComparison comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        int first = text.IndexOf(find, start, comparison);
        if (first == -1)
            return -1;
        if (!outsideLiterals || text.IndexOfAny(new[] { '"', '\'' }) == -1)
        {
            for (int i = first; i > -1; i = i + 1 > text.Length - find.Length ? -1 : text.IndexOf(find, i + 1, comparison))
            {
                if (!wholeWord || IsWholeWordMatch(text, i, find.Length))
                    return i;
            }
            return -1;
        }
        // The literal state is only known by scanning from the start of the text.
        for (int i = 0; i <= text.Length - find.Length; i++)
        {
            if (i >= first && (!caseSensitive || text[i] == find[0]) && string.Compare(text, i, find, 0, find.Length, comparison) == 0 && (!wholeWord || IsWholeWordMatch(text, i, find.Length)))
                return i;
            int end = LiteralEnd(text, i);
            if (end > i)
                i = end;
        }
        return -1;
    }

    /// <summary>Index of a character outside string and character literals.</summary>
    public static int IndexOfOutsideLiterals(string text, char find, int start) => Find(text, find.ToString(), start, false, true, true);

    /// <summary>Index of text outside string and character literals, optionally as a whole word.</summary>
    public static int IndexOfOutsideLiterals(string text, string find, int start, bool wholeWord = false) => Find(text, find, start, wholeWord, true, true);

    /// <summary>Plain index of text anywhere (literals included).</summary>
    public static int IndexOfAnywhere(string text, string find, int start, bool caseSensitive = true) => Find(text, find, start, false, caseSensitive, false);

    /// <summary>Index of a whole word outside string and character literals.</summary>
    public static int IndexOfWordOutsideLiterals(string text, string word, int start, bool caseSensitive = true) => Find(text, word, start, true, caseSensitive, true);

    /// <summary>True when the given length of text at index is bounded as a whole word.</summary>
    public static bool IsWholeWordAt(string text, string word, int index, int length) => IsWholeWordMatch(text, index, length);

    /// <summary>
    /// Index of the closing quote of the string literal whose opening quote is at index (raw
    /// strings included), or -1 when it is not closed.
    /// </summary>
    public static int StringLiteralEnd(string text, int index)
    {
        if (index < 0 || index >= text.Length)
            return -1;
        if (IsRawStringStart(text, index))
        {
            int rawEnd = RawStringEnd(text, index);
            if (rawEnd > -1)
                return rawEnd;
        }
        for (int i = index + 1; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '\\')
                i++;
            else if (c == '"')
                return i;
            else if (c == '\n')
                return -1;
        }
        return -1;
    }

    /// <summary>
    /// Index of the closing quote of the character literal whose opening quote is at index, or -1
    /// when no character literal starts there (e.g. the digit separator in 1'000).
    /// </summary>
    public static int CharacterLiteralEnd(string text, int index)
    {
        if (index < 0 || index >= text.Length || text[index] != '\'')
            return -1;
        int runStart = index;
        while (runStart > 0 && IsIdentifierChar(text[runStart - 1]))
            runStart--;
        if (runStart < index && char.IsDigit(text[runStart]))
            return -1;
        // 12 characters cover escapes such as '\U0001F600' and multi-character literals.
        int limit = Math.Min(text.Length, index + 14);
        for (int i = index + 1; i < limit; i++)
        {
            char c = text[i];
            if (c == '\\')
                i++;
            else if (c == '\'')
                return i;
            else if (c == '\n')
                return -1;
        }
        return -1;
    }

    /// <summary>
    /// True when index lies inside a string or character literal; a string literal that is not
    /// closed runs to the end of the text.
    /// </summary>
    public static bool IsInsideLiteral(string text, int index)
    {
        if (string.IsNullOrEmpty(text) || index < 0 || index >= text.Length)
            return false;
        for (int i = 0; i < index; i++)
        {
            char c = text[i];
            if (c != '"' && c != '\'')
                continue;
            int end = LiteralEnd(text, i);
            if (end == -1 && c == '"')
                return true;
            if (end > i)
            {
                if (index <= end)
                    return true;
                i = end;
            }
        }
        return false;
    }

    /// <summary>Next non-whitespace character at or after index, or '\0'.</summary>
    public static char NextNonWhitespaceCharacter(string text, int index)
    {
        int i = text == null ? -1 : StatementScan.NextNonSpace(text, index);
        return i == -1 ? '\0' : text[i];
    }

    /// <summary>Previous non-whitespace character at or before index, or '\0'.</summary>
    public static char PreviousNonWhitespaceCharacter(string text, int index)
    {
        int i = text == null ? -1 : StatementScan.PreviousNonSpace(text, index);
        return i == -1 ? '\0' : text[i];
    }

    /// <summary>Number of non-overlapping occurrences of find.</summary>
    public static int CountOccurrences(string text, string find)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(find))
            return 0;
        int count = 0;
        for (int i = text.IndexOf(find, StringComparison.Ordinal); i > -1; i = text.IndexOf(find, i + find.Length, StringComparison.Ordinal))
            count++;
        return count;
    }

    /// <summary>Number of occurrences of a character.</summary>
    public static int CountCharacter(string text, char find)
    {
        int count = 0;
        if (text != null)
        {
            foreach (char c in text)
            {
                if (c == find)
                    count++;
            }
        }
        return count;
    }

    #endregion

    #region starts/ends with at a position

    /// <summary>
    /// True when find starts at index; with ignoreWhitespace, whitespace at index is skipped first.
    /// </summary>
    public static bool StartsWithAtIndex(string text, int index, string find, bool ignoreWhitespace, bool caseSensitive = true)
    {
        if (text == null || find == null)
            return false;
        if (index < 0)
            index = 0;
        if (ignoreWhitespace)
        {
            while (index < text.Length && char.IsWhiteSpace(text[index]))
                index++;
        }
        if (index + find.Length > text.Length)
            return false;
        return string.Compare(text, index, find, 0, find.Length, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0;
    }

    public static bool StartsWithAtIndex(string text, int index, char find, bool ignoreWhitespace) => StartsWithAtIndex(text, index, find.ToString(), ignoreWhitespace, true);

    /// <summary>
    /// True when find ends at index (inclusive) and starting with a name character starts a word;
    /// with ignoreWhitespace, whitespace at index is skipped backwards first.
    /// </summary>
    public static bool EndsWithAtIndex(string text, int index, string find, bool ignoreWhitespace, bool caseSensitive = true)
    {
        if (string.IsNullOrEmpty(text) || find == null)
            return false;
        if (index >= text.Length)
            index = text.Length - 1;
        if (ignoreWhitespace)
        {
            while (index >= 0 && char.IsWhiteSpace(text[index]))
                index--;
        }
        int start = index - find.Length + 1;
        if (index < 0 || start < 0 || start > 0 && start <= index && IsIdentifierChar(text[start]) && IsIdentifierChar(text[start - 1]))
            return false;
        return string.Compare(text, start, find, 0, find.Length, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0;
    }

    public static bool EndsWithAtIndex(string text, int index, char find, bool ignoreWhitespace) => EndsWithAtIndex(text, index, find.ToString(), ignoreWhitespace, true);

    #endregion

    #region classification

    /// <summary>True when the text is a single character literal such as 'a' or '\n'.</summary>
    public static bool IsCharacterLiteral(string text)
    {
        string t = text?.Trim() ?? "";
        return t.Length >= 3 && CharacterLiteralEnd(t, 0) == t.Length - 1;
    }

    /// <summary>True when the text is a single string literal such as "abc".</summary>
    public static bool IsSingleStringLiteral(string text)
    {
        string t = text?.Trim() ?? "";
        return t.Length >= 2 && t[0] == '"' && StringLiteralEnd(t, 0) == t.Length - 1;
    }

    /// <summary>True when the text holds any character that is not in allowed.</summary>
    public static bool HasCharacterNotIn(string text, string allowed)
    {
        if (text == null)
            return false;
        foreach (char c in text)
        {
            if (allowed.IndexOf(c) == -1)
                return true;
        }
        return false;
    }

    #endregion

    #region whitespace and lines

    /// <summary>The whitespace the text starts with.</summary>
    public static string LeadingWhitespaceOf(string text)
    {
        if (string.IsNullOrEmpty(text))
            return "";
        int i = 0;
        while (i < text.Length && char.IsWhiteSpace(text[i]))
            i++;
        return text.Substring(0, i);
    }

    /// <summary>Removes the leading whitespace.</summary>
    public static void TrimLeadingWhitespace(ref string text) => text = text?.TrimStart();

    /// <summary>Removes the trailing whitespace.</summary>
    public static string WithoutTrailingWhitespace(string text) => text?.TrimEnd();

    /// <summary>Splits text into lines at "\r\n", "\n" or "\r".</summary>
    public static List<string> BreakIntoLines(string text) => new List<string>((text ?? "").Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None));

    /// <summary>The text repeated count times.</summary>
    public static string RepeatText(int count, string text)
    {
        if (count <= 0 || string.IsNullOrEmpty(text))
            return "";
        var sb = new StringBuilder(text.Length * count);
        for (int i = 0; i < count; i++)
            sb.Append(text);
        return sb.ToString();
    }

    /// <summary>
    /// Re-indents a line: the indentation oldIndent at its start becomes newIndent. Lines that do
    /// not start with oldIndent get newIndent in place of their own indentation; blank lines are
    /// kept as they are.
    /// </summary>
    public static string ReplaceIndentation(string line, string oldIndent, string newIndent)
    {
        if (string.IsNullOrWhiteSpace(line))
            return line;
        if (line.StartsWith(oldIndent, StringComparison.Ordinal))
            return newIndent + line.Substring(oldIndent.Length);
        return newIndent + line.TrimStart();
    }

    #endregion

    #region replacing

    /// <summary>Core replace used by the replace helpers; replaces every match in one pass.</summary>
    internal static string Replace(string text, string find, string replacement, bool wholeWord, bool caseSensitive, bool outsideLiterals)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(find))
            return text;
        replacement ??= "";
        StringComparison comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        if (text.IndexOf(find, comparison) == -1)
            return text;
        StringBuilder sb = null;
        int copied = 0;
        int i = 0;
        while (i <= text.Length - find.Length)
        {
            if ((!caseSensitive || text[i] == find[0]) && string.Compare(text, i, find, 0, find.Length, comparison) == 0 && (!wholeWord || IsWholeWordMatch(text, i, find.Length)))
            {
                sb ??= new StringBuilder(text.Length + replacement.Length);
                sb.Append(text, copied, i - copied).Append(replacement);
                i += find.Length;
                copied = i;
                continue;
            }
            if (outsideLiterals)
            {
                int end = LiteralEnd(text, i);
                if (end > i)
                {
                    i = end + 1;
                    continue;
                }
            }
            i++;
        }
        if (sb == null)
            return text;
        sb.Append(text, copied, text.Length - copied);
        return sb.ToString();
    }

    /// <summary>Replaces every occurrence outside string and character literals.</summary>
    public static string ReplaceOutsideLiterals(string text, string find, string replacement, bool wholeWord = true, bool caseSensitive = true) => Replace(text, find, replacement, wholeWord, caseSensitive, true);

    /// <summary>Replaces every occurrence anywhere, inside literals too.</summary>
    public static string ReplaceEverywhere(string text, string find, string replacement, bool wholeWord = true, bool caseSensitive = true) => Replace(text, find, replacement, wholeWord, caseSensitive, false);

    /// <summary>Replaces every occurrence outside string and character literals.</summary>
    public static string ReplaceInCode(string text, string find, string replacement, bool wholeWord = true, bool caseSensitive = true) => ReplaceOutsideLiterals(text, find, replacement, wholeWord, caseSensitive);

    #endregion

    #region splitting

    /// <summary>
    /// Splits text at the separator where it is not inside (), [], {}, template angle brackets or
    /// a string/character literal. Parts are trimmed only when trimParts is set.
    /// </summary>
    public static List<string> SplitAtTopLevel(string text, char separator, bool trimParts = false)
    {
        var parts = new List<string>();
        if (text == null)
            return parts;
        int depth = 0;
        int angleDepth = 0;
        int partStart = 0;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == separator && depth == 0 && angleDepth == 0)
            {
                parts.Add(text.Substring(partStart, i - partStart));
                partStart = i + 1;
                continue;
            }
            switch (c)
            {
                case '"':
                case '\'':
                    int end = LiteralEnd(text, i);
                    if (end > i)
                        i = end;
                    break;
                case '(':
                case '[':
                case '{':
                    depth++;
                    break;
                case ')':
                case ']':
                case '}':
                    if (depth > 0)
                        depth--;
                    break;
                case '<':
                    if (i + 1 < text.Length && (text[i + 1] == '<' || text[i + 1] == '='))
                        i++;
                    else if (IsTemplateOpen(text, i))
                        angleDepth++;
                    break;
                case '>':
                    if (angleDepth > 0 && !(i > 0 && text[i - 1] == '-'))
                        angleDepth--;
                    break;
            }
        }
        parts.Add(text.Substring(partStart));
        if (trimParts)
        {
            for (int i = 0; i < parts.Count; i++)
                parts[i] = parts[i].Trim();
        }
        return parts;
    }

    /// <summary>
    /// True when the '&lt;' at index follows a name and has a matching '&gt;' before the
    /// expression ends, so it opens a template argument list rather than comparing.
    /// </summary>
    private static bool IsTemplateOpen(string text, int index)
    {
        int before = index - 1;
        while (before >= 0 && char.IsWhiteSpace(text[before]))
            before--;
        if (before < 0 || !IsIdentifierChar(text[before]))
            return false;
        int nested = 0;
        int depth = 0;
        for (int i = index + 1; i < text.Length; i++)
        {
            char c = text[i];
            switch (c)
            {
                case '"':
                case '\'':
                    int end = LiteralEnd(text, i);
                    if (end > i)
                        i = end;
                    break;
                case '(':
                case '[':
                    depth++;
                    break;
                case ')':
                case ']':
                    if (depth == 0)
                        return false;
                    depth--;
                    break;
                case ';':
                case '{':
                case '}':
                    return false;
                case '&':
                case '|':
                    if (depth == 0 && i + 1 < text.Length && text[i + 1] == c)
                        return false;
                    break;
                case '<':
                    nested++;
                    break;
                case '>':
                    if (text[i - 1] == '-')
                        break;
                    if (nested == 0)
                        return depth == 0;
                    nested--;
                    break;
            }
        }
        return false;
    }

    #endregion
}
