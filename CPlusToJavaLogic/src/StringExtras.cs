/// <summary>
/// Text helpers used by AllocationRemoval, CastConversion and SizedArrays, under their own names.
/// All but LastIndexOfWord forward to the shared helpers.
/// </summary>
internal static class StringExtras
{
    public static bool ContainsText(string text, string find) => StringSplicer.OrdinalIndexOf(text, find) > -1;

    public static bool StartsWithText(string text, string find) => StringSplicer.OrdinalStartsWith(text, find);

    /// <summary>The text with all whitespace removed, so spacing differences do not matter.</summary>
    public static string Normalize(string text) => StringSplicer.RemoveAllWhitespace(text);

    public static string ReplaceRange(string text, int startIndex, int length, string replacement) => StringSplicer.SpliceRange(text, startIndex, length, replacement);

    public static int IndexOfWord(string text, string word, int startIndex) => ConversionHelperMethods.IndexOfWordOutsideLiterals(text, word, startIndex, true);

    public static int LastIndexOfWord(string text, string word) => LastIndexOfWord(text, word, int.MaxValue);

    /// <summary>
    /// The last whole-word occurrence of word that lies entirely at or before startIndex, or -1,
    /// so "new" is not found in "renew", while "::" is found anywhere.
    /// </summary>
    public static int LastIndexOfWord(string text, string word, int startIndex)
    {
        if (string.IsNullOrEmpty(word))
            return -1;
        int position = StringSplicer.OrdinalLastIndexOf(text, word, startIndex);
        while (position > -1 && !ConversionHelperMethods.IsWholeWordMatch(text, position, word.Length))
            position = position == 0 ? -1 : StringSplicer.OrdinalLastIndexOf(text, word, position + word.Length - 2);
        return position;
    }
}
