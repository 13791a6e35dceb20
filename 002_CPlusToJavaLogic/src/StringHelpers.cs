/// <summary>
/// Bracket-matching helpers used by CPlusToCSharpTwo, under its own names. Each forwards to the
/// shared bracket helpers in _g132.
/// </summary>
internal static class StringHelpers
{
    public static int GetPositionOfCloseCharacter(string text, int openIndex) => _g132._g137(text, openIndex);

    public static int GetPositionOfCloseBracket(string text, int openIndex) => _g132._g137(text, openIndex);

    public static int GetPositionOfCloseAngle(string text, int openIndex) => _g132._g155(text, openIndex);

    public static int GetPositionOfOpenCharacter(string text, int closeIndex) => _g132._g138(text, closeIndex);

    public static string GetTextBetween(string text, int openIndex, int closeIndex) => _g132._g134(text, openIndex, closeIndex);

    public static string GetTrimmedTextBetween(string text, int openIndex, int closeIndex) => GetTextBetween(text, openIndex, closeIndex).Trim();
}
