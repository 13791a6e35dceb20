/// <summary>
/// Type-text questions shared by the operator and template code, answered by CppTypeName,
/// ExpressionHelper and TypeHelper.
/// </summary>
internal static class Common
{
    public static CppTypeName ParseTypeName(string typeText) => CppTypeName.Parse(typeText);

    /// <summary>
    /// True when the expression is a string: a string literal, a string variable, or a
    /// combination such as "a" + b.
    /// </summary>
    public static bool IsStringExpression(string expression) => TypeHelper.GetExpressionType(expression, true) == BasicType.String;

    /// <summary>
    /// Splits type text such as "map&lt;int, Foo&gt;[]" into "map", "&lt;int, Foo&gt;" and "[]".
    /// Returns false when the text does not start with a type name. With allowPointer unset a
    /// pointer type ("Foo*") is rejected; with allowConst unset so is a const-qualified one.
    /// </summary>
    public static bool TryParseTypeParts(string typeText, out string name, out string templateArguments, out string arraySuffix, bool allowPointer, bool allowConst)
    {
        name = "";
        templateArguments = "";
        arraySuffix = "";
        string text = (typeText ?? "").Trim();
        if (text.Length == 0 || (!allowPointer && text.EndsWith('*')))
            return false;
        CppTypeName parsed = CppTypeName.Parse(text);
        if (parsed.IsConst && !allowConst)
            return false;
        ExpressionHelper.SplitType(text, out name, out templateArguments, out arraySuffix);
        return name.Length > 0 && (char.IsLetter(name[0]) || name[0] == '_' || name[0] == ':');
    }
}
