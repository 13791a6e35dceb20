global using BracketHelper = Brackets;
global using BracketMatcher = Brackets;
global using Parentheses = Brackets;
global using MiscUtilities = Brackets;
global using RemoveCallParentheses = Brackets;
global using BracketScope = BracketType;

/// <summary>
/// The kinds of bracket pairs: () [] {} &lt;&gt;.
/// </summary>
public enum BracketType
{
    Round,
    Square,
    Curly,
    Angle
}

/// <summary>
/// Bracket matching on C++ source text. Brackets inside string literals (including raw strings)
/// and character literals are skipped; a quote between digits is a C++14 digit separator.
/// Every search returns -1 when there is no match.
/// </summary>
internal static class Brackets
{
    // ---- matching closing brackets ----

    /// <summary>
    /// The index of the bracket that closes the one at openIndex. '(' '[' '{' are matched by
    /// counting all three kinds together; '&lt;' is matched as a template argument list.
    /// </summary>
    public static int FindClosing(string text, int openIndex)
    {
        if (text == null || openIndex < 0 || openIndex >= text.Length)
            return -1;
        char open = text[openIndex];
        if (open == '<')
            return ClosingAngle(text, openIndex);
        if (open != '(' && open != '[' && open != '{')
            return -1;

        int depth = 0;
        for (int i = openIndex; i < text.Length; i++)
        {
            char c = text[i];
            if (IsLiteralStart(text, i))
            {
                i = LiteralEnd(text, i);
                if (i < 0)
                    return -1;
                continue;
            }
            if (c == '(' || c == '[' || c == '{')
                depth++;
            else if (c == ')' || c == ']' || c == '}')
            {
                depth--;
                if (depth == 0)
                    return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The ']' closing the '[' at openIndex, counting only square brackets.
    /// </summary>
    public static int FindClosingSquareBracket(string text, int openIndex)
    {
        if (text == null || openIndex < 0 || openIndex >= text.Length || text[openIndex] != '[')
            return -1;
        int depth = 0;
        for (int i = openIndex; i < text.Length; i++)
        {
            if (IsLiteralStart(text, i))
            {
                i = LiteralEnd(text, i);
                if (i < 0)
                    return -1;
                continue;
            }
            if (text[i] == '[')
                depth++;
            else if (text[i] == ']' && --depth == 0)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// The '&gt;' closing the '&lt;' at openIndex. Bracket groups inside are skipped, "-&gt;" is
    /// not a bracket, and ';', '&amp;&amp;', '||' or an unbalanced closing bracket mean the '&lt;' is
    /// a comparison, not a template argument list.
    /// </summary>
    public static int FindClosingAngleBracket(string text, int openIndex)
    {
        if (text == null || openIndex < 0 || openIndex >= text.Length || text[openIndex] != '<')
            return -1;
        return ClosingAngle(text, openIndex);
    }

    private static int ClosingAngle(string text, int openIndex)
    {
        int depth = 0;
        for (int i = openIndex; i < text.Length; i++)
        {
            char c = text[i];
            if (IsLiteralStart(text, i))
            {
                i = LiteralEnd(text, i);
                if (i < 0)
                    return -1;
                continue;
            }
            switch (c)
            {
                case '(':
                case '[':
                case '{':
                    i = FindClosing(text, i);
                    if (i < 0)
                        return -1;
                    break;
                case ')':
                case ']':
                case '}':
                case ';':
                    return -1;
                case '&':
                case '|':
                    if (i + 1 < text.Length && text[i + 1] == c)
                        return -1;
                    break;
                case '<':
                    depth++;
                    break;
                case '>':
                    if (i > 0 && text[i - 1] == '-')
                        break;
                    if (--depth == 0)
                        return i;
                    break;
            }
        }
        return -1;
    }

    /// <summary>
    /// Matches up to maxGroups adjacent bracket groups such as "[i][j]" starting at openIndex.
    /// Returns the index of the last ']' matched and how many groups matched.
    /// </summary>
    public static int FindClosingGroup(string text, int openIndex, int maxGroups, out int matchedCount)
    {
        matchedCount = 0;
        int lastClose = -1;
        int pos = openIndex;
        while (matchedCount < maxGroups && pos > -1 && pos < text.Length && (text[pos] == '[' || text[pos] == '('))
        {
            int close = FindClosing(text, pos);
            if (close == -1)
                break;
            matchedCount++;
            lastClose = close;
            pos = NextNonSpace(text, close + 1);
            if (pos == -1 || text[pos] != text[openIndex])
                break;
        }
        return lastClose;
    }

    /// <summary>
    /// The number of adjacent bracket groups starting at openIndex: "[3][4]" gives 2.
    /// </summary>
    public static int CountBracketGroups(string text, int openIndex)
    {
        FindClosingGroup(text, openIndex, int.MaxValue, out int count);
        return count;
    }

    // ---- matching opening brackets ----

    /// <summary>
    /// The index of the bracket that opens the group closed at closeIndex (the index itself when
    /// it already holds an opening bracket). ')' ']' '}' are matched by counting all three kinds
    /// together; '&gt;' is matched as the end of a template argument list.
    /// </summary>
    public static int FindOpening(string text, int closeIndex)
    {
        if (text == null || closeIndex < 0 || closeIndex >= text.Length)
            return -1;
        char close = text[closeIndex];
        if (close == '(' || close == '[' || close == '{' || close == '<')
            return closeIndex;
        if (close == '>')
            return OpeningAngle(text, closeIndex);
        if (close != ')' && close != ']' && close != '}')
            return -1;

        int depth = 0;
        for (int i = closeIndex; i >= 0; i--)
        {
            char c = text[i];
            if (IsLiteralEnd(text, i))
            {
                i = LiteralStart(text, i);
                if (i < 0)
                    return -1;
                continue;
            }
            if (c == ')' || c == ']' || c == '}')
                depth++;
            else if (c == '(' || c == '[' || c == '{')
            {
                depth--;
                if (depth == 0)
                    return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The '[' opening the ']' at closeIndex, counting only square brackets.
    /// </summary>
    public static int FindOpeningSquareBracket(string text, int closeIndex)
    {
        if (text == null || closeIndex < 0 || closeIndex >= text.Length || text[closeIndex] != ']')
            return -1;
        int depth = 0;
        for (int i = closeIndex; i >= 0; i--)
        {
            if (IsLiteralEnd(text, i))
            {
                i = LiteralStart(text, i);
                if (i < 0)
                    return -1;
                continue;
            }
            if (text[i] == ']')
                depth++;
            else if (text[i] == '[' && --depth == 0)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// The '&lt;' opening the template argument list closed by the '&gt;' at closeIndex.
    /// </summary>
    public static int FindOpeningAngleBracket(string text, int closeIndex)
    {
        if (text == null || closeIndex < 0 || closeIndex >= text.Length || text[closeIndex] != '>')
            return -1;
        return OpeningAngle(text, closeIndex);
    }

    private static int OpeningAngle(string text, int closeIndex)
    {
        int depth = 0;
        for (int i = closeIndex; i >= 0; i--)
        {
            char c = text[i];
            if (IsLiteralEnd(text, i))
            {
                i = LiteralStart(text, i);
                if (i < 0)
                    return -1;
                continue;
            }
            switch (c)
            {
                case ')':
                case ']':
                case '}':
                    i = FindOpening(text, i);
                    if (i < 0)
                        return -1;
                    break;
                case '(':
                case '[':
                case '{':
                case ';':
                    return -1;
                case '&':
                case '|':
                    if (i > 0 && text[i - 1] == c)
                        return -1;
                    break;
                case '>':
                    if (i > 0 && text[i - 1] == '-')
                        break;
                    depth++;
                    break;
                case '<':
                    if (--depth == 0)
                        return i;
                    break;
            }
        }
        return -1;
    }

    /// <summary>
    /// From the ']' at lastCloseIndex, steps back over adjacent bracket groups ("[a][b]") and
    /// returns the '[' of the first one.
    /// </summary>
    public static int IndexOfAllocationStart(string text, int lastCloseIndex)
    {
        int open = FindOpeningSquareBracket(text, lastCloseIndex);
        while (open > 0)
        {
            int previous = PreviousNonSpace(text, open - 1);
            if (previous == -1 || text[previous] != ']')
                break;
            int earlier = FindOpeningSquareBracket(text, previous);
            if (earlier == -1)
                break;
            open = earlier;
        }
        return open;
    }

    // ---- enclosing brackets ----

    /// <summary>
    /// True when index lies inside an unclosed bracket pair of the given kind, looking back from
    /// index; openIndex is that pair's opening bracket.
    /// </summary>
    public static bool IsWithin(string text, int index, BracketType kind, out int openIndex)
    {
        openIndex = -1;
        if (text == null || index <= 0)
            return false;
        if (index > text.Length)
            index = text.Length;
        char open = OpenChar(kind);
        char close = CloseChar(kind);
        int depth = 0;
        for (int i = index - 1; i >= 0; i--)
        {
            char c = text[i];
            if (IsLiteralEnd(text, i))
            {
                i = LiteralStart(text, i);
                if (i < 0)
                    return false;
                continue;
            }
            if (kind == BracketType.Angle)
            {
                if (c == ')' || c == ']' || c == '}')
                {
                    i = FindOpening(text, i);
                    if (i < 0)
                        return false;
                    continue;
                }
                if (c == '(' || c == '[' || c == '{' || c == ';')
                    return false;
                if (c == '>' && i > 0 && text[i - 1] == '-')
                    continue;
            }
            if (c == close)
                depth++;
            else if (c == open)
            {
                if (depth > 0)
                {
                    depth--;
                    continue;
                }
                if (kind == BracketType.Angle)
                {
                    int closing = ClosingAngle(text, i);
                    if (closing > -1 && closing < index)
                        return false;
                    if (closing == -1)
                    {
                        int before = PreviousNonSpace(text, i - 1);
                        if (before == -1 || !Identifiers.IsIdentifierChar(text[before]))
                            return false;
                    }
                }
                openIndex = i;
                return true;
            }
        }
        return false;
    }

    public static bool IsWithin(string text, int index, BracketType kind) => IsWithin(text, index, kind, out _);

    // ---- contents ----

    /// <summary>
    /// The trimmed text between the bracket at openIndex and its match; "" when unmatched.
    /// </summary>
    public static string GetContents(string text, int openIndex) => GetContents(text, openIndex, FindClosing(text, openIndex));

    /// <summary>
    /// The trimmed text between openIndex and closeIndex (both excluded).
    /// </summary>
    public static string GetContents(string text, int openIndex, int closeIndex) => RawContentsBetween(text, openIndex, closeIndex).Trim();

    /// <summary>
    /// The exact text between the bracket at openIndex and its match; "" when unmatched.
    /// </summary>
    public static string RawContents(string text, int openIndex) => RawContentsBetween(text, openIndex, FindClosing(text, openIndex));

    /// <summary>
    /// The exact text between openIndex and closeIndex (both excluded).
    /// </summary>
    public static string RawContentsBetween(string text, int openIndex, int closeIndex)
    {
        if (text == null || openIndex < 0 || closeIndex <= openIndex || closeIndex > text.Length)
            return "";
        return text.Substring(openIndex + 1, closeIndex - openIndex - 1);
    }

    /// <summary>
    /// How often separator occurs outside brackets and literals.
    /// </summary>
    public static int CountTopLevel(string text, char separator)
    {
        int count = 0;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (IsLiteralStart(text, i))
            {
                i = LiteralEnd(text, i);
                if (i < 0)
                    break;
            }
            else if (c == '(' || c == '[' || c == '{' || (c == '<' && FindClosingAngleBracket(text, i) > -1))
            {
                int close = FindClosing(text, i);
                if (close < 0)
                    break;
                i = close;
            }
            else if (c == separator)
            {
                count++;
            }
        }
        return count;
    }

    // ---- literal scanning ----

    /// <summary>
    /// True when the quote at index is a C++14 digit separator, as in 1'000'000 or 0xFF'FF.
    /// </summary>
    public static bool IsDigitSeparator(string text, int index)
    {
        if (index <= 0 || index + 1 >= text.Length || text[index] != '\'')
            return false;
        if (!char.IsLetterOrDigit(text[index - 1]) || !char.IsLetterOrDigit(text[index + 1]))
            return false;
        int start = index - 1;
        while (start > 0 && (char.IsLetterOrDigit(text[start - 1]) || text[start - 1] == '\'' || text[start - 1] == '.'))
            start--;
        return char.IsDigit(text[start]) || (text[start] == '.' && start + 1 < text.Length && char.IsDigit(text[start + 1]));
    }

    internal static bool IsLiteralStart(string text, int index)
    {
        char c = text[index];
        return c == '"' || (c == '\'' && !IsDigitSeparator(text, index));
    }

    private static bool IsLiteralEnd(string text, int index) => IsLiteralStart(text, index);

    /// <summary>
    /// The index of the quote that closes the literal opening at index, or -1.
    /// </summary>
    internal static int LiteralEnd(string text, int index)
    {
        char quote = text[index];
        if (quote == '"' && index > 0 && text[index - 1] == 'R')
        {
            int paren = text.IndexOf('(', index + 1);
            if (paren > -1 && paren - index - 1 <= 16)
            {
                string terminator = ")" + text.Substring(index + 1, paren - index - 1) + "\"";
                int end = text.IndexOf(terminator, paren + 1, System.StringComparison.Ordinal);
                return end == -1 ? -1 : end + terminator.Length - 1;
            }
        }
        for (int i = index + 1; i < text.Length; i++)
        {
            if (text[i] == '\\')
                i++;
            else if (text[i] == quote)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Appends the literal opening at index (the rest of the text when it is not closed) to result
    /// and returns the index of its last character.
    /// </summary>
    internal static int AppendLiteral(System.Text.StringBuilder result, string text, int index)
    {
        int end = LiteralEnd(text, index);
        if (end == -1)
            end = text.Length - 1;
        result.Append(text, index, end - index + 1);
        return end;
    }

    /// <summary>
    /// The index of the quote that opens the literal closing at index, or -1.
    /// </summary>
    internal static int LiteralStart(string text, int index)
    {
        char quote = text[index];
        if (quote == '"' && index > 0 && text[index - 1] == ')')
        {
            int rawStart = text.LastIndexOf("R\"", index - 1, System.StringComparison.Ordinal);
            if (rawStart > -1 && LiteralEnd(text, rawStart + 1) == index)
                return rawStart + 1;
        }
        for (int i = index - 1; i >= 0; i--)
        {
            if (text[i] != quote)
                continue;
            int backslashes = 0;
            for (int j = i - 1; j >= 0 && text[j] == '\\'; j--)
                backslashes++;
            if (backslashes % 2 == 0)
                return i;
        }
        return -1;
    }

    // ---- small helpers ----

    private static char OpenChar(BracketType kind) => kind switch
    {
        BracketType.Round => '(',
        BracketType.Square => '[',
        BracketType.Curly => '{',
        _ => '<'
    };

    private static char CloseChar(BracketType kind) => kind switch
    {
        BracketType.Round => ')',
        BracketType.Square => ']',
        BracketType.Curly => '}',
        _ => '>'
    };

    private static int NextNonSpace(string text, int index) => StatementScan.NextNonSpace(text, index);

    private static int PreviousNonSpace(string text, int index) => StatementScan.PreviousNonSpace(text, index);

    // ---- the same operations under the names the callers use ----

    public static string RawContents(string text, int openIndex, int closeIndex) => RawContentsBetween(text, openIndex, closeIndex);
    public static int FindEnclosingOpening(string text, int index, BracketType kind) => IsWithin(text, index, kind, out int open) ? open : -1;

    public static int Find(string text, int openIndex) => FindClosing(text, openIndex);

    public static string GetTextBetween(string text, int openIndex) => GetContents(text, openIndex);
    public static string GetTextBetween(string text, int openIndex, int closeIndex) => GetContents(text, openIndex, closeIndex);
}
