using System;
using System.Collections.Generic;

/// <summary>
/// Searches the lines that follow a statement, as used by CPlusCodeAnalysis. Find and FindAll are
/// StatementSearch's line searches (compact comparison, optional block limit, whole-word and stop
/// prefix); Contains finds the pattern anywhere in a line.
/// </summary>
internal static class LineSearch
{
    public static bool Find(IReadOnlyList<string> lines, IReadOnlyList<string> patterns, int startIndex, bool stopAtBlockEnd, bool wholeWord, out int foundIndex, bool stopAtScopeEnd)
        => StatementSearch.FindLineStartingWith(AsList(lines), patterns, startIndex, stopAtBlockEnd, wholeWord, out foundIndex, stopAtScopeEnd);

    public static bool Find(IReadOnlyList<string> lines, string pattern, int startIndex, bool stopAtBlockEnd, bool wholeWord, out int foundIndex, string stopPrefix, bool stopAtScopeEnd)
        => StatementSearch.FindLineStartingWith(AsList(lines), pattern, startIndex, stopAtBlockEnd, wholeWord, out foundIndex, stopPrefix, stopAtScopeEnd);

    public static void FindAll(IReadOnlyList<string> lines, string pattern, int startIndex, bool stopAtBlockEnd, bool wholeWord, List<string> matches)
        => StatementSearch.CollectLinesStartingWith(AsList(lines), pattern, startIndex, stopAtBlockEnd, wholeWord, matches);

    /// <summary>
    /// Finds the first line from startIndex that holds pattern anywhere in its code (compared
    /// compactly, outside literals, comments ignored). A line starting with stopPrefix ends the
    /// search, and with stopAtBlockEnd or stopAtScopeEnd so does the end of the block holding
    /// startIndex.
    /// </summary>
    public static bool Contains(IReadOnlyList<string> lines, string pattern, int startIndex, bool stopAtBlockEnd, bool wholeWord, out int foundIndex, string stopPrefix, bool stopAtScopeEnd)
    {
        foundIndex = -1;
        string compactPattern = StatementSearch.Compact(pattern);
        string compactStop = string.IsNullOrEmpty(stopPrefix) ? "" : StatementSearch.Compact(stopPrefix);
        int depth = 0;
        for (int i = Math.Max(startIndex, 0); i < lines.Count; i++)
        {
            string code = lines[i];
            if (code == "ignore")
                continue;
            CommentWriter.StripComment(ref code, out _);
            string compactLine = StatementSearch.Compact(code);
            if (compactStop.Length > 0 && compactLine.StartsWith(compactStop, StringComparison.Ordinal))
                return false;
            if (ConversionHelperMethods.IndexOfOutsideLiterals(compactLine, compactPattern, 0, wholeWord) > -1)
            {
                foundIndex = i;
                return true;
            }
            if (stopAtBlockEnd || stopAtScopeEnd)
            {
                depth += CodeParsing.BraceBalance(code);
                if (depth < 0)
                    return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Removes the method whose header is on line index: the header and its body up to the
    /// closing brace, or only the header when it has no body.
    /// </summary>
    public static void RemoveMethod(List<string> lines, int index)
    {
        if (StatementSearch.IsFollowedByOpeningBrace(lines[index], lines, index, out int openBraceIndex))
        {
            int closeBraceIndex = StatementSearch.FindClosingBrace(lines, openBraceIndex);
            if (closeBraceIndex > -1)
            {
                lines.RemoveRange(index, 1 + closeBraceIndex - index);
                return;
            }
        }
        lines.RemoveAt(index);
    }

    private static List<string> AsList(IReadOnlyList<string> lines) => lines as List<string> ?? new List<string>(lines);
}
