using System.Collections.Generic;

/// <summary>
/// Position helpers for the variable-usage converters (CollectionConversions, MemberConversions,
/// ...): what follows a variable occurrence in a statement, member calls on it, and the extent of
/// an operand.
/// </summary>
internal static class StatementScan
{
    /// <summary>Index of the first non-whitespace character at or after position, or -1.</summary>
    public static int NextNonSpace(string text, int position)
    {
        for (int i = System.Math.Max(0, position); i < text.Length; i++)
        {
            if (!char.IsWhiteSpace(text[i]))
                return i;
        }
        return -1;
    }

    /// <summary>Index of the last non-whitespace character at or before position, or -1.</summary>
    public static int PreviousNonSpace(string text, int position)
    {
        for (int i = System.Math.Min(position, text.Length - 1); i > -1; i--)
        {
            if (!char.IsWhiteSpace(text[i]))
                return i;
        }
        return -1;
    }

    /// <summary>True when text (after optional whitespace) starts with find at position.</summary>
    public static bool IsAt(string text, int position, string find)
    {
        int index = NextNonSpace(text, position);
        return index > -1 && string.CompareOrdinal(text, index, find, 0, find.Length) == 0;
    }

    public static bool IsIdentifierChar(char c) => Identifiers.IsIdentifierChar(c);

    /// <summary>
    /// A member access right after position: ".name" or "->name", optionally followed by an
    /// argument list. memberStart is the index of the '.' or '-'; for a call, openParen and
    /// closeParen locate the parentheses (otherwise -1) and arguments holds the split arguments.
    /// </summary>
    public static bool TryGetMember(string text, int position, out string memberName, out int memberStart, out int memberEnd, out int openParen, out int closeParen, out List<string> arguments)
    {
        memberName = "";
        memberEnd = -1;
        openParen = -1;
        closeParen = -1;
        arguments = new List<string>();
        memberStart = NextNonSpace(text, position);
        if (memberStart == -1)
            return false;

        int nameStart;
        if (text[memberStart] == '.')
            nameStart = memberStart + 1;
        else if (text[memberStart] == '-' && memberStart + 1 < text.Length && text[memberStart + 1] == '>')
            nameStart = memberStart + 2;
        else
            return false;

        nameStart = NextNonSpace(text, nameStart);
        if (nameStart == -1)
            return false;
        int nameEnd = nameStart;
        while (nameEnd < text.Length && IsIdentifierChar(text[nameEnd]))
            nameEnd++;
        if (nameEnd == nameStart)
            return false;

        memberName = text.Substring(nameStart, nameEnd - nameStart);
        memberEnd = nameEnd;
        int afterName = NextNonSpace(text, nameEnd);
        if (afterName > -1 && text[afterName] == '(')
        {
            int close = Brackets.FindClosing(text, afterName);
            if (close == -1)
                return false;
            openParen = afterName;
            closeParen = close;
            memberEnd = close + 1;
            arguments = SplitArguments(text.Substring(afterName + 1, close - afterName - 1));
        }
        return true;
    }

    /// <summary>Splits an argument list at its top-level commas; an empty list gives no items.</summary>
    public static List<string> SplitArguments(string argumentText)
    {
        var arguments = new List<string>();
        if (argumentText.Trim().Length == 0)
            return arguments;
        int depth = 0;
        int start = 0;
        for (int i = 0; i < argumentText.Length; i++)
        {
            char c = argumentText[i];
            if (c == '"' || c == '\'')
            {
                i = SkipLiteral(argumentText, i);
                continue;
            }
            if (c == '(' || c == '[' || c == '{' || c == '<' && IsTemplateOpen(argumentText, i))
                depth++;
            else if (c == ')' || c == ']' || c == '}' || c == '>' && depth > 0 && !(i > 0 && argumentText[i - 1] == '-'))
                depth--;
            else if (c == ',' && depth == 0)
            {
                arguments.Add(argumentText.Substring(start, i - start).Trim());
                start = i + 1;
            }
        }
        arguments.Add(argumentText.Substring(start).Trim());
        return arguments;
    }

    /// <summary>
    /// The end (exclusive) of the expression starting at position: the first top-level ';', ','
    /// or unmatched closing bracket, or the end of the text.
    /// </summary>
    public static int ExpressionEnd(string text, int position)
    {
        int depth = 0;
        for (int i = position; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '"' || c == '\'')
            {
                i = SkipLiteral(text, i);
                continue;
            }
            if (c == '(' || c == '[' || c == '{')
                depth++;
            else if (c == ')' || c == ']' || c == '}')
            {
                if (depth == 0)
                    return i;
                depth--;
            }
            else if (depth == 0 && (c == ';' || c == ','))
                return i;
        }
        return text.Length;
    }

    /// <summary>
    /// The end (exclusive) of one operand starting at position: a name with member accesses,
    /// calls and indexing, a literal, or a parenthesized expression.
    /// </summary>
    public static int OperandEnd(string text, int position)
    {
        int i = NextNonSpace(text, position);
        if (i == -1)
            return text.Length;
        while (i < text.Length && (text[i] == '-' || text[i] == '!' || text[i] == '~' || text[i] == '*' || text[i] == '&'))
            i++;
        while (i < text.Length)
        {
            char c = text[i];
            if (c == '"' || c == '\'')
                i = SkipLiteral(text, i) + 1;
            else if (c == '(' || c == '[')
            {
                int close = Brackets.FindClosing(text, i);
                if (close == -1)
                    return text.Length;
                i = close + 1;
            }
            else if (IsIdentifierChar(c) || c == '.' || c == ':' && i + 1 < text.Length && text[i + 1] == ':')
                i += c == ':' ? 2 : 1;
            else if (c == '-' && i + 1 < text.Length && text[i + 1] == '>')
                i += 2;
            else
                break;
        }
        return i;
    }

    /// <summary>True when the '=' at index is an assignment (not ==, !=, &lt;=, &gt;= or a compound operator).</summary>
    public static bool IsPlainAssignment(string text, int index)
    {
        if (index < 0 || index >= text.Length || text[index] != '=')
            return false;
        if (index + 1 < text.Length && text[index + 1] == '=')
            return false;
        return index == 0 || "=!<>+-*/%&|^".IndexOf(text[index - 1]) == -1;
    }

    /// <summary>The index of the identifier start for an identifier ending just before end.</summary>
    public static int IdentifierStart(string text, int end)
    {
        int start = end;
        while (start > 0 && IsIdentifierChar(text[start - 1]))
            start--;
        return start;
    }

    public static string Replace(string text, int start, int length, string replacement)
    {
        return text.Substring(0, start) + replacement + text.Substring(start + length);
    }

    private static bool IsTemplateOpen(string text, int index)
    {
        return index > 0 && IsIdentifierChar(text[index - 1]) && text.IndexOf('>', index) > -1;
    }

    /// <summary>The index of the quote closing the literal opened at quoteIndex (the last index when it is not closed).</summary>
    internal static int SkipLiteral(string text, int quoteIndex)
    {
        char quote = text[quoteIndex];
        int i = quoteIndex + 1;
        while (i < text.Length && text[i] != quote)
            i += text[i] == '\\' ? 2 : 1;
        return System.Math.Min(i, text.Length - 1);
    }
}
