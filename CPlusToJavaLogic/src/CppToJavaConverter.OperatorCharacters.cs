public static partial class CppToJavaConverter
{
    /// <summary>The characters that can follow the operator keyword (same as OperatorChars).</summary>
    private static char[] OperatorCharacters => OperatorChars;
}
