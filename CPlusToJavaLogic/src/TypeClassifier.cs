/// <summary>
/// Classifies type names for VariableTypeInfo.
/// </summary>
internal static class TypeClassifier
{
    /// <summary>
    /// The operator characters after which an enum operand must be turned into its int value
    /// (arithmetic, bitwise and comparison operators).
    /// </summary>
    public static readonly char[] OperatorCharacters = { '+', '-', '*', '/', '%', '&', '|', '^', '<', '>' };

    private static readonly string[] NullableWrappers = { "std::optional", "optional", "java.util.Optional", "Optional", "boost::optional", "Nullable", "System.Nullable" };

    private static readonly string[] ImmutableTypes =
    {
        "String", "java.lang.String", "Integer", "Long", "Short", "Byte", "Character", "Boolean", "Float", "Double",
        "java.math.BigInteger", "java.math.BigDecimal", "BigInteger", "BigDecimal", "Object", "java.lang.Object",
        "std::string", "string", "std::wstring", "wstring", "std::string_view", "string_view"
    };

    /// <summary>True for std::optional (also through typedefs) and the Java/C# types it maps to.</summary>
    public static bool IsNullableWrapper(string typeName)
    {
        string name = (typeName ?? "").Trim();
        return System.Array.IndexOf(NullableWrappers, name) > -1 || name.Length > 0 && CPlusCodeAnalysis.IsNullableType(name);
    }

    /// <summary>
    /// True for types whose values cannot change after creation (strings, boxed numbers, the
    /// built-in value types), so assigning one needs no copy.
    /// </summary>
    public static bool IsImmutable(string typeName)
    {
        string name = (typeName ?? "").Trim();
        if (System.Array.IndexOf(ImmutableTypes, name) > -1)
            return true;
        BasicType basicType = TypeHelper.TypeFromName(name);
        return basicType != BasicType.None;
    }
}
