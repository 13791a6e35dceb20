/// <summary>
/// Ordinal text helpers used by CPlusHelperMethods, under its own names. Each forwards to the
/// shared helpers in StringSplicer (_g1675).
/// </summary>
internal static class TextEx
{
    public static bool StartsWithText(string text, string find) => StringSplicer._g1682(text, find);

    public static bool EndsWithText(string text, string find) => StringSplicer._g1684(text, find);

    public static int IndexOfText(string text, string find) => StringSplicer._g1686(text, find);

    public static int LastIndexOfBefore(string text, string find, int startIndex) => StringSplicer._g1691(text, find, startIndex);

    public static string ReplaceAt(string text, int startIndex, int length, string replacement) => StringSplicer._g1680(text, startIndex, length, replacement);
}
