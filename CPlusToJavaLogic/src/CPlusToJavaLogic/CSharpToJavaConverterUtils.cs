using System.Collections.Generic;

/// <summary>
/// Line-level helpers shared by the lambda and statement converters.
/// </summary>
internal static class CSharpToJavaConverterUtils
{
    /// <summary>
    /// Returns the index of the first line at or after startIndex holding code, or -1. Blank
    /// lines are always skipped; with skipComments, lines holding only a comment (a "//" line, or a
    /// "/* ... */" block running over one or more lines) are skipped too.
    /// </summary>
    public static int getNextLineWithCode(List<string> lines, int startIndex, bool skipComments)
    {
        bool inBlockComment = false;
        for (int i = System.Math.Max(0, startIndex); i < lines.Count; i++)
        {
            string trimmed = (lines[i] ?? "").Trim();
            if (skipComments)
            {
                if (inBlockComment)
                {
                    int close = trimmed.IndexOf("*/");
                    if (close == -1)
                        continue;
                    inBlockComment = false;
                    trimmed = trimmed.Substring(close + 2).Trim();
                }

                while (trimmed.StartsWith("/*"))
                {
                    int close = trimmed.IndexOf("*/", 2);
                    if (close == -1)
                    {
                        inBlockComment = true;
                        trimmed = "";
                        break;
                    }
                    trimmed = trimmed.Substring(close + 2).Trim();
                }

                if (trimmed.StartsWith("//"))
                    continue;
            }

            if (trimmed.Length > 0)
                return i;
        }

        return -1;
    }
}
