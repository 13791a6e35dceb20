/// <summary>
/// Ordinal text helpers used by VariableTypeInfo, under its own names. Each forwards to the
/// shared helpers in StringSplicer (_g1675).
/// </summary>
internal static class StringOps
{
    public static bool StartsWithOrdinal(string text, string find) => StringSplicer._g1682(text, find);

    public static bool EndsWithOrdinal(string text, string find) => StringSplicer._g1684(text, find);

    public static int IndexOfOrdinal(string text, string find) => StringSplicer._g1686(text, find);

    public static int IndexOfOrdinal(string text, string find, int startIndex) => StringSplicer._g1686(text, find, startIndex);

    public static int LastIndexOfOrdinal(string text, string find, int startIndex) => StringSplicer._g1691(text, find, startIndex);

    public static string ReplaceRange(string text, int startIndex, int length, string replacement) => StringSplicer._g1680(text, startIndex, length, replacement);

    /// <summary>The text with all whitespace removed, e.g. "x += 1;" gives "x+=1;".</summary>
    public static string TrimWhitespace(string text) => StringSplicer._g1679(text);
}
