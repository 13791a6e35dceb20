/*
 * Maps C++ and Java type names, and the text of simple expressions, to a BasicType, and answers
 * questions that follow from it. Type names are normalized, looked up in the static name table
 * and, on a miss, followed through typedefs held by SymbolTable.Instance. Expressions lose their
 * enclosing parentheses and are then read as a literal, a cast, a variable or an element access;
 * CompoundExpressionType splits arithmetic at top-level operators and keeps the widest operand
 * type. TryGetDeclaredType splits a variable's declared type into its base name, its pointer or
 * reference marks and its array suffix. Every symbol-table lookup goes through "?.", so with no
 * table the answers fall back to None or "". The global alias lets every file of the project use
 * SafeTypes as another name for this class.
 */
global using SafeTypes = TypeHelper;

using System.Collections.Generic;

/// <summary>
/// Questions about C++ type names and simple expressions: which basic type they are, their Java
/// spelling, whether they are numeric. Variable types come from the symbol table
/// (SymbolTable.Instance). SafeTypes is the same class.
/// </summary>
internal static class TypeHelper
{
    /// <summary>
    /// Keys must match exactly, with the ordinal, case-sensitive comparison a Dictionary uses by
    /// default and single spaces between words, which NormalizeTypeName ensures. "long" and
    /// "unsigned long" map to the 32-bit Int kinds, and only the "long long" spellings map to Long.
    /// </summary>
    private static readonly Dictionary<string, BasicType> BasicTypeNames = new Dictionary<string, BasicType>
    {
        { "bool", BasicType.Boolean }, { "boolean", BasicType.Boolean }, { "Boolean", BasicType.Boolean }, { "BOOL", BasicType.Boolean },
        { "char", BasicType.Char }, { "wchar_t", BasicType.Char }, { "char8_t", BasicType.Char }, { "char16_t", BasicType.Char }, { "char32_t", BasicType.Char },
        { "TCHAR", BasicType.Char }, { "WCHAR", BasicType.Char }, { "Character", BasicType.Char },
        { "signed char", BasicType.SByte }, { "int8_t", BasicType.SByte }, { "std::int8_t", BasicType.SByte }, { "byte", BasicType.SByte }, { "Byte", BasicType.SByte },
        { "unsigned char", BasicType.Byte }, { "uint8_t", BasicType.Byte }, { "std::uint8_t", BasicType.Byte }, { "BYTE", BasicType.Byte }, { "std::byte", BasicType.Byte },
        { "short", BasicType.Short }, { "short int", BasicType.Short }, { "signed short", BasicType.Short }, { "signed short int", BasicType.Short },
        { "int16_t", BasicType.Short }, { "std::int16_t", BasicType.Short }, { "Short", BasicType.Short },
        { "unsigned short", BasicType.UnsignedShort }, { "unsigned short int", BasicType.UnsignedShort }, { "uint16_t", BasicType.UnsignedShort },
        { "std::uint16_t", BasicType.UnsignedShort }, { "WORD", BasicType.UnsignedShort },
        { "int", BasicType.Int }, { "signed", BasicType.Int }, { "signed int", BasicType.Int }, { "int32_t", BasicType.Int }, { "std::int32_t", BasicType.Int },
        { "long", BasicType.Int }, { "long int", BasicType.Int }, { "signed long", BasicType.Int }, { "Integer", BasicType.Int }, { "INT", BasicType.Int },
        { "unsigned", BasicType.UnsignedInt }, { "unsigned int", BasicType.UnsignedInt }, { "unsigned long", BasicType.UnsignedInt },
        { "unsigned long int", BasicType.UnsignedInt }, { "uint32_t", BasicType.UnsignedInt }, { "std::uint32_t", BasicType.UnsignedInt },
        { "size_t", BasicType.UnsignedInt }, { "std::size_t", BasicType.UnsignedInt }, { "DWORD", BasicType.UnsignedInt }, { "UINT", BasicType.UnsignedInt },
        { "long long", BasicType.Long }, { "long long int", BasicType.Long }, { "signed long long", BasicType.Long }, { "int64_t", BasicType.Long },
        { "std::int64_t", BasicType.Long }, { "__int64", BasicType.Long }, { "ptrdiff_t", BasicType.Long }, { "std::ptrdiff_t", BasicType.Long }, { "Long", BasicType.Long },
        { "unsigned long long", BasicType.UnsignedLong }, { "unsigned long long int", BasicType.UnsignedLong }, { "uint64_t", BasicType.UnsignedLong },
        { "std::uint64_t", BasicType.UnsignedLong }, { "unsigned __int64", BasicType.UnsignedLong },
        { "float", BasicType.Float }, { "Float", BasicType.Float },
        { "double", BasicType.Double }, { "long double", BasicType.Double }, { "Double", BasicType.Double },
        { "string", BasicType.String }, { "std::string", BasicType.String }, { "wstring", BasicType.String }, { "std::wstring", BasicType.String },
        { "u16string", BasicType.String }, { "std::u16string", BasicType.String }, { "u32string", BasicType.String }, { "std::u32string", BasicType.String },
        { "String", BasicType.String }, { "java.lang.String", BasicType.String }, { "CString", BasicType.String }, { "std::string_view", BasicType.String },
        { "string_view", BasicType.String }
    };

    /// <summary>The Java spelling of a basic type ("int", "boolean", "String"); "" for None (JavaTypeNames.JavaTypeName).</summary>
    public static string TypeName(BasicType type) => JavaTypeNames.JavaTypeName(type);

    /// <summary>
    /// The basic type a C++ or Java type name stands for ("unsigned int", "std::string", "Integer"),
    /// following typedefs known to the symbol table; None for other types.
    /// </summary>
    public static BasicType TypeFromName(string typeName)
    {
        // For example, "const unsigned  int&" loses "const " and "&", then its double space, and
        // is looked up as "unsigned int". A pointer mark is not stripped, so "int*" misses the
        // table.
        string name = NormalizeTypeName(typeName);
        if (name.Length == 0)
            return BasicType.None;
        if (BasicTypeNames.TryGetValue(name, out BasicType basicType))
            return basicType;

        // A typedef such as "typedef unsigned int uint;" resolves to its aliased type.
        TypeEntry entry = SymbolTable.Instance?.FindType(name);
        // The guard stops recursion on a typedef whose aliased type normalizes to its own name;
        // chains such as uint to "unsigned int" resolve one step per call.
        if (entry != null && entry.Type.Length > 0 && NormalizeTypeName(entry.Type) != name)
            return TypeFromName(entry.Type);
        return BasicType.None;
    }

    /// <summary>
    /// Char counts as integral; Boolean, String, Float, Double and None do not.
    /// </summary>
    public static bool IsIntegralType(BasicType type)
    {
        switch (type)
        {
            case BasicType.Char:
            case BasicType.SByte:
            case BasicType.Byte:
            case BasicType.Short:
            case BasicType.UnsignedShort:
            case BasicType.Int:
            case BasicType.UnsignedInt:
            case BasicType.Long:
            case BasicType.UnsignedLong:
                return true;
            default:
                return false;
        }
    }

    /// <summary>Integral or floating-point (char counts as numeric, bool does not).</summary>
    public static bool IsNumericType(BasicType type) => IsIntegralType(type) || type == BasicType.Float || type == BasicType.Double;

    /// <summary>
    /// The name goes through TypeFromName, so typedef names of numeric types count too.
    /// </summary>
    public static bool IsNumericType(string typeName) => IsNumericType(TypeFromName(typeName));

    /// <summary>
    /// The kind of a type name: String and Char for the string and character types, the symbol
    /// table's kind for declared types, FundamentalType for the other built-in types.
    /// </summary>
    public static TypeKind GetTypeKind(string typeName)
    {
        // String and Char are checked before the general fundamental case, so "std::string" gives
        // String rather than FundamentalType.
        BasicType basicType = TypeFromName(typeName);
        if (basicType == BasicType.String)
            return TypeKind.String;
        if (basicType == BasicType.Char)
            return TypeKind.Char;
        if (basicType != BasicType.None)
            return TypeKind.FundamentalType;

        string name = NormalizeTypeName(typeName);
        if (name == "Object" || name == "java.lang.Object")
            return TypeKind.Object;
        // Declared types and unknown names get whatever kind the symbol table reports, or None
        // when there is no table.
        return SymbolTable.Instance == null ? TypeKind.None : SymbolTable.Instance.GetTypeKind(name);
    }

    /// <summary>
    /// The basic type of a literal, of a variable known to the symbol table, or of a cast
    /// expression "(T)x"; None when it cannot be told.
    /// </summary>
    public static BasicType ExpressionType(string expression)
    {
        // Outer parentheses are removed only while the first '(' closes at the last character:
        // "((x))" becomes "x", but "(a)+(b)" stays whole because its first '(' closes at index 2.
        string text = (expression ?? "").Trim();
        while (text.Length > 1 && text[0] == '(' && FindClosing(text, 0) == text.Length - 1)
            text = text.Substring(1, text.Length - 2).Trim();
        if (text.Length == 0)
            return BasicType.None;

        if (text == "true" || text == "false")
            return BasicType.Boolean;
        // Plain, L, u8 and R string literals count as String.
        if (text[0] == '"' || text.StartsWith("L\"") || text.StartsWith("u8\"") || text.StartsWith("R\""))
            return BasicType.String;
        if (text[0] == '\'' || text.StartsWith("L'"))
            return BasicType.Char;
        // A number must start with a digit, or with '-' or '.' followed by a digit, as in "-3" or
        // ".5"; "-x" falls through to the later checks.
        if (char.IsDigit(text[0]) || (text[0] == '-' || text[0] == '.') && text.Length > 1 && char.IsDigit(text[1]))
            return NumberLiteralType(text);

        // Casts are tried before variables; a cast to a type with no basic type, such as "(Foo)x",
        // falls through and is then read by the later checks.
        if (TryRemoveLeadingCast(text, out string operand, out _, out string castType, false, false) && operand.Length > 0)
        {
            BasicType castBasicType = TypeFromName(castType);
            if (castBasicType != BasicType.None)
                return castBasicType;
        }

        // The declared type goes through TypeFromName, so a pointer type such as "int*" gives
        // None.
        if (IsIdentifierText(text))
        {
            string variableType = SymbolTable.Instance?.GetVariableType(text) ?? "";
            if (variableType.Length > 0)
                return TypeFromName(variableType);
        }
        // An element of an array or container variable ("v[0]") has its element type.
        int square = text.IndexOf('[');
        // An access such as "v[i]" counts only when the '[' belongs to a plain identifier and its
        // ']' is the last character.
        if (square > 0 && FindClosing(text, square) == text.Length - 1 && IsIdentifierText(text.Substring(0, square)))
        {
            string declared = SymbolTable.Instance?.GetVariableType(text.Substring(0, square), true) ?? "";
            int angle = declared.IndexOf('<');
            // "std::vector<int>" gives the text between the first '<' and the last '>', "int"; a
            // two-argument type such as "std::map<K, V>" gives "K, V", which is None. "int[10]"
            // and "double*" give "int" and "double".
            return TypeFromName(angle > -1 ? declared.Substring(angle + 1, declared.LastIndexOf('>') - angle - 1) : declared.Split('[')[0].TrimEnd('*', ' '));
        }
        return BasicType.None;
    }

    /// <summary>
    /// Unlike IsIntegerExpression, the compound reading is used only when allowCompound is set.
    /// </summary>
    public static BasicType GetExpressionType(string expression, bool allowCompound)
    {
        BasicType type = ExpressionType(expression);
        if (type == BasicType.None && allowCompound)
            type = CompoundExpressionType(expression);
        return type;
    }

    /// <summary>
    /// True when the expression has an integral type: an integer literal, an integral variable or
    /// an arithmetic combination of them such as "n * 2 + 1".
    /// </summary>
    public static bool IsIntegerExpression(string expression)
    {
        BasicType type = ExpressionType(expression);
        if (type == BasicType.None)
            type = CompoundExpressionType(expression);
        return IsIntegralType(type);
    }

    /// <summary>
    /// The declared type of a variable, or the type of a literal: "count" declared as "int*"
    /// gives declaredType "int", pointerText "*"; "10" gives "int". Returns false when unknown.
    /// </summary>
    public static bool TryGetDeclaredType(string expression, out string declaredType, out string pointerText, out string arrayText, bool includeConst, bool followTypedefs)
    {
        // The outputs are cleared first, so every false return leaves them empty.
        declaredType = "";
        pointerText = "";
        arrayText = "";
        string text = (expression ?? "").Trim();
        if (text.Length == 0)
            return false;

        string typeText;
        if (IsIdentifierText(text))
            typeText = SymbolTable.Instance?.GetVariableType(text) ?? "";
        else
        {
            BasicType literalType = ExpressionType(text);
            if (literalType == BasicType.None)
                return false;
            // Literal types are spelled back in C++ form where the Java spelling would differ
            // ("long long", "std::string", "bool"); the others take TypeName's spelling, so "10"
            // gives "int".
            typeText = literalType == BasicType.UnsignedInt ? "unsigned int" : literalType == BasicType.UnsignedLong ? "unsigned long long" :
                literalType == BasicType.Long ? "long long" : literalType == BasicType.String ? "std::string" : literalType == BasicType.Boolean ? "bool" :
                TypeName(literalType);
        }
        if (typeText.Length == 0)
            return false;

        typeText = typeText.Trim();
        // The array suffix runs from the first '[' with spaces removed: "char[16]" gives arrayText
        // "[16]" and "char".
        int arrayStart = typeText.IndexOf('[');
        if (arrayStart > -1)
        {
            arrayText = typeText.Substring(arrayStart).Replace(" ", "");
            typeText = typeText.Substring(0, arrayStart).TrimEnd();
        }
        // Scans back over '*', '&' and spaces: "const Foo * &" gives pointerText "*&" and "const
        // Foo".
        int pointerStart = typeText.Length;
        while (pointerStart > 0 && (typeText[pointerStart - 1] == '*' || typeText[pointerStart - 1] == '&' || typeText[pointerStart - 1] == ' '))
            pointerStart--;
        pointerText = typeText.Substring(pointerStart).Replace(" ", "");
        typeText = typeText.Substring(0, pointerStart).TrimEnd();

        // Without includeConst, const is removed from both ends, so "const int" and "int const"
        // both give "int".
        if (!includeConst)
        {
            if (typeText.StartsWith("const "))
                typeText = typeText.Substring("const ".Length).TrimStart();
            if (typeText.EndsWith(" const"))
                typeText = typeText.Substring(0, typeText.Length - " const".Length).TrimEnd();
        }
        // Only one typedef step is followed here: the entry's type replaces the name and is not
        // looked up again.
        if (followTypedefs)
        {
            TypeEntry entry = SymbolTable.Instance?.FindType(typeText);
            if (entry != null && entry.Type.Length > 0)
                typeText = entry.Type;
        }
        declaredType = typeText;
        // A type made only of marks, such as "*", leaves no base name and gives false.
        return declaredType.Length > 0;
    }

    /// <summary>
    /// Splits a leading C-style cast off an expression: "(int[][]) x" gives operand "x",
    /// castText "(int[][])" and castType "int[][]". Returns false when the expression does not
    /// start with a parenthesized type followed by an operand. With allowFunctionalCast, "int(x)"
    /// also counts; with requireKnownType the type must be a basic or declared type.
    /// </summary>
    public static bool TryRemoveLeadingCast(string expression, out string operand, out string castText, out string castType, bool allowFunctionalCast, bool requireKnownType)
    {
        operand = "";
        castText = "";
        castType = "";
        string text = (expression ?? "").Trim();
        if (text.Length > 0 && text[0] == '(')
        {
            // close > 1 rejects "()", and close < Length - 1 requires an operand, so "(int)" alone
            // is no cast.
            int close = FindClosing(text, 0);
            if (close > 1 && close < text.Length - 1)
            {
                string type = text.Substring(1, close - 1).Trim();
                string rest = text.Substring(close + 1).Trim();
                // "(a) - b" is a subtraction because '-' is followed by a space, while "(int) -b"
                // casts a negation.
                if (IsTypeText(type) && rest.Length > 0 && !IsBinaryOperatorStart(rest) && (!requireKnownType || IsKnownType(type)))
                {
                    operand = rest;
                    castText = text.Substring(0, close + 1);
                    castType = type;
                    return true;
                }
            }
        }
        else if (allowFunctionalCast)
        {
            // A functional cast such as "int(x)" needs a basic type name before the parenthesis,
            // so "Foo(x)" never counts; castText is the bare type name, and requireKnownType is
            // not consulted on this path.
            int open = text.IndexOf('(');
            if (open > 0 && text[text.Length - 1] == ')' && FindClosing(text, open) == text.Length - 1)
            {
                string type = text.Substring(0, open).Trim();
                if (TypeFromName(type) != BasicType.None)
                {
                    operand = text.Substring(open + 1, text.Length - open - 2).Trim();
                    castText = type;
                    castType = type;
                    return operand.Length > 0;
                }
            }
        }
        return false;
    }

    private static bool IsKnownType(string type)
    {
        // Pointer, reference and array marks are removed before the lookup, so "Foo*[]" is known
        // when Foo is a basic or declared type.
        string name = type.TrimEnd('*', '&', ' ', ']', '[');
        return TypeFromName(name) != BasicType.None || SymbolTable.Instance?.FindType(name) != null;
    }

    /// <summary>Text that can only be a type: words, "::", '.', template arguments, '*', '&amp;' and "[]".</summary>
    private static bool IsTypeText(string text)
    {
        // A leading ':' admits globally qualified names such as "::std::string".
        if (text.Length == 0 || !(char.IsLetter(text[0]) || text[0] == '_' || text[0] == ':'))
            return false;
        int angleDepth = 0;
        foreach (char c in text)
        {
            if (c == '<')
                angleDepth++;
            else if (c == '>')
                angleDepth--;
            else if (!(char.IsLetterOrDigit(c) || c == '_' || c == ':' || c == '.' || c == ' ' || c == '*' || c == '&' || c == '[' || c == ']' || c == ','))
                return false;
        }
        // Unbalanced angle brackets show a comparison rather than template arguments: "(a < b)"
        // ends at depth 1 and "(a > b)" at depth -1.
        if (angleDepth != 0)
            return false;
        // A single lower-case word that is not a known type, as in "(x) * y", is an operand.
        string bare = text.TrimEnd('*', '&', ' ', '[', ']', ',');
        // A bare word with no marks that is neither a basic nor a declared type but is a known
        // variable is an operand, so "(count)[0]" is not read as a cast; unknown words with no
        // variable entry still count as types.
        if (IsIdentifierText(bare) && TypeFromName(bare) == BasicType.None && SymbolTable.Instance?.FindType(bare) == null &&
            bare == text && (SymbolTable.Instance?.GetVariableType(bare) ?? "").Length > 0)
            return false;
        return true;
    }

    /// <summary>
    /// '-', '+', '*' and '&amp;' are binary only when a space follows; otherwise they are unary on
    /// the operand, as in "(char*) &amp;buf". The other listed characters always end the cast
    /// reading.
    /// </summary>
    private static bool IsBinaryOperatorStart(string text)
    {
        char c = text[0];
        if (c == '-' || c == '+' || c == '*' || c == '&')
            return text.Length > 1 && text[1] == ' ';
        return c == '/' || c == '%' || c == '|' || c == '^' || c == '=' || c == '<' || c == '>' || c == '?' || c == ':' || c == ',' || c == ';' || c == ')' || c == '.';
    }

    private static BasicType NumberLiteralType(string text)
    {
        // The sign and "'" digit separators are dropped first, so "-1'000" is read as "1000".
        string literal = text.TrimStart('-').Replace("'", "");
        // Hex literals skip the floating-point checks because 'e', 'E', 'f' and 'F' are hex digits
        // there.
        bool isHex = literal.StartsWith("0x") || literal.StartsWith("0X");
        if (!isHex && (literal.IndexOf('.') > -1 || literal.IndexOf('e') > -1 || literal.IndexOf('E') > -1))
            return literal.EndsWith("f") || literal.EndsWith("F") ? BasicType.Float : BasicType.Double;
        if (!isHex && (literal.EndsWith("f") || literal.EndsWith("F")))
            return BasicType.Float;
        string suffix = "";
        int end = literal.Length;
        // Trailing suffix letters are peeled from the end: "10ull" leaves "10" with suffix "ull".
        while (end > 0 && "uUlLzZ".IndexOf(literal[end - 1]) > -1)
            end--;
        suffix = literal.Substring(end).ToLowerInvariant();
        for (int i = isHex ? 2 : 0; i < end; i++)
        {
            char c = literal[i];
            // 'b' and 'B' are accepted anywhere to allow binary literals such as "0b101"; any
            // other letter, as in "12abc", gives None.
            if (!(char.IsDigit(c) || isHex && "abcdefABCDEF".IndexOf(c) > -1 || c == 'b' || c == 'B'))
                return BasicType.None;
        }
        bool isUnsigned = suffix.IndexOf('u') > -1;
        // Only "ll" makes a literal Long, so "5L" is Int, matching the table's mapping of "long";
        // a 'z' suffix does not change the result.
        bool isLongLong = suffix.Contains("ll");
        if (isLongLong)
            return isUnsigned ? BasicType.UnsignedLong : BasicType.Long;
        return isUnsigned ? BasicType.UnsignedInt : BasicType.Int;
    }

    /// <summary>
    /// The type of an arithmetic expression made of literals and variables ("n * 2 + 1" is Int
    /// when n is an int); the widest operand type wins. None when an operand is unknown.
    /// </summary>
    private static BasicType CompoundExpressionType(string expression)
    {
        // Splits at top-level '+', '-', '*', '/' and '%' outside () and []. The i > start check
        // keeps an operator at the start of a segment, as in "-n" or "a*-b", from splitting.
        string text = (expression ?? "").Trim();
        var operands = new List<string>();
        int depth = 0;
        int start = 0;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '(' || c == '[')
                depth++;
            else if (c == ')' || c == ']')
                depth--;
            else if (depth == 0 && i > start && "+-*/%".IndexOf(c) > -1)
            {
                operands.Add(text.Substring(start, i - start));
                start = i + 1;
            }
        }
        operands.Add(text.Substring(start));
        // A single operand is not compound; ExpressionType has already handled it.
        if (operands.Count < 2)
            return BasicType.None;

        BasicType result = BasicType.None;
        foreach (string operand in operands)
        {
            BasicType type = ExpressionType(operand);
            // Any operand that is not numeric, including Boolean, String and unknown, makes the
            // whole expression None.
            if (!IsNumericType(type))
                return BasicType.None;
            // For "n * 2.0" with an int n, Int has rank 4 and Double rank 9, so Double wins.
            if (result == BasicType.None || Rank(type) > Rank(result))
                result = type;
        }
        // Arithmetic on char or short values gives int.
        if (Rank(result) < Rank(BasicType.Int))
            result = BasicType.Int;
        return result;
    }

    /// <summary>
    /// All types below Int share rank 1, so among them the first operand wins, and
    /// CompoundExpressionType then promotes the result to Int.
    /// </summary>
    private static int Rank(BasicType type)
    {
        switch (type)
        {
            case BasicType.Double: return 9;
            case BasicType.Float: return 8;
            case BasicType.UnsignedLong: return 7;
            case BasicType.Long: return 6;
            case BasicType.UnsignedInt: return 5;
            case BasicType.Int: return 4;
            default: return 1;
        }
    }

    private static string NormalizeTypeName(string typeName)
    {
        string name = (typeName ?? "").Trim();
        // const is stripped before volatile, so "const volatile int" reduces to "int".
        if (name.StartsWith("const "))
            name = name.Substring("const ".Length).TrimStart();
        if (name.StartsWith("volatile "))
            name = name.Substring("volatile ".Length).TrimStart();
        if (name.EndsWith(" const"))
            name = name.Substring(0, name.Length - " const".Length).TrimEnd();
        if (name.EndsWith("&"))
            name = name.TrimEnd('&', ' ');
        if (name.StartsWith("::"))
            name = name.Substring(2);
        while (name.Contains("  "))
            name = name.Replace("  ", " ");
        return name;
    }

    /// <summary>
    /// Qualified names with "::" or '.' are not identifiers, so "a.b" is never looked up as a
    /// variable.
    /// </summary>
    private static bool IsIdentifierText(string text)
    {
        if (text.Length == 0 || !(char.IsLetter(text[0]) || text[0] == '_'))
            return false;
        foreach (char c in text)
        {
            if (!(char.IsLetterOrDigit(c) || c == '_'))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Counts only the bracket kind at openIndex, skipping quoted literals through
    /// StatementScan.SkipLiteral so that a ')' inside a string literal is not counted; returns -1
    /// when no match closes.
    /// </summary>
    private static int FindClosing(string text, int openIndex)
    {
        char open = text[openIndex];
        char close = open == '(' ? ')' : open == '[' ? ']' : open == '{' ? '}' : '>';
        int depth = 0;
        for (int i = openIndex; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '"' || c == '\'')
            {
                i = StatementScan.SkipLiteral(text, i);
                continue;
            }
            if (c == open)
                depth++;
            else if (c == close && --depth == 0)
                return i;
        }
        return -1;
    }
}
