using System;
using System.Collections.Generic;

/// <summary>
/// Recognises a call of a named method or function-pointer variable at a position in a line.
/// </summary>
internal static class MethodCallParser
{
    /// <summary>
    /// True when the name at position starts a call that matches options: the name (with any
    /// qualifier before it) is followed by optional template arguments and an argument list
    /// whose argument count options accepts. callText runs from the qualifier to the closing
    /// ')', callStart is where it starts, callEnd is just past the ')', and arguments is the
    /// text inside the parentheses. For a global (isGlobal) name, a call qualified by another
    /// class than declaringClass does not match. allowMissingArguments accepts an argument list
    /// left open at the end of the line, allowPropertyAccess a use without an argument list,
    /// and allowUnmatchedCount any argument count.
    /// </summary>
    public static bool TryParseCall(string line, string name, int position, StaticSupport staticSupport, string declaringClass, string @namespace, IReadOnlyList<string> typeArguments,
        out string callText, out int callStart, out int callEnd, out string arguments, bool isGlobal, string currentClass, MethodCallInfo options, bool inStaticMethod,
        MemberOrigin origin, List<string> requiredImports, bool allowMissingArguments, bool allowPropertyAccess, bool allowDelegateCall, bool allowUnmatchedCount)
    {
        callText = "";
        callStart = -1;
        callEnd = -1;
        arguments = "";
        if (line == null || position < 0 || position + name.Length > line.Length || string.CompareOrdinal(line, position, name, 0, name.Length) != 0)
            return false;
        int after = position + name.Length;
        if ((position > 0 && Identifiers.IsIdentifierChar(line[position - 1])) || (after < line.Length && Identifiers.IsIdentifierChar(line[after])))
            return false;

        // the qualifier in front of the name belongs to the call
        int start = position;
        if (Identifiers.IsPrecededByMemberAccess(line, position, out int operatorIndex))
        {
            string qualifier = Identifiers.GetQualifiedIdentifierAtEnd(line, operatorIndex - 1);
            if (isGlobal && qualifier.Length > 0 && qualifier != "this" && !string.IsNullOrEmpty(declaringClass) && CodeParsing.GetSimpleName(qualifier) != CodeParsing.GetSimpleName(declaringClass))
                return false;
            start = qualifier.Length > 0 ? line.LastIndexOf(qualifier, operatorIndex, StringComparison.Ordinal) : operatorIndex;
            if (start < 0)
                start = operatorIndex;
        }

        int open = after;
        while (open < line.Length && char.IsWhiteSpace(line[open]))
            open++;
        if (open < line.Length && line[open] == '<')
        {
            int closeAngle = Brackets.FindClosingAngleBracket(line, open);
            if (closeAngle == -1)
                return false;
            open = closeAngle + 1;
            while (open < line.Length && char.IsWhiteSpace(line[open]))
                open++;
        }
        if (open >= line.Length || line[open] != '(')
            return allowPropertyAccess && SetPropertyAccess(line, start, after, out callText, out callStart, out callEnd);
        int close = Brackets.FindClosing(line, open);
        if (close == -1)
        {
            if (!allowMissingArguments)
                return false;
            close = line.Length - 1;
        }

        string inside = Brackets.RawContentsBetween(line, open, close);
        int count = inside.Trim().Length == 0 ? 0 : Brackets.CountTopLevel(inside, ',') + 1;
        if (options != null && !allowUnmatchedCount && !options.AcceptsArgumentCount(count))
            return false;

        callStart = start;
        callEnd = close + 1;
        callText = line.Substring(callStart, callEnd - callStart);
        arguments = inside.Trim();
        return true;
    }

    private static bool SetPropertyAccess(string line, int start, int end, out string callText, out int callStart, out int callEnd)
    {
        callStart = start;
        callEnd = end;
        callText = line.Substring(start, end - start);
        return true;
    }
}
