using System.Collections.Generic;

/// <summary>
/// The string helpers used by CPlusHelperMethods, under its own names. Most forward to the shared
/// helpers in ConversionHelperMethods (ConversionHelperMethods).
/// </summary>
internal static class StringEx
{
    public static bool StartsWithAt(string text, int index, string find, bool flag1, bool flag2) => ConversionHelperMethods.StartsWithAtIndex(text, index, find, flag1, flag2);

    public static bool StartsWithAt(string text, int index, char find, bool flag) => ConversionHelperMethods.StartsWithAtIndex(text, index, find, flag);

    public static bool EndsWithAt(string text, int index, string find, bool flag1, bool flag2) => ConversionHelperMethods.EndsWithAtIndex(text, index, find, flag1, flag2);

    public static int IndexOfCode(string text, char find, int startIndex) => ConversionHelperMethods.IndexOfOutsideLiterals(text, find, startIndex);

    public static int IndexOfCode(string text, string find, int startIndex, bool flag) => ConversionHelperMethods.IndexOfOutsideLiterals(text, find, startIndex, flag);

    public static int IndexOfToken(string text, string token, int startIndex, bool flag) => ConversionHelperMethods.IndexOfWordOutsideLiterals(text, token, startIndex, flag);

    public static string LeadingWhitespace(string text) => ConversionHelperMethods.LeadingWhitespaceOf(text);

    public static char NextNonWhitespaceChar(string text, int index) => ConversionHelperMethods.NextNonWhitespaceCharacter(text, index);

    public static char PreviousNonWhitespaceChar(string text, int index) => ConversionHelperMethods.PreviousNonWhitespaceCharacter(text, index);

    public static List<string> ParseArguments(string text, char separator, bool flag) => ConversionHelperMethods.SplitAtTopLevel(text, separator, flag);

    public static string Replace(string text, string find, string replacement, bool flag1, bool flag2) => ConversionHelperMethods.ReplaceInCode(text, find, replacement, flag1, flag2);

    public static string ReplaceWholeWord(string text, string word, string replacement, bool flag1, bool flag2) => ConversionHelperMethods.ReplaceInCode(text, word, replacement, flag1, flag2);

    public static bool IsStringLiteral(string text) => ConversionHelperMethods.IsSingleStringLiteral(text);
}
