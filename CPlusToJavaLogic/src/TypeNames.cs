/// <summary>
/// Small tests on type names and on '*' characters in statements.
/// </summary>
internal static class TypeNames
{
    private static readonly string[] CharacterTypes = { "char", "wchar_t", "char8_t", "char16_t", "char32_t", "TCHAR", "WCHAR", "CHAR", "signed char", "unsigned char" };

    /// <summary>
    /// True when the '*' at position is a unary dereference rather than a multiplication: nothing
    /// but an operator, an opening bracket, a comma, a keyword such as "return", or the start of
    /// the statement stands before it.
    /// </summary>
    public static bool IsDereferenceAt(string statement, int position)
    {
        if (position < 0 || position >= statement.Length || statement[position] != '*')
            return false;

        int before = position - 1;
        while (before > -1 && char.IsWhiteSpace(statement[before]))
            before--;
        if (before == -1)
            return true;

        char previous = statement[before];
        if (char.IsLetterOrDigit(previous) || previous == '_')
        {
            int wordStart = before;
            while (wordStart > 0 && (char.IsLetterOrDigit(statement[wordStart - 1]) || statement[wordStart - 1] == '_'))
                wordStart--;
            string word = statement.Substring(wordStart, before - wordStart + 1);
            return word == "return" || word == "case" || word == "throw" || word == "delete" || word == "co_return" || word == "co_yield";
        }
        // After a closing bracket or a literal the '*' multiplies.
        return previous != ')' && previous != ']' && previous != '"' && previous != '\'';
    }

    /// <summary>True for the C++ character types, optionally const ("const char").</summary>
    public static bool IsCharacterType(string typeName)
    {
        string name = (typeName ?? "").Trim().TrimEnd('*', ' ');
        if (name.StartsWith("const "))
            name = name.Substring("const ".Length).Trim();
        if (name.EndsWith(" const"))
            name = name.Substring(0, name.Length - " const".Length).Trim();
        if (name.StartsWith("std::"))
            name = name.Substring("std::".Length);
        return System.Array.IndexOf(CharacterTypes, name) > -1;
    }

    /// <summary>
    /// True for the types whose Java array elements need no helper-made instances: the built-in
    /// value types, enums and pointers (their elements start as 0, false or null, as in C++).
    /// Strings and class types are not special: their elements must be created.
    /// </summary>
    public static bool IsSpecialType(string typeName)
    {
        string name = (typeName ?? "").Trim();
        if (name.EndsWith("*") || name.EndsWith("^"))
            return true;
        BasicType basicType = TypeHelper.TypeFromName(name);
        if (basicType != BasicType.None)
            return basicType != BasicType.String;
        return TypeHelper.GetTypeKind(name) == TypeKind.EnumType;
    }
}
