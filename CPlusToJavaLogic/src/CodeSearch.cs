/// <summary>Code search helpers used by ClassMembers and ClassConstructorDeclaration.</summary>
internal static class CodeSearch
{
    /// <summary>
    /// Each overload passes its arguments unchanged to ConversionHelperMethods. Any change to how
    /// code is searched belongs there, because these wrappers add no logic of their own.
    /// </summary>
    public static int IndexOfCode(string text, char find, int startIndex) => ConversionHelperMethods.IndexOfOutsideLiterals(text, find, startIndex);

    public static int IndexOfCode(string text, string find, int startIndex, bool wholeWord) => ConversionHelperMethods.IndexOfOutsideLiterals(text, find, startIndex, wholeWord);

    public static int IndexOfKeyword(string text, string keyword, int startIndex, bool caseSensitive) => ConversionHelperMethods.IndexOfWordOutsideLiterals(text, keyword, startIndex, caseSensitive);
}
