global using GenericParameter = TemplateParameter;
global using TypeParameterInfo = TemplateParameter;

using System.Collections.Generic;

/// <summary>
/// One parameter of a function, constructor or template, read from its declaration text
/// ("const std::vector&lt;T&gt;&amp; items = {}"): name, type, type arguments and modifiers, and
/// how it relates to the template parameters of its function.
/// </summary>
internal sealed class TemplateParameter
{
    private static readonly HashSet<string> builtInTypes = new HashSet<string>
    {
        "bool", "char", "wchar_t", "char8_t", "char16_t", "char32_t", "short", "int", "long", "float", "double",
        "signed", "unsigned", "void", "size_t", "int8_t", "int16_t", "int32_t", "int64_t", "uint8_t",
        "uint16_t", "uint32_t", "uint64_t", "byte", "boolean", "String", "std::string", "string"
    };

    private static readonly Dictionary<string, string> boxedNames = new Dictionary<string, string>
    {
        { "bool", "Boolean" }, { "boolean", "Boolean" }, { "char", "Character" }, { "wchar_t", "Character" },
        { "short", "Short" }, { "int", "Integer" }, { "long", "Long" }, { "float", "Float" },
        { "double", "Double" }, { "byte", "Byte" }, { "size_t", "Long" }
    };

    /// <summary>A generic parameter known only by name ("T").</summary>
    public TemplateParameter(string name) : this(name, "", "", "", null)
    {
    }

    /// <summary>
    /// Reads a parameter declaration; templateParameterNames are the template parameters of the
    /// function it belongs to (may be null).
    /// </summary>
    public static TemplateParameter FromDeclaration(string declaration, IReadOnlyList<string> templateParameterNames)
    {
        string text = (declaration ?? "").Trim();
        int equals = MethodHeaderReader.IndexOfTopLevel(text, '=', 0);
        if (equals > -1)
        {
            text = text.Substring(0, equals).Trim();
        }
        int end = text.Length;
        while (end > 0 && (char.IsLetterOrDigit(text[end - 1]) || text[end - 1] == '_'))
        {
            end--;
        }
        string name = text.Substring(end);
        string typePart = text.Substring(0, end).Trim();
        if (typePart.Length == 0)
        {
            // Only a type was written ("int"): the parameter has no name.
            typePart = name;
            name = "";
        }
        string modifiers = "";
        foreach (string word in new[] { "const ", "volatile " })
        {
            if (typePart.StartsWith(word))
            {
                modifiers += word;
                typePart = typePart.Substring(word.Length).Trim();
            }
        }
        string suffix = "";
        while (typePart.Length > 0 && (typePart.EndsWith("&") || typePart.EndsWith("*") || typePart.EndsWith(" ") || typePart.EndsWith("const")))
        {
            if (typePart.EndsWith("const"))
            {
                typePart = typePart.Substring(0, typePart.Length - "const".Length);
                continue;
            }
            suffix = typePart[typePart.Length - 1] + suffix;
            typePart = typePart.Substring(0, typePart.Length - 1);
        }
        modifiers += suffix.Trim();
        string typeArguments = "";
        int angle = typePart.IndexOf('<');
        if (angle > -1)
        {
            typeArguments = typePart.Substring(angle).Trim();
            typePart = typePart.Substring(0, angle).Trim();
        }
        return new TemplateParameter(name, typePart, typeArguments, modifiers.Trim(), templateParameterNames);
    }

    private TemplateParameter(string name, string typeName, string typeArguments, string modifiers, IReadOnlyList<string> templateParameterNames)
    {
        Name = name ?? "";
        TypeName = typeName ?? "";
        TemplateArguments = typeArguments ?? "";
        Modifiers = modifiers ?? "";
        // Where the parameter's type refers to a template parameter of the function.
        TemplateArgs.MatchTemplateArg(templateParameterNames, TypeName, TemplateArguments, out int typeIndex, out int typeArgIndex);
        ArgumentInfo = new TypeArgumentInfo(typeIndex, typeArgIndex, -1, -1);
    }

    /// <summary>The parameter name (for a generic parameter, the type parameter's name).</summary>
    public string Name { get; }
    /// <summary>The type name without type arguments or modifiers.</summary>
    public string TypeName { get; }
    /// <summary>The type argument list, with its angle brackets ("" if none).</summary>
    public string TemplateArguments { get; }
    /// <summary>The modifiers ("const", "&amp;", "*") written with the type.</summary>
    public string Modifiers { get; }
    public TypeArgumentInfo ArgumentInfo { get; }

    public bool IsReference => Modifiers.Contains('&');
    public bool IsPointer => Modifiers.Contains('*');
    public bool IsConst => Modifiers.StartsWith("const");
    /// <summary>True for a built-in (fundamental or string) type.</summary>
    public bool IsBuiltIn => builtInTypes.Contains(TypeName) || builtInTypes.Contains(TypeName.Replace("unsigned ", "").Replace("signed ", ""));
    /// <summary>The wrapper class of a primitive type ("int" gives "Integer"); other types are unchanged.</summary>
    public string BoxedTypeName => boxedNames.TryGetValue(TypeName.Replace("unsigned ", "").Replace("signed ", "").Trim(), out string boxed) ? boxed : TypeName;
    /// <summary>The type a reference parameter refers to, in its boxed form.</summary>
    public string ReferencedTypeName => IsBuiltIn ? BoxedTypeName : TypeName + TemplateArguments;
    /// <summary>The RefObject holder type through which a reference parameter is passed.</summary>
    public string HolderTypeName => HelperClasses.RefObjectClassNamePackageQualified + "<" + ReferencedTypeName + ">";
    /// <summary>True for a standard container of a built-in element type ("std::vector&lt;int&gt;").</summary>
    public bool IsValueTypeContainer
    {
        get
        {
            if (TemplateArguments.Length == 0)
            {
                return false;
            }
            IReadOnlyList<string> arguments = TypeArgumentUtilities.SplitTypeArguments(TemplateArguments);
            return arguments.Count == 1 && boxedNames.ContainsKey(arguments[0]);
        }
    }
    public UserDefinedTypeKind Category
    {
        get
        {
            if (TypeName.Length == 0)
            {
                return UserDefinedTypeKind.None;
            }
            if (TypeName == "char" || TypeName == "wchar_t")
            {
                return IsPointer ? UserDefinedTypeKind.String : UserDefinedTypeKind.Char;
            }
            if (TypeName == "std::string" || TypeName == "string" || TypeName == "std::wstring" || TypeName == "wstring")
            {
                return UserDefinedTypeKind.String;
            }
            if (ArgumentInfo.TypeIndex > -1)
            {
                return UserDefinedTypeKind.TemplateTypeParameter;
            }
            if (IsBuiltIn)
            {
                return UserDefinedTypeKind.FundamentalType;
            }
            UserTypeInfo userType = CPlusToJavaLogic.ClassMembers.Instance.GetUserType(TypeName, -1);
            return userType != null ? userType.Kind : UserDefinedTypeKind.ClassicUserDefinedType;
        }
    }
    /// <summary>The parameter's type as a type descriptor.</summary>
    public TypeDescriptor TypeInfo => TypeName.Length == 0 ? null : new TypeDescriptor(TypeName, TemplateArguments, Modifiers, false);
}
