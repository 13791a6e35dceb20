using System;
using System.Text;

/// <summary>
/// Ordinal string primitives: splicing a range, ordinal starts/ends-with,
/// ordinal index searches and whitespace removal.
/// </summary>
internal static class StringSplicer
{
    /// <summary>The text with every whitespace character removed.</summary>
    public static string RemoveAllWhitespace(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text ?? "";
        var sb = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            if (!char.IsWhiteSpace(c))
                sb.Append(c);
        }
        return sb.ToString();
    }

    /// <summary>Replaces length characters at start with replacement.</summary>
    public static string SpliceRange(string text, int start, int length, string replacement)
    {
        return string.Concat(text.AsSpan(0, start), replacement, text.AsSpan(start + length));
    }

    /// <summary>Replaces the character at index.</summary>
    public static string ReplaceCharAt(string text, int index, char replacement)
    {
        if (index < 0 || index >= text.Length)
            return text;
        char[] chars = text.ToCharArray();
        chars[index] = replacement;
        return new string(chars);
    }

    /// <summary>Ordinal starts-with.</summary>
    public static bool OrdinalStartsWith(string text, string prefix) => text != null && text.StartsWith(prefix, StringComparison.Ordinal);

    /// <summary>Ordinal ends-with.</summary>
    public static bool OrdinalEndsWith(string text, string suffix) => text != null && text.EndsWith(suffix, StringComparison.Ordinal);

    /// <summary>Ends-with ignoring case (numeric suffixes such as "UL" may be written "ul").</summary>
    public static bool EndsWithIgnoreCase(string text, string suffix) => text != null && text.EndsWith(suffix, StringComparison.OrdinalIgnoreCase);

    /// <summary>Ordinal index of find at or after start, or -1.</summary>
    public static int OrdinalIndexOf(string text, string find, int start = 0)
    {
        if (text == null || start > text.Length)
            return -1;
        return text.IndexOf(find, Math.Max(0, start), StringComparison.Ordinal);
    }

    /// <summary>
    /// Final clean-up of the converted text: removes the zero-width spaces (U+200B) that the
    /// passes use as line markers and trims the whitespace left at line ends.
    /// </summary>
    public static void RemoveLineMarkersAndTrailingSpaces(ref string text)
    {
        if (string.IsNullOrEmpty(text))
            return;
        if (text.IndexOf('\u200B') > -1)
            text = text.Replace("\u200B", "");
        var sb = new StringBuilder(text.Length);
        int lineStart = 0;
        while (lineStart <= text.Length)
        {
            int lineEnd = text.IndexOf('\n', lineStart);
            int contentEnd = lineEnd == -1 ? text.Length : lineEnd;
            if (contentEnd > lineStart && text[contentEnd - 1] == '\r')
                contentEnd--;
            int trimmedEnd = contentEnd;
            while (trimmedEnd > lineStart && (text[trimmedEnd - 1] == ' ' || text[trimmedEnd - 1] == '\t'))
                trimmedEnd--;
            sb.Append(text, lineStart, trimmedEnd - lineStart);
            if (lineEnd == -1)
                break;
            sb.Append(text, contentEnd, lineEnd + 1 - contentEnd);
            lineStart = lineEnd + 1;
        }
        text = sb.ToString();
    }

    /// <summary>Ordinal last index of find lying entirely at or before start (default: the end), or -1.</summary>
    public static int OrdinalLastIndexOf(string text, string find, int start = int.MaxValue)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(find))
            return -1;
        start = Math.Min(start, text.Length - 1);
        if (start < 0)
            return -1;
        return text.LastIndexOf(find, start, StringComparison.Ordinal);
    }
}
