/// <summary>
/// Bracket-matching helpers used by CPlusToCSharpTwo, under its own names. Each forwards to the
/// shared bracket helpers in Brackets.
/// </summary>
internal static class StringHelpers
{
    public static int GetPositionOfCloseCharacter(string text, int openIndex) => Brackets.FindClosing(text, openIndex);

    public static int GetPositionOfCloseBracket(string text, int openIndex) => Brackets.FindClosing(text, openIndex);

    public static int GetPositionOfCloseAngle(string text, int openIndex) => Brackets.FindClosingAngleBracket(text, openIndex);

    public static int GetPositionOfOpenCharacter(string text, int closeIndex) => Brackets.FindOpening(text, closeIndex);

    public static string GetTextBetween(string text, int openIndex, int closeIndex) => Brackets.RawContents(text, openIndex, closeIndex);

    public static string GetTrimmedTextBetween(string text, int openIndex, int closeIndex) => GetTextBetween(text, openIndex, closeIndex).Trim();
}
