/// <summary>
/// Reads one template argument of a type name such as "std::map&lt;int, Foo&gt;", either as
/// written or converted to a Java type argument.
/// </summary>
internal sealed class TypeArgumentLookup
{
    public static TypeArgumentLookup Instance { get; } = new TypeArgumentLookup();

    private TypeArgumentLookup()
    {
    }

    /// <summary>
    /// The template argument at index, e.g. "Foo" for index 1 of "std::map&lt;int, Foo*&gt;";
    /// "" when there is none.
    /// </summary>
    public string GetTypeArgument(string typeName, int index)
    {
        int openAngle = typeName.IndexOf('<');
        if (openAngle == -1 || !typeName.TrimEnd().EndsWith('>'))
            return "";
        return TemplateArgs.GetTemplateArgAtIndex(typeName.Substring(openAngle).TrimEnd(), index);
    }

    /// <summary>
    /// The template argument at index as a Java type argument: "int" becomes "Integer".
    /// </summary>
    public string GetConvertedTypeArgument(string typeName, int index)
    {
        string typeArgument = "<" + GetTypeArgument(typeName, index) + ">";
        if (typeArgument.Length == 2)
            return "";
        TypeConversion.ConvertType(ref typeArgument);
        return typeArgument.Substring(1, typeArgument.Length - 2);
    }
}
