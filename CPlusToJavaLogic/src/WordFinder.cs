/// <summary>Reads names out of code text for ClassMembers.</summary>
internal static class WordFinder
{
    /// <summary>The identifier that starts at index, or "" when none starts there.</summary>
    public static string GetIdentifierAt(string text, int index) => IdentifierHelper.GetIdentifierAtStart(text, index);

    /// <summary>
    /// The possibly qualified type name that starts at index after any whitespace, such as
    /// "pkg.Outer.Inner" or "ns::Type"; "" when no name follows.
    /// </summary>
    public static string GetTypeNameAt(string text, int index)
    {
        int start = index;
        while (start < text.Length && char.IsWhiteSpace(text[start]))
            start++;

        int end = start;
        while (end < text.Length)
        {
            char c = text[end];
            if (ConversionHelperMethods.IsIdentifierChar(c))
                end++;
            else if (c == '.' && end > start && end + 1 < text.Length && (char.IsLetter(text[end + 1]) || text[end + 1] == '_'))
                end++;
            else if (c == ':' && end > start && end + 2 < text.Length && text[end + 1] == ':' && (char.IsLetter(text[end + 2]) || text[end + 2] == '_'))
                end += 2;
            else
                break;
        }

        if (end == start || char.IsDigit(text[start]))
            return "";
        return text.Substring(start, end - start);
    }
}
