using System;
using System.Collections.Generic;

/// <summary>
/// How a replaced call is written in Java: on the object itself ("this.f()"), or through a
/// class name ("Name.f()") for a static call style.
/// </summary>
internal sealed class InvocationStyle
{
    /// <summary>The class a static call goes through; empty for calls on the object itself.</summary>
    public readonly string _name;
    public readonly bool _isStatic;
    public readonly bool _isExtension;
    public readonly TypeCategory _category;
    public readonly bool _isGeneric;
    public readonly string _qualifier;
    public readonly string _typeArguments;

    public InvocationStyle(string name, bool isStatic, bool isExtension, TypeCategory category, bool isGeneric, string qualifier, string typeArguments)
    {
        _name = name ?? "";
        _isStatic = isStatic;
        _isExtension = isExtension;
        _category = category;
        _isGeneric = isGeneric;
        _qualifier = qualifier ?? "";
        _typeArguments = typeArguments ?? "";
    }

    /// <summary>
    /// Rewrites the call found at position (length characters) in text for the style: a C++
    /// self qualifier "this-&gt;" or "(*this)." becomes "this."; with replaceQualifier a style
    /// naming a class (or isStatic) calls through that class instead of the object. position and
    /// length follow the rewritten call. Statements to insert are not needed by these rewrites,
    /// so statements and statementIndex are left as they are.
    /// </summary>
    public static void ModifySelfInvocation(InvocationStyle style, ref string text, bool replaceQualifier, List<string> statements, ref int statementIndex, ref int position, ref int length, bool isStatic)
    {
        if (style == null || position < 0 || position > text.Length)
            return;
        string owner = style._qualifier.Length > 0 ? style._qualifier : style._name;
        foreach (string selfQualifier in new[] { "(*this).", "this->", "this." })
        {
            int start = position - selfQualifier.Length;
            if (start >= 0 && string.CompareOrdinal(text, start, selfQualifier, 0, selfQualifier.Length) == 0 && (start == 0 || !Identifiers.IsIdentifierChar(text[start - 1])))
            {
                string replacement = replaceQualifier && (isStatic || style._isStatic) && owner.Length > 0 ? owner + "." : "this.";
                text = text.Substring(0, start) + replacement + text.Substring(position);
                position = start;
                length += replacement.Length;
                return;
            }
            if (string.CompareOrdinal(text, position, selfQualifier, 0, selfQualifier.Length) == 0)
            {
                string replacement = replaceQualifier && (isStatic || style._isStatic) && owner.Length > 0 ? owner + "." : "this.";
                text = text.Substring(0, position) + replacement + text.Substring(position + selfQualifier.Length);
                length += replacement.Length - selfQualifier.Length;
                return;
            }
        }
        if (replaceQualifier && (isStatic || style._isStatic) && owner.Length > 0 && !Identifiers.IsPrecededByMemberAccess(text, position))
        {
            string prefix = owner + "." + (style._typeArguments.Length > 0 && style._isGeneric ? style._typeArguments : "");
            text = text.Insert(position, prefix);
            length += prefix.Length;
        }
    }
}
