/// <summary>
/// The Java method names that overloaded C++ operators are converted to, and the operators'
/// arity and associativity.
/// </summary>
internal static class OperatorMethods
{
    public static string GetMethodName(OperatorKind kind)
    {
        switch (kind)
        {
            case OperatorKind.OpAddition:
                return "add";
            case OperatorKind.OpEquality:
                return "equalsTo";
            case OperatorKind.OpInequality:
                return "notEqualsTo";
            case OperatorKind.OpAssignment:
                return "copyFrom";
            case OperatorKind.OpPlusEquals:
                return "addAssign";
            case OperatorKind.OpMinusEquals:
                return "subtractAssign";
            case OperatorKind.OpMultiplyEquals:
                return "multiplyAssign";
            case OperatorKind.OpDivideEquals:
                return "divideAssign";
            case OperatorKind.OpModulusEquals:
                return "remainderAssign";
            case OperatorKind.OpIncrement:
            case OperatorKind.OpPreIncrement:
            case OperatorKind.OpPostIncrement:
                return "increment";
            case OperatorKind.OpDecrement:
            case OperatorKind.OpPreDecrement:
            case OperatorKind.OpPostDecrement:
                return "decrement";
            case OperatorKind.OpDereference:
                return "dereference";
            case OperatorKind.OpIndirection:
                return "pointerAccess";
            default:
                // Other operators: the kind name without its "Op" prefix, in camel case
                // ("OpSubtraction" gives "subtraction").
                string name = kind.ToString();
                if (name.StartsWith("Op") && name.Length > 2)
                    name = name.Substring(2);
                return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }
    }

    /// <summary>
    /// The method replacing an explicit conversion operator to typeName: "int" gives "toInt",
    /// "std::string" gives "toString", "unsigned long" gives "toUnsignedLong".
    /// </summary>
    public static string GetCastMethodName(string typeName)
    {
        string simpleName = CPlusConversionValueTypesHelper.GetSimpleTypeName(typeName);
        TemplateArgs.RemoveIndexingTemplate(ref simpleName);
        if (simpleName.Length == 0)
            return "toValue";
        return "to" + char.ToUpperInvariant(simpleName[0]) + simpleName.Substring(1);
    }

    public static bool IsUnary(OperatorKind kind)
    {
        switch (kind)
        {
            case OperatorKind.OpIncrement:
            case OperatorKind.OpDecrement:
            case OperatorKind.OpPreIncrement:
            case OperatorKind.OpPostIncrement:
            case OperatorKind.OpPreDecrement:
            case OperatorKind.OpPostDecrement:
            case OperatorKind.OpDereference:
            case OperatorKind.OpIndirection:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Assignment operators and prefix unary operators group right to left; all others left to
    /// right.
    /// </summary>
    public static OperatorAssociativity GetAssociativity(OperatorKind kind)
    {
        switch (kind)
        {
            case OperatorKind.OpAssignment:
            case OperatorKind.OpPlusEquals:
            case OperatorKind.OpMinusEquals:
            case OperatorKind.OpMultiplyEquals:
            case OperatorKind.OpDivideEquals:
            case OperatorKind.OpModulusEquals:
            case OperatorKind.OpPreIncrement:
            case OperatorKind.OpPreDecrement:
            case OperatorKind.OpDereference:
                return OperatorAssociativity.RightToLeft;
            default:
                return OperatorAssociativity.LeftToRight;
        }
    }

    public static readonly (string Symbol, OperatorKind Kind)[] Symbols =
    {
        ("==", OperatorKind.OpEquality), ("!=", OperatorKind.OpInequality), ("+=", OperatorKind.OpPlusEquals),
        ("-=", OperatorKind.OpMinusEquals), ("*=", OperatorKind.OpMultiplyEquals), ("/=", OperatorKind.OpDivideEquals),
        ("%=", OperatorKind.OpModulusEquals), ("=", OperatorKind.OpAssignment), ("+", OperatorKind.OpAddition),
        ("->", OperatorKind.OpIndirection)
    };

    /// <summary>
    /// The overload a C++ operator member declares ("operator+=", "operator int"), or null for an
    /// operator with no Java method. "++" and "--" with a parameter are the postfix forms, a "*"
    /// without one is the dereference; another takes the parameters of a member (a friend
    /// "operator+(a, b)" is none).
    /// </summary>
    public static OperatorOverload FromMemberName(string memberName, int parameterCount)
    {
        string symbol = memberName.Substring("operator".Length).Trim();
        if (symbol.Length > 0 && Identifiers.IsIdentifierStart(symbol[0]))
            return new OperatorOverload(symbol);
        if (symbol == "++" || symbol == "--")
            return new OperatorOverload(parameterCount == 1 ? (symbol == "++" ? OperatorKind.OpPostIncrement : OperatorKind.OpPostDecrement) : (symbol == "++" ? OperatorKind.OpPreIncrement : OperatorKind.OpPreDecrement));
        if (symbol == "*" && parameterCount == 0)
            return new OperatorOverload(OperatorKind.OpDereference);
        foreach ((string text, OperatorKind kind) in Symbols)
        {
            if (text == symbol && CPlusToJavaLogic.CPlusCodeAnalysis.IsValidOperatorParameterCount(symbol, parameterCount))
                return new OperatorOverload(kind);
        }
        return null;
    }
}
