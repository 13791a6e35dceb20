/// <summary>
/// Ordinal text helpers used by VariableTypeInfo, under its own names. Each forwards to the
/// shared helpers in StringSplicer.
/// </summary>
internal static class StringOps
{
    public static bool StartsWithOrdinal(string text, string find) => StringSplicer.OrdinalStartsWith(text, find);

    public static bool EndsWithOrdinal(string text, string find) => StringSplicer.OrdinalEndsWith(text, find);

    public static int IndexOfOrdinal(string text, string find) => StringSplicer.OrdinalIndexOf(text, find);

    public static int IndexOfOrdinal(string text, string find, int startIndex) => StringSplicer.OrdinalIndexOf(text, find, startIndex);

    public static int LastIndexOfOrdinal(string text, string find, int startIndex) => StringSplicer.OrdinalLastIndexOf(text, find, startIndex);

    public static string ReplaceRange(string text, int startIndex, int length, string replacement) => StringSplicer.SpliceRange(text, startIndex, length, replacement);

    /// <summary>The text with all whitespace removed, e.g. "x += 1;" gives "x+=1;".</summary>
    public static string TrimWhitespace(string text) => StringSplicer.RemoveAllWhitespace(text);
}
