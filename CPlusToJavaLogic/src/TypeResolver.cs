using System.Collections.Generic;

/// <summary>Answers questions about type names and the types of simple expressions.</summary>
internal static class TypeResolver
{
    private static readonly HashSet<string> fundamentalTypes = new HashSet<string>
    {
        "bool", "boolean", "short", "int", "long", "long long", "float", "double", "long double", "signed", "unsigned",
        "unsigned short", "unsigned int", "unsigned long", "unsigned long long", "signed char", "unsigned char",
        "size_t", "ptrdiff_t", "int8_t", "int16_t", "int32_t", "int64_t", "uint8_t", "uint16_t", "uint32_t", "uint64_t",
        "byte", "void", "Integer", "Long", "Short", "Double", "Float", "Boolean", "Byte"
    };

    private static readonly HashSet<string> charTypes = new HashSet<string> { "char", "wchar_t", "char8_t", "char16_t", "char32_t", "Character" };

    private static readonly HashSet<string> stringTypes = new HashSet<string> { "std::string", "string", "std::wstring", "wstring", "String", "java.lang.String", "std::u16string", "std::u32string" };

    private static readonly HashSet<string> objectTypes = new HashSet<string>
    {
        "std::stringstream", "stringstream", "std::ostringstream", "ostringstream", "std::istringstream", "istringstream",
        "StringBuilder", "Object", "java.lang.Object", "std::any", "any"
    };

    // Library functions (qualified) that give a char.
    private static readonly HashSet<string> charFunctions = new HashSet<string>
    {
        "std::toupper", "std::tolower", "Character.toUpperCase", "Character.toLowerCase", "Character.forDigit"
    };

    /// <summary>
    /// String, Char, FundamentalType (numbers and bool), Object (library classes constructed with
    /// "new T()") or None (anything else: user types, unknown names).
    /// </summary>
    public static UserDefinedTypeKind GetCategory(string typeName)
    {
        string name = Bare(typeName);
        if (name.Length == 0)
        {
            return UserDefinedTypeKind.None;
        }
        if (stringTypes.Contains(name))
        {
            return UserDefinedTypeKind.String;
        }
        if (charTypes.Contains(name))
        {
            return UserDefinedTypeKind.Char;
        }
        if (fundamentalTypes.Contains(name))
        {
            return UserDefinedTypeKind.FundamentalType;
        }
        if (objectTypes.Contains(name))
        {
            return UserDefinedTypeKind.Object;
        }
        return UserDefinedTypeKind.None;
    }

    /// <summary>The Java type name of a category ("char", "String", "Object"), or "".</summary>
    public static string GetTypeName(UserDefinedTypeKind category)
    {
        switch (category)
        {
            case UserDefinedTypeKind.Char:
                return "char";
            case UserDefinedTypeKind.String:
                return "String";
            case UserDefinedTypeKind.Object:
                return "Object";
            default:
                return "";
        }
    }

    /// <summary>True for an optional type in dotted form ("std.optional", "Optional").</summary>
    public static bool IsOptionalType(string typeName)
    {
        string name = (typeName ?? "").Trim();
        TemplateArgs.RemoveIndexingTemplate(ref name);
        return name == "std.optional" || name == "boost.optional" || name == "Optional" || name == "java.util.Optional";
    }

    /// <summary>True when a qualified function name is a library function that returns a char.</summary>
    public static bool ReturnsChar(string functionName)
    {
        return charFunctions.Contains((functionName ?? "").Trim());
    }

    /// <summary>The simple name of a type: "ns::A&lt;int&gt;*" gives "A".</summary>
    public static string GetBaseTypeName(string typeText)
    {
        string name = (typeText ?? "").Trim();
        TemplateArgs.RemoveIndexingTemplate(ref name);
        name = name.TrimEnd('*', '&', ' ', '[', ']');
        int separator = System.Math.Max(name.LastIndexOf('.'), name.LastIndexOf(':'));
        return separator > -1 ? name.Substring(separator + 1).Trim() : name.Trim();
    }

    /// <summary>
    /// The expression written before the "." at dotIndex: "a.b.c" and the last dot give "a.b";
    /// calls and indexes are kept whole ("get(x).y" gives "get(x)"). "" when there is none.
    /// </summary>
    public static string GetQualifierBefore(string text, int dotIndex, QualifierOptions options)
    {
        int i = dotIndex - 1;
        while (i >= 0 && text[i] == ' ')
        {
            i--;
        }
        int end = i + 1;
        while (i >= 0)
        {
            char c = text[i];
            if (c == ')' || c == ']' || c == '>')
            {
                // The arrow of "it->second", and a bracket with no opening one, end the qualifier.
                int open = c == '>' && i > 0 && text[i - 1] == '-' ? -1 : Brackets.FindOpening(text, i);
                if (open < 0)
                {
                    break;
                }
                i = open - 1;
                continue;
            }
            if (char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == ':')
            {
                i--;
                continue;
            }
            break;
        }
        return end > i + 1 ? text.Substring(i + 1, end - i - 1).Trim() : "";
    }

    /// <summary>
    /// The index of the "(" that follows the name at nameIndex, skipping type arguments written
    /// between them ("new A&lt;int&gt;(1)"), which are returned; -1 when no "(" follows.
    /// </summary>
    public static int FindOpeningParenthesis(string text, int nameIndex, string name, out string typeArguments)
    {
        typeArguments = "";
        if (nameIndex < 0)
        {
            return -1;
        }
        int i = nameIndex + name.Length;
        while (i < text.Length && text[i] == ' ')
        {
            i++;
        }
        if (i < text.Length && text[i] == '<')
        {
            int depth = 0;
            int start = i;
            for (; i < text.Length; i++)
            {
                if (text[i] == '<')
                {
                    depth++;
                }
                else if (text[i] == '>')
                {
                    depth--;
                    if (depth == 0)
                    {
                        break;
                    }
                }
            }
            if (i >= text.Length)
            {
                return -1;
            }
            typeArguments = text.Substring(start, i - start + 1);
            i++;
            while (i < text.Length && text[i] == ' ')
            {
                i++;
            }
        }
        return i < text.Length && text[i] == '(' ? i : -1;
    }

    /// <summary>
    /// The type of a variable (possibly "this->" or "this." qualified) as declared: its name
    /// without "std::" and pointer marks, its type arguments and its array part.
    /// </summary>
    public static bool TryGetExpressionType(string expression, out string typeName, out string typeArguments, out string arrayPart, bool allowCalls, bool allowMembers)
    {
        typeName = "";
        typeArguments = "";
        arrayPart = "";
        string name = (expression ?? "").Trim();
        if (name.StartsWith("this->"))
        {
            name = name.Substring("this->".Length).Trim();
        }
        else if (name.StartsWith("this."))
        {
            name = name.Substring("this.".Length).Trim();
        }
        if (name.StartsWith('*'))
        {
            name = name.TrimStart('*').Trim();
        }
        if (name.Length == 0)
        {
            return false;
        }
        foreach (char c in name)
        {
            if (!(char.IsLetterOrDigit(c) || c == '_'))
            {
                return false;
            }
        }
        string declared = SymbolTable.Instance.GetVariableType(name, true);
        if (declared.Length == 0)
        {
            return false;
        }
        string type = declared.Trim();
        while (type.EndsWith(']'))
        {
            int open = type.LastIndexOf('[');
            if (open == -1)
            {
                break;
            }
            arrayPart = type.Substring(open) + arrayPart;
            type = type.Substring(0, open).TrimEnd();
        }
        int angle = type.IndexOf('<');
        if (angle > -1 && type.EndsWith('>'))
        {
            typeArguments = type.Substring(angle);
            type = type.Substring(0, angle).TrimEnd();
        }
        type = type.TrimEnd('*', '&', ' ');
        if (type.StartsWith("const "))
        {
            type = type.Substring("const ".Length).Trim();
        }
        if (type.StartsWith("std::") || type.StartsWith("java.util."))
        {
            string target = CollectionTypes.ToTargetName(type.StartsWith("std::") ? type : CollectionTypes.ToCPlusName(type));
            type = target.Length > 0 ? target : type;
        }
        typeName = type;
        return typeName.Length > 0;
    }

    private static string Bare(string typeName)
    {
        string name = (typeName ?? "").Trim();
        if (name.StartsWith("const "))
        {
            name = name.Substring("const ".Length).Trim();
        }
        TemplateArgs.RemoveIndexingTemplate(ref name);
        return name.TrimEnd('*', '&', ' ');
    }
}

/// <summary>Small adjustments of type texts.</summary>
internal static class TypeAdjuster
{
    private static readonly Dictionary<string, string> javaTypes = new Dictionary<string, string>
    {
        { "bool", "boolean" }, { "std::string", "String" }, { "string", "String" }, { "std::wstring", "String" },
        { "wchar_t", "char" }, { "unsigned char", "byte" }, { "signed char", "byte" }, { "int8_t", "byte" },
        { "uint8_t", "byte" }, { "int16_t", "short" }, { "uint16_t", "short" }, { "int32_t", "int" },
        { "uint32_t", "int" }, { "unsigned int", "int" }, { "unsigned", "int" }, { "unsigned short", "short" },
        { "long long", "long" }, { "unsigned long", "long" }, { "unsigned long long", "long" }, { "int64_t", "long" },
        { "uint64_t", "long" }, { "size_t", "long" }, { "long double", "double" }
    };

    /// <summary>
    /// Tidies a line before it is classified: runs of spaces and tabs outside literals become one
    /// space, and trailing spaces go.
    /// </summary>
    public static void Normalize(ref string line) => StringHelper.NormalizeSpacing(ref line);

    /// <summary>
    /// The Java type of a (single) type argument list's element: "&lt;std::string&gt;" gives
    /// "String", "&lt;bool&gt;" gives "boolean"; pointer marks are dropped.
    /// </summary>
    public static string ToTargetType(string typeArguments)
    {
        string text = (typeArguments ?? "").Trim();
        if (text.StartsWith('<') && text.EndsWith('>'))
        {
            text = text.Substring(1, text.Length - 2).Trim();
        }
        text = text.TrimEnd('*', '&', ' ');
        if (text.StartsWith("const "))
        {
            text = text.Substring("const ".Length).Trim();
        }
        if (javaTypes.TryGetValue(text, out string javaType))
        {
            return javaType;
        }
        int angle = text.IndexOf('<');
        string baseName = angle > -1 ? text.Substring(0, angle).TrimEnd() : text;
        string collection = CollectionTypes.ToTargetName(baseName);
        if (collection.Length > 0)
        {
            return collection + (angle > -1 ? text.Substring(angle) : "");
        }
        return text.Replace("::", ".");
    }

    /// <summary>One type of a pair's type arguments: index 0 the key ("first"), 1 the value ("second").</summary>
    public static string GetPairElementType(string typeArguments, int pairIndex)
    {
        IReadOnlyList<string> arguments = TypeArgumentUtilities.SplitTypeArguments(typeArguments);
        if (pairIndex < 0 || pairIndex >= arguments.Count)
        {
            return typeArguments;
        }
        return "<" + arguments[pairIndex] + ">";
    }
}

/// <summary>Resolves type aliases (typedef and using) to the types they name.</summary>
internal static class TypeAliases
{
    /// <summary>
    /// The types an alias stands for, following chains of aliases ("typedef A B; typedef B C;"
    /// resolves C to B and A); empty when the name is no alias.
    /// </summary>
    public static IReadOnlyList<string> Resolve(string typeName, string context)
    {
        List<string> result = new List<string>();
        string current = typeName;
        for (int depth = 0; depth < 16; depth++)
        {
            TypeEntry entry = null;
            if (!string.IsNullOrEmpty(context))
            {
                entry = SymbolTable.Instance.FindType(context.Replace(".", "::") + "::" + current);
            }
            entry ??= SymbolTable.Instance.FindType(current);
            if (entry == null || string.IsNullOrEmpty(entry.Type) || entry.Type == current || result.Contains(entry.Type))
            {
                break;
            }
            result.Add(entry.Type);
            current = entry.Type;
        }
        return result;
    }
}

/// <summary>Normalizes operator method names in headers.</summary>
internal static class OperatorConversion
{
    /// <summary>
    /// Removes the spaces in an operator name before the parameter list ("operator ==" becomes
    /// "operator==", "operator [ ]" becomes "operator[]"). Returns true when the line changed.
    /// </summary>
    public static bool ConvertOperatorName(ref string line, int openParen)
    {
        int operatorIndex = line.LastIndexOf("operator", System.Math.Max(0, openParen - 1), System.StringComparison.Ordinal);
        if (operatorIndex == -1 || openParen <= operatorIndex)
        {
            return false;
        }
        int nameStart = operatorIndex + "operator".Length;
        if (nameStart < line.Length && (char.IsLetterOrDigit(line[nameStart]) || line[nameStart] == '_'))
        {
            // "operatorX" is an ordinary name, not an operator.
            return false;
        }
        string symbol = line.Substring(nameStart, openParen - nameStart);
        if (symbol.Trim().Length > 0 && char.IsLetter(symbol.Trim()[0]))
        {
            return false;
        }
        string compact = symbol.Replace(" ", "").Replace("\t", "");
        if (compact == symbol)
        {
            return false;
        }
        line = line.Substring(0, nameStart) + compact + line.Substring(openParen);
        return true;
    }
}

/// <summary>Array bracket notation of the target language.</summary>
internal static class ArrayNotation
{
    /// <summary>The brackets of an array of arrays with the given rank ("[][]" for 2); in Java this is also the rectangular form.</summary>
    public static string JaggedBrackets(int rank)
    {
        return rank <= 0 ? "" : new System.Text.StringBuilder().Insert(0, "[]", rank).ToString();
    }
}
