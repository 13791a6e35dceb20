global using BlockHelper = StatementSearch;
global using DeclarationDetector = StatementSearch;

using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Searches over the statement lines of a body and recognises block and declaration headers.
/// Lines are compared in a compact form: whitespace is dropped except a single space between
/// two name characters, so "x = x + 1;" is matched by "x=x+1" and "delete [] p;" by
/// "delete[]p".
/// </summary>
internal static class StatementSearch
{
    /// <summary>
    /// Finds the first line from startIndex whose statement starts with one of the prefixes.
    /// stopAtBlockEnd (or a range-for body) limits the search to the block holding startIndex;
    /// wholeWord requires the prefix to end at a word boundary; a line starting with stopPrefix
    /// ends the search.
    /// </summary>
    public static bool FindLineStartingWith(List<string> lines, IReadOnlyList<string> prefixes, int startIndex, bool stopAtBlockEnd, bool wholeWord, out int foundIndex, string stopPrefix, bool isRangeForLoop)
        => Search(lines, prefixes, startIndex, stopAtBlockEnd || isRangeForLoop, wholeWord, stopPrefix, false, null, out foundIndex);

    public static bool FindLineStartingWith(List<string> lines, IReadOnlyList<string> prefixes, int startIndex, bool stopAtBlockEnd, bool wholeWord, out int foundIndex, bool isRangeForLoop)
        => FindLineStartingWith(lines, prefixes, startIndex, stopAtBlockEnd, wholeWord, out foundIndex, "", isRangeForLoop);

    public static bool FindLineStartingWith(List<string> lines, string prefix, int startIndex, bool stopAtBlockEnd, bool wholeWord, out int foundIndex, string stopPrefix, bool isRangeForLoop)
        => FindLineStartingWith(lines, new[] { prefix }, startIndex, stopAtBlockEnd, wholeWord, out foundIndex, stopPrefix, isRangeForLoop);

    /// <summary>
    /// Like <see cref="FindLineStartingWith(List{string}, string, int, bool, bool, out int, string, bool)"/>,
    /// but also finds statements that follow '{', ';', ')' or "else" on a line, as in
    /// "if (x) delete p;".
    /// </summary>
    public static bool FindStatementStartingWith(List<string> lines, string prefix, int startIndex, bool stopAtBlockEnd, bool wholeWord, out int foundIndex, string stopPrefix, bool isRangeForLoop)
        => Search(lines, new[] { prefix }, startIndex, stopAtBlockEnd || isRangeForLoop, wholeWord, stopPrefix, true, null, out foundIndex);

    /// <summary>
    /// Adds every line from startIndex whose statement starts with prefix to found.
    /// </summary>
    public static void CollectLinesStartingWith(List<string> lines, string prefix, int startIndex, bool stopAtBlockEnd, bool wholeWord, List<string> found)
        => Search(lines, new[] { prefix }, startIndex, stopAtBlockEnd, wholeWord, "", false, found, out _);

    private static bool Search(List<string> lines, IReadOnlyList<string> prefixes, int startIndex, bool stopAtBlockEnd, bool wholeWord, string stopPrefix, bool anyStatement, List<string> found, out int foundIndex)
    {
        foundIndex = -1;
        var compactPrefixes = new List<string>();
        foreach (string prefix in prefixes)
        {
            string compact = Compact(prefix);
            if (compact.Length > 0)
                compactPrefixes.Add(compact);
        }
        string compactStop = string.IsNullOrEmpty(stopPrefix) ? "" : Compact(stopPrefix);
        int depth = 0;
        for (int i = Math.Max(startIndex, 0); i < lines.Count; i++)
        {
            string code = lines[i];
            if (code == "ignore")
                continue;
            CommentWriter.StripComment(ref code, out _);
            string compactLine = Compact(code);
            if (compactLine.Length == 0)
                continue;
            if (compactStop.Length > 0 && compactLine.StartsWith(compactStop, StringComparison.Ordinal))
                return foundIndex > -1;

            foreach (int start in StatementStarts(compactLine, anyStatement))
            {
                bool matched = false;
                foreach (string prefix in compactPrefixes)
                {
                    if (string.CompareOrdinal(compactLine, start, prefix, 0, prefix.Length) != 0)
                        continue;
                    int after = start + prefix.Length;
                    if (wholeWord && after < compactLine.Length && Identifiers.IsIdentifierChar(prefix[prefix.Length - 1]) && Identifiers.IsIdentifierChar(compactLine[after]))
                        continue;
                    matched = true;
                    break;
                }
                if (!matched)
                    continue;
                if (found == null)
                {
                    foundIndex = i;
                    return true;
                }
                if (foundIndex == -1)
                    foundIndex = i;
                found.Add(lines[i]);
                break;
            }

            if (stopAtBlockEnd)
            {
                depth += CodeParsing.BraceBalance(code);
                if (depth < 0)
                    break;
            }
        }
        return foundIndex > -1;
    }

    private static IEnumerable<int> StatementStarts(string compactLine, bool anyStatement)
    {
        int first = 0;
        while (first < compactLine.Length && (compactLine[first] == '{' || compactLine[first] == '}'))
            first++;
        yield return first;
        if (!anyStatement)
            yield break;
        for (int i = first; i < compactLine.Length; i++)
        {
            if (Brackets.IsLiteralStart(compactLine, i))
            {
                int end = Brackets.LiteralEnd(compactLine, i);
                if (end == -1)
                    yield break;
                i = end;
                continue;
            }
            char c = compactLine[i];
            if ((c == '{' || c == ';' || c == ')') && i + 1 < compactLine.Length)
                yield return i + 1;
            else if (c == 'e' && string.CompareOrdinal(compactLine, i, "else ", 0, 5) == 0 && (i == 0 || !Identifiers.IsIdentifierChar(compactLine[i - 1])))
                yield return i + 5;
        }
    }

    /// <summary>
    /// The text without whitespace, except one space where two name characters would meet.
    /// Literals are copied unchanged.
    /// </summary>
    public static string Compact(string text)
    {
        var result = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (Brackets.IsLiteralStart(text, i))
            {
                i = Brackets.AppendLiteral(result, text, i);
            }
            else if (char.IsWhiteSpace(c))
            {
                int next = i;
                while (next < text.Length && char.IsWhiteSpace(text[next]))
                    next++;
                if (result.Length > 0 && next < text.Length && Identifiers.IsIdentifierChar(result[result.Length - 1]) && Identifiers.IsIdentifierChar(text[next]))
                    result.Append(' ');
                i = next - 1;
            }
            else
            {
                result.Append(c);
            }
        }
        return result.ToString();
    }

    // ---- blocks ----

    /// <summary>
    /// True when the line opens a block: it ends with '{', or the next code line starts with
    /// '{'. openBraceIndex is the index of the line holding that brace.
    /// </summary>
    public static bool IsFollowedByOpeningBrace(string line, List<string> lines, int index, out int openBraceIndex)
    {
        string code = line;
        CommentWriter.StripComment(ref code, out _);
        if (code.TrimEnd().EndsWith('{'))
        {
            openBraceIndex = index;
            return true;
        }
        if (code.TrimEnd().EndsWith(';'))
        {
            openBraceIndex = -1;
            return false;
        }
        int next = CodeParsing.NextCodeLineIndex(lines, index + 1, true);
        if (next > -1 && lines[next].TrimStart().StartsWith('{'))
        {
            openBraceIndex = next;
            return true;
        }
        openBraceIndex = -1;
        return false;
    }

    /// <summary>
    /// The index of the line holding the brace that closes the block opened on line
    /// openBraceIndex, or -1.
    /// </summary>
    public static int FindClosingBrace(List<string> lines, int openBraceIndex)
    {
        if (openBraceIndex < 0)
            return -1;
        int depth = 0;
        bool opened = false;
        for (int i = openBraceIndex; i < lines.Count; i++)
        {
            string code = lines[i];
            CommentWriter.StripComment(ref code, out _);
            for (int j = 0; j < code.Length; j++)
            {
                if (Brackets.IsLiteralStart(code, j))
                {
                    int end = Brackets.LiteralEnd(code, j);
                    if (end == -1)
                        break;
                    j = end;
                }
                else if (code[j] == '{')
                {
                    depth++;
                    opened = true;
                }
                else if (code[j] == '}')
                {
                    depth--;
                    if (opened && depth == 0)
                        return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// "inline namespace N" becomes "namespace N": the enclosing namespace's members are
    /// reached the same way in Java, so the inline marker is dropped.
    /// </summary>
    public static void HandleInlineNamespace(ref string line, List<string> lines, int index)
    {
        int position = line.IndexOf("inline namespace", StringComparison.Ordinal);
        if (position > -1)
            line = line.Remove(position, "inline ".Length);
        lines[index] = line;
    }

    // ---- declaration headers ----

    public static bool IsExternCBlock(string line)
    {
        string compact = Compact(line);
        return compact.StartsWith("extern\"C\"", StringComparison.Ordinal) || compact.StartsWith("extern \"C\"", StringComparison.Ordinal);
    }

    public static bool IsClassDeclaration(string line) => HasTypeKeyword(line, "class");
    public static bool IsStructDeclaration(string line) => HasTypeKeyword(line, "struct");
    public static bool IsUnionDeclaration(string line) => HasTypeKeyword(line, "union");

    public static bool IsEnumDeclaration(string line)
    {
        string code = Header(line);
        return StartsWithWord(code, "enum") || StartsWithWord(code, "typedef") && WordIndex(code, "enum") > -1;
    }

    /// <summary>
    /// True when the line opens a class, struct or union body of that keyword: the keyword is
    /// the line's first word (after "template &lt;...&gt;", "typedef" or "export"), is not inside
    /// brackets, and the line is no forward declaration ending in ';'.
    /// </summary>
    private static bool HasTypeKeyword(string line, string keyword)
    {
        string code = Header(line);
        if (code.EndsWith(';') || WordIndex(code, "enum") > -1 && WordIndex(code, "enum") < WordIndex(code, keyword))
            return false;
        int index = WordIndex(code, keyword, 0);
        while (index > -1 && (Brackets.IsWithin(code, index, BracketType.Round) || Brackets.IsWithin(code, index, BracketType.Angle)))
            index = WordIndex(code, keyword, index + 1);
        if (index == -1)
            return false;
        string before = code.Substring(0, index).Trim();
        return before.Length == 0 || before == "typedef" || before == "export" || before.EndsWith('>') && before.StartsWith("template", StringComparison.Ordinal);
    }

    /// <summary>
    /// True when the line is a method header (not a call or control statement): a name followed
    /// by a parameter list, with a return type before it, or the name of className (a
    /// constructor), or, with allowWithoutReturnType, any name. methodName is the method's name.
    /// </summary>
    public static bool IsMethodDeclaration(string line, string className, bool allowWithoutReturnType, out string methodName)
    {
        methodName = "";
        string code = Header(line);
        if (code.EndsWith(';') || code.Length == 0)
            return false;
        int open = -1;
        for (int i = 0; i < code.Length; i++)
        {
            if (Brackets.IsLiteralStart(code, i))
                return false;
            if (code[i] == '<')
            {
                int close = Brackets.FindClosingAngleBracket(code, i);
                if (close > -1)
                    i = close;
            }
            else if (code[i] == '(')
            {
                open = i;
                break;
            }
            else if (code[i] == '=' || code[i] == '{')
            {
                return false;
            }
        }
        if (open < 1 || Brackets.FindClosing(code, open) == -1)
            return false;
        string name = Identifiers.GetQualifiedIdentifierAtEnd(code.Substring(0, open), -1);
        if (name.Length == 0)
        {
            string beforeParen = code.Substring(0, open).TrimEnd();
            if (beforeParen.EndsWith("operator()", StringComparison.Ordinal) || beforeParen.Contains("operator", StringComparison.Ordinal))
                name = beforeParen.Substring(beforeParen.LastIndexOf("operator", StringComparison.Ordinal));
            else
                return false;
        }
        string simple = CodeParsing.GetSimpleName(name);
        switch (simple)
        {
            case "if": case "for": case "while": case "switch": case "catch": case "return": case "sizeof": case "do": case "else":
            case "decltype": case "static_assert": case "alignof": case "typeid": case "throw": case "new": case "delete":
                return false;
        }
        string returnType = code.Substring(0, code.Substring(0, open).TrimEnd().Length - name.Length).Trim();
        bool isConstructor = simple == className || name.EndsWith(simple + "::" + simple, StringComparison.Ordinal) || simple.StartsWith('~');
        if (returnType.Length == 0 && !isConstructor && !allowWithoutReturnType)
            return false;
        if (returnType.Length > 0 && (returnType.EndsWith('=') || returnType.EndsWith(',') || returnType.EndsWith('(')))
            return false;
        methodName = simple;
        return true;
    }

    private static string Header(string line)
    {
        string code = line;
        CommentWriter.StripComment(ref code, out _);
        code = code.Trim();
        if (code.EndsWith('{'))
            code = code.Substring(0, code.Length - 1).TrimEnd();
        return code;
    }

    private static bool StartsWithWord(string text, string word)
        => text.StartsWith(word, StringComparison.Ordinal) && (text.Length == word.Length || !Identifiers.IsIdentifierChar(text[word.Length]));

    internal static int WordIndex(string text, string word) => WordIndex(text, word, 0);

    private static int WordIndex(string text, string word, int startIndex)
    {
        int index = startIndex - 1;
        while ((index = text.IndexOf(word, index + 1, StringComparison.Ordinal)) > -1)
        {
            int after = index + word.Length;
            if ((index == 0 || !Identifiers.IsIdentifierChar(text[index - 1])) && (after >= text.Length || !Identifiers.IsIdentifierChar(text[after])))
                return index;
        }
        return -1;
    }
}
