using System.Collections.Generic;

/// <summary>Joins a statement that is split over several lines in CPlusToCSharpTwo.</summary>
internal static class LineJoiner
{
    /// <summary>
    /// While the line still has unclosed parentheses, the next line is appended to it (trimmed,
    /// after one space) and marked "ignore" so the main loop skips it; index then moves to that
    /// line. A preprocessor directive or a line comment is never joined.
    /// </summary>
    public static void Process(ref string line, List<string> lines, ref int index)
    {
        while (index + 1 < lines.Count && OpenParentheses(line) > 0)
        {
            string next = lines[index + 1];
            string trimmed = next.Trim();
            if (next == "ignore" || trimmed.StartsWith('#') || trimmed.StartsWith("//"))
                break;

            line = line.TrimEnd() + " " + trimmed;
            lines[index + 1] = "ignore";
            index++;
        }
    }

    /// <summary>'(' minus ')' outside string and character literals.</summary>
    private static int OpenParentheses(string text)
    {
        int depth = 0;
        for (int i = 0; i < text.Length; i++)
        {
            int literalEnd = ConversionHelperMethods.LiteralEnd(text, i);
            if (literalEnd > i)
                i = literalEnd;
            else if (text[i] == '(')
                depth++;
            else if (text[i] == ')')
                depth--;
        }
        return depth;
    }
}
