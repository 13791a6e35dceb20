/// <summary>
/// Text helpers used by FunctionConverter, under its own names. Each forwards to the shared
/// string (ConversionHelperMethods, StringSplicer) or bracket (Brackets) helpers.
/// </summary>
internal static class StringHelperFunctions
{
    /// <summary>The first non-whitespace character at or after index.</summary>
    public static char CharAtIgnoringWhitespace(string text, int index) => ConversionHelperMethods.NextNonWhitespaceCharacter(text, index);

    /// <summary>The index of the bracket that closes the one at openIndex, or -1.</summary>
    public static int IndexOfSpecific(string text, int openIndex) => Brackets.FindClosing(text, openIndex);

    /// <summary>The text between the brackets at openIndex and closeIndex.</summary>
    public static string Substring(string text, int openIndex, int closeIndex) => Brackets.RawContents(text, openIndex, closeIndex);

    /// <summary>Replaces length characters at startIndex with replacement.</summary>
    public static string Remove(string text, int startIndex, int length, string replacement) => StringSplicer.SpliceRange(text, startIndex, length, replacement);

    public static string Remove(string text, int startIndex, int length, char replacement) => StringSplicer.SpliceRange(text, startIndex, length, replacement.ToString());

    public static void RemoveDoubleSpaces(ref string text) => StringHelper.NormalizeSpacing(ref text);
}
