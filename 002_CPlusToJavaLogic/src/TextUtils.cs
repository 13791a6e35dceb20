/// <summary>
/// The ordinal string helpers used by CPlusCodeAnalysis, under its own names. They forward to
/// StringSplicer (_g1675).
/// </summary>
internal static class TextUtils
{
    public static bool StartsWithOrdinal(string text, string prefix) => StringSplicer._g1682(text, prefix);

    public static bool EndsWithOrdinal(string text, string suffix) => StringSplicer._g1684(text, suffix);

    public static int IndexOfOrdinal(string text, string find, int start = 0) => StringSplicer._g1686(text, find, start);

    public static int LastIndexOfOrdinal(string text, string find, int start = int.MaxValue) => StringSplicer._g1691(text, find, start);

    public static string RemoveWhitespace(string text) => StringSplicer._g1679(text);

    public static string ReplaceRange(string text, int start, int length, string replacement) => StringSplicer._g1680(text, start, length, replacement);
}
