using System;
using System.Collections.Generic;

/// <summary>
/// The class an expression refers to or evaluates to.
/// </summary>
internal sealed class ExpressionType
{
    public readonly string _qualifiedName;

    public ExpressionType(string qualifiedName)
    {
        _qualifiedName = qualifiedName ?? "";
    }
}

/// <summary>
/// Resolves qualifiers and recognises constructor invocations in converted code.
/// </summary>
internal static class ExpressionAnalyzer
{
    /// <summary>
    /// The class a qualifier names or holds: "this" is the current class, a known type name is
    /// itself (isTypeName), and a variable gives its declared type without pointer, reference,
    /// const and template parts. Null when the qualifier cannot be resolved.
    /// </summary>
    public static ExpressionType ResolveType(string qualifier, out bool isTypeName)
    {
        isTypeName = false;
        string text = CodeParsing.RemoveOuterParentheses(qualifier.Trim());
        if (text == "this" || text == "*this")
            return new ExpressionType(ConversionContext.Instance.QualifiedClassName);
        if (text.Length == 0 || !Identifiers.IsIdentifier(text))
            return null;
        if (SymbolTable.Instance.IsKnownType(text))
        {
            isTypeName = true;
            return new ExpressionType(text.Replace("::", "."));
        }
        string variableType = SymbolTable.Instance.GetVariableType(text);
        if (string.IsNullOrEmpty(variableType))
            return null;
        string type = variableType.Replace("const ", "").Trim().TrimEnd('*', '&', ' ');
        CodeParsing.SplitType(type, out string name, out _, out _);
        return name.Length > 0 ? new ExpressionType(name.Replace("::", ".")) : null;
    }

    /// <summary>
    /// True when name at nameIndex is invoked there: the name is a whole word followed by
    /// optional template arguments and a closed argument list. prefix is the qualifier or "new"
    /// written before the name, startIndex where that prefix starts and endIndex just past the
    /// ')'. A "this"/"super" call is not matched in a static context, and a class whose type
    /// parameters cannot be inferred needs explicit template arguments when allowInference is
    /// false; with unqualifiedOnly a qualified name does not match.
    /// </summary>
    public static bool MatchesInvocation(string text, string name, int nameIndex, out string prefix, out int startIndex, out int endIndex, bool inStaticContext,
        DeclarationSpecifiers specifiers, IReadOnlyList<TypeParameterInfo> typeParameters, bool allowInference, bool unqualifiedOnly)
    {
        prefix = "";
        startIndex = nameIndex;
        endIndex = -1;
        if (nameIndex < 0 || string.IsNullOrEmpty(name) || nameIndex + name.Length > text.Length || string.CompareOrdinal(text, nameIndex, name, 0, name.Length) != 0)
            return false;
        int after = nameIndex + name.Length;
        if ((nameIndex > 0 && Identifiers.IsIdentifierChar(text[nameIndex - 1])) || (after < text.Length && Identifiers.IsIdentifierChar(text[after])))
            return false;
        if (inStaticContext && (name == Keywords.This || name == Keywords.Super))
            return false;

        int open = after;
        while (open < text.Length && char.IsWhiteSpace(text[open]))
            open++;
        bool hasTypeArguments = false;
        if (open < text.Length && text[open] == '<')
        {
            int close = Brackets.FindClosingAngleBracket(text, open);
            if (close == -1)
                return false;
            hasTypeArguments = true;
            open = close + 1;
            while (open < text.Length && char.IsWhiteSpace(text[open]))
                open++;
        }
        if (open >= text.Length || text[open] != '(')
            return false;
        if (!hasTypeArguments && !allowInference && typeParameters != null && typeParameters.Count > 0 && name != Keywords.This && name != Keywords.Super)
            return false;
        int closeParen = Brackets.FindClosing(text, open);
        if (closeParen == -1)
            return false;

        if (Identifiers.IsPrecededByMemberAccess(text, nameIndex, out int operatorIndex))
        {
            if (unqualifiedOnly)
                return false;
            string qualifier = Identifiers.GetQualifiedIdentifierAtEnd(text, operatorIndex - 1);
            int qualifierStart = qualifier.Length > 0 ? text.LastIndexOf(qualifier, operatorIndex, StringComparison.Ordinal) : -1;
            startIndex = qualifierStart > -1 ? qualifierStart : operatorIndex;
            prefix = text.Substring(startIndex, nameIndex - startIndex);
        }
        else
        {
            string before = text.Substring(0, nameIndex).TrimEnd();
            if (before.EndsWith(Keywords.New, StringComparison.Ordinal) && (before.Length == Keywords.New.Length || !Identifiers.IsIdentifierChar(before[before.Length - Keywords.New.Length - 1])))
            {
                startIndex = before.Length - Keywords.New.Length;
                prefix = text.Substring(startIndex, nameIndex - startIndex);
            }
        }
        endIndex = closeParen + 1;
        return true;
    }
}
