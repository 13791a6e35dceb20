/// <summary>Text helpers used by Symbol and SymbolRelated, under their own names.</summary>
internal static class StringExtensions
{
    /// <summary>Put before a statement added after the current one, to separate the two.</summary>
    public const string StatementSeparator = " ";

    public static int IndexOfCode(string text, char find, int startIndex) => ConversionHelperMethods.IndexOfOutsideLiterals(text, find, startIndex);

    public static void NormalizeSpaces(ref string text) => StringHelper.NormalizeSpacing(ref text);
}
