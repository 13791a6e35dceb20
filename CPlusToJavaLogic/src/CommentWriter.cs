global using CommentHelper = CommentWriter;
global using CommentHandler = CommentWriter;
global using CommentSyntax = CommentWriter;
global using CodeComments = CommentWriter;

/// <summary>
/// Comment tokens and the splitting of comments off code lines.
/// </summary>
public static class CommentWriter
{
    /// <summary>The C++ line comment token.</summary>
    public const string LineComment = "//";
    /// <summary>The Java line comment token used for comments written to the output.</summary>
    public const string OutputLineComment = "//";
    /// <summary>The line comment token as a line prefix.</summary>
    public const string LineCommentPrefix = "//";

    public const string LineCommentToken = LineComment;
    public const string beginComment = OutputLineComment;
    public const string BlockComment = "/*";
    public const string BlockCommentEnd = "*/";

    /// <summary>
    /// Removes the comments from a line: block comments that close on the line and a trailing
    /// line comment. Comment tokens inside string and character literals are left alone. The
    /// comment text (without its tokens) goes to comment; the line keeps its code, trimmed at
    /// the end when a comment was removed. A block comment left open on the line stays in place.
    /// </summary>
    public static void StripComment(ref string line, out string comment)
    {
        comment = "";
        if (string.IsNullOrEmpty(line) || line.IndexOf('/') == -1)
            return;

        var code = new System.Text.StringBuilder(line.Length);
        var text = new System.Text.StringBuilder();
        bool removed = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (c == '"' || (c == '\'' && !Brackets.IsDigitSeparator(line, i)))
            {
                int end = StatementScan.SkipLiteral(line, i);
                code.Append(line, i, end - i + 1);
                i = end;
                continue;
            }
            if (c == '/' && i + 1 < line.Length)
            {
                if (line[i + 1] == '/')
                {
                    text.Append(line, i + 2, line.Length - i - 2);
                    removed = true;
                    break;
                }
                if (line[i + 1] == '*')
                {
                    int close = line.IndexOf(BlockCommentEnd, i + 2, System.StringComparison.Ordinal);
                    if (close == -1)
                    {
                        code.Append(line, i, line.Length - i);
                        break;
                    }
                    string inner = line.Substring(i + 2, close - i - 2).Trim('*', ' ', '\t');
                    if (inner.Length > 0)
                        text.Append(' ').Append(inner);
                    removed = true;
                    i = close + 1;
                    if (code.ToString().Trim().Length == 0)
                    {
                        while (i + 1 < line.Length && (line[i + 1] == ' ' || line[i + 1] == '\t'))
                            i++;
                    }
                    continue;
                }
            }
            code.Append(c);
        }

        if (!removed)
            return;
        line = code.ToString().TrimEnd();
        comment = text.ToString().TrimEnd();
    }

    /// <summary>
    /// Turns a line into a line comment, keeping its indentation.
    /// </summary>
    public static string CommentOut(string line)
    {
        string body = line.TrimStart();
        return line.Substring(0, line.Length - body.Length) + LineComment + body;
    }
}
