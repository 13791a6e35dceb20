internal static class Indentation
{
    /// <summary>One level of indentation (the converter's indent unit, FirstPassHelpers.IndentUnit).</summary>
    public static string Unit => FirstPassHelpers.IndentUnit;
}
