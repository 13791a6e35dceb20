public static partial class _g367
{
    /// <summary>The characters that can follow the operator keyword (same as OperatorChars).</summary>
    private static char[] OperatorCharacters => OperatorChars;
}
