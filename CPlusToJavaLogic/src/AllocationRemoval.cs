using System.Collections.Generic;

internal static class AllocationRemoval
{
    /// <summary>
    /// Assumes the statement contains a '['. The first bracket group and the whitespace after it
    /// are cut out of the name.
    /// </summary>
    public static void RemoveAllocationFromName(ref string stmt)
    {
        int openBracketPos = stmt.IndexOf('[');
        int endPos = Brackets.FindClosingSquareBracket(stmt, openBracketPos);
        stmt = stmt[..openBracketPos] + stmt[(endPos + 1)..].TrimStart();
    }

    /// <summary>
    /// Removes the leading run of consecutive bracket groups and returns each one in order, so
    /// "a[2][3]" leaves "a" with "[2]" and "[3]".
    /// </summary>
    public static void RemoveAllocationFromName(ref string stmt, out List<string> allocations)
    {
        allocations = [];
        int openBracketPos;
        while ((openBracketPos = stmt.IndexOf('[', 0)) > -1)
        {
            if (AppCore.IsCancelled) return;
            int endPos = Brackets.FindClosing(stmt, openBracketPos);
            if (endPos == -1)
                return;

            allocations.Add(stmt.Substring(openBracketPos, 1 + endPos - openBracketPos));
            stmt = stmt[..openBracketPos] + stmt[(endPos + 1)..].TrimStart();
            // Stops when the next group does not follow directly, so brackets later in the
            // statement are left alone.
            if (TextHelper.NonSpaceCharAfter(stmt, openBracketPos) != '[')
                break;
        }
    }

    public static void MoveAttributeOrDirectiveLine(ref string keptLine, ref string stmt, List<string> stmts, int index)
    {
        string currentLine = StringExtras.Normalize(stmt);

        if (StringExtras.StartsWithText(currentLine, "[assembly:") || StringExtras.StartsWithText(currentLine, "[module:"))
        {
            keptLine = stmt.TrimEnd(';');
        }
        else
        {
            int nextIndex = CodeHelper.NextCodeLine(stmts, index + 1);

            if (nextIndex > -1 && TextHelper.StartsWithAt(stmts[nextIndex], 0, '#', true) && !TextHelper.StartsWithAt(stmts[nextIndex], 0, "#pragma region", true, true))
                keptLine = stmt;
        }

        stmt = "";
    }
}
