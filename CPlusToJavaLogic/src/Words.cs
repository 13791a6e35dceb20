/// <summary>Word helpers used by CastConversion and SizedArrays.</summary>
internal static class Words
{
    /// <summary>The identifier that starts at index, or "" when none starts there.</summary>
    public static string WordStartingAt(string text, int index) => WordFinder.GetIdentifierAt(text, index);

    /// <summary>The word that ends at index (whitespace before it skipped).</summary>
    public static string WordEndingAt(string text, int index) => Tokens.PreviousWord(text, index);

    public static string PreviousWord(string text, int index) => Tokens.PreviousWord(text, index);

    /// <summary>True when the text is a single identifier.</summary>
    public static bool IsWholeWord(string text) => IdentifierHelper.IsIdentifier(text);
}
