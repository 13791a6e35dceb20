/// <summary>
/// What the conversion of the current file has defined so far.
/// </summary>
internal static class Conversion_Session
{
    /// <summary>
    /// The #define macros of the file being converted.
    /// </summary>
    public static CPlusToCSharpLogic.GlobalMacros DefinedMacros => CPlusToCSharpLogic.GlobalMacros.Current;
}
