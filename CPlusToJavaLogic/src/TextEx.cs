/// <summary>
/// Ordinal text helpers used by CPlusHelperMethods, under its own names. Each forwards to the
/// shared helpers in StringSplicer.
/// </summary>
internal static class TextEx
{
    public static bool StartsWithText(string text, string find) => StringSplicer.OrdinalStartsWith(text, find);

    public static bool EndsWithText(string text, string find) => StringSplicer.OrdinalEndsWith(text, find);

    public static int IndexOfText(string text, string find) => StringSplicer.OrdinalIndexOf(text, find);

    public static int LastIndexOfBefore(string text, string find, int startIndex) => StringSplicer.OrdinalLastIndexOf(text, find, startIndex);

    public static string ReplaceAt(string text, int startIndex, int length, string replacement) => StringSplicer.SpliceRange(text, startIndex, length, replacement);
}
