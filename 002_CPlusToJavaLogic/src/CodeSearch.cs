/// <summary>Code search helpers used by ClassMembers and ClassConstructorDeclaration.</summary>
internal static class CodeSearch
{
    public static int IndexOfCode(string text, char find, int startIndex) => ConversionHelperMethods._g1746(text, find, startIndex);

    public static int IndexOfCode(string text, string find, int startIndex, bool flag) => ConversionHelperMethods._g1746(text, find, startIndex, flag);

    public static int IndexOfKeyword(string text, string keyword, int startIndex, bool flag) => ConversionHelperMethods._g1749(text, keyword, startIndex, flag);
}
