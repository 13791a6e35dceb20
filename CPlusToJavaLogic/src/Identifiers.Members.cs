global using IdentifierHelper = Identifiers;
global using Tokens = Identifiers;

/// <summary>
/// The names under which the callers use the identifier scanners of <see cref="Identifiers"/>.
/// </summary>
public static partial class Identifiers
{

    public static bool IsIdentifierStart(char character) => IsIdentifierStartChar(character);

    /// <summary>
    /// The identifier ending at endIndex (trailing whitespace skipped); "" before the start of
    /// the text.
    /// </summary>
    public static string PreviousWord(string source, int endIndex) => endIndex < 0 ? "" : GetIdentifierAtEnd(source, endIndex);

    /// <summary>
    /// True when the name starting at index (after any whitespace before it) is preceded by
    /// "::", "." or "-&gt;"; qualifierIndex is where that operator starts.
    /// </summary>
    public static bool IsPrecededByQualifier(string source, int index, out int qualifierIndex)
    {
        int i = index;
        while (i > 0 && (source[i - 1] == ' ' || source[i - 1] == '\t'))
            i--;
        return IsPrecededByMemberAccess(source, i, out qualifierIndex);
    }
}
