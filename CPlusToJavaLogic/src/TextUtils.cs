/// <summary>
/// The ordinal string helpers used by CPlusCodeAnalysis, under its own names. They forward to
/// StringSplicer.
/// </summary>
internal static class TextUtils
{
    public static bool StartsWithOrdinal(string text, string prefix) => StringSplicer.OrdinalStartsWith(text, prefix);

    public static bool EndsWithOrdinal(string text, string suffix) => StringSplicer.OrdinalEndsWith(text, suffix);

    /// <summary>
    /// When start is omitted, 0 is passed on. Like every member here, this one hands its arguments
    /// to StringSplicer as given, with no null or range checks in this class.
    /// </summary>
    public static int IndexOfOrdinal(string text, string find, int start = 0) => StringSplicer.OrdinalIndexOf(text, find, start);

    /// <summary>
    /// When start is omitted, int.MaxValue goes to StringSplicer.OrdinalLastIndexOf unchanged; it
    /// is not clamped to the text length here.
    /// </summary>
    public static int LastIndexOfOrdinal(string text, string find, int start = int.MaxValue) => StringSplicer.OrdinalLastIndexOf(text, find, start);

    public static string RemoveWhitespace(string text) => StringSplicer.RemoveAllWhitespace(text);

    public static string ReplaceRange(string text, int start, int length, string replacement) => StringSplicer.SpliceRange(text, start, length, replacement);
}
