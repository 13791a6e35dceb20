global using _g165 = CommentWriter;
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
    public const string _g166 = "//";
    /// <summary>The Java line comment token used for comments written to the output.</summary>
    public const string _g167 = "//";
    /// <summary>The line comment token as a line prefix.</summary>
    public const string _g168 = "//";

    public const string LineComment = _g166;
    public const string LineCommentToken = _g166;
    public const string beginComment = _g167;
    public const string BlockComment = "/*";
    public const string BlockCommentEnd = "*/";

    /// <summary>
    /// Removes the comments from a line: block comments that close on the line and a trailing
    /// line comment. Comment tokens inside string and character literals are left alone. The
    /// comment text (without its tokens) goes to comment; the line keeps its code, trimmed at
    /// the end when a comment was removed. A block comment left open on the line stays in place.
    /// </summary>
    public static void _g174(ref string line, out string comment)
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
                int end = LiteralEnd(line, i);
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

    /// <summary>The line commented out (see <see cref="CommentOut"/>).</summary>
    public static string _g176(string line) => CommentOut(line);

    public static void RemoveTrailingComment(ref string line, out string comment) => _g174(ref line, out comment);
    public static void StripComment(ref string line, out string comment) => _g174(ref line, out comment);

    /// <summary>
    /// Turns a line into a line comment, keeping its indentation.
    /// </summary>
    public static string CommentOut(string line)
    {
        string body = line.TrimStart();
        return line.Substring(0, line.Length - body.Length) + LineComment + body;
    }

    private static int LiteralEnd(string line, int start)
    {
        char quote = line[start];
        for (int i = start + 1; i < line.Length; i++)
        {
            if (line[i] == '\\')
                i++;
            else if (line[i] == quote)
                return i;
        }
        return line.Length - 1;
    }
}
