global using ExpressionHelper = CodeParsing;
global using ExpressionParser = CodeParsing;
global using CodeHelper = CodeParsing;
global using Code_Utilities = CodeParsing;
global using ExpressionText = CodeParsing;
global using ExpressionTests = CodeParsing;
global using DeclarationParser = CodeParsing;
global using QualifiedAccess = CodeParsing;
global using ArgumentOptions = ExpressionOptions;
global using ExpressionEndMode = ExpressionOptions;
global using QualifierOptions = ExpressionOptions;

using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// How an expression is read from a line.
/// </summary>
[Flags]
public enum ExpressionOptions
{
    None = 0,
    /// <summary>Leading unary operators (- + ! ~ * &amp;) belong to the expression.</summary>
    UnaryOps = 1
}

/// <summary>
/// Reads expressions, types and declarations out of C++ source lines. An expression is one
/// operand: names joined by "." "-&gt;" "::", with calls, subscripts, template arguments and
/// literals; it ends at a binary operator, ',', ';' or an unmatched closing bracket.
/// </summary>
internal static class CodeParsing
{
    private static readonly HashSet<string> ContinuingWords = new HashSet<string> { "new", "delete", "sizeof", "typename", "const", "co_await" };

    private static readonly HashSet<string> TypeModifiers = new HashSet<string>
    {
        "const", "volatile", "unsigned", "signed", "long", "short", "struct", "class", "enum", "union", "typename", "static", "mutable", "extern", "inline", "constexpr", "register", "thread_local"
    };

    private static readonly HashSet<string> StatementKeywords = new HashSet<string>
    {
        "return", "delete", "throw", "goto", "case", "else", "new", "using", "typedef", "namespace", "break", "continue", "co_return", "co_yield", "template", "friend", "operator", "default", "public", "private", "protected"
    };

    private static readonly HashSet<string> BuiltInCppTypes = new HashSet<string>
    {
        "void", "bool", "char", "wchar_t", "char8_t", "char16_t", "char32_t", "short", "int", "long", "float", "double", "unsigned", "signed", "auto", "size_t"
    };

    // ---- expressions ----

    /// <summary>
    /// The expression that starts after index position (whitespace skipped).
    /// </summary>
    public static string GetExpressionAfter(string text, int position, ExpressionOptions options)
    {
        int start = SkipSpace(text, position + 1);
        if (start >= text.Length)
            return "";
        int i = start;
        if ((options & ExpressionOptions.UnaryOps) != 0)
        {
            while (i < text.Length && "-+!~*&".IndexOf(text[i]) > -1 && !(text[i] == '-' && i + 1 < text.Length && text[i + 1] == '>'))
                i = SkipSpace(text, i + 1);
        }
        else if (text[i] == '-' && i + 1 < text.Length && char.IsDigit(text[i + 1]))
        {
            i++;
        }

        string lastWord = "";
        while (i < text.Length)
        {
            char c = text[i];
            if (Brackets.IsLiteralStart(text, i))
            {
                int end = Brackets.LiteralEnd(text, i);
                i = end == -1 ? text.Length : end + 1;
                lastWord = "";
            }
            else if (Identifiers.IsIdentifierChar(c) || c == '$' || c == '@' || (c == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1]) && (i == start || !Identifiers.IsIdentifierChar(text[i - 1]))))
            {
                int wordStart = i;
                while (i < text.Length && (Identifiers.IsIdentifierChar(text[i]) || text[i] == '$' || text[i] == '@' || (text[i] == '.' && char.IsDigit(text[wordStart])) || (text[i] == '\'' && Brackets.IsDigitSeparator(text, i))))
                    i++;
                lastWord = text.Substring(wordStart, i - wordStart);
            }
            else if (c == '(' || c == '[' || c == '{')
            {
                int close = Brackets.FindClosing(text, i);
                i = close == -1 ? text.Length : close + 1;
                lastWord = "";
            }
            else if (c == '<' && lastWord.Length > 0 && Brackets.FindClosingAngleBracket(text, i) > -1)
            {
                i = Brackets.FindClosingAngleBracket(text, i) + 1;
                lastWord = "";
            }
            else if (c == '.' || (c == '-' && i + 1 < text.Length && text[i + 1] == '>') || (c == ':' && i + 1 < text.Length && text[i + 1] == ':'))
            {
                i += c == '.' ? 1 : 2;
                lastWord = "";
            }
            else if (char.IsWhiteSpace(c))
            {
                int next = SkipSpace(text, i);
                if (next >= text.Length)
                    break;
                char n = text[next];
                bool continues = ContinuingWords.Contains(lastWord) && (Identifiers.IsIdentifierStartChar(n) || n == '(' || n == ':')
                    || n == '.' || n == '(' || n == '[' || (n == '-' && next + 1 < text.Length && text[next + 1] == '>') || (n == ':' && next + 1 < text.Length && text[next + 1] == ':');
                if (!continues || (n == '(' || n == '[') && lastWord.Length == 0 && i > start && text[i - 1] != ')' && text[i - 1] != ']')
                    break;
                i = next;
            }
            else
            {
                break;
            }
        }
        return text.Substring(start, Math.Min(i, text.Length) - start).TrimEnd();
    }

    /// <summary>
    /// The expression that ends just before index position (-1 = the end of the text).
    /// </summary>
    public static string GetExpressionBefore(string text, int position, ExpressionOptions options)
    {
        if (position < 0 || position > text.Length)
            position = text.Length;
        int i = position - 1;
        while (i >= 0 && char.IsWhiteSpace(text[i]))
            i--;
        int end = i + 1;
        while (i >= 0)
        {
            char c = text[i];
            if (Brackets.IsLiteralStart(text, i))
            {
                int open = Brackets.LiteralStart(text, i);
                if (open == -1)
                    break;
                i = open - 1;
                while (i >= 0 && char.IsLetterOrDigit(text[i]) && (i == 0 || !Identifiers.IsIdentifierChar(text[i - 1])))
                    i--; // L"..", u8".." and R"(..)" prefixes
            }
            else if (Identifiers.IsIdentifierChar(c) || c == '$' || c == '@' || (c == '.' && i > 0 && char.IsDigit(text[i - 1])))
            {
                i--;
            }
            else if (c == ')' || c == ']' || c == '}')
            {
                int open = Brackets.FindOpening(text, i);
                if (open == -1)
                    break;
                i = open - 1;
            }
            else if (c == '>' && i > 0 && text[i - 1] == '-')
            {
                i -= 2;
            }
            else if (c == '>')
            {
                int open = Brackets.FindOpeningAngleBracket(text, i);
                int before = open - 1;
                while (before >= 0 && char.IsWhiteSpace(text[before]))
                    before--;
                if (open == -1 || before < 0 || !Identifiers.IsIdentifierChar(text[before]))
                    break;
                i = before;
            }
            else if (c == '.' || (c == ':' && i > 0 && text[i - 1] == ':'))
            {
                i -= c == '.' ? 1 : 2;
            }
            else if (char.IsWhiteSpace(c))
            {
                int previous = i;
                while (previous >= 0 && char.IsWhiteSpace(text[previous]))
                    previous--;
                if (previous < 0)
                    break;
                char p = text[previous];
                char n = text[i + 1];
                bool joined = p == '.' || (p == ':' && previous > 0 && text[previous - 1] == ':') || (p == '>' && previous > 0 && text[previous - 1] == '-')
                    || n == '.' || n == '[' || (n == '-' && i + 2 < text.Length && text[i + 2] == '>') || (n == ':' && i + 2 < text.Length && text[i + 2] == ':');
                if (!joined && Identifiers.IsIdentifierChar(p))
                {
                    string word = Identifiers.GetIdentifierAtEnd(text, previous);
                    joined = word == "new" || word == "sizeof";
                }
                if (!joined)
                    break;
                i = previous;
            }
            else
            {
                break;
            }
        }
        int startIndex = i + 1;
        if ((options & ExpressionOptions.UnaryOps) != 0)
        {
            int j = startIndex - 1;
            while (j >= 0 && "-+!~*&".IndexOf(text[j]) > -1)
                j--;
            int k = j;
            while (k >= 0 && char.IsWhiteSpace(text[k]))
                k--;
            if (k < 0 || "=(,;?:{[<>|&!+-*/%^~".IndexOf(text[k]) > -1)
                startIndex = j + 1;
        }
        return end > startIndex ? text.Substring(startIndex, end - startIndex).Trim() : "";
    }

    /// <summary>
    /// The type written before index position (-1 = the end of the text), with its modifiers
    /// such as "const" or "unsigned" and any pointer or reference marks.
    /// </summary>
    public static string GetTypeBefore(string text, int position, ExpressionOptions options)
    {
        if (position < 0 || position > text.Length)
            position = text.Length;
        string head = text.Substring(0, position).TrimEnd();
        int marks = head.Length;
        while (marks > 0 && (head[marks - 1] == '*' || head[marks - 1] == '&' || char.IsWhiteSpace(head[marks - 1])))
            marks--;
        string type = GetExpressionBefore(head, marks, options);
        int start = marks - type.Length;
        while (true)
        {
            string word = Identifiers.GetIdentifierAtEnd(head.Substring(0, Math.Max(start, 0)), -1);
            if (word.Length == 0 || !(TypeModifiers.Contains(word) || (BuiltInCppTypes.Contains(word) && BuiltInCppTypes.Contains(Identifiers.GetIdentifierAtStart(type, 0)))))
                break;
            start = head.LastIndexOf(word, start - 1, StringComparison.Ordinal);
            type = head.Substring(start, marks - start);
        }
        return (type + head.Substring(marks)).Trim();
    }

    /// <summary>
    /// The expression following the bracket group (or token) at position, e.g. ".size()" after
    /// "{1, 2}" in "{1, 2}.size()".
    /// </summary>
    public static string GetFollowingExpression(string text, int position, ExpressionOptions options)
    {
        int close = Brackets.FindClosing(text, position);
        return GetExpressionAfter(text, close > -1 ? close : position, options);
    }

    public static string ExtractExpression(string text, int position, ExtractionPurpose purpose) => GetExpressionAfter(text, position, ExpressionOptions.None);

    /// <summary>
    /// The right operand of the operator ending at position; a right-to-left operator takes a
    /// leading unary operator into its operand.
    /// </summary>
    public static string GetRightOperand(string text, int position, OperatorAssociativity associativity)
        => GetExpressionAfter(text, position, associativity == OperatorAssociativity.RightToLeft ? ExpressionOptions.UnaryOps : ExpressionOptions.None);

    /// <summary>
    /// True when the text is more than one operand, e.g. "a + b" or "x ? y : z".
    /// </summary>
    public static bool IsCompoundExpression(string text)
    {
        string trimmed = text.Trim();
        return trimmed.Length > 0 && GetExpressionAfter(trimmed, -1, ExpressionOptions.UnaryOps).Length < trimmed.Length;
    }

    /// <summary>
    /// True when the text reads as an expression rather than a declaration or a type.
    /// </summary>
    public static bool IsExpression(string text)
    {
        string trimmed = text.Trim();
        if (trimmed.Length == 0 || trimmed.EndsWith('*') || trimmed.EndsWith('&'))
            return false;
        if (IsVariableDeclaration(trimmed + ";", out _, out _))
            return false;
        string firstWord = Identifiers.GetIdentifierAtStart(trimmed, 0);
        if (firstWord.Length == trimmed.Length && (BuiltInCppTypes.Contains(firstWord) || TypeModifiers.Contains(firstWord)))
            return false;
        if (firstWord.Length > 0 && TypeModifiers.Contains(firstWord))
            return false;
        return true;
    }

    /// <summary>
    /// True when the expression can be assigned to: a name, member access, subscript or
    /// dereference, but not a literal, call or compound expression.
    /// </summary>
    public static bool IsLValue(string text)
    {
        string trimmed = RemoveOuterParentheses(text.Trim());
        if (trimmed.Length == 0 || IsLiteral(trimmed) || IsCompoundExpression(trimmed))
            return false;
        if (trimmed.EndsWith(')'))
            return false;
        return Identifiers.IsIdentifierStartChar(trimmed[0]) || trimmed[0] == '*' || trimmed[0] == ':';
    }

    /// <summary>
    /// True for numeric, string and character literals and for true, false, nullptr and NULL.
    /// </summary>
    public static bool IsLiteral(string text)
    {
        string trimmed = text.Trim();
        if (trimmed.Length == 0)
            return false;
        if (trimmed == "true" || trimmed == "false" || trimmed == "nullptr" || trimmed == "NULL")
            return true;
        char first = trimmed[0] == '-' && trimmed.Length > 1 ? trimmed[1] : trimmed[0];
        if (char.IsDigit(first) || (first == '.' && trimmed.Length > 1 && char.IsDigit(trimmed[trimmed[0] == '-' ? 2 : 1])))
            return GetExpressionAfter(trimmed, -1, ExpressionOptions.None).Length == trimmed.Length;
        int quote = trimmed.IndexOfAny(new[] { '"', '\'' });
        if (quote > -1 && quote <= 3 && Identifiers.GetIdentifierAtStart(trimmed.Substring(0, quote), 0).Length == quote)
        {
            int close = Brackets.LiteralEnd(trimmed, quote);
            return close == trimmed.Length - 1;
        }
        return false;
    }

    /// <summary>
    /// True for a name that stands for a constant: an all-capitals macro-style name, optionally
    /// qualified, such as MAX_SIZE or Color::RED.
    /// </summary>
    public static bool IsConstant(string text)
    {
        string trimmed = text.Trim();
        if (!Identifiers.IsIdentifier(trimmed))
            return false;
        string name = GetSimpleName(trimmed);
        bool hasLetter = false;
        foreach (char c in name)
        {
            if (char.IsLower(c))
                return false;
            hasLetter |= char.IsLetter(c);
        }
        return hasLetter;
    }

    /// <summary>
    /// Removes parentheses that enclose the whole text, repeatedly: "((a + b))" gives "a + b".
    /// </summary>
    public static string RemoveOuterParentheses(string text)
    {
        string result = text.Trim();
        while (result.Length > 1 && result[0] == '(' && Brackets.FindClosing(result, 0) == result.Length - 1)
            result = result.Substring(1, result.Length - 2).Trim();
        return result;
    }

    /// <summary>
    /// True when the text from start to end (exclusive) is directly wrapped in a matching pair
    /// of parentheses, as in "(x)".
    /// </summary>
    public static bool IsEnclosedInParentheses(string text, int start, int end)
    {
        if (start < 1 || end >= text.Length || text[start - 1] != '(' || text[end] != ')')
            return false;
        return Brackets.FindClosing(text, start - 1) == end;
    }

    /// <summary>
    /// Removes the spaces between variableName and a following '[', '.', "-&gt;", "++" or "--", so
    /// later text matches can assume the compact form.
    /// </summary>
    public static void NormalizeVariable(ref string line, string variableName)
    {
        if (variableName.Length == 0)
            return;
        int index = 0;
        while ((index = line.IndexOf(variableName, index, StringComparison.Ordinal)) > -1)
        {
            int after = index + variableName.Length;
            bool wholeWord = (index == 0 || !Identifiers.IsIdentifierChar(line[index - 1])) && (after >= line.Length || !Identifiers.IsIdentifierChar(line[after]));
            if (wholeWord && after < line.Length && char.IsWhiteSpace(line[after]))
            {
                int next = SkipSpace(line, after);
                if (next < line.Length && (line[next] == '[' || line[next] == '.' || string.CompareOrdinal(line, next, "->", 0, 2) == 0 || string.CompareOrdinal(line, next, "++", 0, 2) == 0 || string.CompareOrdinal(line, next, "--", 0, 2) == 0))
                    line = line.Remove(after, next - after);
            }
            index = after;
        }
    }

    /// <summary>
    /// Finds an access nested in the variable text from start to end (exclusive), such as the
    /// index in "a[i]". innerStart and innerEnd (inclusive) bound the inner expression.
    /// </summary>
    public static bool TryGetInnerAccess(string line, int start, int end, out int innerStart, out int innerEnd)
    {
        innerStart = -1;
        innerEnd = -1;
        int open = line.IndexOf('[', start);
        if (open == -1 || open >= end)
            return false;
        int close = Brackets.FindClosing(line, open);
        if (close == -1 || close >= end)
            return false;
        int first = SkipSpace(line, open + 1);
        int last = close - 1;
        while (last > first && char.IsWhiteSpace(line[last]))
            last--;
        if (first >= close || !Identifiers.IsIdentifierStartChar(line[first]))
            return false;
        innerStart = first;
        innerEnd = last;
        return true;
    }

    // ---- types ----

    /// <summary>
    /// Splits a type such as "std::map&lt;int, T&gt;[3][4]" into its name ("std::map"), its template
    /// arguments with the angle brackets ("&lt;int, T&gt;") and its array suffix ("[3][4]").
    /// </summary>
    public static void SplitType(string type, out string name, out string typeArguments, out string arraySuffix)
    {
        string text = type.Trim();
        typeArguments = "";
        arraySuffix = "";
        int nameEnd = text.Length;
        for (int i = 0; i < text.Length; i++)
        {
            if (Brackets.IsLiteralStart(text, i))
                break;
            if (text[i] == '<')
            {
                int close = Brackets.FindClosingAngleBracket(text, i);
                if (close == -1)
                    break;
                nameEnd = Math.Min(nameEnd, i);
                typeArguments = text.Substring(i, close - i + 1);
                int rest = SkipSpace(text, close + 1);
                if (rest < text.Length && text[rest] == '[')
                    arraySuffix = text.Substring(rest).Trim();
                else if (rest < text.Length && text[rest] == ':' || rest < text.Length && text[rest] == '.')
                {
                    // nested type of a template: the whole text is the name
                    nameEnd = text.Length;
                    typeArguments = "";
                    int arrayStart = text.IndexOf('[', rest);
                    if (arrayStart > -1)
                    {
                        arraySuffix = text.Substring(arrayStart).Trim();
                        nameEnd = arrayStart;
                    }
                }
                break;
            }
            if (text[i] == '[')
            {
                nameEnd = i;
                arraySuffix = text.Substring(i).Trim();
                break;
            }
        }
        name = text.Substring(0, nameEnd).Trim();
    }

    /// <summary>
    /// Splits "Base&lt;T&gt;" into the name and its template arguments (with the angle brackets).
    /// </summary>
    public static void SplitTemplateArguments(string type, out string name, out string typeArguments)
    {
        SplitType(type, out name, out typeArguments, out string arraySuffix);
        name += arraySuffix;
    }

    /// <summary>
    /// The unqualified name without template arguments: "ns::List&lt;int&gt;" gives "List".
    /// </summary>
    public static string GetSimpleName(string name)
    {
        SplitType(name, out string baseName, out _, out _);
        int colon = baseName.LastIndexOf("::", StringComparison.Ordinal);
        int dot = baseName.LastIndexOf('.');
        int arrow = baseName.LastIndexOf("->", StringComparison.Ordinal);
        int start = Math.Max(colon > -1 ? colon + 2 : 0, Math.Max(dot > -1 ? dot + 1 : 0, arrow > -1 ? arrow + 2 : 0));
        return baseName.Substring(start).Trim();
    }

    /// <summary>
    /// The qualifier of a dotted name: "Outer.Inner.method" gives "Outer.Inner".
    /// </summary>
    public static string GetQualifier(string name)
    {
        int dot = name.LastIndexOf('.');
        return dot > 0 ? name.Substring(0, dot) : "";
    }

    /// <summary>
    /// True for the standard and Java collections that are indexed with [] in the source.
    /// </summary>
    public static bool IsIndexableCollection(string typeName)
    {
        switch (GetSimpleName(typeName))
        {
            case "vector":
            case "deque":
            case "array":
            case "map":
            case "unordered_map":
            case "basic_string":
            case "string":
            case "wstring":
            case "span":
            case "ArrayList":
            case "List":
            case "HashMap":
            case "TreeMap":
            case "Map":
            case "LinkedHashMap":
                return true;
            default:
                return false;
        }
    }

    public static bool IsJavaBuiltInType(string typeName)
    {
        switch (typeName.Trim())
        {
            case "boolean": case "byte": case "char": case "short": case "int": case "long": case "float": case "double": case "void":
                return true;
            default:
                return false;
        }
    }

    public static bool IsCSharpBuiltInType(string typeName)
    {
        switch (typeName.Trim())
        {
            case "bool": case "byte": case "sbyte": case "char": case "short": case "ushort": case "int": case "uint": case "long": case "ulong":
            case "float": case "double": case "decimal": case "object": case "string": case "void": case "nint": case "nuint":
                return true;
            default:
                return false;
        }
    }

    public static bool IsPythonBuiltInType(string typeName)
    {
        switch (typeName.Trim())
        {
            case "int": case "float": case "complex": case "bool": case "str": case "bytes": case "bytearray": case "list": case "tuple": case "dict": case "set": case "frozenset": case "object":
                return true;
            default:
                return false;
        }
    }

    // ---- declarations ----

    /// <summary>
    /// True when the statement (ending in ';') declares a variable: "[modifiers] Type name" with
    /// an optional array suffix and initializer. hasInitializer tells whether "= value", "(args)"
    /// or "{...}" follows the name; isArray whether the name has an array suffix.
    /// </summary>
    public static bool IsVariableDeclaration(string statement, out bool hasInitializer, out bool isArray)
    {
        Parse(statement, true, true, out string name, out string type, out string value, out _, out _, out hasInitializer, out isArray);
        return name.Length > 0 && type.Length > 0;
    }

    /// <summary>
    /// Parses a single variable declaration such as "const std::string s = "x";". The outputs
    /// are empty when the text is not a declaration. With allowInitializer false a declaration
    /// with an initializer is rejected; with requireSemicolon the text must end in ';'.
    /// isReference reports a '&amp;' declarator.
    /// </summary>
    public static void Parse(string text, bool allowInitializer, bool requireSemicolon, out string name, out string type, out string value, out bool isConst, out bool isReference)
        => Parse(text, allowInitializer, requireSemicolon, out name, out type, out value, out isConst, out isReference, out _, out _);

    private static void Parse(string text, bool allowInitializer, bool requireSemicolon, out string name, out string type, out string value, out bool isConst, out bool isReference, out bool hasInitializer, out bool isArray)
    {
        name = "";
        type = "";
        value = "";
        isConst = false;
        isReference = false;
        hasInitializer = false;
        isArray = false;

        string statement = text.Trim();
        if (statement.EndsWith(';'))
            statement = statement.Substring(0, statement.Length - 1).TrimEnd();
        else if (requireSemicolon)
            return;
        if (statement.Length == 0)
            return;

        // the declarator part ends at a top-level '=', '(' or '{' after the name
        string declarator = statement;
        for (int i = 0; i < statement.Length; i++)
        {
            char c = statement[i];
            if (Brackets.IsLiteralStart(statement, i))
                return;
            if (c == '<')
            {
                int close = Brackets.FindClosingAngleBracket(statement, i);
                if (close == -1)
                    return;
                i = close;
            }
            else if (c == '[')
            {
                int close = Brackets.FindClosing(statement, i);
                if (close == -1)
                    return;
                i = close;
            }
            else if (c == '=' && (i + 1 >= statement.Length || statement[i + 1] != '=') && (i == 0 || "!<>=+-*/%&|^".IndexOf(statement[i - 1]) == -1))
            {
                declarator = statement.Substring(0, i).TrimEnd();
                value = statement.Substring(i + 1).Trim();
                hasInitializer = true;
                break;
            }
            else if (c == '(' || c == '{')
            {
                int close = Brackets.FindClosing(statement, i);
                if (close != statement.Length - 1)
                    return;
                declarator = statement.Substring(0, i).TrimEnd();
                value = statement.Substring(i);
                hasInitializer = true;
                break;
            }
            else if (c == ',' || c == ';' || c == '?' || c == ')' || c == '}' || c == '+' || c == '/' || c == '%' || c == '|' || c == '^' || c == '!' || c == '~')
            {
                return;
            }
        }
        if (hasInitializer && (!allowInitializer || value.Length == 0 || declarator.Length == 0))
        {
            value = "";
            return;
        }

        string arraySuffix = "";
        int bracket = declarator.Length;
        while (bracket > 0 && declarator[bracket - 1] == ']')
        {
            int open = Brackets.FindOpeningSquareBracket(declarator, bracket - 1);
            if (open == -1)
                return;
            bracket = open;
            while (bracket > 0 && char.IsWhiteSpace(declarator[bracket - 1]))
                bracket--;
        }
        arraySuffix = declarator.Substring(bracket).Trim();
        declarator = declarator.Substring(0, bracket);

        string variableName = Identifiers.GetIdentifierAtEnd(declarator, -1);
        if (variableName.Length == 0 || char.IsDigit(variableName[0]) || StatementKeywords.Contains(variableName) || BuiltInCppTypes.Contains(variableName) || TypeModifiers.Contains(variableName))
            return;
        string typeText = declarator.Substring(0, declarator.TrimEnd().Length - variableName.Length).Trim();
        if (typeText.Length == 0 || typeText.EndsWith("::") || typeText.EndsWith('.') || typeText.EndsWith("->"))
            return;
        string firstWord = Identifiers.GetIdentifierAtStart(typeText, 0);
        if (firstWord.Length == 0 || StatementKeywords.Contains(firstWord))
            return;
        string core = typeText.TrimEnd('*', '&', ' ', '\t');
        string lastTypeWord = Identifiers.GetIdentifierAtEnd(core, -1);
        if (core.Length == 0 || (!core.EndsWith('>') && lastTypeWord.Length == 0))
            return;
        if (core.EndsWith('>') && Brackets.FindOpeningAngleBracket(core, core.Length - 1) == -1)
            return;
        // every word of the type must be a name, a modifier, or part of template arguments
        string outside = core;
        TemplateArgs.RemoveIndexingTemplate(ref outside);
        foreach (char c in outside)
        {
            if (!(Identifiers.IsIdentifierChar(c) || char.IsWhiteSpace(c) || c == ':' || c == '.' || c == '$'))
                return;
        }

        name = variableName;
        type = typeText + (arraySuffix.Length > 0 ? arraySuffix : "");
        isArray = arraySuffix.Length > 0;
        isReference = typeText.TrimEnd().EndsWith('&');
        isConst = firstWord == "const" || typeText.Contains(" const", StringComparison.Ordinal);
    }

    // ---- text ----

    /// <summary>
    /// The text without leading whitespace and leading comments.
    /// </summary>
    public static string TrimStartCode(string text)
    {
        string result = text.TrimStart();
        while (true)
        {
            if (result.StartsWith("/*", StringComparison.Ordinal))
            {
                int end = result.IndexOf("*/", 2, StringComparison.Ordinal);
                if (end == -1)
                    return "";
                result = result.Substring(end + 2).TrimStart();
            }
            else if (result.StartsWith("//", StringComparison.Ordinal))
            {
                int end = result.IndexOf('\n');
                if (end == -1)
                    return "";
                result = result.Substring(end + 1).TrimStart();
            }
            else
            {
                return result;
            }
        }
    }

    /// <summary>
    /// Java has no adjacent string literal concatenation: "a" "b" becomes "a" + "b".
    /// </summary>
    public static void JoinAdjacentStringLiterals(ref string line)
    {
        var result = new StringBuilder(line.Length);
        int lastLiteralEnd = -2;
        for (int i = 0; i < line.Length; i++)
        {
            if (line[i] == '"')
            {
                int end = Brackets.LiteralEnd(line, i);
                if (end == -1)
                {
                    result.Append(line, i, line.Length - i);
                    break;
                }
                if (lastLiteralEnd > -1 && line.Substring(lastLiteralEnd + 1, i - lastLiteralEnd - 1).Trim().Length == 0)
                {
                    int whitespaceLength = i - lastLiteralEnd - 1;
                    result.Length -= whitespaceLength;
                    result.Append(" + ");
                }
                result.Append(line, i, end - i + 1);
                lastLiteralEnd = end;
                i = end;
                continue;
            }
            if (line[i] == '\'' && !Brackets.IsDigitSeparator(line, i))
            {
                int end = Brackets.LiteralEnd(line, i);
                if (end == -1)
                {
                    result.Append(line, i, line.Length - i);
                    break;
                }
                result.Append(line, i, end - i + 1);
                i = end;
                lastLiteralEnd = -2;
                continue;
            }
            if (!char.IsWhiteSpace(line[i]))
                lastLiteralEnd = -2;
            result.Append(line[i]);
        }
        line = result.ToString();
    }

    /// <summary>
    /// Replaces the C++14 digit separator in numeric literals, e.g. 1'000'000 with '_' gives
    /// Java's 1_000_000.
    /// </summary>
    public static void ReplaceDigitSeparators(ref string line, char separator, char replacement)
    {
        if (line.IndexOf(separator) == -1)
            return;
        char[] chars = line.ToCharArray();
        for (int i = 0; i < chars.Length; i++)
        {
            if (chars[i] == '"' || (chars[i] == '\'' && !Brackets.IsDigitSeparator(line, i)))
            {
                int end = Brackets.LiteralEnd(line, i);
                if (end == -1)
                    break;
                i = end;
            }
            else if (chars[i] == separator && Brackets.IsDigitSeparator(line, i))
            {
                chars[i] = replacement;
            }
        }
        line = new string(chars);
    }

    /// <summary>
    /// Removes the spaces around "::" outside literals: "std :: string" gives "std::string".
    /// </summary>
    public static void CompactScopeOperators(ref string line)
    {
        if (line.IndexOf("::", StringComparison.Ordinal) == -1)
            return;
        var result = new StringBuilder(line.Length);
        for (int i = 0; i < line.Length; i++)
        {
            if (Brackets.IsLiteralStart(line, i))
            {
                i = Brackets.AppendLiteral(result, line, i);
                continue;
            }
            if (line[i] == ':' && i + 1 < line.Length && line[i + 1] == ':')
            {
                int keep = result.Length;
                while (keep > 0 && (result[keep - 1] == ' ' || result[keep - 1] == '\t'))
                    keep--;
                if (keep > 0 && (Identifiers.IsIdentifierChar(result[keep - 1]) || result[keep - 1] == '>'))
                    result.Length = keep;
                result.Append("::");
                i++;
                int next = SkipSpace(line, i + 1);
                if (next < line.Length && (Identifiers.IsIdentifierStartChar(line[next]) || line[next] == '~'))
                    i = next - 1;
                continue;
            }
            result.Append(line[i]);
        }
        line = result.ToString();
    }

    /// <summary>
    /// Collapses a doubled statement terminator ";;" at the end of a line to ";", leaving
    /// "for (;;)" headers alone.
    /// </summary>
    public static void RemoveEmptyStatements(ref string line)
    {
        string trimmed = line.TrimEnd();
        while (trimmed.EndsWith(";;", StringComparison.Ordinal) && !trimmed.EndsWith("(;;", StringComparison.Ordinal))
            trimmed = trimmed.Substring(0, trimmed.Length - 1).TrimEnd();
        if (trimmed.Length != line.TrimEnd().Length)
            line = trimmed;
    }

    /// <summary>
    /// Comments out a "#pragma" directive, which has no Java meaning. Returns true when the line
    /// was such a directive and needs no further processing.
    /// </summary>
    public static bool CommentOutPragma(ref string line)
    {
        string trimmed = line.TrimStart();
        if (!trimmed.StartsWith('#') || !trimmed.Substring(1).TrimStart().StartsWith("pragma", StringComparison.Ordinal))
            return false;
        line = CommentWriter.CommentOut(line);
        return true;
    }

    /// <summary>
    /// Java has no "-&gt;": member access through a pointer becomes '.' outside literals and
    /// comments. Lambda arrows are still written "=&gt;" at this point, so every "-&gt;" is member
    /// access.
    /// </summary>
    public static void ConvertPointerMemberAccess(ref string line)
    {
        if (line.IndexOf("->", StringComparison.Ordinal) == -1)
            return;
        var result = new StringBuilder(line.Length);
        for (int i = 0; i < line.Length; i++)
        {
            if (Brackets.IsLiteralStart(line, i))
            {
                i = Brackets.AppendLiteral(result, line, i);
            }
            else if (line[i] == '/' && i + 1 < line.Length && (line[i + 1] == '/' || line[i + 1] == '*'))
            {
                result.Append(line, i, line.Length - i);
                break;
            }
            else if (line[i] == '-' && i + 1 < line.Length && line[i + 1] == '>')
            {
                while (result.Length > 0 && result[result.Length - 1] == ' ')
                    result.Length--;
                result.Append('.');
                i++;
                while (i + 1 < line.Length && line[i + 1] == ' ')
                    i++;
            }
            else
            {
                result.Append(line[i]);
            }
        }
        line = result.ToString();
    }

    /// <summary>
    /// True when the line at index held code that the conversion has emptied and no comment is
    /// kept for it, so the line is left out of the output.
    /// </summary>
    public static bool IsEmptiedLine(string line, IReadOnlyList<string> lines, ref int index, string comments)
    {
        if (line.Trim().Length > 0 || comments.Length > 0)
            return false;
        return index >= 0 && index < lines.Count && lines[index].Trim().Length > 0;
    }

    // ---- lines ----

    /// <summary>
    /// True when the #if block that starts at line startIndex (the line after the "#if") has an
    /// #else or #elif branch of its own.
    /// </summary>
    public static bool HasAlternativeBranch(IReadOnlyList<string> lines, int startIndex)
    {
        int depth = 0;
        for (int i = Math.Max(startIndex, 0); i < lines.Count; i++)
        {
            string trimmed = lines[i].TrimStart();
            if (!trimmed.StartsWith('#'))
                continue;
            string directive = trimmed.Substring(1).TrimStart();
            if (directive.StartsWith("if", StringComparison.Ordinal))
                depth++;
            else if (directive.StartsWith("endif", StringComparison.Ordinal))
            {
                if (depth == 0)
                    return false;
                depth--;
            }
            else if (depth == 0 && (directive.StartsWith("else", StringComparison.Ordinal) || directive.StartsWith("elif", StringComparison.Ordinal)))
                return true;
        }
        return false;
    }

    /// <summary>
    /// The index of the first line at or after startIndex that is not blank, or -1.
    /// </summary>
    public static int NextNonBlankLine(IReadOnlyList<string> lines, int startIndex)
    {
        for (int i = Math.Max(startIndex, 0); i < lines.Count; i++)
        {
            if (!string.IsNullOrWhiteSpace(lines[i]) && lines[i] != "ignore")
                return i;
        }
        return -1;
    }

    /// <summary>
    /// The index of the first line at or after startIndex holding code (not blank, not
    /// "ignore" and, with skipComments, not a comment-only line; with skipDirectives, not a
    /// preprocessor directive), or -1.
    /// </summary>
    public static int NextCodeLineIndex(IReadOnlyList<string> lines, int startIndex, bool skipComments, bool skipDirectives = false)
    {
        bool inBlockComment = false;
        for (int i = Math.Max(startIndex, 0); i < lines.Count; i++)
        {
            string trimmed = lines[i].Trim();
            if (trimmed.Length == 0 || trimmed == "ignore" || skipDirectives && trimmed[0] == '#')
                continue;
            if (skipComments)
            {
                if (inBlockComment)
                {
                    int end = trimmed.IndexOf("*/", StringComparison.Ordinal);
                    if (end == -1)
                        continue;
                    inBlockComment = false;
                    trimmed = trimmed.Substring(end + 2).Trim();
                    if (trimmed.Length == 0)
                        continue;
                }
                string code = trimmed;
                if (code.StartsWith("/*", StringComparison.Ordinal) && code.IndexOf("*/", 2, StringComparison.Ordinal) == -1)
                {
                    inBlockComment = true;
                    continue;
                }
                CommentWriter.StripComment(ref code, out _);
                if (code.Trim().Length == 0)
                    continue;
            }
            return i;
        }
        return -1;
    }

    public static int NextCodeLineIndex(IReadOnlyList<string> lines, int startIndex) => NextCodeLineIndex(lines, startIndex, true);
    public static int NextCodeLine(IReadOnlyList<string> lines, int startIndex) => NextCodeLineIndex(lines, startIndex, true);

    /// <summary>
    /// Turns "else if (...)" at index into "else", "{" and the "if (...)" one indent deeper,
    /// then closes the new block after the if statement and its own else branches.
    /// </summary>
    public static void SplitElseIf(List<string> lines, int index, string indentation)
    {
        string line = lines[index];
        string trimmed = line.Trim();
        if (!trimmed.StartsWith("else", StringComparison.Ordinal))
            return;
        string ifPart = trimmed.Substring("else".Length).TrimStart();
        lines[index] = indentation + "else";
        lines.Insert(index + 1, indentation + "{");
        lines.Insert(index + 2, indentation + Indentation.Unit + ifPart);

        int last = EndOfStatement(lines, index + 2);
        while (true)
        {
            int next = NextCodeLineIndex(lines, last + 1, true);
            if (next == -1 || !lines[next].Trim().StartsWith("else", StringComparison.Ordinal) || (lines[next].Trim().Length > 4 && Identifiers.IsIdentifierChar(lines[next].Trim()[4])))
                break;
            last = EndOfStatement(lines, next);
        }
        for (int i = index + 3; i <= last && i < lines.Count; i++)
        {
            if (lines[i].Trim().Length > 0 && lines[i] != "ignore")
                lines[i] = Indentation.Unit + lines[i];
        }
        lines.Insert(Math.Min(last + 1, lines.Count), indentation + "}");
    }

    /// <summary>
    /// The last line of the statement starting at index: a braced body ends at its closing
    /// brace, a single statement at its ';'.
    /// </summary>
    private static int EndOfStatement(List<string> lines, int index)
    {
        string code = lines[index];
        CommentWriter.StripComment(ref code, out _);
        int depth = BraceBalance(code);
        if (depth > 0 || code.TrimEnd().EndsWith('{'))
            return StatementSearch.FindClosingBrace(lines, index);
        if (code.TrimEnd().EndsWith(';') || code.TrimEnd().EndsWith('}'))
            return index;
        int next = NextCodeLineIndex(lines, index + 1, true);
        if (next == -1)
            return index;
        if (lines[next].Trim().StartsWith('{'))
            return StatementSearch.FindClosingBrace(lines, next);
        return EndOfStatement(lines, next);
    }

    internal static int BraceBalance(string code)
    {
        int depth = 0;
        for (int i = 0; i < code.Length; i++)
        {
            if (Brackets.IsLiteralStart(code, i))
            {
                int end = Brackets.LiteralEnd(code, i);
                if (end == -1)
                    break;
                i = end;
            }
            else if (code[i] == '{')
                depth++;
            else if (code[i] == '}')
                depth--;
        }
        return depth;
    }

    private static int SkipSpace(string text, int index)
    {
        int i = Math.Max(index, 0);
        while (i < text.Length && char.IsWhiteSpace(text[i]))
            i++;
        return i;
    }

    // ---- the same operations under the names the callers use ----

    /// <summary>The next line a statement can continue on: directive lines are passed over too.</summary>
    public static int NextCodeLineSkippingDirectives(IReadOnlyList<string> lines, int startIndex, bool skipComments) => NextCodeLineIndex(lines, startIndex, skipComments, true);
}
