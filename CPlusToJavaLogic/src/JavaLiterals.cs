internal static class JavaLiterals
{
    /// <summary>The Java empty string literal.</summary>
    public const string EmptyString = "\"\"";
}
