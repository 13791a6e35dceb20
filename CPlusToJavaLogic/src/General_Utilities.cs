/// <summary>Text helpers used by Helpers.Java and Rule_Checks.Java.</summary>
internal static class General_Utilities
{
    public static int FindWholeWord(string text, string word, int startIndex, bool caseSensitive) => ConversionHelperMethods.IndexOfWordOutsideLiterals(text, word, startIndex, caseSensitive);

    public static string GetLeadingWhitespace(string text) => ConversionHelperMethods.LeadingWhitespaceOf(text);

    /// <summary>The name with its first letter upper-cased, e.g. "int" gives "Int".</summary>
    public static string GetPascalCaseFromCamelCase(string name)
    {
        if (string.IsNullOrEmpty(name) || char.IsUpper(name[0]))
            return name;
        return char.ToUpperInvariant(name[0]) + name.Substring(1);
    }
}
