/// <summary>Integer literal helpers used by CPlusHelperMethods; they forward to NumericLiteralHelper.</summary>
internal static class IntegerText
{
    public static bool IsInteger(string text) => NumericLiteralHelper.IsIntegerLiteral(text);

    public static int ToInt(string text) => NumericLiteralHelper.ParseIntegerLiteral(text);
}
