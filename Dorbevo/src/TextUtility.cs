global using StringUtilities = TextUtility;

using System;

/// <summary>Case-insensitive and path text helpers for the program; the global alias StringUtilities names it too.</summary>
internal static class TextUtility
{
    public static bool EqualsIgnoreCase(string first, string second) => string.Equals(first, second, StringComparison.OrdinalIgnoreCase);

    /// <summary>The first case-insensitive occurrence of find at or after startIndex, or -1.</summary>
    public static int IndexOfIgnoreCase(string text, string find, int startIndex)
    {
        if (startIndex < 0 || startIndex > text.Length)
            return -1;
        return text.IndexOf(find, startIndex, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The index of the last '/' or '\' at or before startIndex (-1 searches from the end), or -1
    /// when there is none.
    /// </summary>
    public static int LastSeparatorIndex(string path, int startIndex)
    {
        if (string.IsNullOrEmpty(path))
            return -1;
        int start = startIndex < 0 || startIndex >= path.Length ? path.Length - 1 : startIndex;
        return path.LastIndexOfAny(new[] { '/', '\\' }, start);
    }
}
