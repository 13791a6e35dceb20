/// <summary>Numeric literal test used by VariableTypeInfo.</summary>
internal static class NumericLiterals
{
    public static bool IsIntegerLiteral(string text) => IntegerText.IsInteger(text);
}
